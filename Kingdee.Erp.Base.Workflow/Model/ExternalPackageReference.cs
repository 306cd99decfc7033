/*
 * Reference to an external package read from XML: it keeps the href attribute and an optional
 * ExtendedAttributes element, which XmlUtils deserializes into a Hashtable.
 */
using System.Collections;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class ExternalPackageReference
    {
        #region fields
        private Hashtable _extendedAttributes;
        private string _href;
        #endregion

        public ExternalPackageReference( XmlElement element )
        {
            _href = element.GetAttribute( "href" );
            XmlElement extendedAttributes = (XmlElement)element.SelectSingleNode( "ExtendedAttributes" );
            // ExtendedAttributes is never null: an absent element gives an empty Hashtable, so
            // callers can look up keys without first checking the table.
            if( extendedAttributes != null )
            {
                _extendedAttributes = XmlUtils.Deserialize( extendedAttributes );
            }
            else
            {
                _extendedAttributes = new Hashtable();
            }
        }

        #region property
        public string Href
        {
            get
            {
                return _href;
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
    } 
}
