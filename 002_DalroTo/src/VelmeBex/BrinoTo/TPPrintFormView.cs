using System;
using System.Text;

using Microsoft.ManagementConsole;
using Dalroto.VelmeBex.BrinoTo;
using DalroTo.Common.Localization;
using DalroTo.Common.Logging;

namespace Dalroto.VelmeBex.BrinoTo
{
    /// <summary>
    /// MMC form view whose lifecycle calls are traced. Its Control must be a MainResultPaneControl
    /// and its ScopeNode a TPConnectNode, or the casts below throw.
    /// </summary>
    public class TPPrintFormView: FormView
    {
        public TPPrintFormView()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 20, "Entering TPPrintFormView::TPPrintFormView", new object[0]);
        }

        protected override void OnShow()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 37, "Entering TPPrintFormView::OnShow", new object[0]);
        }

        protected override void OnHide()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 45, "Entering TPPrintFormView::OnHide", new object[0]);
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 26, "Entering TPPrintFormView::OnInitialize", new object[0]);

            //set the multiselect selection data to indicate that the
            //enabled standard verb is refresh only.  Since our form view only
            //supports refresh, this will disable cut/copy/paste/delete on the
            //multiselected nodes, while still enabling refresh for all 
            //selected nodes.
            SelectionData.Update(null, false, null, null);
            SelectionData.EnabledStandardVerbs = StandardVerbs.Refresh;

            // restore the panel status (collapsed or not)
            ((MainResultPaneControl)this.Control).LoadCollPanelStatus();
       }

        protected override void OnShutdown(SyncStatus status)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 51, "Entering TPPrintFormView::OnShutdown", new object[0]);

            // save the panel status (collapsed or not)
            ((MainResultPaneControl)this.Control).SaveCollPanelStatus();
        }
    
        protected override void OnRefresh(AsyncStatus status)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPPrintFormView.h", 60, "Entering TPPrintFormView::OnRefresh", new object[0]);
 
            ((TPConnectNode)ScopeNode).TriggerRefreshEvent();
        }
    
    }
    /// <summary>
    /// This class handles the connection to the service.
    /// </summary>
    public class TPConnectionService
    {
        static string SERVICE_NAME = "TPConnect";

        private string m_ServerName;
        private string m_ErrorMessage;

        /// <summary>
        /// Polls every 100 ms and allows about 300 polls, roughly 30 seconds. Returns false and
        /// closes the controller if the target status is never reached. The same log text is
        /// written for both start and stop timeouts.
        /// </summary>
        bool WaitForStatus(System.ServiceProcess.ServiceController service, System.ServiceProcess.ServiceControllerStatus status)
        {
            // wait up to 30 seconds for the state change...
            int iTotalMsec = 300;

            if (service.Status != status)
            {
                do
                {
                    iTotalMsec--;
                    if (iTotalMsec <= 0)
                        break;

                    // Refresh is needed because ServiceController keeps the Status value it read
                    // earlier. Without it, the loop would never see the change.
                    service.Refresh();
                    System.Threading.Thread.Sleep(100);
                }
                while (service.Status != status);
            }

            // OK?
            if (service.Status != status)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPPrintFormView.h", 146, "Failed to start the TP Connection Service.", new object[0]);
                service.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the inner exception is a Win32Exception, the message includes its text and native
        /// error code. Otherwise, the cast gives null, the lookup throws, and the catch falls back
        /// to the outer exception's message only.
        /// </summary>
        void GenerateErrorMessage(Exception e)
        {
            try
            {
                int nativeErr = (e.InnerException as System.ComponentModel.Win32Exception).NativeErrorCode;
                m_ErrorMessage = LocalizedResources.GetString("MESSAGE_ServiceNotStartedWarning") + "\n" + LocalizedResources.GetString("STRING_Message") + " \"" + e.InnerException.Message + "\" " +
                       "\n" + LocalizedResources.GetString("STRING_Error") + ": " + nativeErr.ToString();
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPPrintFormView.h", 166, "Failed to start the selected service. Message: " + e.Message + " Inner Exception: " + e.InnerException.Message, new object[0]);
            }
            catch (Exception ex)
            {
                m_ErrorMessage = LocalizedResources.GetString("MESSAGE_ServiceNotStartedWarning") + "\n" + LocalizedResources.GetString("STRING_Message") + " \"" + e.Message + "\"";
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPPrintFormView.h", 174, "Failed to start the selected service. Message: " + e.Message + " " + ex.Message, new object[0]);
            }
        }


        #region Construction/Destruction

        public TPConnectionService(string serverName)
        {
            this.m_ServerName = serverName;
            this.m_ErrorMessage = String.Empty;
        }

        #endregion

        #region Public Methods

        public bool Start()
        {
            System.ServiceProcess.ServiceController service = null;
            try
            {
                // first Load the current config
                service = new System.ServiceProcess.ServiceController(TPConnectionService.SERVICE_NAME, m_ServerName);

                // do nothing while the service is already running
                if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    return true;
                }

                // Perform Action for current state
                if (service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    // Start the service if the current status is stopped.
                    service.Start();
                }
                else if (service.Status == System.ServiceProcess.ServiceControllerStatus.StartPending)
                {
                    // do nothin
                }
                else if (service.Status == System.ServiceProcess.ServiceControllerStatus.ContinuePending)
                {
                    // do nothin
                }
                else if (service.Status == System.ServiceProcess.ServiceControllerStatus.Paused)
                {
                    // Continue the service if the current status is paused.
                    service.Continue();
                }

                // StartPending and ContinuePending just wait here. Any other status, such as
                // StopPending, also lands here without an action and may time out.
                return WaitForStatus(service, System.ServiceProcess.ServiceControllerStatus.Running);
            }
            // if some problem occurs, generate a reasonable message to show in the main window.
            catch (Exception e)
            {
                GenerateErrorMessage(e);
            }
            return false;
        }

        /// <summary>
        /// Running or Paused leads to a stop request. StopPending is waited on. Returns true at
        /// once when the service is already stopped.
        /// </summary>
        public bool Stop()
        {
            // we want to stop the server (to let the MMC freeing it)
            System.ServiceProcess.ServiceController service = null;
            try
            {
                // first Load the current config
                service = new System.ServiceProcess.ServiceController(TPConnectionService.SERVICE_NAME, m_ServerName);

                // stop the service if it is running
                if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    service.Stop();
                }

                // do nothing while the service is already stopped
                if (service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    return true;
                }

                // Perform Action for current state
                if (service.Status == System.ServiceProcess.ServiceControllerStatus.StopPending)
                {
                    // must wait for these events to end
                }
                else if (service.Status == System.ServiceProcess.ServiceControllerStatus.Paused)
                {
                    // Stop the service if the current status is pause
                    service.Stop();
                }

                return WaitForStatus(service, System.ServiceProcess.ServiceControllerStatus.Stopped);
            }
            // if some problem occurs, generate a reasonable message to show in the main window.
            catch (Exception e)
            {
                GenerateErrorMessage(e);
            }
            return false;
        }

        /// <summary>
        /// Start is only tried after a successful stop. The error message left behind comes from
        /// whichever step failed.
        /// </summary>
        public bool Restart()
        {
            if (Stop() == false)
                return false;

            if (Start() == false)
                return false;

            return true;
        }

        /// <summary>
        /// Any failure to query the service counts as not running and also overwrites the last
        /// error message.
        /// </summary>
        public bool IsRunning()
        {
            try
            {
                // first Load the current config
                System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController(TPConnectionService.SERVICE_NAME, m_ServerName);
 
                return (service.Status == System.ServiceProcess.ServiceControllerStatus.Running);
            }
            // if some problem occurs, generate a reasonable message to show in the main window.
            catch (Exception e)
            {
                GenerateErrorMessage(e);
            }
            return false;
        }

        /// <summary>
        /// Holds the empty string until some call fails, then the most recent failure's text; a
        /// later success does not clear it.
        /// </summary>
        public String GetLastErrorMessage()
        {
            return this.m_ErrorMessage;
        }
        #endregion     
    }
}
