/*
 * Tells RefreshEvent subscribers which action is requested and which property sheet, if any,
 * raised it.
 */
using System;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
public class HAControlEventArgs : EventArgs
{
    public enum operation
    {
        restart_services,
        refresh_configuration,
		configure_services,
    }

    private operation m_Operation;
	private Microsoft.ManagementConsole.PropertySheet m_CallingWindow;

	public operation Operation {
		get { return m_Operation; }
		set { m_Operation = value; }
	}

	/// <summary>
	/// Null when the event comes from MMC's refresh or from the result-pane refresh entry.
	/// </summary>
	public Microsoft.ManagementConsole.PropertySheet CallingWindow {
		get { return m_CallingWindow; }
		set { m_CallingWindow = value; }
	}
}
}
