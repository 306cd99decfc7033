/*
 * Loads an XPDL file into an XmlDocument, reads it into a Package and prints each process with its
 * activities, their performers and the target of each outgoing transition. It then prints whether
 * CheckValid accepts the package, followed by the text CheckValid wrote.
 */
using System;
using System.IO;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Model;

namespace WorkflowExample
{
    /// <summary>
    /// Reads the XPDL file named on the command line, prints its processes, then validates it.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WorkflowExample <file.xpdl>");
                // Exit code 2 marks wrong usage.
                return 2;
            }
            XmlDocument doc = new XmlDocument();
            // XmlDocument.Load throws on a missing file or malformed XML, and nothing here catches
            // it.
            doc.Load(args[0]);
            Package package = new XpdlReader().ReadPackage(doc);

            foreach (Process process in package.Processes)
            {
                Console.WriteLine("Process " + process.Name + " (" + process.Id + ")");
                foreach (Activity activity in process.Activities)
                {
                    Console.WriteLine("  Activity " + activity.Name + " [" + activity.Type + "]");
                    foreach (Participant performer in activity.Performers)
                    {
                        Console.WriteLine("    performer: " + performer.Name);
                    }
                    foreach (Transition transition in activity.OutgoingTransitions)
                    {
                        Console.WriteLine("    -> " + transition.ToActivity.Name);
                    }
                }
            }

            StringWriter writer = new StringWriter();
            bool valid = package.CheckValid(writer);
            Console.WriteLine("CheckValid: " + valid);
            Console.Write(writer.ToString());
            // 0 is returned whether or not the package is valid; only the printed result reports
            // validity.
            return 0;
        }
    }
}
