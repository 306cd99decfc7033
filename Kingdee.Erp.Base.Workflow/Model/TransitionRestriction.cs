/*
 * Reads join and split types from optional Join and Split children of an XML element. Each Type
 * attribute is parsed into its enum ignoring case, and Xor is used when the child is absent.
 */
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class TransitionRestriction
    {

        private JoinType _join;

        private SplitType _split;

        public TransitionRestriction(XmlElement element)
        {
            XmlElement joinElement = (XmlElement)element.SelectSingleNode("Join");
            string joinValue = null;
            string splitValue = null;
            if (joinElement != null)
            {
                joinValue = joinElement.GetAttribute("Type");
                // Enum.Parse throws when Type is missing (an empty string) or names no member. For
                // example, "and" parses to JoinType.And, but "Manor" is valid only for SplitType.
                _join = (JoinType)Enum.Parse(typeof(JoinType), joinValue, true);
            }
            else
            {
                _join = JoinType.Xor;
            }

            XmlElement splitElement = (XmlElement)element.SelectSingleNode("Split");
            if (splitElement != null)
            {
                splitValue = splitElement.GetAttribute("Type");
                _split = (SplitType)Enum.Parse(typeof(SplitType), splitValue, true);
            }
            else
            {
                _split = SplitType.Xor;
            }
        }

        public JoinType Join
        {
            get
            {
                return _join;
            }
        }

        public SplitType Split
        {
            get
            {
                return _split;
            }
        }

        public static readonly string ModuleName = typeof(TransitionRestriction).FullName;
    }
}
