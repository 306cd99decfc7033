/*
 * Parses three integer timings (duration, working time and waiting time) from child values of an
 * XML element, treating each missing or empty one as 0. No unit is stored here; ProcessHeader
 * carries a DurationUnit beside its TimeEstimation.
 */
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class TimeEstimation
	{
		#region Members
        private int _duration;
        private int _workingTime;
        private int _waitingTime;
		#endregion

		#region Constructor and Generator
        public TimeEstimation(XmlElement element)
        {
            string str = XmlUtils.ReadString(element, "Duration");
            // A non-numeric value makes int.Parse throw FormatException and aborts the whole
            // object; for example, a WorkingTime of "2.5" fails rather than rounding.
            if (str != null && str.Length != 0)
                _duration = int.Parse(str);
            else
                _duration = 0;

            str = XmlUtils.ReadString(element, "WorkingTime");
            if (str != null && str.Length != 0)
                _workingTime = int.Parse(str);
            else
                _workingTime = 0;

            str = XmlUtils.ReadString(element, "WaitingTime");
            if (str != null && str.Length != 0)
                _waitingTime = int.Parse(str);
            else
                _waitingTime = 0;
        }
		#endregion

		#region Public Properties
        public int WorkingTime
        {
            get { return _workingTime; }
        }

        public int WaitingTime
        {
            get { return _waitingTime; }
        }

        public int Duration
        {
            get { return _duration; }
        }
		#endregion
    }
}
