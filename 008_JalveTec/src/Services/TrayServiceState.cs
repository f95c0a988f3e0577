/*
 * Flags values: AppVisible is 0, AppInTray is 1, Closing is 2, and TrayAndClosing is 3, combining
 * both.
 */
using System;

namespace JalveTec.Services
{
    [Flags]
    public enum TrayServiceState : uint
    {
        AppVisible = 0,
        AppInTray = 1 << 0,
        Closing = 1 << 1,
        TrayAndClosing = AppInTray | Closing
    }
}
