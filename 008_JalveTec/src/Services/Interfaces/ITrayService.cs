/*
 * Tray contract that shows the tray with a warning or info balloon, hides it, and exposes State
 * and a settable TrayChanged handler.
 */
using System;

namespace JalveTec.Services.Interfaces
{
    public interface ITrayService
    {
        TrayServiceState State { get; }

        void ShowTrayWithBalloonWarn();
        void ShowTrayWithBalloonInfo();
        void HideTray();

        EventHandler<TrayServiceState> TrayChanged { get; set; }
    }
}
