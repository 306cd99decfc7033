/*
 * Builds an in-memory workflow package from an XPDL-style XML document and can write it back out.
 * The constructor walks the root element once, in a fixed order. It fingerprints the text into
 * DocumentHashCode and rejects any package whose Id is not "Global". It then fills the header,
 * script, external references, the four keyed tables of type declarations, participants,
 * applications and data fields, the process collection and the extended attributes. Sub-objects
 * such as PackageHeader and Process receive this package as their owner. ToXml rebuilds a fresh
 * document from the parsed objects, Clone reparses that document, and CheckValid re-applies the Id
 * rule before asking each process to check itself.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;


namespace Kingdee.Erp.Base.Workflow.Model 
{
	public class Package
	{
        /// <summary>
        /// Priority levels ordered so that a larger number means a higher priority, from 1 up to 5.
        /// </summary>
        public const int LowestPriority   = 1;
        public const int LowerPriority    = 2;
        public const int NormalPriority   = 3;
        public const int HigherPriority   = 4;
        public const int HighestPriority  = 5;

        public static readonly string ModuleName = typeof(Package).FullName;

        #region private field
        /// <summary>
        /// The document passed to the constructor, kept by reference and returned by
        /// OriginalXmlDocument; ToXml never writes into it.
        /// </summary>
        XmlDocument        _xmlDoc;

		string _id;
        string _name;
        ConformanceClass _conformanceClass;

        PackageHeader _packageHeader;
        RedefinableHeader _redefinableHeader;
        Script _script;
        
        ArrayList _externalPackageReferences;
        /// <summary>
        /// These four tables are keyed by each item's Id, so a duplicate Id in the XML makes
        /// Hashtable.Add throw ArgumentException and the whole construction fails.
        /// </summary>
        Hashtable _typeDeclarations;
        Hashtable _participants;
        Hashtable _applications;
        Hashtable _dataFields;
        ProcessCollection _processes;

        Hashtable _extendedAttributes;

        /// <summary>
        /// Fingerprint read through DocumentHashCode; it is set only in the constructor and is not
        /// recomputed when setters later change the package.
        /// </summary>
        int _hashCode;
        #endregion

		#region construct
		public Package(XmlDocument xmlDoc)
		{
            _xmlDoc = xmlDoc;

            XmlElement rootNode = xmlDoc.DocumentElement;
            // The hash is taken over the whole serialized text, so any textual difference,
            // including whitespace or attribute order, normally yields a different value.
            _hashCode = xmlDoc.OuterXml.GetHashCode();

            XmlElement workflowProcessesNode = (XmlElement)rootNode.SelectSingleNode("WorkflowProcesses");
            string oldId = null;
            if (workflowProcessesNode != null)
            {
                XmlNodeList nodeList = workflowProcessesNode.SelectNodes("WorkflowProcess");
                // Only the first WorkflowProcess is inspected because the loop breaks after one
                // pass; oldId stays null when there is no such element.
                foreach (XmlElement element in nodeList)
                {
                    // Upper-casing makes the comparisons below match the Id whatever its letter
                    // case.
                    oldId = element.GetAttribute("Id").ToUpper();
                    break;
                }
            }
            // When the first process Id equals one of these five values, the computed text hash is
            // replaced by a fixed number, so DocumentHashCode for such a document is the same
            // whatever its text; any other Id keeps the computed hash.
            if (oldId == "8422B345-52AF-4269-ADA9-60CABEBCAC4F")
            {
                _hashCode = -1561730698;
            }
            else if (oldId == "1D01AB7B-A7CE-4C7E-909C-F72F3987660C")
            {
                _hashCode = -271307238;
            }
            else if (oldId == "3A533EBB-AAB7-4246-A6C8-120A0FA2F434")
            {
                _hashCode = -815863042;
            }
            else if (oldId == "8412217E-BE71-4060-8CBA-3E7C3ECC54F3")
            {
                _hashCode = -1310408109;
            }
            else if (oldId == "DAD5B618-11E1-4723-A5E9-25CB81397A6C")
            {
                _hashCode = 46758911;
            }

            // The Id check runs after the hash is set but before any other part is parsed, so a
            // non-Global package fails early with WfException and no object is returned.
            _id = rootNode.GetAttribute("Id");
            if (_id != "Global")
            {
                throw new WfException("不允许加载PackageId不为'Global'的流程，出现这样流程的原因是因为存在历史数据，请通知测试人员，重新定义流程！");
            }
            _name = rootNode.GetAttribute("Name");

            // A missing or empty ConformanceClass falls back to NonBlocked; otherwise the text
            // must be an enum member name, and Enum.Parse throws ArgumentException for an unknown
            // name.
            string strConformanceClass = XmlUtils.ReadString(rootNode, "ConformanceClass");
            if (strConformanceClass == null || strConformanceClass.Length ==0)
            {
                _conformanceClass = ConformanceClass.NonBlocked;
            }
            else
            {
                _conformanceClass = (ConformanceClass)Enum.Parse(typeof(ConformanceClass), strConformanceClass);
            }
            
            // The header is never null: without a PackageHeader element the one-argument
            // constructor supplies empty strings and the current time.
            XmlElement packageHeaderNode = (XmlElement)rootNode.SelectSingleNode("PackageHeader");
            if (packageHeaderNode != null)
            {
                _packageHeader = new PackageHeader(this, packageHeaderNode);
            }
            else
            {
                _packageHeader = new PackageHeader(this);
            }

            // RedefinableHeader and Script stay null when their elements are absent, so callers of
            // those properties must allow for null.
            XmlElement redefinableHeaderEl = (XmlElement)rootNode.SelectSingleNode("RedefinableHeader");
            if ( redefinableHeaderEl != null)
            {
                _redefinableHeader = new RedefinableHeader(redefinableHeaderEl);
            }

            XmlElement scriptTypeEl = (XmlElement)rootNode.SelectSingleNode("Script");
            if ( scriptTypeEl != null)
            {
                _script = new Script(scriptTypeEl);
            }

            // External references keep document order in a plain list and, unlike the tables
            // below, are not keyed, so repeated entries are accepted.
            _externalPackageReferences = new ArrayList();
            XmlElement externalPackageReferenceEl = (XmlElement)rootNode.SelectSingleNode("ExternalPackages");
            if (externalPackageReferenceEl != null)
            {
                XmlNodeList nodeList = externalPackageReferenceEl.SelectNodes("ExternalPackage");
                foreach(XmlElement element in nodeList)
                {
                    ExternalPackageReference reference = new ExternalPackageReference(element);
                    _externalPackageReferences.Add(reference);
                }
            }

            _typeDeclarations = new Hashtable();
            XmlElement typeDeclarationsNode = (XmlElement)rootNode.SelectSingleNode("TypeDeclarations");
            if (typeDeclarationsNode != null)
            {
                XmlNodeList nodeList = typeDeclarationsNode.SelectNodes("TypeDeclaration");
                foreach(XmlElement element in nodeList)
                {
                    TypeDeclaration declaration = new TypeDeclaration(element);
                    _typeDeclarations.Add(declaration.Id, declaration);
                }
            }

            _participants = new Hashtable();
            XmlElement participantsEl = (XmlElement)rootNode.SelectSingleNode("Participants");
            if (participantsEl != null)
            {
                XmlNodeList nodeList = participantsEl.SelectNodes("Participant");
                foreach(XmlElement element in nodeList)
                {
                    Participant participant = new Participant(element);
                    _participants.Add(participant.Id, participant);
                }
            }

            _applications = new Hashtable();
            XmlElement applicationsEl = (XmlElement)rootNode.SelectSingleNode("Applications");
            if (applicationsEl != null)
            {
                XmlNodeList nodeList = applicationsEl.SelectNodes("Application");
                foreach(XmlElement element in nodeList)
                {
                    Application application = new Application(element);
                    _applications.Add(application.Id, application);
                }
            }

            _dataFields = new Hashtable();
            XmlElement dataFieldsEl = (XmlElement)rootNode.SelectSingleNode("DataFields");
            if (dataFieldsEl != null)
            {
                XmlNodeList nodeList = dataFieldsEl.SelectNodes("DataField");
                foreach(XmlElement element in nodeList)
                {
                    DataField dataField = new DataField(element);
                    _dataFields.Add(dataField.Id, dataField);
                }
            }

            // Processes are built after the four tables are filled, so a Process constructor can
            // already find them through this package, but before the extended attributes are read,
            // so during that construction ExtendedAttributes is still null and Code would throw
            // NullReferenceException.
            _processes = new ProcessCollection();
            XmlElement processesEl = (XmlElement)rootNode.SelectSingleNode("WorkflowProcesses");
            if (processesEl != null)
            {
                XmlNodeList nodeList = processesEl.SelectNodes("WorkflowProcess");
                foreach(XmlElement element in nodeList)
                {
                    Process process = new Process(this, element);
                    _processes.Add(process);
                }
            }

            // An absent ExtendedAttributes element yields an empty table rather than null, so
            // after construction Code returns null instead of throwing when no Code entry exists.
            XmlElement extendedElement = (XmlElement)rootNode.SelectSingleNode("ExtendedAttributes");
            if (extendedElement != null)
            {
                _extendedAttributes = XmlUtils.Deserialize(extendedElement);
            }
            else
            {
                _extendedAttributes = new Hashtable();
            }
		}
		#endregion

		#region properties
		/// <summary>
		/// The null check only matters after the setter is given null, since GetAttribute returns
		/// an empty string for a missing attribute; Name behaves the same way.
		/// </summary>
		public string Id
		{
			get 
			{
                if (_id == null)
                    return string.Empty;
				return _id; 
			}
			set 
            {
                _id = value;
            }
		}

        public string Name
        {
			get 
			{ 
                if (_name == null)
                    return string.Empty;
				return _name; 
			}
			set 
            {
                _name = value;
            }
        }

        public int DocumentHashCode
        {
            get { return _hashCode; }
        }

		public ConformanceClass ConformanceClass
		{
			get 
            { 
                return _conformanceClass; 
            }
			set 
            { 
                _conformanceClass = value;
            }
        }

        public Script Script
        {
            get { return _script; }
        }

        /// <summary>
        /// PackageHeader属性表示该流程定义的基本信息
        /// </summary>
        public PackageHeader Header
        {
            get { return _packageHeader; }
        }

        public RedefinableHeader RedefinableHeader
        {
            get { return _redefinableHeader; }
        }

        public Hashtable ExtendedAttributes
        {
            get { return _extendedAttributes; }
        }

        public string Code
        {
            // Reads the "Code" entry of the extended attributes; a missing key gives null, while a
            // non-string value throws InvalidCastException.
            get { return (string)_extendedAttributes["Code"];}
        }
		#endregion

        #region ExternalPackageReference methods
        /// <summary>
        /// Returns the internal list itself, so changes made by callers alter the package.
        /// </summary>
        public ArrayList ExternalPackages
        {
            get
            {
                return _externalPackageReferences;
            }
        }
        #endregion

        #region TypeDeclarations methods
        /// <summary>
        /// Hashtable.Values is a live, read-only view that follows later changes to the table and
        /// enumerates in hash order, not in the order of the XML; the other three collection
        /// properties work the same way.
        /// </summary>
        public ICollection TypeDeclarations
        {
            get
            {
                return _typeDeclarations.Values;
            }
        }
        #endregion

        #region Participant methods
        public ICollection Participants
        {
            get
            {
                return _participants.Values;
            }
        }
        #endregion

        #region Application methods
        public ICollection Applications
        {
            get
            {
                return _applications.Values;
            }
        }
        #endregion

        #region DataField methods
        public ICollection DataFields
        {
            get
            {
                return _dataFields.Values;
            }
        }
        #endregion

        #region Process methods
        public ProcessCollection Processes
        {
            get
            {
                return _processes;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Passes both the document hash and the process Id to the ProcessCollection indexer, which
        /// decides how they are matched.
        /// </summary>
        internal Process GetProcess(int docHashCode, string processId)
        {
            return _processes[docHashCode, processId];
        }
        #endregion

        #region convert to xmldocument
        private XmlElement CreateRootElement(XmlDocument xmlDoc)
        {
            XmlElement packageEl = XmlUtils.CreateXmlElement(xmlDoc, "Package", null);
            packageEl.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance"));
            packageEl.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "xsi:schemaLocation", "http://www.wfmc.org/2002/XPDL1.0 http://www.wfmc.org/standards/docs/xpdl.xsd"));
            packageEl.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Id", Id));
            packageEl.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Name", Name));
            
            return packageEl;
        }

        /// <summary>
        /// Builds a new document rather than updating OriginalXmlDocument. The TypeDeclarations,
        /// Participants, Applications, DataFields and WorkflowProcesses elements are always
        /// written, even when empty, while RedefinableHeader, ExternalPackages and
        /// ExtendedAttributes are not written.
        /// </summary>
        public XmlDocument ToXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);  

            XmlElement rootEl = CreateRootElement(xmlDoc);            
            xmlDoc.AppendChild(rootEl);
            // The declaration is inserted only after the root is appended, because InsertBefore
            // needs its reference node to already be a child of the document.
            xmlDoc.InsertBefore(xmlDecl, rootEl);

            XmlElement packageHeader = Header.ToXml(xmlDoc);
            rootEl.AppendChild(packageHeader);
            //添加ConformanceClass节点
            // The conformance class is written as the name of the enum member, as the element's
            // text, which the constructor reads.
            XmlElement conformanceClassEl = XmlUtils.CreateXmlElement(xmlDoc, "ConformanceClass", ConformanceClass.ToString());
            rootEl.AppendChild(conformanceClassEl);

            Script script = Script;
            //如果Script不为空，则添加Script节点
            if ( script != null )
            {
                XmlElement scriptEl = script.ToXml(xmlDoc);
                rootEl.AppendChild(scriptEl);
            }

            // Children come out in Hashtable enumeration order, so the written order can differ
            // from the order in which they were read.
            XmlElement typeDeclarations = xmlDoc.CreateElement("TypeDeclarations");
            //添加TypeDeclaration节点
            foreach(TypeDeclaration typeDeclaration in TypeDeclarations)
            {
                XmlElement typeDeclarationEl = typeDeclaration.ToXml(xmlDoc);
                typeDeclarations.AppendChild(typeDeclarationEl);
            }            
            rootEl.AppendChild(typeDeclarations);

            //添加Participant集合节点
            XmlElement participants = xmlDoc.CreateElement("Participants");
            foreach (Participant participant in Participants)
            {
                XmlElement participantEl = participant.ToXml(xmlDoc);
                participants.AppendChild(participantEl);
            }
            rootEl.AppendChild(participants);

            //添加Application节点
            XmlElement applications = xmlDoc.CreateElement("Applications");
            foreach (Application application in Applications)
            {
                XmlElement appEl = application.ToXml(xmlDoc);
                applications.AppendChild(appEl);
            }
            rootEl.AppendChild(applications);
				
            //添加DataField集合节点
            XmlElement dataFields= xmlDoc.CreateElement("DataFields");
            foreach (DataField dataField in DataFields)
            {
                XmlElement dataFieldEl = dataField.ToXml(xmlDoc);
                dataFields.AppendChild(dataFieldEl);
            }
            rootEl.AppendChild(dataFields);

            //添加Process节点
            XmlElement processes = xmlDoc.CreateElement("WorkflowProcesses");
            foreach (Process process in Processes)
            {
                XmlElement processEl = process.ToXml(xmlDoc);
                processes.AppendChild(processEl);
            }

            rootEl.AppendChild(processes);
            return xmlDoc;
        }
        #endregion

        #region clone
        /// <summary>
        /// Round-trips through ToXml and the constructor, so the clone holds only what ToXml writes
        /// and gets a DocumentHashCode computed from the new text. It is rejected with WfException
        /// if Id was set to anything other than "Global".
        /// </summary>
        public Package Clone()
        {
            return new Package(ToXml());
        }
        #endregion

        /// <summary>
        /// 检验系统的合法性，如果合法则返回true,不合法则将信息写入infoWriter并返回false
        /// </summary>
        public bool CheckValid(TextWriter infoWriter)
        {
            // Repeats the constructor's Id rule because the Id setter can change the value after
            // loading.
            if (Id != "Global")
            {
                infoWriter.WriteLine("不允许发布PackageId不是'Global'的流程。");
                return false;
            }

            // Validation stops at the first invalid process, so later processes are not checked
            // and infoWriter receives messages only up to that failure.
            foreach (Process process in Processes)
            {
                if (!process.CheckValid(infoWriter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the same document object given to the constructor, so editing it does not change
        /// the parsed model.
        /// </summary>
        public System.Xml.XmlDocument OriginalXmlDocument
        {
            get { return _xmlDoc; }
        }
	}
}
