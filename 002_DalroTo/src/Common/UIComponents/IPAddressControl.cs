/*
 * Provides a text box for entering an IP address. Reading Address parses the current text; if
 * parsing fails it logs the error and returns IPAddress.None. Writing Address shows the value only
 * if it is a non-null IPv4 or IPv6 address other than the None instance; otherwise it logs and
 * empties the box. Arrow keys stay with the box for editing, and each paint message first makes
 * sure the box uses the stock default GUI font.
 */
using System;
using System.Net;
using System.Windows.Forms;

using DalroTo.Common;
using DalroTo.Common.Logging;
using DalroTo.Common.Native;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// A basic IPAddress textual input control.
	/// </summary>
	public class IPAddressControl : TextBox
	{
		public IPAddressControl()
			: base()
		{
			// If setting the initial text throws, success stays false and the finally block
			// disposes the half-built control before the exception propagates.
			bool success = false;
			try
			{
				// empty text box
				this.Text = string.Empty;

				success = true;
			}
			finally
			{
				if (!success)
				{
					this.Dispose(true);
				}
			}
		}

		// Set to IPAddress.None if failed
		public IPAddress Address
		{
			get
			{
				try
				{
					return IPAddress.Parse(this.Text);
				}
				catch (Exception ex)
				{
					DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "IPAddressControl.cpp", 43, "IPAddressControl get from text '{0}' failed: {1}", new object[] { this.Text, ex.Message });
					return IPAddress.None;
				}
			}

			set
			{
				if ((value != null) && (value != IPAddress.None) &&
					 ((value.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ||
					  (value.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)))
				{
					this.Text = value.ToString();
				}
				else
				{
					DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, "IPAddressControl.cpp", 58, "IPAddressControl setting text not allowed from '{0}' fam {1}.", new object[] { (value != null) ? value.ToString() : "null", (value != null) ? (object)value.AddressFamily : null });
					this.Clear();
				}
			}
		}

		public bool IsBlank
		{
			get { return (this.Text.Length == 0); }
		}

		public void Clear()
		{
			this.Text = String.Empty;
			this.Refresh();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// The low 16 bits hold the key code without modifier bits, so Shift+Left masks to Left
			// and returns true, as Up, Right and Down do, letting the box keep the key instead of
			// moving focus.
			if (((int)keyData & 0xFFFF) >= (int)Keys.Left &&
			     ((int)keyData & 0xFFFF) <= (int)Keys.Down)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void WndProc(ref  Message msg )
		{
			if (msg.Msg == (int)(User32.WM_PAINT))
			{
				// change font to ms-shell-dlg style
				IntPtr hDefFont = Gdi32.GetStockObject(Gdi32.DEFAULT_GUI_FONT);

				// Comparing first means the font is sent only when it differs, not on every paint.
				if (User32.SendMessage(this.Handle, User32.WM_GETFONT, IntPtr.Zero, IntPtr.Zero) != hDefFont)
				{
					IntPtr lParam = new IntPtr(1); // redraw
					User32.SendMessage(this.Handle, User32.WM_SETFONT, hDefFont, lParam);
				}
			}

			base.WndProc(ref msg);
		}
	}
}
