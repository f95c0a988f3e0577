/*
 * Saves four DWORD values (Left, Top, Width and Height) while a form is in normal state. It
 * restores them later by switching the form to manual placement.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// Keeps a window's size and place per unit and window name, under
	/// HKCU\Software\DalroTo\&lt;unit&gt;\&lt;name&gt;.
	/// </summary>
	public static class PersistentControl
	{
		private static string KeyName(string unit, string name)
		{
			return @"Software\DalroTo\" + unit + @"\" + name;
		}

		public static void RestoreSizeAndPosition(string unit, string name, Form form)
		{
			using (var key = Registry.CurrentUser.OpenSubKey(KeyName(unit, name)))
			{
				// A missing key or Width value means nothing was saved, so the form keeps its own
				// start position.
				if (key == null || key.GetValue("Width") == null)
					return;
				form.StartPosition = FormStartPosition.Manual;
				// Each value is cast to int, which fits the DWORDs written by
				// PersistSizeAndLocation.
				form.Bounds = new Rectangle((int)key.GetValue("Left"), (int)key.GetValue("Top"), (int)key.GetValue("Width"), (int)key.GetValue("Height"));
			}
		}

		public static void PersistSizeAndLocation(string unit, string name, Form form)
		{
			// Bounds of a minimized or maximized form are not saved, so the last normal bounds
			// stay stored.
			if (form.WindowState != FormWindowState.Normal)
				return;
			using (var key = Registry.CurrentUser.CreateSubKey(KeyName(unit, name)))
			{
				key.SetValue("Left", form.Left, RegistryValueKind.DWord);
				key.SetValue("Top", form.Top, RegistryValueKind.DWord);
				key.SetValue("Width", form.Width, RegistryValueKind.DWord);
				key.SetValue("Height", form.Height, RegistryValueKind.DWord);
			}
		}
	}
}
