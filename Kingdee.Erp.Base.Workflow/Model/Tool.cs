/*
 * Describes a tool invoked by an activity, read from an XML element: its id, type, description,
 * actual parameters and extended attributes. Parameters are stored under their Index converted
 * back from an integer, and extended attributes come from XmlUtils.Deserialize. For
 * Application-type tools, the Application property resolves the id through the owning activity's
 * process. BusinessObjectInstId reads one extended attribute.
 */
using System;
using System.Collections;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Tool
    {
        #region Members
        private string _id;	//application id  
        private ToolType _type;
        private string _desc;
        private Hashtable _actualParams;
        private Hashtable _extendedAttributes;
        private Activity _activity;
        #endregion

        #region Constructor and Generator

        public Tool(Activity activity, XmlElement element)
        {
            _activity = activity;
            _id = element.GetAttribute("Id");
            string typeStr = element.GetAttribute("Type");
            // Type matching ignores case. Unlike ProcessHeader's duration unit, an unknown value
            // is not replaced but reported as a WfException naming the text. A missing attribute
            // means Application.
            if (typeStr != null && typeStr.Length != 0)
            {
                try
                {
                    _type = (ToolType)Enum.Parse(typeof(ToolType), typeStr, true);
                }
                catch
                {
                    throw new WfException("cannot parse '" + typeStr + "' to EnumType 'ToolType'");
                }
            }
            else
                _type = ToolType.Application;

            _desc = XmlUtils.ReadString(element, "Description");

            _actualParams = new Hashtable();
            XmlElement actualParamsElement = (XmlElement)element.SelectSingleNode("ActualParameters");
            if (actualParamsElement != null)
            {
                XmlNodeList actualParamList = actualParamsElement.SelectNodes("ActualParameter");
                // Every Index must parse as an integer, or int.Parse throws FormatException before
                // any parameter is added.
                int[] indexes = new int[actualParamList.Count];
                for (int i = 0; i < actualParamList.Count; i++)
                {
                    indexes[i] = int.Parse(((XmlElement)actualParamList[i]).GetAttribute("Index"));
                }
                Array.Sort(indexes);
                // Each sorted index is matched back to the first element with that value by
                // rescanning the unsorted list. Keys go through int.ToString, so Index "03" is
                // stored as "3". Two elements with equal indexes match the same first element
                // twice, and the second Add throws ArgumentException.
                for (int i = 0; i < indexes.Length; i++)
                {
                    for (int j = 0; j < actualParamList.Count; j++)
                    {
                        if (indexes[i] == int.Parse(((XmlElement)actualParamList[j]).GetAttribute("Index")))
                        {
                            _actualParams.Add(indexes[i].ToString(), new ActualParameter((XmlElement)actualParamList[j]));
                            break;
                        }
                    }
                }
            }
            XmlElement extendedAttributes = (XmlElement)element.SelectSingleNode("ExtendedAttributes");
            if (extendedAttributes != null)
                _extendedAttributes = XmlUtils.Deserialize(extendedAttributes);
            else
                _extendedAttributes = new Hashtable();
        }
        #endregion

        #region Public Properties
        public string Id
        {
            get { return _id; }
        }

        public string Description
        {
            get { return _desc; }
        }

        public ToolType Type
        {
            get { return _type; }
        }

        public Hashtable ActualParameters
        {
            get { return _actualParams; }
        }

        public Hashtable ExtendedAttributes
        {
            // Hashtable.Clone is shallow: callers get their own table, so adding keys does not
            // affect the tool, but the values are shared.
            get { return (Hashtable)_extendedAttributes.Clone(); }
        }

        public Application Application
        {
            get
            {
                if (this.Type == ToolType.Application)
                    return _activity.Process.GetApplication(_id);
                return null;
            }
        }

        /// <summary>
        /// 关联的业务对象ID
        /// </summary>
        public string BusinessObjectInstId
        {
            get
            {
                //取自定义扩展属性赋值
                if (_extendedAttributes["BusinessObjectID"] != null)
                    return _extendedAttributes["BusinessObjectID"].ToString();
                return string.Empty;
            }
        }
        #endregion
    }
}
