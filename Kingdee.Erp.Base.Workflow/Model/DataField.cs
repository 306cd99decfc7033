/*
 * Reads a data field definition from XML and writes it back with ToXml. Id, Name and IsArray come
 * from attributes; Description, InitialValue and Length are read by name through
 * XmlUtils.ReadString; DataType and ExtendedAttributes come from child elements. InitialValue
 * converts the stored initial string on every read, according to the BasicType name of DataType.
 */
using System;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
using System.Collections;
using System.Globalization;
namespace Kingdee.Erp.Base.Workflow.Model
{
	public class DataField
	{
        public static readonly string ModuleName = typeof(DataField).FullName;
        #region constructor
        internal DataField( XmlElement element )
        {
            _id = element.GetAttribute( "Id" );
            _name = element.GetAttribute( "Name" );
            string isAry = element.GetAttribute( "IsArray" );
            if( isAry != null && isAry.Length != 0 )
            {
                // IsArray is true only for "true" in any case, or for "1". Any other text, such as
                // "yes", gives false, and so does an absent attribute.
                _isArray = ( isAry.ToLower( CultureInfo.CurrentCulture ) == "true" || isAry == "1" );
            }
            else
            {
                _isArray = false;
            }
            _desc = XmlUtils.ReadString( element, "Description" );
            _initialValueString = XmlUtils.ReadString( element, "InitialValue" );

            string lengthString = XmlUtils.ReadString( element, "Length" );

            // An empty or missing Length gives -1, and "50" gives 50. Text that is not a number
            // throws FormatException from int.Parse.
            if( lengthString != null && lengthString.Length != 0 )
                _length = int.Parse( lengthString );
            else
            {
                _length = -1;
            }



            XmlElement xmlDataType = (XmlElement)element.SelectSingleNode( "DataType" );

            // Without a DataType element, _datatype stays null. InitialValue then throws for any
            // non-empty initial string, because the BasicType test fails.
            if( xmlDataType != null )
                _datatype = DataTypeUtils.ReadDataType( xmlDataType );

            XmlElement extendedAttributes = (XmlElement)element.SelectSingleNode( "ExtendedAttributes" );
            if( extendedAttributes != null )
            {
                // ExtendedAttributes is never null after construction; an absent element gives an
                // empty Hashtable.
                _extendedAttributes = XmlUtils.Deserialize( extendedAttributes );
            }
            else
            {
                _extendedAttributes = new Hashtable();
            }
        }
        #endregion

        #region internal method
        /// <summary>
        /// Writes the attributes and children in a fixed order, and adds the DataType child only
        /// when it is set. A missing Length is written as "-1". IsArray is written as "True" or
        /// "False" by bool.ToString, and the constructor reads that back as true or false because
        /// it lowercases the text before comparing.
        /// </summary>
        internal XmlElement ToXml( XmlDocument xmlDoc )
        {
            XmlElement dataField = xmlDoc.CreateElement( "DataField" );
            dataField.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Id", Id ) );
            dataField.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Name", Name ) );
            dataField.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "IsArray", IsArray.ToString() ) );
            if( DataType != null )
            {
                dataField.AppendChild( DataTypeUtils.WriteDataType( xmlDoc, DataType ) );
            }
            dataField.AppendChild( XmlUtils.CreateXmlElement( xmlDoc, "InitialValue", _initialValueString ) );
            dataField.AppendChild( XmlUtils.CreateXmlElement( xmlDoc, "Length", Length.ToString() ) );
            dataField.AppendChild( XmlUtils.CreateXmlElement( xmlDoc, "Description", Description ) );
            dataField.AppendChild( XmlUtils.Serialize( xmlDoc, _extendedAttributes ) );
            return dataField;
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

        public bool IsArray
        {
            get
            {
                return _isArray;
            }
        }

        public string Description
        {
            get
            {
                return _desc;
            }
        }

        public DataType DataType
        {
            get
            {
                return _datatype;
            }
        }

        /// <summary>
        /// Returns null for a null or empty string. Otherwise it parses the string by the
        /// lowercased BasicType.Type name. For example, type "Int32" with "42" gives the int 42,
        /// and "Boolean" with "1" gives true, while any other text, such as "yes", gives false.
        /// </summary>
        public object InitialValue
        {
            get
            {
                if( _initialValueString == null || _initialValueString.Length == 0 )
                {
                    return null;
                }

                if( this.DataType is BasicType )
                {
                    BasicType bt = (BasicType)this.DataType;

                    string btName = bt.Type.ToLower( CultureInfo.CurrentCulture );


                    if( btName == "integer" || btName == "int32" || btName == "int" )
                    {
                        return int.Parse( _initialValueString );
                    }
                    else if( btName == "bool" || btName == "boolean" )
                    {
                        if( _initialValueString.ToLower() == "true" || _initialValueString.ToLower() == "1" )
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if( btName == "short" || btName == "int16" )
                    {
                        // Short and int16 values come back as a boxed int.
                        return int.Parse( _initialValueString );
                    }
                    else if( btName == "long" || btName == "int64" )
                    {
                        return Int64.Parse( _initialValueString );
                    }
                    else if( btName == "datetime" )
                    {
                        // A string of only whitespace gives DateTime.MinValue instead of being
                        // parsed.
                        if(_initialValueString == null || _initialValueString.Trim().Length==0)
                           return DateTime.MinValue;
                        else
                            return DateTime.Parse( _initialValueString );
                    }
                    else if( btName == "decimal" )
                    {
                        // The decimal, float, double and DateTime parses here use the current
                        // thread culture, so a string like "1.5" can read differently under a
                        // culture that uses comma decimals.
                        return decimal.Parse( _initialValueString );
                    }
                    else if( btName == "float" )
                    {
                        return float.Parse( _initialValueString );
                    }
                    else if( btName == "double" )
                    {
                        return double.Parse( _initialValueString );
                    }
                    else if( btName == "string" )
                    {
                        return _initialValueString;
                    }

                }


                // Reached when DataType is not a BasicType, or when its type name matches none of
                // the names above.
                throw new WfException( "TODO" );
            }

        }

        public int Length
        {
            get
            {
                return _length;
            }
        }

        public Hashtable ExtendedAttributes
        {
            get
            {
                return _extendedAttributes;
            }
        }

        #endregion



        #region private fields
        private string _id;

        private string _name = "";

        private bool _isArray;

        private string _desc;

        private string _initialValueString = null;

        private DataType _datatype;

        /// <summary>
        /// -1 means that no Length was given.
        /// </summary>
        private int _length;

        private Hashtable _extendedAttributes;

        #endregion
    }
}
