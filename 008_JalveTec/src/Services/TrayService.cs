/*
 * Controls a Windows Forms notification icon and a state recording whether the app is in the tray.
 * Showing a balloon moves to a tray state, and clicking the icon returns to AppVisible. Each State
 * change sets icon visibility from the AppInTray flag and raises TrayChanged, which
 * ExceptionQueueService listens to. BeginInit loads the icon image and tooltip text from embedded
 * and localized resources.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NLog;
using JalveTec.Services.Interfaces;

namespace JalveTec.Services
{
    public class TrayService : ITrayService, System.ComponentModel.ISupportInitialize
    {
        private readonly ILocalizationService locSvc;
        private TrayServiceState state;

        private readonly NotifyIcon trayHandler = new NotifyIcon();

        public TrayService(ILocalizationService locSvc)
        {
            this.locSvc = locSvc;

            // A click anywhere on the icon brings the app back to AppVisible.
            trayHandler.Click += (sender, args) =>
            {
                HideTray();
            };
        }

        public void ShowTrayWithBalloonInfo()
        {
            var appName = locSvc.GetLocalizedString("APP_SHELL_HANDLER_BALLOON");
            // The state comes first: it puts the icon in the tray, and a balloon shows only there.
            State = TrayServiceState.TrayAndClosing;
            // The balloon shows for 5000 ms with the icon's tooltip text, which BeginInit sets.
            trayHandler.ShowBalloonTip(5000, appName, trayHandler.Text, ToolTipIcon.Info);
        }

        public void ShowTrayWithBalloonWarn()
        {
            var appName = locSvc.GetLocalizedString("APP_SHELL_HANDLER_BALLOON");
            var onOrErrors = locSvc.GetLocalizedString("ONE_OR_MORE_ERRORS_OCCURED");
            // This state defers exception handling in ExceptionQueueService until the icon is
            // clicked.
            State = TrayServiceState.AppInTray;
            trayHandler.ShowBalloonTip(5000, appName, onOrErrors, ToolTipIcon.Warning);
        }

        public void HideTray()
        {
            State = TrayServiceState.AppVisible;
        }

        public EventHandler<TrayServiceState> TrayChanged { get; set; }

        public TrayServiceState State
        {
            get => state;
            private set
            {
                state = value;
                trayHandler.Visible = value.HasFlag(TrayServiceState.AppInTray);
                OnTrayChanged();
            }
        }

        private void OnTrayChanged()
        {
            // Raised synchronously on whatever thread changed the state.
            TrayChanged?.Invoke(this, State);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            using (var stream = System.Reflection.Assembly
                       .GetExecutingAssembly()
                       .GetManifestResourceStream("JalveTec.Presentation.Resources.printer-self-service.ico"))
            {
                // A missing icon resource aborts initialization with an ApplicationException.
                if (stream == null) throw new ApplicationException();
                var desc = locSvc.GetLocalizedString("APP_SHELL_HANDLER_DESCRIPTION");
                // Cut to at most 63 characters; a 70-character description keeps its first 63.
                desc = desc.Substring(0, Math.Min(desc.Length, 63));
                // The icon is built while the stream is still open inside the using block.
                trayHandler.Icon = new System.Drawing.Icon(stream);
                trayHandler.Visible = false;
                trayHandler.Text = desc;
                trayHandler.BalloonTipIcon = ToolTipIcon.Info;
            }
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
