/*
 * Activity kind for a single step. After the base Activity constructor has read the common parts,
 * a Tool implementation collects one Tool per Tool element into Tools, and a SubFlow
 * implementation is rejected. CheckValid writes to a TextWriter and returns false when a tool
 * names an application the Process does not know, or when a no-implementation activity has no
 * performers.
 */
using System;
using System.IO;
using System.Xml;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class AtomicActivity : Activity
    {
        #region field
        private ToolCollection _tools=new ToolCollection() ;

        #endregion

        #region constructor
        internal AtomicActivity( XmlElement element , object parent)
            :base(element,parent)
        {
            XmlElement impl = (XmlElement)element.SelectSingleNode( "Implementation" );

            if( IsImplementationActivity )
            {
                switch( this.ImplementationType )
                {
                    case ImplementationType.Manual:
                        break;
                    case ImplementationType.Tool:
                        // This branch calls SelectNodes on impl, so it relies on an Implementation
                        // element being present whenever ImplementationType is Tool.
                        XmlNodeList list = impl.SelectNodes( "Tool" );
                        foreach( XmlElement xmlTool in list )
                        {
                            Tool tool = new Tool( this, xmlTool );
                            _tools.Add( tool );
                                
                        }

                        break;
                    case ImplementationType.SubFlow:
                        // ActivitySet builds SubFlow implementations as Subflow, so reaching this
                        // case throws XpdlParseException.
                        throw new XpdlParseException( "SubFlow is not a atomic activity." );
                    default:
                        break;

                }
            }
        }
        #endregion

        #region property
        public ToolCollection Tools
        {
            get
            {
                return _tools;
            }
        }
        #endregion

        #region overrides
        public override bool CheckValid( TextWriter infoWriter )
        {
            bool isValid = true;

            // The check stops at the first bad tool. A null tool fails without writing a message,
            // while a tool id with no matching application in Process writes one line and then
            // fails.
            if( this.ImplementationType == ImplementationType.Tool )
            {
                foreach( Tool tool in this.Tools )
                {
                    if( tool == null )
                    {
                        isValid = false;
                        break;
                    }

                    if( this.Process.GetApplication( tool.Id ) == null )
                    {
                        infoWriter.WriteLine( LocalUtils.FormatResourceString( "invalid application" ) + " : " + tool.Id );
                        isValid = false;
                        break;
                    }
                }
            }
            else if( this.Type == ActivityType.NoImplementation )
            {
                // The message names the activity by Name rather than Id. Any activity that is
                // neither Tool nor NoImplementation passes this check.
                if( this.Performers.Count == 0 )
                {
                    infoWriter.WriteLine( LocalUtils.FormatResourceString( "no implementation type activity's performer count can not be zero. activity id:" ) + this.Name );
                    return false;
                }
                
            }

            return isValid;
        }
        #endregion
    }
}
