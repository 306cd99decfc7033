/*
 * Tests the workflow package model built from an XPDL file that is copied beside the test
 * binaries. Each test calls LoadDocument to get a fresh XmlDocument, so edits made through XPath
 * in one test never reach another. Some tests also edit that document before building a Package,
 * through its constructor or through XpdlReader. They then check parsed values, exception
 * messages, the report written by CheckValid, and what survives Clone and ToXml. Small helpers
 * find items by their Id through reflection and take the first process or the first item of a
 * collection. The thread culture is the only shared state; one test changes it and restores it in
 * a finally block.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Kingdee.Erp.Base.Workflow;
using Kingdee.Erp.Base.Workflow.Model;
using Xunit;

namespace Tests
{
    public class WorkflowModelTests
    {
        /// <summary>
        /// Loads the package relative to the application base directory rather than the working
        /// directory, so the result does not depend on where the test runner is started. Each call
        /// parses the file again and returns a new document that callers may change freely.
        /// </summary>
        internal static XmlDocument LoadDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data/package.xpdl"));
            return doc;
        }

        /// <summary>
        /// Returns the first process in the enumeration order of package.Processes, or null when
        /// there are none. Tests that use it expect the order process to come first.
        /// </summary>
        static Process Order(Package package)
        {
            foreach (Process process in package.Processes)
                return process;
            return null;
        }

        /// <summary>
        /// Searches any collection by reading its items' Id property through reflection, so one
        /// helper serves participants, fields, applications and type declarations. An item type
        /// without a public Id property makes GetProperty return null and the call throw. When no
        /// id matches, the method returns null, and the test then fails at the next dereference.
        /// </summary>
        static object Find(ICollection items, string id)
        {
            foreach (object item in items)
            {
                string itemId = (string)item.GetType().GetProperty("Id").GetValue(item, null);
                if (itemId == id)
                    return item;
            }
            return null;
        }

        [Fact]
        public void ReadPackageReadsPackageLevelParts()
        {
            // Reads through XpdlReader.ReadPackage directly, while the other tests go through the
            // Package constructor. This test also checks package-level parts: header, redefinable
            // header, script, external references and type declarations.
            Package package = new XpdlReader().ReadPackage(LoadDocument());

            Assert.Equal("Purchase", package.Name);
            Assert.Equal("Test vendor", package.Header.Vendor);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 20, 30), package.Header.Created);
            Assert.Equal("Euro", package.Header.CostUnit);
            Assert.Equal(ConformanceClass.FullBlocked, package.ConformanceClass);
            Assert.Equal(PublicationStatus.UnderTest, package.RedefinableHeader.PublicationStatus);
            Assert.Equal("Bob", ((Responsible)package.RedefinableHeader.Responsibles[0]).Name);
            Assert.Equal("expr", package.Script.Grammar);
            ExternalPackageReference external = (ExternalPackageReference)package.ExternalPackages[0];
            Assert.Equal("common.xpdl", external.Href);
            // Extended attributes are indexed by attribute name, and their values are compared as
            // strings.
            Assert.Equal("yes", external.ExtendedAttributes["Shared"]);
            TypeDeclaration money = (TypeDeclaration)Find(package.TypeDeclarations, "money");
            Assert.Equal("2", money.ExtendedAttributes["Scale"]);
            Assert.Equal("PO", package.Code);

            // This is the package-level mail application; its formal parameters are keyed by
            // parameter id.
            Application mail = (Application)Find(package.Applications, "mail");
            Assert.Equal("Send", mail.Operate);
            FormalParameter to = (FormalParameter)mail.FormalParameters["to"];
            Assert.Equal(FormalParameterMode.Out, to.Mode);
            Assert.Equal("STRING", ((BasicType)to.DataType).Type);
        }

        [Fact]
        public void ParticipantTypesAndRelations()
        {
            // Each participant kind is told apart by its parsed ParticipantType. The relation
            // participant also carries its relation and reference details.
            Package package = new Package(LoadDocument());

            Participant dept = (Participant)Find(package.Participants, "dept");
            Assert.Equal(ParticipantType.OrganizationalUnit, dept.ParticipantType);
            Assert.Equal(2, dept.OrgType);
            Participant pool = (Participant)Find(package.Participants, "pool");
            Assert.Equal(ParticipantType.ResourceSet, pool.ParticipantType);
            Assert.Equal("ldap", pool.ExternalReference.Location);
            Assert.Equal(ParticipantType.Human, ((Participant)Find(package.Participants, "clerk")).ParticipantType);

            Participant boss = (Participant)Find(package.Participants, "boss");
            Assert.Equal(ParticipantType.Relation, boss.ParticipantType);
            Assert.Equal(RelationType.IndirectSupervisor, boss.RelationType);
            Assert.Equal(RelationRefercenceType.ProcessInitator, boss.ReferenceType);
            Assert.Equal("obj1", boss.ReferenceObjectId);

            // RelationType is evaluated when read, not cached at parse time, so editing the
            // extended attribute changes what the next read does.
            boss.ExtendedAttributes["relationType"] = "9";
            // The read is assigned to a local because a bare property access is not a valid
            // statement inside the delegate. The value 9 has no matching relation type, so the
            // read throws with the value in the message.
            XpdlParseException unknown = Assert.Throws<XpdlParseException>(delegate { object r = boss.RelationType; });
            Assert.Equal("The relation type is not known: 9", unknown.Message);
            // Removing the attribute entirely gives a different message than an unknown value
            // does.
            boss.ExtendedAttributes.Remove("relationType");
            XpdlParseException missing = Assert.Throws<XpdlParseException>(delegate { object r = boss.RelationType; });
            Assert.Equal("The participant has no relation type.", missing.Message);
        }

        [Fact]
        public void DataFieldInitialValuesFollowTheirBasicType()
        {
            Package package = new Package(LoadDocument());
            // Initial values are converted to the CLR type named by each field's basic type.
            // Examples are int 7, bool true, long 5000000000 (beyond the int range), decimal 1.5,
            // float 0.5, double 0.25, a DateTime and a string. A field whose type refers to a
            // declared type gets a null initial value instead.
            ICollection fields = package.DataFields;

            DataField count = (DataField)Find(fields, "count");
            Assert.Equal(7, count.InitialValue);
            // The count field is an array of length 4, and its initial value is still the single
            // integer 7.
            Assert.True(count.IsArray);
            Assert.Equal(4, count.Length);
            Assert.Equal(true, ((DataField)Find(fields, "flag")).InitialValue);
            Assert.Equal(5, ((DataField)Find(fields, "small")).InitialValue);
            Assert.Equal(5000000000L, ((DataField)Find(fields, "big")).InitialValue);
            Assert.Equal(new DateTime(2024, 2, 3), ((DataField)Find(fields, "day")).InitialValue);
            Assert.Equal(1.5m, ((DataField)Find(fields, "price")).InitialValue);
            Assert.Equal(0.5f, ((DataField)Find(fields, "rate")).InitialValue);
            Assert.Equal(0.25d, ((DataField)Find(fields, "ratio")).InitialValue);
            Assert.Equal("Order", ((DataField)Find(fields, "title")).InitialValue);
            DataField cost = (DataField)Find(fields, "cost");
            Assert.Equal("money", ((DeclaredType)cost.DataType).Id);
            Assert.Null(cost.InitialValue);
        }

        [Fact]
        public void ProcessActivitiesAndTransitions()
        {
            Process order = Order(new Package(LoadDocument()));

            // Process formal parameters, like application ones, are keyed by id.
            Assert.Equal("amount", ((FormalParameter)order.FormalParameters["amount"]).Id);
            Assert.Equal(DurationUnit.Hour, order.Header.DurationUnit);
            // Start and end activities are resolved to Activity objects with those ids. The
            // auto-create settings come from process extended attributes, and the date stays the
            // string "15".
            Assert.Equal("start", order.StartActivity.Id);
            Assert.Equal("end", order.EndActivity.Id);
            Assert.True(order.IsAutoCreate);
            Assert.Equal(AutoCreateRuleType.EveryMonth, order.AutoCreateRule);
            Assert.Equal("15", order.AutoCreateDate);
            ActivityExtendedRelation relation = (ActivityExtendedRelation)order.ActivityExtendedRelation["rel1"];
            Assert.Equal("notify", relation.PassiveActivity);
            Assert.Equal("Edit", relation.ApproveOpinionRight);

            Activity approve = order.GetActivity("approve");
            Assert.Equal(ActivityType.NoImplementation, approve.Type);
            Assert.Equal(2, approve.OutgoingTransitions.Count);
            // PreviousActivities is keyed by the predecessor activity's id. PostActivities is
            // keyed by the transition id, so "t3" leads to "sub".
            Assert.Equal("start", ((Activity)approve.PreviousActivities["start"]).Id);
            Assert.Equal("sub", ((Activity)approve.PostActivities["t3"]).Id);
            Assert.Equal(JoinType.And, approve.TransitionRestriction.Join);
            Assert.Equal(SplitType.Xor, order.GetActivity("start").TransitionRestriction.Split);
            // The end activity has two incoming transitions, so joins are seen from both ends of
            // the graph.
            Assert.Equal(2, order.GetActivity("end").IncomingTransitions.Count);

            Transition t2 = order.GetTransition("t2");
            // A transition with an expression has type Condition; t3 is the otherwise branch.
            Assert.Equal(ConditionType.Condition, t2.Condition.Type);
            Assert.Equal("amount > 100", t2.Condition.Expression);
            Assert.Equal(ConditionType.Otherwise, order.GetTransition("t3").Condition.Type);
            Assert.Equal("red", order.GetTransition("t5").ExtendedAttributes["Color"]);

            AtomicActivity notify = (AtomicActivity)order.GetActivity("notify");
            Assert.Equal(ActivityType.Tool, notify.Type);
            Tool tool = notify.Tools[0];
            // The tool's application is the same instance that the process lookup returns, not a
            // copy. The tool's actual parameters are keyed by their position as a string, starting
            // at "1".
            Assert.Same(order.GetApplication("mail"), tool.Application);
            Assert.Equal("amount", ((ActualParameter)tool.ActualParameters["1"]).Value);
            Assert.Equal("title", ((ActualParameter)tool.ActualParameters["2"]).Value);
            // Tools.ContainsKey takes the activity's DocumentHashCode along with the application
            // id.
            Assert.True(notify.Tools.ContainsKey(notify.DocumentHashCode, "mail"));

            Subflow sub = (Subflow)order.GetActivity("sub");
            Assert.Equal("delivery", sub.SubProcessId);
            Assert.Equal(ExecutionMode.Asynchr, sub.ExecutionMode);
            Assert.Equal("amount", ((ActualParameter)sub.ActualParameters["1"]).Value);

            ActivitySet review = order.GetActivitySet("review");
            Activity check = review.GetActivity("check");
            // Activities and transitions inside an activity set point back to the enclosing
            // process, not to the set. Their tools resolve applications through that process.
            Assert.Same(order, check.Process);
            Assert.Same(order.GetApplication("mail"), ((AtomicActivity)check).Tools[0].Application);
            Assert.Equal("checked", ((Transition)FirstOf(check.OutgoingTransitions)).ToActivity.Id);
            Assert.Same(order, review.GetTransition("c1").Process);
        }

        /// <summary>
        /// Returns the first enumerated item, or null for an empty collection, for collections that
        /// have no indexer.
        /// </summary>
        static object FirstOf(ICollection items)
        {
            foreach (object item in items)
                return item;
            return null;
        }

        [Fact]
        public void ActivityPerformersEventsAndMessages()
        {
            Activity approve = Order(new Package(LoadDocument())).GetActivity("approve");

            // Performers merges the participants named by the activity, and lookup is by
            // participant id.
            ParticipantCollection performers = approve.Performers;
            Assert.Equal(2, performers.Count);
            Assert.True(performers.ContainsKey("buyer"));
            Assert.True(performers.ContainsKey("manager"));
            Assert.False(performers.ContainsKey("auditor"));
            // PerformersGroup holds one Hashtable per group. Each table is keyed by a condition
            // expression and maps to the participants chosen when that condition applies.
            Hashtable group = (Hashtable)approve.PerformersGroup[0];
            Assert.Single(approve.PerformersGroup);
            Assert.Equal("manager", ((ParticipantCollection)group["amount > 100"])[0].Id);

            // Subscribers are split by event kind; an event with no subscribers yields an empty
            // array rather than null.
            EventSubscriberInfo[] started = approve.StartEventSubscribers;
            Assert.Single(started);
            Assert.Equal("Ann", started[0].EmployeeName);
            Assert.Equal("e2", approve.CompleteEventSubscribers[0].EmployeeId);
            Assert.Empty(approve.ErrorEventSubscribers);
            Assert.Equal("e3", approve.AssignmentForwardEventSubscribers[0].EmployeeId);

            Assert.Equal(SendMessageMode.Initiator, approve.SendMessageMode);
            // OutputArgs keeps the order of the listed field ids.
            Assert.Equal(new object[] { "amount", "title" }, approve.OutputArgs.ToArray());

            XmlDocument doc = LoadDocument();
            ((XmlElement)doc.SelectSingleNode("//ExtendedAttribute[@Name='MessageOutputs']")).SetAttribute("Option", "All, Initiator");
            SendMessageMode mode = Order(new Package(doc)).GetActivity("approve").SendMessageMode;
            // Only the Assigner bit is tested, by masking the parsed mode.
            Assert.NotEqual(SendMessageMode.Assigner, mode & SendMessageMode.Assigner);
        }

        [Fact]
        public void PackageWhoseIdIsNotGlobalIsRefused()
        {
            XmlDocument doc = LoadDocument();
            // Changing the root element's Id makes the constructor throw WfException, and the
            // message quotes the expected 'Global' id.
            doc.DocumentElement.SetAttribute("Id", "Local");
            WfException e = Assert.Throws<WfException>(delegate { new Package(doc); });
            Assert.Contains("'Global'", e.Message);
        }

        /// <summary>
        /// CheckValid writes one message per broken rule to the writer and returns the overall
        /// result. The helper returns the written text and passes the boolean out, so tests can
        /// check both.
        /// </summary>
        static string Check(XmlDocument doc, out bool valid)
        {
            StringWriter writer = new StringWriter();
            valid = new Package(doc).CheckValid(writer);
            return writer.ToString();
        }

        [Fact]
        public void CheckValidAcceptsTheValidPackage()
        {
            bool valid;
            string written = Check(LoadDocument(), out valid);
            Assert.True(valid);
            // A valid package writes nothing at all, not just no errors.
            Assert.Equal("", written);
        }

        [Fact]
        public void CheckValidReportsEachRuleBroken()
        {
            bool valid;
            XmlDocument doc = LoadDocument();
            // Removing the StartActivity extended attribute leaves the process without a start
            // activity. Parsing still succeeds, and only validation reports it.
            XmlNode start = doc.SelectSingleNode("//ExtendedAttribute[@Name='StartActivity']");
            start.ParentNode.RemoveChild(start);
            Assert.Contains("Process 'Order' has no start activity.", Check(doc, out valid));
            Assert.False(valid);

            doc = LoadDocument();
            // The XPath is limited to the process-level Applications, so the package-level mail
            // application keeps its Operate. The two messages differ in what they name: the rule
            // message gives the id "mail" and the summary gives the name "Mail".
            XmlNode operate = doc.SelectSingleNode("//WorkflowProcess/Applications//ExtendedAttribute[@Name='Operate']");
            operate.ParentNode.RemoveChild(operate);
            string written = Check(doc, out valid);
            Assert.False(valid);
            Assert.Contains("The application has no Operate. (mail)", written);
            Assert.Contains("The application is not valid. (Mail)", written);

            doc = LoadDocument();
            XmlNode approve = doc.SelectSingleNode("//Activity[@Id='approve']");
            // Both the single Performer form and the Performers list are removed, so no performer
            // source is left for the approve activity.
            foreach (XmlNode performer in approve.SelectNodes("Performer|Performers"))
                approve.RemoveChild(performer);
            written = Check(doc, out valid);
            Assert.False(valid);
            Assert.Contains("An activity without implementation needs at least one performer. Activity: Approve", written);

            doc = LoadDocument();
            ((XmlElement)doc.SelectSingleNode("//Activity[@Id='notify']/Implementation/Tool")).SetAttribute("Id", "fax");
            written = Check(doc, out valid);
            Assert.False(valid);
            Assert.Contains("Invalid application : fax", written);
            Assert.Contains("The activity is not valid. (Notify)", written);
        }

        [Fact]
        public void ActivityWithoutImplementationChildIsRejected()
        {
            XmlDocument doc = LoadDocument();
            // RemoveAll clears both the children and the attributes of Implementation. A missing
            // implementation is a parse error thrown by the constructor, not a validation message.
            doc.SelectSingleNode("//Activity[@Id='notify']/Implementation").RemoveAll();
            XpdlParseException e = Assert.Throws<XpdlParseException>(delegate { new Package(doc); });
            Assert.Contains("Activity 'Notify' defines no implementation.", e.Message);
        }

        [Fact]
        public void CloneReadsBackWhatToXmlWrites()
        {
            Package original = new Package(LoadDocument());
            // Clone goes through ToXml and reads the result back, so each value asserted below is
            // one that the write path keeps. RedefinableHeader, external packages and package
            // extended attributes come back null or empty.
            Package clone = original.Clone();

            Assert.Equal("Test vendor", clone.Header.Vendor);
            Assert.Equal(original.Header.Created, clone.Header.Created);
            Assert.Equal("hr", clone.Header.PriorityUnit);
            Assert.Equal(ConformanceClass.FullBlocked, clone.ConformanceClass);
            Assert.Equal("text/csharp", clone.Script.Type);
            Assert.Equal("expr", clone.Script.Grammar);
            Assert.Null(clone.RedefinableHeader);
            Assert.Empty(clone.ExternalPackages);
            Assert.Empty(clone.ExtendedAttributes);

            TypeDeclaration money = (TypeDeclaration)Find(clone.TypeDeclarations, "money");
            Assert.Equal("An amount", money.Description);
            Assert.Equal("2", money.ExtendedAttributes["Scale"]);

            // Counts check that nothing is duplicated or dropped on the round trip: 4
            // participants, 11 data fields, and 5 activities and 5 transitions in the order
            // process.
            Assert.Equal(4, clone.Participants.Count);
            Participant dept = (Participant)Find(clone.Participants, "dept");
            Assert.Equal(ParticipantType.OrganizationalUnit, dept.ParticipantType);
            Assert.Equal("Buyers", dept.Description);
            Assert.Equal(2, dept.OrgType);
            Assert.Equal("ns", ((Participant)Find(clone.Participants, "pool")).ExternalReference.Namespace);
            Participant boss = (Participant)Find(clone.Participants, "boss");
            Assert.Equal("p9", boss.ParterId);
            Assert.Equal(RelationType.IndirectSupervisor, boss.RelationType);
            Assert.Equal(RelationRefercenceType.ProcessInitator, boss.ReferenceType);

            Application mail = (Application)Find(clone.Applications, "mail");
            Assert.Equal("Sends mail", mail.Description);
            Assert.Equal("Send", mail.Operate);
            FormalParameter to = (FormalParameter)mail.FormalParameters["to"];
            Assert.Equal(1, to.Index);
            Assert.Equal(FormalParameterMode.Out, to.Mode);
            Assert.Equal("STRING", ((BasicType)to.DataType).Type);

            Assert.Equal(11, clone.DataFields.Count);
            DataField count = (DataField)Find(clone.DataFields, "count");
            Assert.True(count.IsArray);
            Assert.Equal(4, count.Length);
            Assert.Equal(7, count.InitialValue);
            Assert.Equal(new DateTime(2024, 2, 3), ((DataField)Find(clone.DataFields, "day")).InitialValue);
            Assert.Equal("Order title", ((DataField)Find(clone.DataFields, "title")).Description);
            Assert.Equal("money", ((DeclaredType)((DataField)Find(clone.DataFields, "cost")).DataType).Id);
            DataField order = (DataField)Find(clone.DataFields, "order");
            // A data field typed by an external reference keeps its location and extended
            // attributes.
            Assert.Equal("erp", ((ExternalReference)order.DataType).Location);
            Assert.Equal("head", order.ExtendedAttributes["Bind"]);

            Process process = Order(clone);
            Assert.Equal("start", process.StartActivity.Id);
            Assert.Equal("end", process.EndActivity.Id);
            Assert.Equal(5, process.Activities.Count);
            Assert.Equal(5, process.Transitions.Count);
            Assert.Equal(2, process.GetActivity("approve").Performers.Count);
            Assert.Equal("15", process.AutoCreateDate);
            Assert.Equal("checked", process.GetActivitySet("review").GetTransition("c1").ToActivity.Id);

            StringWriter writer = new StringWriter();
            // The cloned package still passes validation, so the rewritten references still
            // resolve.
            Assert.True(clone.CheckValid(writer));

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The milliseconds check that the saved timestamp keeps sub-second precision.
                // Writing under en-US and reading under en-GB, which order day and month
                // differently, checks that the stored form does not depend on culture.
                original.Header.Created = new DateTime(2024, 5, 1, 10, 20, 30, 250);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                XmlDocument saved = original.ToXml();
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Assert.Equal(original.Header.Created, new Package(saved).Header.Created);
            }
            finally
            {
                // Restores the thread's culture even if an assertion fails, so later tests on the
                // same thread are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReaderFillsHeaderAndScript()
        {
            XmlDocument doc = LoadDocument();
            Package package = new Package(doc);
            XmlDocument other = new XmlDocument();
            // This minimal XML has a vendor and created date but no CostUnit, and a script type
            // but no Grammar.
            other.LoadXml("<P><PackageHeader><Vendor>Other</Vendor><Created>2020-01-02</Created></PackageHeader>"
                + "<Script><Type>text/js</Type><Version>5</Version></Script></P>");
            XpdlReader reader = new XpdlReader();

            // Reading into the package's existing header and script objects overwrites them.
            // Fields absent from the new XML become null, so the earlier "Euro" and "expr" values
            // are cleared, as checked below.
            reader.ReadPackageHeader(other.SelectSingleNode("/P/PackageHeader"), package.Header);
            reader.ReadScript(other.SelectSingleNode("/P/Script"), package.Script);

            Assert.Equal("Other", package.Header.Vendor);
            Assert.Equal(new DateTime(2020, 1, 2), package.Header.Created);
            Assert.Null(package.Header.CostUnit);
            Assert.Equal("text/js", package.Script.Type);
            Assert.Null(package.Script.Grammar);
        }
    }
}
