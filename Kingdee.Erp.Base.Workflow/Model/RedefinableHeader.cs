/*
 * Holds the author, version, code page, country key, publication status and responsible people of
 * a definition. These are either set one by one after the empty constructor or read in one pass
 * from an XML element. String properties hide null behind string.Empty, while the setters store
 * whatever they receive. Responsibles become Responsible objects in document order and are kept in
 * a list that callers share directly.
 */
using System;
using System.Collections;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class RedefinableHeader
    {
        #region Members
        private PublicationStatus _publicationStatus;
        private string _author;
        private string _version;
        private string _codePage;
        private string _countryKey;
        private ArrayList _responsibles;
        #endregion

        #region Constructor and Generator
        /// <summary>
        /// Starts with an empty responsibles list and null strings; the publication status stays at
        /// the enum's zero value rather than Released.
        /// </summary>
        public RedefinableHeader()
        {
            _responsibles = new ArrayList();
            _author = null;
            _version = null;
            _codePage = null;
            _countryKey = null;
        }

        public RedefinableHeader(XmlElement element)
        {
            _author = XmlUtils.ReadString(element, "Author");
            _version = XmlUtils.ReadString(element, "Version");
            _codePage = XmlUtils.ReadString(element, "Codepage");
            _countryKey = XmlUtils.ReadString(element, "Countrykey");
            //publication status
            string statusStr = element.GetAttribute("PublicationStatus");
            // Unlike the duration unit in ProcessHeader, this parse is case-sensitive and has no
            // fallback, so an unknown status throws ArgumentException; only a missing or empty
            // attribute yields Released.
            if (statusStr != null && statusStr.Length != 0)
                _publicationStatus = (PublicationStatus)Enum.Parse(typeof(PublicationStatus), statusStr);
            else
                _publicationStatus = PublicationStatus.Released;
            //responsibles
            _responsibles = new ArrayList();
            // Responsible entries are only looked for inside a Responsibles wrapper; Responsible
            // elements placed directly under the header are ignored.
            XmlElement responsiblesElement = (XmlElement)element.SelectSingleNode("Responsibles");
            if (responsiblesElement != null)
            {
                XmlNodeList respNodes = responsiblesElement.SelectNodes("Responsible");
                foreach (XmlElement respEle in respNodes)
                {
                    _responsibles.Add(new Responsible(respEle));
                }
            }
        }

        #endregion

        #region Public Properties

        public string Author
        {
            get
            {
                // The null-to-empty mapping happens on read, so assigning null through the setter
                // is allowed and later reads still give an empty string.
                if (_author == null)
                    return string.Empty;
                return _author;
            }
            set { _author = value; }
        }

        public string Version
        {
            get
            {
                if (_version == null)
                    return string.Empty;
                return _version;
            }
            set { _version = value; }
        }

        public string CodePage
        {
            get
            {
                if (_codePage == null)
                    return string.Empty;
                return _codePage;
            }
            set { _codePage = value; }
        }

        public string CountryKey
        {
            get
            {
                if (_countryKey == null)
                    return string.Empty;
                return _countryKey;
            }
            set { _countryKey = value; }
        }

        public PublicationStatus PublicationStatus
        {
            get { return _publicationStatus; }
            set { _publicationStatus = value; }
        }

        /// <summary>
        /// The list itself is returned, not a copy, so additions or removals by callers change this
        /// header.
        /// </summary>
        public ArrayList Responsibles
        {
            get { return _responsibles; }
        }
        #endregion
    }
}
