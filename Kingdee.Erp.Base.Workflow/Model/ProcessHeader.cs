/*
 * Builds a read-only view of a process definition's header from an XML element. The constructor
 * reads attributes and child values once and stores them in private fields, and each property just
 * returns one of those fields. The duration unit and the priority have fallbacks. An optional
 * TimeEstimation child becomes a nested TimeEstimation object, which stays null when the child is
 * absent.
 */
using System;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class ProcessHeader
	{
		#region Members
        private string _desc;
        private int _priority;
        private DateTime _created;
        private string _limit;
        private DateTime _validFrom;
        private DateTime _validTo;
        private TimeEstimation _timeEstimation;
        private DurationUnit _durationUnit;
 
        private Process _process;
		#endregion

		#region Constructor and Generator
        public ProcessHeader(Process process)
        {
        }

        public ProcessHeader(Process process, XmlElement element)
        {
            _process = process;
            //duration unit
            string typeStr = element.GetAttribute("DurationUnit");
            // An unrecognised unit, compared without regard to case, falls back to Day. A missing
            // or empty attribute skips the parse entirely and leaves the field at the enum's zero
            // value.
            if (typeStr != null && typeStr.Length != 0)
            {
                try
                {
                    _durationUnit = (DurationUnit)Enum.Parse(typeof(DurationUnit), typeStr, true);
                }
                catch 
                {
                    _durationUnit = DurationUnit.Day;
                }
            }

            _desc = XmlUtils.ReadString(element, "Description");
            _created = XmlUtils.ReadDateTime(element, "Created");
            _validFrom = XmlUtils.ReadDateTime(element, "ValidFrom");
            _validTo = XmlUtils.ReadDateTime(element, "ValidTo");
            _limit = XmlUtils.ReadString(element, "Limit");
            string priString = XmlUtils.ReadString(element, "Priority");
            // A non-numeric priority makes int.Parse throw FormatException, so the whole header
            // fails to load instead of getting the default.
            if (priString != null && priString.Length != 0)
                _priority = int.Parse(priString);
            else
                _priority = Package.NormalPriority;// 默认优先级别为中

            // The cast assumes the match is an element; a missing child leaves the TimeEstimation
            // property null, so callers must check before reading Duration.
            XmlElement timeEstimationElement = (XmlElement)element.SelectSingleNode("TimeEstimation");
            if (timeEstimationElement != null)
                _timeEstimation = new TimeEstimation(timeEstimationElement);
        }
		#endregion

		#region Public Properties

        public DateTime Created
		{
			get { return _created; }
        }

        public string Description
        {
            get { return _desc; }
        }

        public int Priority
        {
            get { return _priority; }
        }

        public string Limit
        {
            get { return _limit; }
        }

        public DateTime ValidFrom
        {
            get { return _validFrom; }
        }

        public DateTime ValidTo
        {
            get { return _validTo; }
        }

        public DurationUnit DurationUnit
        {
            get { return _durationUnit; }
        }

        public TimeEstimation TimeEstimation
        {
            get { return _timeEstimation; }
        }
		#endregion
    }
}
