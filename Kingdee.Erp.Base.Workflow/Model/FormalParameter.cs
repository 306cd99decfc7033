/*
 * Builds one formal parameter from its XML element. Id, Name, RefObj and RefObjProperty are stored
 * as read, Index and Mode are converted with fallbacks, and the required DataType child is read
 * through DataTypeUtils. Application stores these objects in a table keyed by Id, so two
 * parameters with the same Id in one Application fail there. ToXml writes the fields back as
 * attributes plus Description and DataType children, and it writes the resolved Index and Mode
 * even when the source left them out. Every value is fixed at construction, and all properties are
 * read-only.
 */
using System;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    //formal parameter
    public class FormalParameter
    {
        #region field

        private string _id;

        private string _name;

        private string _desc;

        private int _index;

        private string _refObj;

        private string _refObjProperty;

        private DataType _dataType;

        /// <summary>
        /// Defaults to In when the Mode attribute is absent or empty.
        /// </summary>
        private FormalParameterMode _mode;
        #endregion

        #region constructor
        /// <summary>
        /// Reads one formal parameter; DataType is required, while Index and Mode have defaults.
        /// </summary>
        public FormalParameter( XmlElement element )
        {
            _id = element.GetAttribute( "Id" );
            _name = element.GetAttribute( "Name" );
            // XmlElement.GetAttribute returns an empty string, not null, for a missing attribute,
            // so the null checks below only ever meet empty strings.
            _refObj = element.GetAttribute( "RefObj" );
            _refObjProperty = element.GetAttribute( "RefObjProperty" );

            // Mode is read here but parsed only after DataType, so a missing DataType is reported
            // before a bad Mode.
            string mode = element.GetAttribute( "Mode" );
            
            // A missing or non-numeric Index gives 0; an out-of-range number still throws
            // OverflowException, which is not caught.
            try
            {
                string index = element.GetAttribute( "Index" );
                if( index == null || index.Length == 0 )
                {
                    _index = 0;
                }
                else
                {
                    // For example, "3" gives 3, "abc" raises FormatException and falls back to 0,
                    // and "99999999999" raises OverflowException, which escapes.
                    _index = int.Parse( index );
                }
            }
            catch( FormatException )
            {
                _index = 0;
            }

            _desc = XmlUtils.ReadString( element, "Description" );

            XmlElement xmlDataType = (XmlElement)element.SelectSingleNode( "DataType" );
            if( xmlDataType == null )
            {
                // A parameter without DataType stops parsing, naming the parameter id in the
                // message.
                throw new XpdlParseException( "DataType element is not found in FormalParameter '" + _id + "'" );
            }
            _dataType = DataTypeUtils.ReadDataType( xmlDataType );

            if( mode != null && mode.Length != 0 )
            {
                try
                {
                    // Mode is matched case-insensitively; an unknown name is rethrown as a parse
                    // error carrying the value.
                    _mode = (FormalParameterMode)Enum.Parse( typeof( FormalParameterMode ), mode, true );
                }
                catch( Exception ex )
                {
                    // For example, Mode="Sideways" gives "FormalParameterMode:Sideways. Message"
                    // followed by the inner text. Only the original exception's message is kept.
                    throw new XpdlParseException( "FormalParameterMode:" + mode + ". Message" + ex.Message );
                }
            }
            else
            {
                // Missing Mode means In.
                _mode = FormalParameterMode.In;
            }
        }
        #endregion

        #region internal method
        internal XmlElement ToXml( XmlDocument xmlDoc )
        {
            XmlElement formalParam = xmlDoc.CreateElement( "FormalParameter" );
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Id", Id ) );
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Name", Name ) );
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "RefObj", RefObj ) );
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "RefObjProperty", RefObjProperty ) );
            // Written even when the source had no Index, so a round trip turns a missing Index
            // into "0".
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Index", Index.ToString() ) );
            // Enum.ToString gives the member name, for example "In", which the constructor parses
            // back case-insensitively.
            formalParam.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Mode", Mode.ToString() ) );
            formalParam.AppendChild( XmlUtils.CreateXmlElement( xmlDoc, "Description", Description ) );
            // DataType is never null here, because the constructor throws without it.
            formalParam.AppendChild( DataTypeUtils.WriteDataType( xmlDoc, DataType ) );
            return formalParam;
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

        public int Index
        {
            get
            {
                return _index;
            }
        }

        public FormalParameterMode Mode
        {
            get
            {
                return _mode;
            }
        }

        public string RefObj
        {
            get
            {
                return _refObj;
            }
        }

        public string RefObjProperty
        {
            get
            {
                return _refObjProperty;
            }
        }

        public DataType DataType
        {
            get
            {
                return _dataType;
            }
        }
        #endregion
    }
}
