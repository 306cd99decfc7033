/*
 * Immutable holder pairing an activity definition id with an activity instance id and a Hashtable
 * of assignments, all set once through the constructor and exposed read-only.
 */
using System.Collections;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class AcitivityInstanceInfor
    {
        #region field
        private System.Collections.Hashtable _assignment;

        private string _activityDefId;

        private string _activityInstId;
        #endregion

        #region constructor
        public AcitivityInstanceInfor(string activityDefId, string activityInstId, System.Collections.Hashtable assignment)
        {
            _activityDefId = activityDefId;
            _activityInstId = activityInstId;
            // Only the reference to the caller's Hashtable is kept, so later changes the caller
            // makes to that table show through Assignment.
            _assignment = assignment;
        }
        #endregion

        #region property
        public string ActivityDefId
        {
            get
            {
                return _activityDefId;
            }
        }

        public string ActivityInstId
        {
            get
            {
                return _activityInstId;
            }
        }

        public System.Collections.Hashtable Assignment
        {
            get
            {
                return _assignment;
            }
        }
        #endregion
    }
}
