// Stand-in for the HR system's organizational-unit facade, which reads its own database and
// cannot be had here. It answers GetCode, the only member the expression engine calls, from
// orgunits.txt beside the assemblies.
using System;
using System.IO;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// Looks up org units by id in orgunits.txt: one unit a line, its id then its hierarchical
	/// code ("01.02"); lines starting with '#' are comments.
	/// </summary>
	public class OrganizationalUnit
	{
		private OrganizationalUnit() {}

		/// <summary>
		/// The unit's hierarchical code; an id without an entry throws ArgumentException.
		/// </summary>
		public static string GetCode(Guid id)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "orgunits.txt");
			foreach (string line in File.ReadAllLines(path))
			{
				string[] fields = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length == 2 && !fields[0].StartsWith("#") && new Guid(fields[0]) == id)
				{
					return fields[1];
				}
			}
			throw new ArgumentException("no org unit with id " + id, "id");
		}
	}
}
