using DalroTo.MMC.AutoConnect.Data.Models;

namespace DalroTo.MMC.AutoConnect.Data
{
	/// <summary>
	/// Fills the values of a group that can be derived from the others: a group without a name is
	/// named by its id, a target without a session printer name by its target string.
	/// </summary>
	public static class TargetGroupValueGenerator
	{
		public static TargetGroup GenerateMissingValues(TargetGroup group)
		{
			if (group?.Targets == null)
				return null;
			if (string.IsNullOrEmpty(group.Name))
				group.Name = group.Id;
			foreach (var target in group.Targets)
			{
				if (string.IsNullOrEmpty(target.SessionPrinterName))
					target.SessionPrinterName = target.TargetString;
			}
			return group;
		}
	}
}
