/*
 * Reads simulation data for a definition from an XML element: a cost string, an optional
 * TimeEstimation child and an instantiation mode, all exposed read-only.
 */
using System;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class SimulationInformation
	{
        #region Members
        private string _cost;
        private TimeEstimation _timeEstimation;
        private InstantiationMode _instantiationMode;
        #endregion

        #region Constructor and Generator
        public SimulationInformation(XmlElement element)
        {
            _cost = XmlUtils.ReadString(element, "Cost");

            XmlElement timeEstimationElement = (XmlElement)element.SelectSingleNode("TimeEstimation");
            // TimeEstimation stays null when the child is absent.
            if (timeEstimationElement != null)
                _timeEstimation = new TimeEstimation(timeEstimationElement);

            string instanceString = element.GetAttribute("InstantiationMode");
            // The mode parse is case-sensitive with no fallback, so an unknown value throws
            // ArgumentException; a missing attribute leaves Instantiation at the enum's zero
            // value.
            if (instanceString != null && instanceString.Length != 0)
                _instantiationMode = (InstantiationMode)Enum.Parse(typeof(InstantiationMode), instanceString);
        }
        #endregion

        #region Public Properties
        public string Cost
        {
            get { return _cost; }
        }

        public TimeEstimation TimeEstimation
        {
            get { return _timeEstimation; }
        }

        public InstantiationMode Instantiation
        {
            get { return _instantiationMode; }
        }
        #endregion
	}
}
