/*
 * Builds an in-memory process definition from one XML element, keyed by id in each section: formal
 * parameters, participants, data fields, applications, activity sets, activities, transitions,
 * extended attributes and activity relations. Child objects are given this process while later
 * sections and the package are still unassigned. Properties then answer questions from the parsed
 * data. The start activity comes from an extended attribute, the end activity from scanning the
 * activities, and the auto-create settings are parsed leniently with defaults. CheckValid walks
 * the parsed graph and reports the first failure to a TextWriter, while ToXml re-imports the
 * source element, so changes made through the returned tables are never written back.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
    /// <summary>
    /// In-memory model of one process definition, built once from its XML element; all collections
    /// are filled in the constructor and only read afterwards.
    /// </summary>
    public class Process
    {
        #region Members
        /// <summary>
        /// Comes from the Id attribute, or is a fresh GUID string for a process built without XML.
        /// </summary>
        private string _id;

        private string _name;
        private AccessLevel _accessLevel;
        private ProcessHeader _processHeader;
        private RedefinableHeader _redefinableHeader;
        /// <summary>
        /// A SortedList keyed by parameter id, so FormalParameters enumerates in id order rather
        /// than document order.
        /// </summary>
        private SortedList _formalParams;
        /// <summary>
        /// This table and the ones below are keyed by each child's Id; the enumeration order of
        /// their Values is unspecified, which matters for EndActivity and GetActivityByName.
        /// </summary>
        private Hashtable _dataFields;
        private Hashtable _participants;
        private Hashtable _applications;
        private Hashtable _activitySets;
        private Hashtable _activities;
        private Hashtable _transitions;
        /// <summary>
        /// A name-to-value table whose entries the typed properties below cast to string.
        /// </summary>
        private Hashtable _extendedAttributes;
        private Hashtable _activityExtendedRelation;
        private Package _package;
        /// <summary>
        /// Null for a process built by the first constructor, so XmlElement and ToXml throw for it.
        /// </summary>
        private XmlElement _xmlElement;
        #endregion

        #region Constructor and Generator
        /// <summary>
        /// Gives an empty process with a new id, Public access and a header whose fields are left
        /// at their defaults; no source element is kept.
        /// </summary>
        internal Process(Package package)
        {
            // Guid.ToString() gives the hyphenated 36-character form.
            _id = Guid.NewGuid().ToString();
            _name = String.Empty;
            _accessLevel = AccessLevel.Public;
            _processHeader = new ProcessHeader(this);
            _redefinableHeader = new RedefinableHeader();
            _formalParams = new SortedList();
            _dataFields = new Hashtable();
            _participants = new Hashtable();
            _applications = new Hashtable();
            _activitySets = new Hashtable();
            _activities = new Hashtable();
            _transitions = new Hashtable();
            _extendedAttributes = new Hashtable();
            _activityExtendedRelation = new Hashtable();
            _package = package;
        }

        /// <summary>
        /// Sections are read in a fixed order: activities need activity sets, and transitions are
        /// built after all activities exist.
        /// </summary>
        internal Process(Package package, XmlElement element)
        {
            // GetAttribute returns an empty string for an absent attribute, so Id and Name are ""
            // rather than null.
            _id = element.GetAttribute("Id");
            _name = element.GetAttribute("Name");

            //set XmlElement
            _xmlElement = element;

            //access level
            string typeStr = XmlUtils.ReadString(element, "AccessLevel");
            // An empty or absent AccessLevel means Public; any other unknown text makes Enum.Parse
            // throw.
            if (typeStr != null && typeStr.Length != 0)
                _accessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), typeStr);
            else
                _accessLevel = AccessLevel.Public;

            //process header
            XmlElement processHeaderElement = (XmlElement)element.SelectSingleNode("ProcessHeader");
            // Without a ProcessHeader child the header keeps default values and no link to this
            // process.
            if (processHeaderElement != null)
                _processHeader = new ProcessHeader(this, processHeaderElement);
            else
                _processHeader = new ProcessHeader(this);

            //redefinable header
            XmlElement redefinableHeaderElement = (XmlElement)element.SelectSingleNode("RedefinableHeader");
            if (redefinableHeaderElement != null)
                _redefinableHeader = new RedefinableHeader(redefinableHeaderElement);
            else
                _redefinableHeader = new RedefinableHeader();

            //formal parameters
            _formalParams = new SortedList();
            // A bare name in SelectSingleNode matches only a direct child element, so nested
            // sections elsewhere are ignored.
            XmlElement formalParamsElement = (XmlElement)element.SelectSingleNode("FormalParameters");
            FormalParameter fp;

            // A missing FormalParameters element leaves an empty list rather than null, as with
            // every collection here.
            if (formalParamsElement != null)
            {
                XmlNodeList formalParamList = formalParamsElement.SelectNodes("FormalParameter");
                foreach (XmlElement formalParamEle in formalParamList)
                {
                    fp = new FormalParameter(formalParamEle);
                    // Duplicate formal parameter ids raise a parse error with the id in the
                    // message; other sections rely on Hashtable.Add throwing on a duplicate key
                    // instead.
                    if (_formalParams.ContainsKey(fp.Id) == true)
                    {
                        // The localized prefix is concatenated with the raw id, and the exception
                        // aborts the whole constructor.
                        throw (new XpdlParseException(LocalUtils.FormatResourceString("FormalParameter id duplicated eror. formalparameter id is :") + fp.Id));
                    }
                    _formalParams.Add(fp.Id, fp);
                }
            }


            //participants
            _participants = new Hashtable();
            XmlElement participantsElement = (XmlElement)element.SelectSingleNode("Participants");
            Participant part;
            if (participantsElement != null)
            {
                XmlNodeList participants = participantsElement.SelectNodes("Participant");
                foreach (XmlElement participantEle in participants)
                {
                    part = new Participant(participantEle);
                    // A duplicate participant id throws from Add here and aborts construction of
                    // the process.
                    _participants.Add(part.Id, part);
                }
            }

            //data field
            _dataFields = new Hashtable();
            XmlElement dataFieldsElement = (XmlElement)element.SelectSingleNode("DataFields");
            if (dataFieldsElement != null)
            {
                DataField df;
                XmlNodeList dfList = dataFieldsElement.SelectNodes("DataField");
                foreach (XmlElement dfEle in dfList)
                {
                    df = new DataField(dfEle);
                    _dataFields.Add(df.Id, df);
                }
            }

            //applications
            _applications = new Hashtable();
            XmlElement applicationsElement = (XmlElement)element.SelectSingleNode("Applications");
            if (applicationsElement != null)
            {
                Application app;
                XmlNodeList appList = applicationsElement.SelectNodes("Application");
                foreach (XmlElement appEle in appList)
                {
                    app = new Application(appEle);
                    _applications.Add(app.Id, app);
                }
            }

            //activity sets
            _activitySets = new Hashtable();
            XmlElement activitysetsElement = (XmlElement)element.SelectSingleNode("ActivitySets");
            if (activitysetsElement != null)
            {
                ActivitySet activitySet;
                XmlNodeList asList = activitysetsElement.SelectNodes("ActivitySet");
                foreach (XmlElement asEle in asList)
                {
                    // Each activity set receives this process while _activities, _transitions and
                    // _package are still null.
                    activitySet = new ActivitySet(asEle, this);
                    _activitySets.Add(activitySet.Id, activitySet);
                }
            }

            //activities
            _activities = new Hashtable();
            // When this section is read, activities can see activity sets and earlier sections,
            // but not transitions, extended attributes or the package.
            XmlElement activitiesElement = (XmlElement)element.SelectSingleNode("Activities");
            if (activitiesElement != null)
            {
                XmlElement aeleType;
                Activity activity;
                XmlNodeList aList = activitiesElement.SelectNodes("Activity");
                foreach (XmlElement aEle in aList)
                {
                    string msg;
                    //get activity type.
                    aeleType = (XmlElement)aEle.SelectSingleNode("Implementation");

                    // The activity kind is taken from the first of Implementation, Route or the
                    // reserved element that exists; none of them is a parse error naming the
                    // activity.
                    if (aeleType == null)
                        aeleType = (XmlElement)aEle.SelectSingleNode("Route");

                    if (aeleType == null)
                        aeleType = (XmlElement)aEle.SelectSingleNode("EmptyNode ");//保留字段。

                    // No type element at all is a parse error.
                    if (aeleType == null)
                    {
                        msg = LocalUtils.FormatResourceString("Invalid xpdl document.");
                        msg = msg + LocalUtils.FormatResourceString("activity parse error.");
                        msg = msg + LocalUtils.FormatResourceString("Cannot find activity type element");
                        msg = msg + ",";
                        // Only the Name attribute is appended to the message, followed by "; ".
                        msg = msg + LocalUtils.FormatResourceString("error element id and name is") + aEle.GetAttribute("Name") + "; ";
                        throw (new XpdlParseException(msg));
                    }
                    //parse activity
                    if (aeleType.Name == "Implementation")
                    {
                        // Implementation text "No" means an atomic activity with no tool or
                        // subflow.
                        if (aeleType.InnerText == "No")
                        {
                            // Implementation whose whole text is exactly "No" is atomic,
                            // regardless of other content.
                            activity = new AtomicActivity(aEle, this);
                        }
                        else
                        {
                            // Only the first child of Implementation decides the kind, so it must
                            // be Tool or SubFlow; anything else is rejected.
                            XmlElement impl = (XmlElement)aeleType.ChildNodes.Item(0);
                            // Null only when Implementation has no child nodes at all, for example
                            // an empty element with no text.
                            if (impl == null)
                            {
                                // The activity Name is passed as a format argument to the combined
                                // resource strings.
                                msg = string.Format(LocalUtils.FormatResourceString("Invalid xpdl document.") +
                                    LocalUtils.FormatResourceString("activity parse error.") +
                                    LocalUtils.FormatResourceString("no define implementation"), aEle.GetAttribute("Name"));
                                throw (new XpdlParseException(msg));
                            }
                            else if (impl.Name == "Tool")
                                activity = new AtomicActivity(aEle, this);
                            else if (impl.Name == "SubFlow")
                                activity = new Subflow(aEle, this);
                            else
                                throw new XpdlParseException("not surpport");
                        }
                    }
                    else
                    {
                        // Route and the reserved element both become atomic activities.
                        activity = new AtomicActivity(aEle, this);
                    }
                    // A duplicate activity id throws here, and activities already added stay only
                    // in this unfinished object.
                    _activities.Add(activity.Id, activity);
                }
            }




            //transitions
            _transitions = new Hashtable();
            XmlElement transitionsElement = (XmlElement)element.SelectSingleNode("Transitions");
            if (transitionsElement != null)
            {
                Transition trans;
                XmlNodeList tList = transitionsElement.SelectNodes("Transition");
                foreach (XmlElement tEle in tList)
                {
                    // Transitions are built while _extendedAttributes and _package are still null.
                    trans = new Transition(tEle, this);
                    _transitions.Add(trans.Id, trans);
                }

            }

            //extended attributes
            XmlElement extendedAttributes = (XmlElement)element.SelectSingleNode("ExtendedAttributes");
            // Without an ExtendedAttributes element the table is empty, so attribute-based
            // properties take their defaults.
            if (extendedAttributes != null)
                _extendedAttributes = XmlUtils.Deserialize(extendedAttributes);
            else
                _extendedAttributes = new Hashtable();

            // The package is assigned only after all children are parsed, so child constructors
            // cannot reach it through this process yet.
            _package = package;

            //Activity Relation
            _activityExtendedRelation = new Hashtable();

            // Activity relations live inside the extended attributes section, so they are read
            // from the XML again rather than from the deserialized table.
            string xPath = "ExtendedAttributes/ExtendedAttribute[@Name='ActivityRelation']";
            // Only the first ExtendedAttribute named ActivityRelation is used, and its Relation
            // children become entries keyed by relation Id.
            XmlElement relationElement = (XmlElement)element.SelectSingleNode(xPath);
            if (relationElement != null)
            {
                XmlNodeList rList = relationElement.SelectNodes("Relation");
                foreach (XmlElement rEle in rList)
                {
                    ActivityExtendedRelation ar = new ActivityExtendedRelation(rEle);
                    // A duplicate relation id makes Add throw after the package is already set.
                    _activityExtendedRelation.Add(ar.Id, ar);
                }
            }
        }

        /// <summary>
        /// Returns the stored element itself, so changes to it show up in later ToXml output.
        /// </summary>
        public XmlElement XmlElement
        {
            get
            {
                // Reached only for processes built without XML.
                if (this._xmlElement != null)
                    return _xmlElement;
                else
                    throw new Exception("TODO");
            }
        }

        /// <summary>
        /// Writes the element the process was read from into xmlDoc.
        /// </summary>
        internal XmlElement ToXml(XmlDocument xmlDoc)
        {
            // ImportNode makes a deep copy owned by xmlDoc but with no parent; the caller must
            // append it.
            return (XmlElement)xmlDoc.ImportNode(XmlElement, true);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Holds the full type name of this class, computed once when the type is loaded.
        /// </summary>
        public static readonly string ModuleName = (typeof(Process)).FullName;

        public string Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public AccessLevel AccessLevel
        {
            get { return _accessLevel; }
        }

        public ProcessHeader Header
        {
            get { return _processHeader; }
        }

        public Activity StartActivity
        {
            get
            {
                string actId;
                // The start activity is named by id in the StartActivity extended attribute; a
                // missing or empty value, or an id with no matching activity, gives null.
                actId = (string)_extendedAttributes["StartActivity"];
                // For example, StartActivity="A1" returns activity A1, while "A9" with no such
                // activity returns null, because the Hashtable indexer gives null for a missing
                // key.
                if (actId == null || actId.Length == 0)
                    return null;

                return (Activity)_activities[actId];
            }
        }

        /// <summary>
        /// The end activity is the first route activity with no outgoing transitions; with several,
        /// which one is returned depends on Hashtable order.
        /// </summary>
        public Activity EndActivity
        {
            get
            {
                // Scans every activity and returns the first match.
                foreach (Activity a in this.Activities)
                {
                    if (a.OutgoingTransitions.Count == 0 && a.Type == ActivityType.Route)
                        return a;
                }
                return null;
            }
        }

        /// <summary>
        ///是否是自动创建流程
        /// </summary>
        public bool IsAutoCreate
        {
            get
            {
                // Starts false so every path that does not parse a value yields false.
                bool resultValue = false;
                string isAutoCreate;
                // A missing, empty or unparsable value counts as false rather than throwing.
                isAutoCreate = (string)_extendedAttributes["IsAutoCreate"];
                //流程定义时没有选择自动创建，则返回
                if (isAutoCreate == null || isAutoCreate.Length == 0)
                { return false; }
                else
                {
                    try
                    {
                        // bool.Parse accepts "True" or "false" in any case, with surrounding
                        // spaces; "1" or "yes" throw and give false.
                        resultValue = bool.Parse(isAutoCreate);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return resultValue;

                }

            }
        }

        /// <summary>
        ///自动创建流程的规则
        /// </summary>
        public AutoCreateRuleType AutoCreateRule
        {
            get
            {
                AutoCreateRuleType autoCreatetype;
                string autoCreateRule;
                // Missing or unparsable values fall back to EveryDay; parsing ignores case.
                autoCreateRule = (string)_extendedAttributes["AutoCreateRule"];
                //流程定义时没有选择自动创建规则返回每天
                if (autoCreateRule == null || autoCreateRule.Length == 0)
                { return AutoCreateRuleType.EveryDay; }
                else
                {
                    try
                    {
                        // For example, "everyday" parses to EveryDay; Enum.Parse also accepts
                        // numeric text such as "7" even if no member has that value.
                        autoCreatetype = (AutoCreateRuleType)(Enum.Parse(typeof(AutoCreateRuleType), autoCreateRule, true));
                    }
                    catch (Exception)
                    {
                        return AutoCreateRuleType.EveryDay;
                    }
                    return autoCreatetype;

                }

            }
        }
        /// <summary>
        ///自动创建流程的日期
        /// </summary>
        public string AutoCreateDate
        {
            get
            {
                string autoCreateDate;
                autoCreateDate = (string)_extendedAttributes["AutoCreateDate"];
                // Never returns null, so callers can compare the value without a null check.
                if (autoCreateDate == null || autoCreateDate.Length == 0)
                    return string.Empty;
                else
                    return autoCreateDate;
            }
        }

        /// <summary>
        /// Values is a live view of the internal table in unspecified order.
        /// </summary>
        public ICollection Activities
        {
            get
            {
                return _activities.Values;
            }
        }

        public ICollection ActivitySets
        {
            get { return _activitySets.Values; }
        }

        /// <summary>
        /// Returns the internal table itself, so changes made by callers affect GetApplication and
        /// CheckValid.
        /// </summary>
        public Hashtable Applications
        {
            get { return _applications; }
        }

        public Hashtable DataFields
        {
            get { return _dataFields; }
        }

        public Hashtable ExtendedAttributes
        {
            get { return _extendedAttributes; }
        }

        public Hashtable ActivityExtendedRelation
        {
            get { return _activityExtendedRelation; }
        }

        public SortedList FormalParameters
        {
            get { return _formalParams; }
        }

        public ICollection Participants
        {
            get { return _participants.Values; }
        }

        public RedefinableHeader RedefinableHeader
        {
            get { return _redefinableHeader; }
        }

        public ICollection Transitions
        {
            get { return _transitions.Values; }
        }

        /// <summary>
        /// Null for a process from the first constructor and during child construction in the XML
        /// constructor.
        /// </summary>
        public Package Package
        {
            get { return _package; }
        }

        /// <summary>
        /// Needs Package, which the first constructor never sets.
        /// </summary>
        public int DocumentHashCode
        {
            // Delegates to the package, so every process of one package gives the same value.
            get { return this.Package.DocumentHashCode; }
        }

        public string Code
        {
            get
            {
                // No default here: an absent Code gives null.
                return (string)_extendedAttributes["Code"];
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns null for an unknown id; a null id makes the Hashtable indexer throw
        /// ArgumentNullException.
        /// </summary>
        public Activity GetActivity(string activityId)
        {
            return (Activity)_activities[activityId];
        }

        /// <summary>
        /// Linear scan; with duplicate names the first match in Hashtable order wins.
        /// </summary>
        public Activity GetActivityByName(string activityName)
        {
            foreach (Activity a in this.Activities)
            {
                // Uses exact, case-sensitive string comparison.
                if (a.Name == activityName)
                    return a;
            }
            return null;
        }

        public Transition GetTransition(string transitionId)
        {
            // This lookup and the ones below give null when no child has the id.
            return (Transition)_transitions[transitionId];
        }

        public ActivitySet GetActivitySet(string activitySetId)
        {
            return (ActivitySet)_activitySets[activitySetId];
        }

        public Participant GetParticipant(string participantId)
        {
            return (Participant)_participants[participantId];
        }

        public Application GetApplication(string appId)
        {
            return (Application)_applications[appId];
        }

        /// <summary>
        /// Stops at the first failure and returns false; checks run in the order start, end,
        /// dangling activities, activities, transitions, applications, participants.
        /// </summary>
        public bool CheckValid(TextWriter infoWriter)
        {
            //必须要有StartActivity(其他类型的activity是可选的) 和 结束节点
            if (StartActivity == null)
            {
                infoWriter.WriteLine(LocalUtils.FormatResourceString("process") + " '" + Name +
                    "' " + LocalUtils.FormatResourceString("not assign startActivity."));
                return false;
            }
            // EndActivity needs a route activity with no outgoing transitions, so a process whose
            // only sinks are non-route activities fails here first.
            if (EndActivity == null)
            {
                infoWriter.WriteLine(LocalUtils.FormatResourceString("process") + " '" + Name +
                    "' " + LocalUtils.FormatResourceString("not assign endActivity."));
                return false;
            }
            //没有出转移的非路由活动则无效
            foreach (Activity a in Activities)
            {
                // A non-route activity without outgoing transitions fails silently, with nothing
                // written to infoWriter.
                if (a.OutgoingTransitions.Count == 0 && a.Type != ActivityType.Route)
                {
                    return false;
                }
            }

            foreach (Activity a in Activities)
            {
                // The activity's own CheckValid may write details to infoWriter before the
                // activity name is added.
                if (!a.CheckValid(infoWriter))
                {
                    infoWriter.WriteLine("\n " + LocalUtils.FormatResourceString("activity is invalid.") +
                        " (" + a.Name + ")");
                    return false;
                }
            }
            // Transitions are checked only after every activity has passed.
            foreach (Transition t in this.Transitions)
            {
                if (!t.CheckValid(infoWriter))
                {
                    infoWriter.WriteLine(LocalUtils.FormatResourceString("transition is invaild.") +
                        " (" + t.Name + ")");
                    return false;
                }
            }
            // Applications are enumerated from the raw table, so entries added by callers are
            // checked too.
            foreach (Application a in this.Applications.Values)
            {
                if (!a.CheckValid(infoWriter))
                {
                    infoWriter.WriteLine(LocalUtils.FormatResourceString("application is invaild.") +
                        " (" + a.Name + ")");
                    return false;
                }
            }

            // Participants are checked last.
            foreach (Participant p in this.Participants)
            {
                if (!p.CheckValid(infoWriter))
                {
                    infoWriter.WriteLine(LocalUtils.FormatResourceString("participant is invaild.") +
                        " (" + p.Name + ")");
                    return false;
                }
            }

            // Reached only when every check above has passed.
            return true;
        }

        /// <summary>
        /// 其它条件下的处理意见
        /// </summary>
        public string QueryNextElseOption
        {
            get
            {
                // Null when the attribute is absent; no default is applied.
                return (string)this.ExtendedAttributes["QueryNextElseOption"];
            }
        }

        /// <summary>
        /// 返回流程的模型方式
        /// </summary>
        public string DefinitionModelType
        {
            get
            {
                // Empty or missing model type reads as "Default".
                string modeltype = (string)this.ExtendedAttributes["DefinitionModelType"];
                if (modeltype == null || modeltype.Length == 0)
                {
                    return "Default";
                }

                // Any non-empty text is returned unchanged, without checking it against known
                // model types.
                return modeltype;
            }
        }

        #endregion
    }
}
