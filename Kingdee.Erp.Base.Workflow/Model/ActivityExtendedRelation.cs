/*
 * Reads one relation element that links an initiative activity to a passive activity, and keeps
 * its id and an approve-opinion-right value. The internal constructor is the only way to build
 * one, and every value is read-only afterwards.
 */
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class ActivityExtendedRelation
    {
        #region field
        private string _id;

        private string _initiativeActivity;

        private string _passiveActivity;

        private string _approveOpinionRight;
        #endregion

        #region constructor
        internal ActivityExtendedRelation( XmlElement element )
        {
            // These three values come from attributes; XmlElement.GetAttribute returns an empty
            // string, not null, when an attribute is absent.
            _id = element.GetAttribute( "Id" );
            _initiativeActivity = element.GetAttribute( "InitiativeActivity" );
            _passiveActivity = element.GetAttribute( "PassiveActivity" );

            // Unlike the three values above, ApproveOpinionRight is read through
            // XmlUtils.ReadString by name rather than taken from an attribute.
            _approveOpinionRight = XmlUtils.ReadString( element, "ApproveOpinionRight" );
        }
        #endregion

        #region property
       
        public string Id
        {
            get
            {
                return _id;
            }
        }

        public string InitiativeActivity
        {
            get
            {
                return _initiativeActivity;
            }
        }

        public string PassiveActivity
        {
            get
            {
                return _passiveActivity;
            }
        }

        public string ApproveOpinionRight
        {
            get
            {
                return _approveOpinionRight;
            }
        }
        #endregion
    }
}
