namespace DalroTo.MMC
{
	/// <summary>
	/// Levels of the ILog interfaces of CoreUI and the AutoConnect data layer.
	/// </summary>
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warn,
		Warning = Warn,
		Error,
		Fatal
	}
}
