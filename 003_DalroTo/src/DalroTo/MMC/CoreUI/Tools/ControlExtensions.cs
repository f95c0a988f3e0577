using System;
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.Tools
{
	public static class ControlExtensions
	{
		/// <summary>
		/// Runs the action on the control's UI thread: queued (the default), or waited for when
		/// synchronous is true. A disposed control drops it; with catchExceptions (the default) an
		/// exception of the action is logged instead of passed on.
		/// </summary>
		public static void SafeInvoke(this Control control, Action action, bool? synchronous = null, bool? catchExceptions = null)
		{
			if (control == null || control.IsDisposed || !control.IsHandleCreated)
				return;
			MethodInvoker run = () =>
			{
				if (catchExceptions == false)
				{
					action();
					return;
				}
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Log.Err(ex, null, "SafeInvoke");
				}
			};
			try
			{
				if (synchronous == true)
					control.Invoke(run);
				else
					control.BeginInvoke(run);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
		}
	}
}
