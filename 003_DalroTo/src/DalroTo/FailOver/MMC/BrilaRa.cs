/*
 * Hosts a management console snap-in that adds one node under an extended parent node. On
 * initialization the extension reads a target machine name from shared data and probes it through
 * a WMI data source. Only if both probe instances can be created does it add a MainNode carrying
 * that source and name. MainNode offers an edit action whose enabled state follows its
 * subscribers, and it throttles refresh notifications. The installer writes the snap-in's registry
 * entries, and global handlers show and log unhandled exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using System.Runtime.Remoting;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

using DalroTo.FailOver.MMC.SnapIn.Controls;
using DalroTo.FailOver.MMC.SnapIn.Controls.NodeControls;
using DalroTo.FailOver.MMC.SnapIn.Controls.FormViews;
using DalroTo.VelmeBex.INC;

using DalroTo.MMC.AutoConnect.Data.Retriever;

using DalroTo.MMC.CoreUI.Tools;
using DalroTo.Common.Localization;
using System.Threading;

namespace DalroTo.FailOver.MMC
{
    /// <summary>
    /// Scope node whose result pane is one form view; listeners attach to RefreshEvent and
    /// EditEvent, while WmiSource and ServerName carry the target chosen by the extension.
    /// </summary>
    public class MainNode : ScopeNode
    {
        public WmiDataSource WmiSource { get; private set; }
        public event System.EventHandler RefreshEvent;
        /// <summary>
        /// Adding a handler enables the edit action and removing the last one disables it, so the
        /// action is clickable only while some handler will receive its clicks.
        /// </summary>
        public event System.EventHandler EditEvent
        {
            add
            {
                _editEvent += value;
                _editAction.Enabled = true;
            }
            remove
            {
                _editEvent -= value;
                if (null == _editEvent)
                {
                    _editAction.Enabled = false;
                }
            }
        }
        private Microsoft.ManagementConsole.Action _editAction;
        private event System.EventHandler _editEvent;

        /// <summary>
        /// Starts at DateTime's default, far in the past, so the first refresh always passes the
        /// 1.5 second check in OnRefresh.
        /// </summary>
        private DateTime lastRefresh_ = new DateTime();

        private bool bMmcMode_;

        public bool MmcMode
        {
            get { return bMmcMode_; }
            set { bMmcMode_ = value; }
        }

        /// <summary>
        /// Keeps "localhost" only with the one-argument constructor; the two-argument one used by
        /// the extension overwrites it, with an empty string when ReadServer found no server.
        /// </summary>
        public string ServerName
        {
            get;
            private set;
        } = "localhost";

        public MainNode(WmiDataSource wmiDataSource)
            : base(true)
        {
            WmiSource = wmiDataSource;

            DisplayName = Resources.NODECAPTION_FailOver;
            // The form view is registered only when the base class provides a view collection.
            if (null != ViewDescriptions)
            {
                FormViewDescription formViewDesc = new FormViewDescription(typeof(MainFormControl));
                    formViewDesc.ViewType = typeof(MainFormFormView);
                    formViewDesc.DisplayName = DisplayName;
                ViewDescriptions.Add(formViewDesc);
            }

            _editAction = new Microsoft.ManagementConsole.Action(Resources.ACTION_EditGroup, Resources.DESCR_EditGroup);
            _editAction.Enabled = false;
            // Clicks go to whatever handlers EditEvent holds at that moment; with none, the
            // null-conditional call does nothing.
            _editAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(delegate (object s, ActionEventArgs e)
            {
                this._editEvent?.Invoke(s, e);
            });
            ActionsPaneItems.Add(_editAction);
        }

        public MainNode(WmiDataSource dataSource, string serverName)
            : this(dataSource)
        {
            ServerName = serverName;
        }

        public void TriggerRefreshEvent()
        {
            // Takes the same throttled path as a console refresh, passing no async status.
            OnRefresh(null);
        }

        protected override void OnRefresh(AsyncStatus is_status)
        {
            // The base refresh always runs; only the RefreshEvent notification is throttled.
            base.OnRefresh(is_status);
            
            // Avoid excessive Refresh calls
            if (null != RefreshEvent)
            {
                // Last refresh > 1.5 seconds ago?
                if ((DateTime.Now - lastRefresh_).TotalMilliseconds > 1500)
                {
                    // lastRefresh_ changes only when the event fires, so refreshes at 0 s, 1.0 s
                    // and 1.6 s fire at 0 s and 1.6 s; skipped calls do not extend the wait.
                    RefreshEvent(this, EventArgs.Empty);
                    lastRefresh_ = DateTime.Now;
                }
            }
        }

        protected override void OnAddPropertyPages(PropertyPageCollection ppc_PropertyPages)
        {
            base.OnAddPropertyPages(ppc_PropertyPages);
        }
    }

    [RunInstaller(true)]
    [DesignerCategory("Code")]
    public class BrilaRaSnapIn : SnapInInstaller
    {
        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
            // Runs before the localized Resources strings below are read and written.
            TPLocal.SetCurrentUICulture(false);

            // Registry.GetValue returns null when the key or value is absent, so the entries are
            // written only if the key named by the ExtendsNodeType GUID has no Version value.
            if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{C9296E3E-F649-4d14-A1FA-E22A34D5865C}", "Version", null) == null)
            {
                // This key uses the same GUID as SnapInSettings, so these values describe this
                // snap-in.
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{614ED486-532E-451C-A886-3C5C4F1BE46D}", "NameString", Resources.MMC_ModulBasic, Microsoft.Win32.RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{614ED486-532E-451C-A886-3C5C4F1BE46D}", "Description", Resources.MMC_ModulDescriptionBasic, Microsoft.Win32.RegistryValueKind.String);
                // The version comes from this assembly at install time.
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{614ED486-532E-451C-A886-3C5C4F1BE46D}", "Version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), Microsoft.Win32.RegistryValueKind.String);

                // without this registry setting MMC displays the description area in an additional 'Actions' area on the left side
                // this registry setting is necessary to suppress the additional area on the left side
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{614ED486-532E-451C-A886-3C5C4F1BE46D}", "SuppressActionsPane", "1", Microsoft.Win32.RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Install, Rollback and Uninstall add nothing beyond the base installer.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }
    }


    [SnapInSettings("{614ED486-532E-451C-A886-3C5C4F1BE46D}",
        ConfigurationFile = "BrilaRa.dll.config",
        Vendor = "DalroTo GmbH")]
    [SnapInAbout("BrilaRa.dll",
        ApplicationBaseRelative = true,
        IconId = 101,
        LargeFolderBitmapId = 102,
        SmallFolderBitmapId = 102,
        SmallFolderSelectedBitmapId = 102)]
    [ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
    public class TPACMMCSnapInExtension : TPACMMCExtensionBase
    {
        /// <summary>
        /// Always true here, so MainNode.MmcMode is set without the remoting probe in the base
        /// method.
        /// </summary>
        public override bool IsInMmcMode()
        {
            return true;
        }
    }

    public class TPACMMCExtensionBase : NamespaceExtension
    {
        /// <summary>
        /// Stays null when the probe in OnInitialize fails or there is no PrimaryNode.
        /// </summary>
        protected MainNode MainNode;
        /// <summary>
        /// Key of the shared data item registered in the constructor and read back by ReadServer.
        /// </summary>
        protected const string ClipboardKey = "MMC_SNAPIN_MACHINE_NAME";

        public TPACMMCExtensionBase()
        {
            SmallImages.Add(Resources.ICO_high_availability_client);

            // Registering the item here is what lets ReadServer later ask PrimaryNode for its
            // data.
            PrimaryNode.SharedData.Add(new SharedDataItem(ClipboardKey));
        }

        protected override void OnInitialize()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            TPLocal.SetCurrentUICulture(false);
            base.OnInitialize();
            bool bError = false;
            
            // May be empty, in which case the data source gets an empty machine name.
            string machineName = ReadServer();

            var wmiDataSource = new WmiDataSource(machineName);

            // Creating both instances is a probe; any exception sets bError, and then no MainNode
            // is added.
            try
            {
                Log.Info("Checking if EVTERIAEx.dll is available..");

                wmiDataSource.CreateInstance(ClassType.HighAvailability3Groups);
                wmiDataSource.CreateInstance(ClassType.DalroToServerGlobalExtension); // esp. to check if remote access over dcom is possible

                Log.Info("EVTERIAEx.dll found!");
            }
            catch (System.Management.ManagementException ex)
            {
                // A missing class or namespace is logged as a warning, other management errors as
                // errors; both count as failure.
                if (ex.ErrorCode == System.Management.ManagementStatus.NotFound || ex.ErrorCode == System.Management.ManagementStatus.InvalidNamespace)
                {
                    Log.Warn("EVTERIAEx.dll is missing on " + machineName + ".");
                }
                else
                {
                    Log.Err(ex, "Exception during EVTERIAEx.dll check.");
                }

                bError = true;
            }
            catch (Exception ex)
            {
                Log.Err(ex, "Exception during EVTERIAEx.dll check.");
                bError = true;
            }

            if (null != PrimaryNode && false == bError)
            {
                // The assignment both stores the node in the field and adds it as a child.
                PrimaryNode.Children.Add(MainNode = new MainNode(wmiDataSource, machineName));

                MainNode.MmcMode = IsInMmcMode();
                MainNode.ImageIndex = 0;
            }

            // The handlers are attached whether or not the probe succeeded.
            Application.ThreadException += ApplicationOnThreadException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            try
            {
                // Logs the assembly, its loaded modules and runtime version; a failure here is
                // logged and does not stop initialization.
                var asm = Assembly.GetExecutingAssembly();
                Log.Info(string.Format("{0} -- {1} -- Runtime: {2}", asm, string.Join(", ", asm.GetLoadedModules()?.Select(m =>  m.ToString())?.ToArray()), asm.ImageRuntimeVersion));
            }
            catch (Exception ex)
            {
                Log.Err(ex, "Could not log greeter...");
            }
            
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }

        /// <summary>
        /// Shows the exception message, or empty text for non-Exception objects, and the finally
        /// block logs fatally even if showing the box throws.
        /// </summary>
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show((e.ExceptionObject as Exception)?.Message ?? "", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                Log.Fatal($"Exception occured in global exception handler: {ex}");
            }
            finally
            {
                Log.Fatal($"Unhandeled exception occured: {e.ExceptionObject}");
            }
        }

        private void ApplicationOnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Routes UI thread exceptions through the same handler, marked as not terminating.
            CurrentDomainOnUnhandledException(sender, new UnhandledExceptionEventArgs(e.Exception, false));
        }

        protected string ReadServer()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            // A missing item and missing data both lead to an empty name.
            var item = PrimaryNode.SharedData.GetItem(ClipboardKey);
            var data = item?.GetData();
            // The shared data is decoded as UTF-16. The leading NUL and backslash characters and the
            // trailing NUL characters are stripped, so "\\\\srv" becomes "srv". An empty result
            // means no remote server is targeted.
            string server = data != null ? Encoding.Unicode.GetString(data) : string.Empty;
            server = server.TrimStart('\0', '\\').TrimEnd('\0');
            // if no server then it is MMC standalone
            Log.Info("Server name: " + server);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return server;
        }

        public virtual bool IsInMmcMode()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            // The address combines a fixed prefix with the current process id, so process 4321
            // yields a host part ending in "-4321".
            var argument = String.Format("{0}-{1}", "LORLATIA", Process.GetCurrentProcess().Id);
            
            try
            {
                // Connect only creates the proxy; the RemoveMachine call is the real probe. A
                // normal return or a RemotingException gives false, a NullReferenceException gives
                // true, and other exceptions propagate.
                var response = (ITPMMCRegisterNET)RemotingServices.Connect(typeof(ITPMMCRegisterNET), "ipc://" + argument + "/EVTERIARegisterNET");
                response.RemoveMachine(null, 0); // is just to check if server registered us as a client

                return false; // console should have handled it elsewhere
            }
            catch (RemotingException ex)
            {
                Log.Err(ex);
                return false; // console should have handled it elsewhere
            }
            catch (NullReferenceException ex)
            {
                Log.Err(ex);
                return true;
            }
            finally
            {
                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            }
        }
    }
}
