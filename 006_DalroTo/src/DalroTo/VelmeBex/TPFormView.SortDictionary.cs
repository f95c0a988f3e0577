using System.Collections.Generic;
using System.Linq;

namespace DalroTo.VelmeBex
{
	public partial class TPFormView
	{
		/// <summary>
		/// The add-ons in the order the form view lists them: by priority, then by name.
		/// </summary>
		private static Dictionary<string, Extension> SortDictionary(Dictionary<string, Extension> extensions)
		{
			Dictionary<string, Extension> sorted = new Dictionary<string, Extension>();
			foreach (KeyValuePair<string, Extension> pair in extensions.OrderBy(p => p.Value._priority).ThenBy(p => p.Value._displayName))
			{
				sorted.Add(pair.Key, pair.Value);
			}
			return sorted;
		}
	}
}
