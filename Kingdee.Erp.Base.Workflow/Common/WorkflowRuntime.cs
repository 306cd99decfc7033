using System.Globalization;

namespace Kingdee.Erp.Base.Workflow.Common
{
    /// <summary>
    /// Settings the workflow model reads at run time.
    /// </summary>
    public class WorkflowRuntime
    {
        private static DbSetting _dbSetting = new DbSetting();

        private WorkflowRuntime() {}

        /// <summary>
        /// Never null.
        /// </summary>
        public static DbSetting DbSetting
        {
            get { return _dbSetting; }
        }
    }

    /// <summary>
    /// CultureInfo stays null unless set; messages then follow the thread's UI culture.
    /// </summary>
    public class DbSetting
    {
        private CultureInfo _cultureInfo;

        public CultureInfo CultureInfo
        {
            get { return _cultureInfo; }
            set { _cultureInfo = value; }
        }
    }
}
