/*
 * Helpers that give dialogs an owner window from a raw handle.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DalroTo.Common
{
	public static class MsgBox
	{
		public static DialogResult Show(IntPtr owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// A handle that is not a Windows Forms control gives a null owner, so the box is shown
			// without an owner.
			return MessageBox.Show(Control.FromHandle(owner), text, caption, buttons, icon);
		}
	}
}

namespace DalroTo.Cortado.Controls
{
	/// <summary>The console's main window as the owner of dialogs.</summary>
	public class MainWindowWrapper : IWin32Window
	{
		public IntPtr Handle { get { return Process.GetCurrentProcess().MainWindowHandle; } }
	}
}
