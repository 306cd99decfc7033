/*
 * Builds a transition between two activities from an XML element, reading its Id, Name, From and
 * To attributes, its description, an optional condition and extended attributes once at
 * construction. The parent passed in is either a Process or an ActivitySet. The Process,
 * FromActivity and ToActivity properties branch on that type. The activity properties look up the
 * stored ids against the parent on every read, so they reflect the parent's activities at that
 * time. CheckValid uses those lookups to report whether both ends resolve.
 */
using System.Xml;
using System.IO;
using System.Collections;
using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Transition
    {
        private string _id;

        private string _name;

        private string _desc;

        private string _fromActivityId;

        private string _toActivityId;

        /// <summary>
        /// Stays null when the element has no Condition child, so callers of Condition must check
        /// for null.
        /// </summary>
        private Condition _condition = null;

        private Hashtable  _extendedAttributes;

        /// <summary>
        /// Typed as object because it holds either a Process or an ActivitySet; any other non-null
        /// type makes the Process and activity properties throw InvalidCastException at the
        /// ActivitySet cast.
        /// </summary>
        private object _parent;

        public Transition(XmlElement element, object parent)
        {
            // GetAttribute yields an empty string, not null, when an attribute is missing.
            _id = element.GetAttribute("Id");
            _name = element.GetAttribute("Name");
            _fromActivityId = element.GetAttribute("From");
            _toActivityId = element.GetAttribute("To");
            _desc = XmlUtils.ReadString(element, "Description");

   

            XmlElement condElement = (XmlElement)element.SelectSingleNode("Condition");
            if (condElement != null)
            {
                _condition = new Condition(condElement);
            }

            // When there is no ExtendedAttributes child, the else branch stores an empty table of
            // capacity zero.
            XmlElement extElement = (XmlElement)element.SelectSingleNode("ExtendedAttributes");
            if (extElement != null)
            {
                _extendedAttributes = XmlUtils.Deserialize(extElement);
            }
            else
            {
                _extendedAttributes = new Hashtable(0);
            }

            _parent = parent;
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Description
        {
            get
            {
                return _desc;
            }
        }

        public Process Process
        {
            get
            {
                if (_parent is Process)
                {
                    return (Process)_parent;
                }
                // Any parent that is not a Process is treated as an ActivitySet, and the Process
                // is taken from it.
                return ((ActivitySet)_parent).Process;
            }
        }

        public Activity FromActivity
        {
            get
            {
                // Ids are resolved within the parent only, so a transition inside an activity set
                // finds activities of that set.
                if (_parent is Process)
                {
                    return Process.GetActivity(_fromActivityId);
                }
                return ((ActivitySet)_parent).GetActivity(_fromActivityId);
            }
        }

        public Activity ToActivity
        {
            get
            {
                if (_parent is Process)
                {
                    return Process.GetActivity(_toActivityId);
                }
                return ((ActivitySet)_parent).GetActivity(_toActivityId);
            }
        }

        /// <summary>
        /// Returns the stored table itself, so changes made by callers are seen by this transition.
        /// </summary>
        public Hashtable ExtendedAttributes
        {
            get
            {
                return _extendedAttributes;
            }
        }

        public Condition Condition
        {
            get
            {
                return _condition;
            }
        }

        /// <summary>
        /// 检查迁移的正确性
        /// </summary>
        /// <param name="infoWriter">用于写入详细的错误信息的 TextWriter</param>
        /// <returns>如果迁移正确，则为 true；否则返回 false</returns>
        public bool CheckValid(TextWriter infoWriter)
        {
            // Each endpoint lookup runs again here; the result is false as soon as either id does
            // not resolve to an activity.
            if (FromActivity == null)
            {
                return false;
            }
            if (ToActivity == null)
            {
                return false;
            }
            return true;
        }

        public static readonly string ModuleName = typeof(Transition).FullName;
    }
}
