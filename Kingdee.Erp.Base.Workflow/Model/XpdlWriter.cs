/*
 * Declares a writer type with only a parameterless constructor.
 */
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class XpdlWriter
    {
        public XpdlWriter()
        {
        }
    }
}
