/*
 * Parses an XML Application element into an id, a name, a description, an optional external
 * reference, a table of formal parameters keyed by id, and a table of extended attributes. ToXml
 * writes the same shape back out. Url, Operate, BOName, ApplicationType and MethodName are not
 * stored fields: each is looked up in the extended attributes table and cast to string when read.
 * CheckValid relies on that table as well, reporting an application whose Operate entry is missing
 * or empty. The two Hashtable properties return the live tables, so a caller's changes to them
 * show up in later ToXml output.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    /// <summary>
    /// Application definition; several properties are read from the extended attributes table
    /// rather than from XML attributes.
    /// </summary>
    public class Application
    {
        #region fields
        private string _id;
        private string _name;
        private string _desc;
        /// <summary>
        /// Stays null when the element has no ExternalReference child, and ToXml then leaves that
        /// element out.
        /// </summary>
        private ExternalReference _externalReference;

        /// <summary>
        /// Maps each FormalParameter.Id to its FormalParameter. Hashtable enumeration order is not
        /// insertion order, so ToXml may write the parameters in a different order from the source.
        /// </summary>
        private Hashtable _formalParams;
        /// <summary>
        /// Never null once the constructor finishes, whether or not the source had an
        /// ExtendedAttributes element.
        /// </summary>
        private Hashtable _extendedAttributes;
        #endregion

        #region constructors
        internal Application( XmlElement element )
        {
            _id = element.GetAttribute( "Id" );
            _name = element.GetAttribute( "Name" );

            _desc = XmlUtils.ReadString( element, "Description" );

            // The relative name matches only direct children, and only the first match is used.
            XmlElement extRef = (XmlElement)element.SelectSingleNode( "ExternalReference" );
            if( extRef != null )
            {
                _externalReference = new ExternalReference( extRef );
            }

            // Created even when there is no FormalParameters element, so the FormalParameters
            // property is never null.
            _formalParams = new Hashtable();

            XmlElement fmlParams = (XmlElement)element.SelectSingleNode( "FormalParameters" );
            if( fmlParams != null )
            {
                XmlNodeList list = fmlParams.SelectNodes( "FormalParameter" );
                // A FormalParameter with no DataType child throws XpdlParseException here, which
                // aborts the whole Application.
                foreach( XmlElement xmlParam in list )
                {
                    FormalParameter formalparam = new FormalParameter( xmlParam );
                    // Duplicate FormalParameter ids make Hashtable.Add throw and abort
                    // construction.
                    _formalParams.Add( formalparam.Id, formalparam );
                }
            }

            XmlElement extendedAttributes = (XmlElement)element.SelectSingleNode( "ExtendedAttributes" );
            if( extendedAttributes != null )
            {
                _extendedAttributes = XmlUtils.Deserialize( extendedAttributes );
            }
            else
            {
                // An empty table keeps the property getters below free of null checks on the table
                // itself.
                _extendedAttributes = new Hashtable();
            }
        }
        #endregion

        #region internal method
        internal XmlElement ToXml( XmlDocument xmlDoc)
        {
            XmlElement application = xmlDoc.CreateElement( "Application" );
            application.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Id", Id ) );
            application.Attributes.Append( XmlUtils.CreateXmlAttribute( xmlDoc, "Name", Name ) );
            // Written unconditionally, even when the source had no Description.
            application.AppendChild( XmlUtils.CreateXmlElement( xmlDoc, "Description", Description ) );
            if( ExternalReference != null )
            {
                application.AppendChild( ExternalReference.ToXml( xmlDoc ) );
            }

            // Always emitted, even when empty, so a round trip adds an empty FormalParameters
            // element where the input had none.
            XmlElement fmlParams = xmlDoc.CreateElement( "FormalParameters" );
            foreach( FormalParameter formalparam in _formalParams.Values )
            {
                fmlParams.AppendChild( formalparam.ToXml( xmlDoc ) );
            }
            application.AppendChild( fmlParams );
            // Always written, including for the empty table the constructor creates when
            // ExtendedAttributes was absent.
            application.AppendChild( XmlUtils.Serialize( xmlDoc, _extendedAttributes ) );
            return application;
        }
        #endregion

        #region properties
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

        public string Url
        {
            get
            {
                // Returns null when no Url attribute exists; Operate and MethodName return an
                // empty string instead.
                return (string)_extendedAttributes["Url"];
            }
        }

        public string Operate
        {
            get
            {
                // The string cast throws InvalidCastException if the table holds a non-string
                // value under this key. The same applies to the other attribute-backed properties.
                object obj = _extendedAttributes["Operate"];
                if( obj != null )
                {
                    return (string)obj;
                }
                return string.Empty;
            }
        }

        public string BOName
        {
            get
            {
                // Returns null when BusinessObjectName is absent, as Url does, unlike Operate and
                // MethodName.
                return (string)_extendedAttributes["BusinessObjectName"];
            }
        }

        public string ApplicationType
        {
            get
            {
                object obj = _extendedAttributes["Type"];
                if( obj != null )
                {
                    return (string)obj;
                }
                // Missing Type falls back to "BOSTOOL".
                return "BOSTOOL";
            }
        }

        public string MethodName
        {
            get
            {
                object obj = _extendedAttributes["MethodName"];
                if( obj != null )
                {
                    return (string)obj;
                }
                return string.Empty;
            }
        }

        public ExternalReference ExternalReference
        {
            get
            {
                return _externalReference;
            }
        }
        public Hashtable FormalParameters
        {
            get
            {
                return _formalParams;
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

        #region method
        /// <summary>
        /// Reports a problem when Operate is empty; since Operate never returns null, that means a
        /// missing attribute or an empty value. Returns false instead of throwing so other checks
        /// can continue.
        /// </summary>
        public bool CheckValid( TextWriter infoWriter )
        {
            bool isValid=true;

            if( Operate == null || Operate.Length == 0 )
            {
                // The message starts on a new line and ends with the application id, for example
                // "... (App1)", so the faulty entry can be found.
                infoWriter.WriteLine( "\n " + LocalUtils.FormatResourceString( "application's operate can not be null." ) + " (" + _id + ")" );
                isValid = false;
            }


            return isValid;
        }

        #endregion
    }
}
