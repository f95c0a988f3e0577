namespace DalroTo.MMC.AutoConnect.Data.Tools
{
	/// <summary>
	/// The log of CoreUI under the data layer's namespace.
	/// </summary>
	public class Log : DalroTo.MMC.CoreUI.Tools.Log
	{
		private Log()
		{
		}
	}
}
