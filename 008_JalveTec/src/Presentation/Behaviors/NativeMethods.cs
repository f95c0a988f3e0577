using System;
using System.Runtime.InteropServices;

namespace JalveTec.Presentation.Behaviors
{
    /// <summary>
    /// NativeMethods
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Retrieves the system menu for the window.
        /// </summary>
        /// <param name="hWnd">The window handle.</param>
        /// <param name="bRevert">Set to FALSE to return the current system menu.</param>
        /// <returns>The return value is the handle of the system menu for the window (if the bRevert parameter is FALSE) or, if the window's system menu has been restored to the default, the return value is NULL.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Painted the custom context menu.
        /// </summary>
        /// <param name="hmenu">Menu item.</param>
        /// <param name="fuFlags">The xy coordinate flags.</param>
        /// <param name="x">The x point of the tracking menu.</param>
        /// <param name="y">The y point of the tracking menu.</param>
        /// <param name="hwnd">The window item of the tracking menu.</param>
        /// <param name="lptpm">Additional arguments wrt to xy coordinates.</param>
        /// <returns>Non-zero if successful otherwise zero.</returns>
        [DllImport("user32.dll")]
        internal static extern int TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        /// <summary>
        /// Provide the custom command to the application window's event queue.
        /// </summary>
        /// <param name="hWnd">The window.</param>
        /// <param name="Msg">The message id to be sent.</param>
        /// <param name="wParam">Additional parameters.</param>
        /// <param name="lParam">Additional parameters.</param>
        /// <returns>Non-zero if the operation to add the command to the message queue was successful.</returns>
        [DllImport("user32.dll")]
        internal static extern IntPtr PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Un-/Enable a menu item, but disable only the close button of a window.
        /// </summary>
        /// <param name="hMenu">The context menu.</param>
        /// <param name="uIDEnableItem">The menu item uid.</param>
        /// <param name="uEnable">Un-/enable flag.</param>
        /// <returns>True otherwise false on error.</returns>
        /// <remarks>Windwos allow us to disable the close button, but this diables the close menu item in the context menu, which this function can re-establish.</remarks>
        [DllImport("user32.dll")]
        internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
    }
}
