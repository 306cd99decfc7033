/*
 * Reads one activity definition from an XML element into an abstract model object and answers
 * questions about it afterwards. The internal constructor does all of the parsing in one pass. It
 * first picks the activity kind from an Implementation, Route or EmptyNode child. It then gathers
 * performer ids and performer groups, modes, priority, deadlines, flags, transition restrictions
 * and extended attributes. Last, it records the owning Process, either directly or through an
 * ActivitySet. Performer ids become Participant objects through that Process, and transitions come
 * from scanning the parent's list, on every read. The flag and event properties read the
 * extended-attribute table filled by the constructor.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// <H1>Activity</H1>
	/// <p>Represents an EAI Activity in a Package.<p>
	/// <H2>Object Model Roles</H2>
	/// <UL compact>
	/// <LI>Package has one or more Activitys</LI>
	/// <LI>Activiy has one or mlre Transitions</LI>
	/// </UL>
	/// </summary>
	public abstract class Activity
	{
		/// <summary>
		/// Holds the namespace-qualified class name, computed once when the type is initialized.
		/// </summary>
		public static readonly String ModuleName = typeof(Activity).FullName;

		// Id
		private string _id;

		// Name
		private string _name;

		// Description
		private string _desc;

		// Performers
		private StringCollection _performers;

		// StartMode
		private AutomationMode _startMode;

		// FinishMode
		private AutomationMode _finishMode;

		// Priority
		private int _priority;

		/// <summary>
		/// Stays null when the activity element has no SimulationInformation child.
		/// </summary>
		private SimulationInformation _simulationInformation;

		// Icon
		private string _icon;
		// Documentation
		private string _documentation;

		// Deadlines
		private ArrayList _deadlines;

		// TransitionRestrictions
		private ArrayList _transitionRestrictions;

		/// <summary>
		/// Raw Type attribute of the activity element, kept as text; it plays no part in choosing
		/// _type.
		/// </summary>
		private string _defType ;

		// Owner
		private Process _process;

		// This can be either a Process or an ActivitySet
		private object _parent ;

		/// <summary>
		/// Set only in the constructor: true just when an Implementation child whose text is not
		/// "No" names a task.
		/// </summary>
		private readonly bool _isImplementationActivity;
		/// <summary>
		/// Only an Implementation child sets this; Route and EmptyNode activities leave it at its
		/// default value.
		/// </summary>
		private ImplementationType _implType;

		/// <summary>
		/// Chosen from the kind element; an Implementation task that is neither Tool nor SubFlow
		/// leaves it at its default value.
		/// </summary>
		private ActivityType _type;

		// 输出参数
		private ArrayList _outputArgs;

		// 业务消息输出模式
		private SendMessageMode _sendMessageMode;

		// 参与者
		private ArrayList _performsGroup;
		/// <summary>
		/// Builds a new list on every read that mirrors _performsGroup, but with each performer id
		/// replaced by the Participant the owning Process returns for it. Each stored table has
		/// exactly one entry, as GetPerformerGroup builds it, which is why one-element arrays are
		/// enough to copy its key and value out.
		/// </summary>
		public ArrayList PerformersGroup
		{
			get
			{
				ArrayList groups = new ArrayList();
				foreach (Hashtable item in _performsGroup)
				{
					string[] keys = new string[1];
					item.Keys.CopyTo(keys, 0);

					StringCollection[] lists = new StringCollection[1];
					item.Values.CopyTo(lists, 0);
					StringCollection performers = lists[0];
					// One ParticipantCollection per group; two ids that resolve to Participants
					// with the same Id make its Add throw ArgumentException, since it keys by Id.
					ParticipantCollection participants = new ParticipantCollection();
					foreach (string performer in performers)
					{
						Participant p = this.Process.GetParticipant(performer);
						participants.Add(p);
					}

					// The result keeps the group's rule expression as the key, so callers see the
					// same one-entry shape as the stored table.
					Hashtable table = new Hashtable();
					table[keys[0]] = participants;
					groups.Add(table);
				}
				return groups;
			}
		}
		// 扩展属性
        private Hashtable _extendedAttributes = new Hashtable();

		private bool _isAllowEndFlow = false; //是否允许中止归档
		private bool isAllowChooseParticipant = false;//是否允许挑选参与者

		/// <summary>
		/// Parses the whole element in one pass; parent must be a Process or an ActivitySet, and it
		/// is only stored at the end.
		/// </summary>
		internal Activity(XmlElement element, object parent)
		{            
            // Read before anything else so the parse errors below can quote the name and id;
            // GetAttribute gives an empty string for an absent attribute.
            _id = element.GetAttribute("Id");
            _name = element.GetAttribute("Name");
            _defType = element.GetAttribute("Type");

            _desc = XmlUtils.ReadString(element, "Description");

            // The kind element is tried in the order Implementation, Route, EmptyNode, and the
            // first one found decides the activity kind.
            XmlElement impl = (XmlElement)element.SelectSingleNode("Implementation");
            if (impl == null)
            {
                impl = (XmlElement)element.SelectSingleNode("Route");
            }
            if (impl == null)
            {
                impl = (XmlElement)element.SelectSingleNode("EmptyNode ");
            }
            if (impl == null)
            {
                // The message carries the whole element's XML so the failing definition can be
                // located.
                throw new XpdlParseException(LocalUtils.FormatResourceString("Cannot find activity type element") + " : " + _name + "/" + _id + "; " + LocalUtils.FormatResourceString("error element xml is:") + element.OuterXml);
            }
            #region
            if (impl.Name == "Implementation")
            {
                // An Implementation whose text is exactly "No" is a no-op activity and names no
                // task.
                if (impl.InnerText == "No")
                {
                    // No Op
                    _isImplementationActivity = false;
                    _implType = ImplementationType.No;
                    _type = ActivityType.NoImplementation;
                }
                else
                {
                    XmlElement task = (XmlElement)impl.ChildNodes[0];
                    // An Implementation with no child node at all stops parsing here, naming the
                    // activity in the message.
                    if (task == null)
                    {
                        throw new Exception("解析活动：【" + _name + "】失败，请检查是否给活动指定了任务！");
                    }
                    // The task element's name must equal an ImplementationType member name, case
                    // included, or Enum.Parse throws ArgumentException; for example a Tool child
                    // gives ImplementationType.Tool and ActivityType.Tool.
                    _implType = (ImplementationType)Enum.Parse(typeof(ImplementationType), task.Name);

                    if (_implType == ImplementationType.Tool)
                    {
                        _type = ActivityType.Tool;
                    }
                    else if (_implType == ImplementationType.SubFlow)
                    {
                        _type = ActivityType.Subflow;
                    }

                    _isImplementationActivity = true;
                }
            }
            else if (impl.Name == "Route")
            {
                _isImplementationActivity = false;
                _type = ActivityType.Route;
            }
            else if (impl.Name == "EmptyNode")
            {
                _isImplementationActivity = false;
                _type = ActivityType.Block;
            }
            else
            {
                throw new XpdlParseException("Not support activity type : " + impl.Name);
            }
            #endregion

            _performers = new StringCollection();
            // Gathers the text of every Performer the // search finds on a clone of the activity
            // element; this must finish before GetPerformerGroup runs, because that method removes
            // from _performers the ids of groups whose rule is not valid.
            XmlNodeList performers = element.Clone().SelectNodes("//Performer");
            foreach (XmlElement performer in performers)
            {
                _performers.Add(performer.InnerText);
            }

            // 解析新的互斥任意参与者
            GetPerformerGroup(element);

            // The name of StartMode's first child element picks the mode and must match an
            // AutomationMode member; without StartMode the mode is Automatic.
            XmlNode modeNode = element.SelectSingleNode("StartMode");
            if (modeNode != null)
            {
                string modeType = modeNode.FirstChild.Name;
                _startMode = (AutomationMode)Enum.Parse(typeof(AutomationMode), modeType);
            }
            else
            {
                _startMode = AutomationMode.Automatic;
            }

            // Follows the same rule as StartMode, defaulting to Automatic.
            XmlNode finishModeNode = element.SelectSingleNode("FinishMode");
            if (finishModeNode != null)
            {
                string modeType = finishModeNode.FirstChild.Name;
                _finishMode = (AutomationMode)Enum.Parse(typeof(AutomationMode), modeType);
            }
            else
            {
                _finishMode = AutomationMode.Automatic;
            }
            // An absent or empty Priority falls back to Package.NormalPriority; any other text
            // must parse as an integer, so "5" gives 5 and "high" throws FormatException.
            string priority = XmlUtils.ReadString(element, "Priority");
            if (priority != null && priority.Length != 0)
            {
                _priority = Int32.Parse(priority);
            }
            else
            {
                _priority = Package.NormalPriority;
            }

            // Handle Deadlines
            _deadlines = new ArrayList();
            // Each direct Deadline child becomes one Deadline object, in document order.
            XmlNodeList deadlines = element.SelectNodes("Deadline");
            foreach (XmlElement deadline in deadlines)
            {
                Deadline dl = new Deadline(deadline);
                _deadlines.Add(dl);
            }

            XmlElement simInfoElement = (XmlElement)element.SelectSingleNode("SimulationInformation");
            if (simInfoElement != null)
            {
                _simulationInformation = new SimulationInformation(simInfoElement);
            }
            // 获取节点“是否允许中止归档”属性值
            string isAllowEndFlow = XmlUtils.ReadString(element, "IsAllowEndFlow");
            // Only the exact text "1" turns the flag on; "true", "0" or an absent value all leave
            // it false.
            if (isAllowEndFlow != null && isAllowEndFlow.Length != 0)
            {
                if (isAllowEndFlow == "1") _isAllowEndFlow = true;
                else _isAllowEndFlow = false;
            }
            else
            {
                _isAllowEndFlow = false;
            }
            // 获取节点“是否允许挑选参与者”属性值
            string isAllowChooseParticipant = XmlUtils.ReadString(element, "IsAllowChooseParticipant");
            // Same rule as IsAllowEndFlow: only "1" means true.
            if (isAllowChooseParticipant != null && isAllowChooseParticipant.Length != 0)
            {
                if (isAllowChooseParticipant == "1") this.isAllowChooseParticipant = true;
                else this.isAllowChooseParticipant = false;
            }
            else
            {
                this.isAllowChooseParticipant = false;
            }
            _icon = XmlUtils.ReadString(element, "Icon");
            _documentation = XmlUtils.ReadString(element, "Documentation");

            // Every child of TransitionRestrictions becomes one TransitionRestriction, yet the
            // TransitionRestriction property later exposes only the first.
            _transitionRestrictions = new ArrayList();
            XmlElement transitionRestrictions = (XmlElement)element.SelectSingleNode("TransitionRestrictions");
            if (transitionRestrictions != null)
            {
                XmlNodeList trChilds = transitionRestrictions.ChildNodes;
                foreach (XmlElement tr in trChilds)
                {
                    TransitionRestriction tres = new TransitionRestriction(tr);
                    _transitionRestrictions.Add(tres);
                }
            }
            #region
            _outputArgs = new ArrayList();
            
            XmlElement exExp = (XmlElement)element.SelectSingleNode("ExtendedAttributes");
            if (exExp != null)
            {                
                // XmlUtils.Deserialize turns the whole element into the table that the flag and
                // event properties read; the loop below reads message output settings from the
                // same XML.
                _extendedAttributes = XmlUtils.Deserialize(exExp);
                
                foreach (XmlElement item in exExp.ChildNodes)
                {
                    // The Name attribute is lower-cased before comparing, so MessageOutputs and
                    // messageoutputs both match.
                    if (item.GetAttribute("Name").ToLower() == "messageoutputs")
                    {
                        // A MobileMessageOption child wins over an Option attribute, and with
                        // neither, parsing fails with WfException; the chosen text must be a
                        // SendMessageMode member name.
                        XmlElement messageOptionNode = (XmlElement)item.SelectSingleNode("./MobileMessageOption");
                        if (messageOptionNode != null)
                        {
                            _sendMessageMode = (SendMessageMode)Enum.Parse(typeof(SendMessageMode), messageOptionNode.InnerText);
                        }
                        else if (item.HasAttribute("Option") && item.GetAttribute("Option").Length != 0)
                        {
                            string sdOp = item.GetAttribute("Option");
                            _sendMessageMode = (SendMessageMode)Enum.Parse(typeof(SendMessageMode), sdOp);
                        }
                        else
                        {
                            throw new WfException("ERROR. miss xml node : MobileMessageOption");
                        }
                        // Every child element with a non-empty Value attribute adds that value to
                        // OutputArgs, in document order; GetAttribute returns an empty string, not
                        // null, when Value is absent, so the length check does the filtering.
                        foreach (XmlElement messageItemNode in item.ChildNodes)
                        {
                            string outputArg = messageItemNode.GetAttribute("Value");
                            if (outputArg != null && outputArg.Length > 0)
                            {
                                _outputArgs.Add(outputArg);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without ExtendedAttributes the table is empty, so the flag properties read false
                // and QueryNextElseOption reads null.
                _extendedAttributes = new Hashtable();
            }

            #endregion
            _parent = parent;
            // Activities inside an activity set inherit the set's process. A parent that is
            // neither Process nor ActivitySet throws InvalidCastException.
            if (parent is Process)
            {
                _process = (Process)parent;
            }
            else
            {
                _process = ((ActivitySet)parent).Process;
            }
		}

		// 解析新的节点
		private void GetPerformerGroup(XmlElement element)
		{
			// Reads each direct Performers child. A group whose Rule has IsValid equal to "true",
			// ignoring case, is stored as a one-entry table from its Rule/Expression text to its
			// performer ids. The performer ids of any other group are taken out of _performers,
			// which must already be filled.
			_performsGroup = new ArrayList();
			XmlNodeList performerGroups = element.SelectNodes("Performers");
			foreach (XmlElement groupTypeNode in performerGroups)
			{
				// 组中规则节点
				XmlNode ruleNode = groupTypeNode.SelectSingleNode("Rule");
				// Each Performers element needs a Rule child with an IsValid attribute, or this
				// line throws NullReferenceException.
				if (ruleNode.Attributes["IsValid"].Value.ToLower() == "true")
				{
					string expression = groupTypeNode.SelectSingleNode("Rule/Expression").InnerText;
					XmlNodeList performers = groupTypeNode.SelectNodes("Performer");
					StringCollection lists = new StringCollection();
					foreach (XmlElement performerNode in performers)
					{
						string pid = performerNode.InnerText;
						lists.Add(pid);
					}
					Hashtable table = new Hashtable();
					table.Add(expression, lists); // 同一个Key，互斥参与者；否则任意参与者
					_performsGroup.Add(table);
				}
				else // 如果规则属性为不匹配的，则将普通参与者中去掉
				{
					XmlNodeList performers = groupTypeNode.SelectNodes("Performer");
					foreach (XmlElement performerNode in performers)
					{
						string pid = performerNode.InnerText;
						// StringCollection.Remove drops only the first occurrence, so an id that
						// was collected twice is still present once.
						_performers.Remove(pid);
					}
				}
			}
		}

		public bool IsImplementationActivity
		{
			get { return _isImplementationActivity; }
		}

		public ImplementationType ImplementationType
		{
			get { return _implType; }
		}

		public ActivityType Type
		{
			get { return _type; }
		}

		public string DefType
		{
			get { return _defType; }
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Description
		{
			get { return _desc; }
			set { _desc = value; }
		}

		public string Icon
		{
			get { return _icon; }
			set { _icon = value; }
		}

		/// <summary>
		/// Builds a new collection on each read, resolving every stored id through the owning
		/// Process; ids removed by GetPerformerGroup do not appear.
		/// </summary>
		public ParticipantCollection Performers
		{
			get
			{
				ParticipantCollection performers = new ParticipantCollection();
				foreach (string performer in _performers)
				{
					Participant p = this.Process.GetParticipant(performer);
					performers.Add(p);
				}
				return performers;
			}
		}

		/// <summary>
		/// Declared without an access modifier, so it is private to this class.
		/// </summary>
		int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public Process Process
		{
			get { return _process; }
		}

		/// <summary>
		/// Reaches the Package through the owning Process, which the constructor sets as its last
		/// step.
		/// </summary>
		public Package Package
		{
			get { return _process.Package; }
		}

		public SimulationInformation SimulationInformation
		{
			get { return _simulationInformation; }
		}

		public AutomationMode StartMode
		{
			get { return _startMode; }
		}

		public AutomationMode FinishMode
		{
			get { return _finishMode; }
		}

		/// <summary>
		/// Returns the first parsed restriction, or null when the activity has none; any later
		/// restrictions are kept but not exposed here.
		/// </summary>
		public TransitionRestriction TransitionRestriction
		{
			get
			{
				if (_transitionRestrictions.Count > 0)
				{
					return (TransitionRestriction)_transitionRestrictions[0];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Returns the stored table itself, so changes made by callers show in every property that
		/// reads from it.
		/// </summary>
		public Hashtable ExtendedAttributes
		{
			get { return _extendedAttributes; }
		}

		public bool IsAllowEndFlow
		{
			get { return _isAllowEndFlow; }
		}

		public bool IsAllowChooseParticipant
		{
			get { return isAllowChooseParticipant; }
		}

		/// <summary>
		/// Keys are the source activities' Ids, so two incoming transitions from the same activity
		/// make Hashtable.Add throw ArgumentException.
		/// </summary>
		public IDictionary PreviousActivities
		{
			get
			{
				ICollection incomingTransitions = IncomingTransitions;
				Hashtable previousActs = new Hashtable(incomingTransitions.Count);
				foreach (Transition transition in incomingTransitions)
				{
					previousActs.Add(transition.FromActivity.Id, transition.FromActivity);
				}
				return previousActs;
			}
		}

		/// <summary>
		/// Keys are transition Ids, not activity Ids, so two transitions to the same activity give
		/// two entries.
		/// </summary>
		public IDictionary PostActivities
		{
			get
			{
				ICollection outgoingTransitions = OutgoingTransitions;
				Hashtable postActs = new Hashtable(outgoingTransitions.Count);
				foreach (Transition transition in outgoingTransitions)
				{
					postActs.Add(transition.Id, transition.ToActivity);
				}
				return postActs;
			}
		}

		/// <summary>
		/// Scans every transition of the parent Process or ActivitySet and keeps those whose
		/// ToActivity is this very object, compared by reference; each call builds a new list.
		/// </summary>
		public ICollection IncomingTransitions
		{
			get
			{
				ICollection transitions;
				if (_parent is Process)
				{
					transitions = ((Process)_parent).Transitions;
				}
				else
				{
					transitions = ((ActivitySet)_parent).Transitions;
				}
				ArrayList incomingTransition = new ArrayList();

				foreach (Transition transition in transitions)
				{
					if (transition.ToActivity == this)
					{
						incomingTransition.Add(transition);
					}
				}
				return incomingTransition;
			}
		}

		/// <summary>
		/// Mirrors IncomingTransitions, matching on FromActivity instead.
		/// </summary>
		public ICollection OutgoingTransitions
		{
			get
			{
				ICollection transitions;
				if (_parent is Process)
				{
					transitions = ((Process)_parent).Transitions;
				}
				else
				{
					transitions = ((ActivitySet)_parent).Transitions;
				}

				ArrayList outgoingTransition = new ArrayList();

				foreach (Transition transition in transitions)
				{
					if (transition.FromActivity == this)
					{
						outgoingTransition.Add(transition);
					}
				}
				return outgoingTransition;
			}
		}

		/// <summary>
		/// Returns the stored list filled from the messageoutputs extended attribute; it is empty
		/// when there was none.
		/// </summary>
		public ArrayList OutputArgs
		{
			get { return _outputArgs; }
		}

		/// <summary>
		/// Keeps the enum's default value when no messageoutputs entry was parsed.
		/// </summary>
		public SendMessageMode SendMessageMode
		{
			get { return _sendMessageMode; }
		}

		/// <summary>
		/// Comes from the Package, so all activities of one package report the same value.
		/// </summary>
		public int DocumentHashCode
		{
			get { return this.Package.DocumentHashCode; }
		}

		/// <summary>
		/// A missing or empty AcceptAllAssignments entry reads as false; otherwise only text equal
		/// to "true" after lower-casing with the current culture, such as "True", reads as true. A
		/// non-string value makes the cast throw InvalidCastException.
		/// </summary>
		public bool AcceptAllAssignments
		{
			get
			{
				string acceptAll;
				try
				{
					acceptAll = (string)_extendedAttributes["AcceptAllAssignments"];
				}
				catch (WfException e)
				{
					throw new WfException(e.Message, e);
				}
				if (acceptAll == null || acceptAll.Length == 0)
				{
					return false;
				}
				return acceptAll.ToLower(CultureInfo.CurrentCulture) == "true";
			}
		}

		/// <summary>
		/// 取得完成所有assignments标记
		/// </summary>
		public bool CompleteAllAssignments
		{
			// Same rule as AcceptAllAssignments, applied to the CompleteAllAssignments entry.
			get
			{
				string acceptAll;
				try
				{
					acceptAll = (string)_extendedAttributes["CompleteAllAssignments"];
				}
				catch (WfException e)
				{
					throw new WfException(e.Message, e);
				}
				if (acceptAll == null || acceptAll.Length == 0)
				{
					return false;
				}
				return acceptAll.ToLower(CultureInfo.CurrentCulture) == "true";
			}
		}

		/// <summary>
		/// Same rule as AcceptAllAssignments, applied to the CanStart entry.
		/// </summary>
		public bool CanStart
		{
			get
			{
				string canStart;
				try
				{
					canStart = (string)_extendedAttributes["CanStart"];
				}
				catch (WfException e)
				{
					throw new WfException(e.Message, e);
				}
				if (canStart == null || canStart.Length == 0)
				{
					return false;
				}
				return canStart.ToLower(CultureInfo.CurrentCulture) == "true";
			}
		}

		/// <summary>
		/// Same rule as AcceptAllAssignments, applied to the LimitAfterStart entry.
		/// </summary>
		public bool LimitAfterStart
		{
			get
			{
				string limitAfterStart;
				try
				{
					limitAfterStart = (string)_extendedAttributes["LimitAfterStart"];
				}
				catch (WfException e)
				{
					throw new WfException(e.Message, e);
				}
				if (limitAfterStart == null || limitAfterStart.Length == 0)
				{
					return false;
				}
				return limitAfterStart.ToLower(CultureInfo.CurrentCulture) == "true";
			}
		}

		/// <summary>
		/// The base version accepts every activity and writes nothing; subclasses may override it
		/// to report problems to infoWriter.
		/// </summary>
		public virtual bool CheckValid(TextWriter infoWriter)
		{
			return true;
		}
		#region 事件相关
		/// <summary>
		/// 获取节点中的ElseOption
		/// </summary>
		public string QueryNextElseOption
		{
			get
			{
				// Reads null when the entry is missing.
				return (string)ExtendedAttributes["QueryNextElseOption"];
			}
		}

		/// <summary>
		/// 取得节点启动事件的订阅者列表
		/// </summary>
		public EventSubscriberInfo[] StartEventSubscribers
		{
			// Wraps the Event entry in a root element so several sibling Event elements parse as
			// one document. A missing entry gives an empty root and an empty array, while
			// malformed text makes LoadXml throw XmlException. An Event is kept when its
			// EventTypeId contains ActivityStart anywhere, not only when it equals it.
			get
			{
				//载入节点事件到XMLDocument
				string eventStr = (string)this.ExtendedAttributes["Event"];
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + eventStr + "</root>");
				XmlNodeList nodes = doc.SelectNodes("/root/Event");
				ArrayList eventSubscriberList = new ArrayList();
				foreach (XmlElement node in nodes)
				{
					string eventTypeId = node.GetAttribute("EventTypeId");
					if (eventTypeId.IndexOf("ActivityStart")>=0)
					{
						eventSubscriberList.Add(new EventSubscriberInfo(node));
					}
				}
				// Matches go into a typed array in document order.
				EventSubscriberInfo[] eventSubscribers = new EventSubscriberInfo[eventSubscriberList.Count];
				eventSubscriberList.CopyTo(eventSubscribers);
				return eventSubscribers;
			}
		}

		/// <summary>
		///	取得节点完成事件的订阅者列表
		/// </summary>
		public EventSubscriberInfo[] CompleteEventSubscribers
		{
			// Works like StartEventSubscribers, but keeps Events whose EventTypeId contains
			// ActivityComplete.
			get
			{
				//载入节点事件到XMLDocument
				string eventStr = (string)this.ExtendedAttributes["Event"];
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + eventStr + "</root>");
				XmlNodeList nodes = doc.SelectNodes("/root/Event");
				ArrayList eventSubscriberList = new ArrayList();
				foreach (XmlElement node in nodes)
				{
					string eventTypeId = node.GetAttribute("EventTypeId");
					if (eventTypeId.IndexOf("ActivityComplete")>=0)
					{
						eventSubscriberList.Add(new EventSubscriberInfo(node));
					}
				}
				EventSubscriberInfo[] eventSubscribers = new EventSubscriberInfo[eventSubscriberList.Count];
				eventSubscriberList.CopyTo(eventSubscribers);
				return eventSubscribers;
			}
		}

		/// <summary>
		///	取得节点异常事件的订阅者列表
		/// </summary>
		public EventSubscriberInfo[] ErrorEventSubscribers
		{
			// Works like StartEventSubscribers, but keeps Events whose EventTypeId contains
			// ActivityError.
			get
			{
				//载入节点事件到XMLDocument
				string eventStr = (string)this.ExtendedAttributes["Event"];
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + eventStr + "</root>");
				XmlNodeList nodes = doc.SelectNodes("/root/Event");
				ArrayList eventSubscriberList = new ArrayList();
				foreach (XmlElement node in nodes)
				{
					string eventTypeId = node.GetAttribute("EventTypeId");
					if (eventTypeId.IndexOf("ActivityError")>=0)
					{
						eventSubscriberList.Add(new EventSubscriberInfo(node));
					}
				}
				EventSubscriberInfo[] eventSubscribers = new EventSubscriberInfo[eventSubscriberList.Count];
				eventSubscriberList.CopyTo(eventSubscribers);
				return eventSubscribers;
			}
		}

		/// <summary>
		/// 取得当任务转发时的事件订阅者列表
		/// </summary>
		public EventSubscriberInfo[] AssignmentForwardEventSubscribers
		{
			// Works like StartEventSubscribers, but keeps Events whose EventTypeId contains
			// AssignmentForward.
			get
			{
				//载入节点事件到XMLDocument
				string eventStr = (string)this.ExtendedAttributes["Event"];
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + eventStr + "</root>");
				XmlNodeList nodes = doc.SelectNodes("/root/Event");
				ArrayList eventSubscriberList = new ArrayList();
				foreach (XmlElement node in nodes)
				{
					string eventTypeId = node.GetAttribute("EventTypeId");
					if (eventTypeId.IndexOf("AssignmentForward")>=0)
					{
						eventSubscriberList.Add(new EventSubscriberInfo(node));
					}
				}
				EventSubscriberInfo[] eventSubscribers = new EventSubscriberInfo[eventSubscriberList.Count];
				eventSubscriberList.CopyTo(eventSubscribers);
				return eventSubscribers;
			}
		}
		/// <summary>
		/// 取得当任务被拒绝时的事件订阅者列表
		/// </summary>
		public EventSubscriberInfo[] AssignmentRejectEventSubscribers
		{
			// Works like StartEventSubscribers, but keeps Events whose EventTypeId contains
			// AssignmentReject.
			get
			{
				//载入节点事件到XMLDocument
				string eventStr = (string)this.ExtendedAttributes["Event"];
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<root>" + eventStr + "</root>");
				XmlNodeList nodes = doc.SelectNodes("/root/Event");
				ArrayList eventSubscriberList = new ArrayList();
				foreach (XmlElement node in nodes)
				{
					string eventTypeId = node.GetAttribute("EventTypeId");
					if (eventTypeId.IndexOf("AssignmentReject") >= 0)
					{
						eventSubscriberList.Add(new EventSubscriberInfo(node));
					}
				}
				EventSubscriberInfo[] eventSubscribers = new EventSubscriberInfo[eventSubscriberList.Count];
				eventSubscriberList.CopyTo(eventSubscribers);
				return eventSubscribers;
			}
		}


		#endregion
	}//Activity

	/// <summary>
	/// 用于XML时间订阅节点的序列化实例
	/// </summary>
	public class EventSubscriberInfo
	{
		/// <summary>
		/// Copies five attributes of one Event element; GetAttribute yields an empty string for any
		/// that is absent, so no field ends up null.
		/// </summary>
		public EventSubscriberInfo(XmlElement element)
		{
			this.EmployeeId = element.GetAttribute("EmployeeId");
			this.EmployeeName = element.GetAttribute("Employee");
			this.EventTypeId = element.GetAttribute("EventTypeId");
			this.EventTypeName = element.GetAttribute("EventType");
			this.Description=element.GetAttribute("Description");
		}
		public string EmployeeId;
		public string EmployeeName;
		public string EventTypeId;
		public string EventTypeName;
		public string Description;
	}
}
