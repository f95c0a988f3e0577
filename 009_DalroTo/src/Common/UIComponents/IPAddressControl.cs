/*
 * Lets a Windows Forms text box be read and written as an IPAddress. The getter parses the current
 * text, and the setter accepts only IPv4 or IPv6 addresses and clears the box for anything else.
 * Arrow keys stay with the box, and each paint message re-applies the stock GUI font if the
 * window's font differs.
 */
#region Using Directives

using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DalroTo.Common.Logging;
using DalroTo.Common.Native;

#endregion

namespace DalroTo.Common.UIComponents
{
    [ComVisible(false)]
    public class IPAddressControl : TextBox
    {
        public IPAddress Address
        {
            get
            {
                try
                {
                    return IPAddress.Parse(this.Text);
                }
                catch (Exception e)
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "IPAddressControl.cpp", 43, "IPAddressControl get from text '{0}' failed: {1}", this.Text, e.Message);
                    // Callers get IPAddress.None instead of an exception; a blank box, for
                    // example, yields None.
                    return IPAddress.None;
                }
            }
            set
            {
                // Null, the IPAddress.None instance and any family other than IPv4 or IPv6 take
                // the else branch.
                if (value != null && value != IPAddress.None && (value.AddressFamily == AddressFamily.InterNetwork || value.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    this.Text = value.ToString();
                }
                else
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, "IPAddressControl.cpp", 58, "IPAddressControl setting text not allowed from '{0}' fam {1}.", value != null ? value.ToString() : string.Empty, value != null ? (object)value.AddressFamily : null);
                    this.Clear();
                }
            }
        }

        public bool IsBlank
        {
            get
            {
                return this.Text.Length == 0;
            }
        }

        public IPAddressControl()
        {
            var dispose = false;
            try
            {
                this.Text = string.Empty;
                dispose = true;
            }
            finally
            {
                if (!dispose)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Hides TextBox.Clear rather than overriding it, so a call through a TextBox reference
        /// runs the base method without the Refresh.
        /// </summary>
        public new void Clear()
        {
            this.Text = string.Empty;
            this.Refresh();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys count as input keys so the box receives them instead of the form using
            // them for focus navigation.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void WndProc(ref Message msg)
        {
            if (msg.Msg == User32.WM_PAINT)
            {
                var stockFont = Gdi32.GetStockObject(Gdi32.DEFAULT_GUI_FONT);
                // The font is set only when the window's current font handle differs from the
                // stock handle, so repeated paints do not resend it.
                if (User32.SendMessage(this.Handle, User32.WM_GETFONT, IntPtr.Zero, IntPtr.Zero) != stockFont)
                {
                    var mErase = new IntPtr(1);
                    // An lParam of 1 asks for a redraw with the new font; base.WndProc below still
                    // handles the paint.
                    User32.SendMessage(this.Handle, User32.WM_SETFONT, stockFont, mErase);
                }
            }

            base.WndProc(ref msg);
        }
    }
}
