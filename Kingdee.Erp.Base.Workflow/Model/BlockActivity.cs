/*
 * Activity that points to another activity set. The constructor keeps the BlockId of its
 * Implementation/SubFlow element, and the ActivitySet property looks that id up in the owning
 * Process on every read. CheckValid writes one message and returns false when the Process has no
 * set with that id.
 */
using System.IO;
using System.Xml;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class BlockActivity : Activity
    {

        private string _activitySetId;

        internal BlockActivity( XmlElement element, object parent )
            :base(element,parent)
        {
            XmlElement impl = (XmlElement)element.SelectSingleNode( "Implementation" );

            XmlElement subflow = (XmlElement)impl.SelectSingleNode( "SubFlow" );

            _activitySetId=subflow.GetAttribute("BlockId");
        
        }

        public ActivitySet ActivitySet
        {
            get
            {
                return this.Process.GetActivitySet( _activitySetId );
            }

        }

        public override bool CheckValid( TextWriter infoWriter )
        {
            bool isValid = true;

            if( this.ActivitySet == null )
            {
                infoWriter.WriteLine( LocalUtils.FormatResourceString( "invalid blockActivity" ) + " : " + _activitySetId );
                isValid = false;
            }

            return isValid;
        }
    }
}
