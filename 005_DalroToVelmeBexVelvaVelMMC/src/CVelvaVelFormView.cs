/*
 * Provides an MMC form view for one server node with three action-pane verbs: edit the settings in
 * a property sheet, restart the VelvaVel service on the node's server, and push the control's
 * current settings to computers picked from Active Directory. The push runs on a BackgroundWorker
 * while a modal progress dialog is shown. The worker expands the picked groups into host names,
 * loads each host's configuration and asks on the snap-in thread whether to restart when service
 * settings differ. It then stores the control's values and restarts services as chosen. Failures
 * collect in m_failedServer and a cancel sets m_wasCanceled; SendConfig reads both after the
 * dialog closes to choose its message.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.Common;
using DalroTo.VelmeBex.AppearanceManager.MMC;
using DalroTo.Common.UIComponents.ObjectPicker;
using System.DirectoryServices;
using DalroTo.Common.UIComponents;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// Its Control is cast to CVelvaVelControl and its ScopeNode to CVelvaVelNode without checks,
    /// so pairing it with any other control or node type throws InvalidCastException.
    /// </summary>
    public class CVelvaVelFormView : FormView
    {
        /// <summary>
        /// Keys for the verbs that configure_action_item can enable or disable; OnInitialize maps
        /// each one to its pane index.
        /// </summary>
        public enum actions
        {
            edit_config,
            send_config,
            restart_tlpdaemon,
        };

        /// <summary>
        /// Set by RunWorkerCompleted when the worker ended cancelled and reset by
        /// InitBackgroundWorker; SendConfig uses it to suppress the success message.
        /// </summary>
        private bool m_wasCanceled;
        /// <summary>
        /// Newline-separated list of picked item names, host names and error messages that failed
        /// during one push; an empty string means nothing failed.
        /// </summary>
        private string m_failedServer;
        /// <summary>
        /// Paths of groups already expanded in the current push; AddChildren uses it to enter each
        /// group at most once.
        /// </summary>
        private List<string> m_visitedGroups = new List<string>();
        /// <summary>
        /// Recreated for every push by InitBackgroundWorker.
        /// </summary>
        private BackgroundWorker m_brWorker;
        private FormProgress m_Progress;
        private Control m_VelvaVelControl;
        private string m_ServerName;
        /// <summary>
        /// Maps each verb key to the index that ActionsPaneItems.Add returned; it stays null until
        /// OnInitialize runs.
        /// </summary>
        private Dictionary<actions, int> _action_id_to_index;

        public CVelvaVelFormView()
        :base()
        {
            m_wasCanceled = false;
        }

        /// <summary>
        /// Delegates to the scope node, so it works only while the node is a CVelvaVelNode.
        /// </summary>
        public string GetServerName()
        {
            return ((CVelvaVelNode)ScopeNode).GetServerName();
        }

        /// <summary>
        /// Shows the AD computer picker, owned by the process's main window, and runs the push if
        /// anything was picked. ShowDialog blocks until the worker's completion handler sets the
        /// dialog result, so m_failedServer and m_wasCanceled hold their final values when they are
        /// read below.
        /// </summary>
        public void SendConfig()
        {
            m_failedServer = "";
            ComputerPicker dlg = new ComputerPicker(false);
            Process proc = Process.GetCurrentProcess();
            try
            {
                IntPtr ptr = proc.MainWindowHandle;
                ObjectPicker.ADItem[] sel_objects =
                                                dlg.ShowComputerPickerAD(ptr);
                // A null result means the picker closed with no choice; nothing is sent and no
                // message appears.
                if (sel_objects != null)
                {
                    // The worker and the dialog are built fresh, with their handlers wired, before
                    // the worker starts, so no handler from an earlier push stays attached.
                    InitBackgroundWorker();
                    InitProgressForm();

                    // The picked items reach OnBackgroundWorker_DoWork as e.Argument.
                    m_brWorker.RunWorkerAsync(sel_objects);
                    ScopeNode.SnapIn.Console.ShowDialog(m_Progress);

                    // A failure outranks a cancel: a run cancelled after some host had failed
                    // still shows the failure list, and the success message appears only when
                    // neither happened.
                    if (!string.IsNullOrEmpty(m_failedServer))
                    {
                        MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_SEND_CONF") + "\n\n" + m_failedServer,
                                        Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 178, LogLevel.Error,
                                                  Localization.GetInstance()
                                                              .GetResourceString("FAIL_SEND_CONF") + "\n\n" + m_failedServer);
                    }
                    else if (!m_wasCanceled)
                    {
                        MessageBox.Show(Localization.GetInstance().GetResourceString("SEND_SUCCESS"),
                                        Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the picker, the dialog setup or the modal wait go only to the
                // log; the user sees no message. Errors inside the worker arrive through
                // RunWorkerCompleted instead.
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 189, LogLevel.Error, "Fail to open ComputerPicker: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false before OnInitialize has built the map or for a key that was never
        /// registered. Otherwise it sets Enabled on the pane item at the stored index and returns
        /// true.
        /// </summary>
        public bool configure_action_item(actions action_id, bool enable)
        {
            if (_action_id_to_index is null) return false;
            if (!(_action_id_to_index.ContainsKey(action_id))) return false;

            int index;
            index = _action_id_to_index[action_id];
            ((Microsoft.ManagementConsole.Action)ActionsPaneItems[index]).Enabled = enable;
            return true;
        }

        /// <summary>
        /// Binds the control to the node's server and registers the verbs with their indexes. It
        /// then asks the node to refresh and only after that reads the HA mode that decides whether
        /// the restart verb is enabled.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 39, LogLevel.Info, "Initialize FormView");

                base.OnInitialize(status);

                // The map is rebuilt on every initialize, so its indexes always match the pane
                // items added below.
                _action_id_to_index = new Dictionary<actions, int>();
                // The control is cached here; OnAction and the worker read the user's settings
                // from this field.
                m_VelvaVelControl = (CVelvaVelControl)Control;
                ((CVelvaVelControl)m_VelvaVelControl).SelectedComputer = ((CVelvaVelNode)ScopeNode).GetServerName();

                // Add Action-Pane verbs
                //
                int index;
                // Add returns the new item's index. If the pane starts empty, edit gets 0, the
                // separator 1, send 2 and restart 3; the separator's index is not stored because
                // it is never toggled.
                index = ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(
                                                        Localization.GetInstance().GetResourceString("EDIT_SETTINGS"),
                                                        Localization.GetInstance().GetResourceString("EDIT_SETTINGS_DESC"),
                                                        (int)CAppearanceFormView.IconsActions.eIcon_Print))
                    ;
                _action_id_to_index.Add(actions.edit_config, index);

                // Add separator
                ActionsPaneItems.Add(new ActionSeparator());

                index = ActionsPaneItems.Add(
                                             new Microsoft.ManagementConsole.Action(
                                                        Localization.GetInstance().GetResourceString("SEND_CONF"),
                                                        Localization.GetInstance()
                                                                    .GetResourceString("SEND_CONF_DESC"),
                                                        (int)CAppearanceFormView.IconsActions.eIcon_Reload));
                _action_id_to_index.Add(actions.send_config, index);

                string restart_service_desc;
                // The description's format placeholder is filled with the service name.
                restart_service_desc = string.Format(Localization.GetInstance()
                                                              .GetResourceString("RESTART_SERVICE_DESC"), "VelvaVel");
                index = ActionsPaneItems.Add(
                                             new Microsoft.ManagementConsole.Action(
                                                        Localization.GetInstance().GetResourceString("RESTART_SERVICE"),
                                                        restart_service_desc,
                                                        (int)CAppearanceFormView.IconsActions.eIcon_RefreshServer));
                _action_id_to_index.Add(actions.restart_tlpdaemon, index);

                ((CVelvaVelNode)ScopeNode).TriggerRefreshEvent(null);

                // Restarting the daemon on its own is offered only when the backend HA mode is
                // enabled; the mode is known once the refresh above has loaded the settings.
                configure_action_item(actions.restart_tlpdaemon,
                                      ((CVelvaVelControl)m_VelvaVelControl).GetBackendHAMode()
                                        != VelvaVelConfiguration.backend_ha_modes.disabled);
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 74, LogLevel.Info, "Done initializing FormView");
        }

        /// <summary>
        /// Dispatches on the verb's icon index rather than on the action object, which relies on
        /// the three verbs using distinct icons: Print means edit, RefreshServer means restart and
        /// Reload means send.
        /// </summary>
        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            switch (action.ImageIndex)
            {
                case (int)CAppearanceFormView.IconsActions.eIcon_Print:
                {
                    CVelvaVelControl lclControl = (CVelvaVelControl)m_VelvaVelControl;
                    CVelvaVelNode lclNode = (CVelvaVelNode)ScopeNode;
                    
                    // The property sheet opens only when the control's ListViewTag is true;
                    // otherwise the verb does nothing.
                    if (lclControl.ListViewTag == true)
                    {
                        // The node receives a snapshot of every control value and of the selected
                        // item before the sheet opens, so the sheet starts from what the control
                        // currently shows.
                        lclNode.SetSettingsData(
                            lclControl.GetBackendHAMode(),
                            lclControl.GetLpdListenPort(),
                            lclControl.GetHealthServiceMode(),
                            lclControl.GetHttpListenPort(),
                            lclControl.GetAllowedQueueNames(),
                            lclControl.GetAllowedIps(),
                            lclControl.GetInstalledPrinters());
                        lclNode.SetSelectedItem(lclControl.GetSelectedItem());
                        lclNode.ShowPropertySheet(Localization.GetInstance().GetResourceString("PROPPAGE_DLGNAME"));
                    }
                    break;
                }
                case (int)CAppearanceFormView.IconsActions.eIcon_RefreshServer:
                {
                    // The restart runs synchronously on the snap-in thread with a 15000 ms (15 s)
                    // timeout, and the wait cursor shows during it.
                    Cursor.Current = Cursors.WaitCursor;
                    service_control.restart_service(GetServerName(), "VelvaVel",
                                                    TimeSpan.FromMilliseconds(15000));
                    Cursor.Current = Cursors.Default;
                    break;
                }
                case (int)CAppearanceFormView.IconsActions.eIcon_Reload:
                {
                    SendConfig();
                    break;
                }
            }
        }

        protected override void OnShow()
        {
            // Adds Refresh with a bitwise OR each time the view is shown, leaving the node's other
            // enabled verbs unchanged.
            ScopeNode.EnabledStandardVerbs |= StandardVerbs.Refresh;
        }

        protected override void OnHide()
        {
        }

        /// <summary>
        /// Calls the control's RemoveEventHandler when the view shuts down.
        /// </summary>
        protected override void OnShutdown(SyncStatus syncStatus)
        {
            ((CVelvaVelControl)Control).RemoveEventHandler();
        }

        /**
         * Provide background worker so service states can be updated
         */

        protected void InitBackgroundWorker()
        {
            m_brWorker = null;
            m_brWorker = new BackgroundWorker();
            // Progress reporting and cancellation are both switched on. Without
            // WorkerSupportsCancellation, the CancelAsync call from the dialog's cancel button
            // would throw InvalidOperationException.
            m_brWorker.DoWork += OnBackgroundWorker_DoWork;
            m_brWorker.RunWorkerCompleted += OnBackgroundWorker_RunWorkerCompleted;
            m_brWorker.ProgressChanged += OnBackgroundWorker_ProgressChanged;
            m_brWorker.WorkerReportsProgress = true;
            m_brWorker.WorkerSupportsCancellation = true;
            // Cleared for each new push so that an earlier cancel does not hide this run's success
            // message.
            m_wasCanceled = false;
        }


        protected void InitProgressForm()
        {
            m_Progress = null;
            m_Progress = new FormProgress();
            m_Progress.Text = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
            m_Progress.MessageText = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
            m_Progress.TitleText = Localization.GetInstance().GetResourceString("TITLE_PROGRESS");
            // Marquee style shows activity without a percentage, since the host count is known
            // only after the groups are expanded.
            m_Progress.ProgressBarStyle = ProgressBarStyle.Marquee;
            // The cancel button only requests cancellation; the dialog closes later, when the
            // worker completes.
            m_Progress.CancelButtonPressedEvent += OnFormProgress_CancelButtonPressedEvent;
        }

        /// <summary>
        /// Walks a directory entry recursively: computers add their short name to ChildrenList,
        /// groups recurse into each "member" value, and any other class is ignored. A group already
        /// walked in this run is skipped; a computer reached through two groups is listed twice.
        /// </summary>
        private void AddChildren(string strAdRoot, string strEntryPath, List<string> ChildrenList)
        {
            // Each call checks for a cancel request first, so a request stops the walk at the next
            // entry it reaches.
            if (!m_brWorker.CancellationPending)
            {
                DirectoryEntry entry = new DirectoryEntry(strEntryPath);
                if (entry != null)
                {
                    // The class name is lower-cased so that the comparisons ignore case.
                    string schemaName = entry.SchemaClassName.ToLower();
                    if (schemaName.CompareTo("computer") == 0)
                    {
                        ObjectPicker.ADItem item = new ObjectPicker.ADItem();
                        // Strips a three-character prefix whose third character is '=': "CN=HOST1"
                        // becomes "HOST1". A name of three characters or fewer, such as "CN=", or
                        // one without '=' at index 2 is kept whole.
                        if (entry.Name.Length > 3)
                        {
                            if (entry.Name[2] == '=')
                            {
                                item.Name = entry.Name.Substring(3);
                            }
                            else
                            {
                                item.Name = entry.Name;
                            }
                        }
                        else
                        {
                            item.Name = entry.Name;
                        }
                        item.ClassName = entry.SchemaClassName;
                        item.Path = entry.Path;

                        ChildrenList.Add(item.Name);
                    }
                    else if (schemaName.CompareTo("group") == 0 && !m_visitedGroups.Contains(strEntryPath))
                    {
                        // The group is marked before recursing, so a group that contains itself,
                        // directly or through other groups, is not entered again.
                        m_visitedGroups.Add(strEntryPath);
                        var iter = entry.Properties["member"].GetEnumerator();
                        if (iter.MoveNext())
                        {
                            do
                            {
                                // Each member value is appended to the root, the selected item's
                                // path up to and including its last '/', to form the member's
                                // path. The loop also stops between members once a cancel is
                                // requested.
                                AddChildren(strAdRoot, strAdRoot + iter.Current, ChildrenList);
                            } while (!m_brWorker.CancellationPending && iter.MoveNext());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread in two phases. First it expands every picked item into host
        /// names. Then, for each host, it loads the host's configuration, compares wanted and
        /// current service settings, may ask about a restart, and stores the control's values
        /// before restarting as decided.
        /// </summary>
        private void OnBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both are reset for each run; otherwise groups expanded in an earlier push would be
            // skipped now.
            m_failedServer = "";
            m_visitedGroups.Clear();

            ObjectPicker.ADItem[] sel_objects =
                (ObjectPicker.ADItem[])e.Argument;
            List<string> all_servers = new List<string>();
            foreach (ObjectPicker.ADItem item in sel_objects)
            {
                try
                {
                    // strAdRoot keeps the path through its last '/', so member names found inside
                    // groups are resolved against the same root.
                    string strAdRoot = item.Path.Substring(0, item.Path.LastIndexOf("/") + 1);
                    AddChildren(strAdRoot, item.Path, all_servers);
                }
                catch (Exception ex)
                {
                    // When expanding a picked item throws, its name is recorded and the next item
                    // is tried; hosts already gathered from it stay in the list.
                    m_failedServer += item.Name + "\n";
                    CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 271, LogLevel.Error, ex.Message);
                }

                if (m_brWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }

            // If expansion was cancelled, e.Cancel is already set: the loop still loads the first
            // host's configuration, skips the prompt and the store, and then stops at its
            // cancellation check.
            int n = all_servers.Count;
            for (int i = 0; i < n; i++)
            {
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 285, LogLevel.Info,
                                          "Sending configuration to host '{0}'...", all_servers[i]);

                //
                // step 1: read config
                //
                VelvaVelConfiguration config_data =
                    new VelvaVelConfiguration(all_servers[i]);
                // The loaded values are the baseline that decides below whether a restart is
                // needed.
                config_data.LoadConfig();

                //
                // step 2: determine want to change ha mode or garvinix listen port
                //
                VelvaVelConfiguration.backend_ha_modes want_ha_mode =
                    ((CVelvaVelControl)m_VelvaVelControl).GetBackendHAMode();
                // If a port value fails to convert, the exception ends the whole run and reaches
                // RunWorkerCompleted as e.Error.
                int want_listen_port =
                    Convert.ToInt32(((CVelvaVelControl)m_VelvaVelControl).GetLpdListenPort());
                VelvaVelConfiguration.health_service_modes want_hsh_mode =
                    ((CVelvaVelControl)m_VelvaVelControl).GetHealthServiceMode();
                int want_hsh_port =
                    Convert.ToInt32(((CVelvaVelControl)m_VelvaVelControl).GetHttpListenPort());

                // A change of HA mode, health service mode or health port calls for the full
                // service reconfiguration. Example: all three equal, loaded listen port 1000 and
                // wanted 1001 gives restart_service false and restart_garvinix true.
                var restart_service =
                    want_ha_mode != config_data.BackendHAMode
                    || want_hsh_mode != config_data.HealthSvcMode
                    || want_hsh_port != config_data.HttpHealthSvcPort;

                // Only a listen-port change with no service-level change asks for the lighter
                // restart of VelvaVel alone, so the two flags are never both true.
                var restart_garvinix = !restart_service && want_listen_port != config_data.GarvinixListenPort;

                // The prompt is skipped once the run is cancelled, so no question appears after a
                // cancel.
                if ((restart_garvinix || restart_service) && !e.Cancel)
                {
                    //
                    // step 3: ask if we want to continue ha modes update when mode or other service settings change
                    //
                    // Asked on the snap-in's thread, owned by the progress dialog that is modal
                    // there: a message box of this worker thread would take no input.
                    var result = (DialogResult)ScopeNode.SnapIn.Invoke((Func<DialogResult>)(() => MessageBox.Show(m_Progress,
                                                 string.Format(
                                                               Localization.GetInstance()
                                                                           .GetResourceString(
                                                                                              "SEND_CONF_RESTART_SVC_CHOICE"),
                                                               all_servers[i]),
                                                 Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
                                                 MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error)), null);
                    // Cancel stops the whole push: this host is not stored, and the remaining
                    // hosts are neither loaded nor stored.
                    if (result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        // No keeps the store but drops both restarts.
                        if (result == DialogResult.No)
                        {
                            restart_service = false;
                            restart_garvinix = false;
                            // will only store config
                        }
                        //else if mode or hsh will be changed and want service restart,
                        //then restart_service still set to true by default
                    }
                }

                //
                // step 4: apply new control values (ha mode, garvinix listen port) to config data
                //
                config_data.BackendHAMode = want_ha_mode;
                config_data.GarvinixListenPort = want_listen_port;
                config_data.HealthSvcMode = want_hsh_mode;
                config_data.HttpHealthSvcPort = want_hsh_port;

                // The queue list may be absent from a loaded configuration, so it is created
                // before being replaced by the control's list, which is null when no queue is set.
                if (config_data.TargetPrinterQueues == null)
                    config_data.TargetPrinterQueues = new List<string>();
                config_data.TargetPrinterQueues.Clear();
                config_data.TargetPrinterQueues.AddRange(((CVelvaVelControl)m_VelvaVelControl).GetAllowedQueueNames() ?? new string[0]);
                config_data.AllowedIpAddresses.Clear();
                config_data.AllowedIpAddresses.AddRange(((CVelvaVelControl)m_VelvaVelControl).GetAllowedIps());
                //Always set this

                config_data.AutoDeleteJobs = true;

                //
                // step 5: write config data to destination if not canceled
                //
                if (!e.Cancel)
                {
                    // The flag passed to StoreConfig tells it whether the VelvaVel service was
                    // found on that host.
                    if (
                        !config_data.StoreConfig(service_control.find_service(all_servers[i], "VelvaVel", false) !=
                                                 null))
                    {
                        // The host is added to the failure list and the loop goes on to the next
                        // host; no restart is tried for it.
                        m_failedServer += all_servers[i] + "\n";
                        CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 357, LogLevel.Error,
                                                  "Failed to store configuration on host '{0}'.", all_servers[i]);
                    }
                    else
                    {
                        //
                        // step 6: if ha mode is changed / ha services were configured then restart garvinix
                        //
                        if (restart_service)
                        {
                            CDbgLog.GetInstance()
                                  .Log("VelvaVelFormView.cpp", 361, LogLevel.Info,
                                       "Successfully send configuration to host '{0}'. Restarting services.",
                                       all_servers[i]);

                            // configure_ha_services receives the mode just stored, which after
                            // step 4 is the wanted one.
                            service_control.configure_ha_services(all_servers[i], config_data.BackendHAMode);
                        }
                        else if (restart_garvinix)
                        {
                            CDbgLog.GetInstance()
                                  .Log("VelvaVelFormView.cpp", 367, LogLevel.Info,
                                       "Successfully send configuration to host '{0}'. Restarting VelvaVel.",
                                       all_servers[i]);

                            TimeSpan restart_timeout =
                                TimeSpan.FromMilliseconds(15000);
                            // Uses the same 15 s timeout as the restart verb in OnAction.
                            service_control.restart_service(
                                                            all_servers[i],
                                                            "VelvaVel",
                                                            restart_timeout
                                                           );
                        }
                        else
                        {
                            CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 375, LogLevel.Info,
                                                      "Successfully send configuration to host '{0}'.",
                                                      all_servers[i]);
                        }
                    }
                }

                // Cancellation only takes effect between hosts; the host currently being processed
                // is always finished first, and the remaining hosts are left alone.
                if (m_brWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Each branch records the outcome for SendConfig, and setting the dialog result afterwards
        /// closes the modal progress dialog so that SendConfig can continue.
        /// </summary>
        private void OnBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 456, LogLevel.Info, "Send Config was canceled");
                m_wasCanceled = true;
            }
            else if (e.Error != null)
            {
                // The worker stopped at an exception, such as a host whose services can't be
                // reached: its text joins the failures that SendConfig reports.
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 461, LogLevel.Error, "Send Config failed: " + e.Error.Message);
                m_failedServer += e.Error.Message + "\n";
            }
            else
            {
                CDbgLog.GetInstance().Log("VelvaVelFormView.cpp", 461, LogLevel.Info, "Send Config finished successfully");
            }
            // Set in every case, cancelled and failed included, so the dialog never stays open
            // after the worker ends.
            m_Progress.DialogResult = DialogResult.OK;
        }

        private void OnBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The dialog text changes only when a non-null state object is reported.
            if (m_Progress != null && e.UserState != null)
                m_Progress.MessageText = e.UserState.ToString();
        }

        private void OnFormProgress_CancelButtonPressedEvent(object sender, EventArgs e)
        {
            // The null-conditional call makes a press harmless before any worker exists. The
            // worker sees the request only at its CancellationPending checks, between entries and
            // between hosts.
            m_brWorker?.CancelAsync();
        }
    }
}
