using System.Threading;
using System.Resources;
using System.Globalization;
using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// Looks up localised messages by key in the assembly's resources; cannot be instantiated.
	/// </summary>
	public class LocalUtils
	{
		private LocalUtils() {}

		public static string FormatResourceString(string key)
		{
			return GetResourceString(key);
		}

		private static string GetResourceString(string key)
		{
			// Double-checked lock so the resource manager is created only once when several
			// threads call at the same time.
			if (resourceManager == null)
			{
				lock (typeof(LocalUtils))
				{
					if (resourceManager == null)
					{
						resourceManager = new ResourceManager("Kingdee.Erp.Base.Workflow.Model.Model", typeof(LocalUtils).Module.Assembly);
					}
				}
			}

            // The database setting's culture overrides the thread UI culture; the thread
            // culture is used only when the setting gives null.
            CultureInfo ci = WorkflowRuntime.DbSetting.CultureInfo;
            
            if(ci==null)
                return resourceManager.GetString(key, Thread.CurrentThread.CurrentUICulture);

            return resourceManager.GetString(key, ci);
		}
		private static ResourceManager resourceManager = null;
		
	}
}
