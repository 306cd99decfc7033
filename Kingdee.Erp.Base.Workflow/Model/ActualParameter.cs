/*
 * Holds one actual parameter read from XML: the element's text becomes Value, and its Index
 * attribute, parsed as Int32, becomes Index.
 */
using System;
using System.Xml;
namespace Kingdee.Erp.Base.Workflow.Model
{
    // parameter for application
    public class ActualParameter
    {
        #region field
        private Int32 _index;

        private string _value;
        #endregion

        #region constructor
        internal ActualParameter( XmlElement element )
        {
            _value = element.InnerText;

            string index = element.GetAttribute( "Index" );
            // For example, Index="2" gives 2. A missing attribute yields an empty string, so
            // Int32.Parse throws FormatException.
            _index = Int32.Parse( index );
        }
        #endregion

        #region property
       
        public Int32 Index
        {
            get
            {
                return _index;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }
        #endregion
    }
}
