/*
 * Shows the printers of one server, or of the local machine when no server name is given, as an
 * MMC report list, and lets the user turn PVL on or off, set up a virtual copy, or configure a
 * single printer. OnInitialize builds the columns and four selection actions, hooks the scope
 * node's refresh event, runs the cluster check and then the first load. Loading and enable/disable
 * both run on a BackgroundWorker while a modal progress dialog blocks the calling method; the
 * completion handler records wasCanceled or lastError and closes the dialog, and the caller reads
 * those fields once ShowDialog returns. The printerList field is shared state: each refresh
 * replaces it, RunPVLTask edits it in place, and the name lookups and virtual copy checks read it.
 * A refresh runs only after a successful cluster check and never while another refresh is already
 * in progress.
 */
using Microsoft.ManagementConsole;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using DalroTo.Common;
using DalroTo.Common.UIComponents;
using DalroTo.Cortado.Controls;
using DalroTo.Common.Localization;
using DalroTo.VelmeBex.Printing;
using DalroTo.VelmeBex.VLayer;
using DalroTo.Common.Logging;
using System.Runtime.InteropServices;
using Microsoft.ManagementConsole.Advanced;

using System.DirectoryServices;
using System.Security.Cryptography.X509Certificates;
using MMCForms = System.Windows.Forms;
using WMI = DalroTo.VelmeBex.WMI;
using ManagementDotNet = System.Management;
using System.Drawing;
using DalroTo.Common.Cluster;
using Action = Microsoft.ManagementConsole.Action;


namespace DalroTo.VelmeBex.WELROTRO.Gui
{
    public class PrinterView : MmcListView
    {
        #region - - - - - - - members - - - - - - -

        /// <summary>
        /// Tag that OnAction treats as a refresh request; the other four tags mark the selection
        /// actions built in OnInitialize, and OnSelectionAction compares action tags against them.
        /// </summary>
        private const string          commandRefresh            = "Refresh";
        private const string          commandEnable             = "EnablePvl";
        private const string          commandDisable            = "DisablePvl";
        private const string          commandVirtualCopy        = "Virtual Copy";
        private const string          commandConfigPrinter      = "ConfigurePrn";
        /// <summary>
        /// Target server; null stands for the local machine, which is why messages fall back to
        /// Environment.MachineName. CheckCluster may replace it with a cluster network name.
        /// </summary>
        private string                strServer;
        /// <summary>
        /// A new worker and a new progress form are made for each load or PVL run and set back to
        /// null afterwards, so the cancel handler checks for null.
        /// </summary>
        private BackgroundWorker      bwWorker;
        private FormProgress          frmProgress;
        /// <summary>
        /// Set by the completion handler or by OnShutdown, and reset by InitBackgroundWorker before
        /// each run.
        /// </summary>
        private bool                  wasCanceled               = false;
        /// <summary>
        /// Holds the failing result of the last worker run; the method that started the run reads
        /// it and then clears it.
        /// </summary>
        private VLayerErrorInfo       lastError;
        /// <summary>
        /// The four selection actions start disabled; OnSelectionChanged and UpdateSelectionActions
        /// turn them on to match the current selection.
        /// </summary>
        private Action                enablePvl                 = new Action();
        private Action                disablePvl                = new Action();
        private Action                virtualcoy                = new Action();
        private Action                openConfig                = new Action();
        /// <summary>
        /// Re-entry guard: true only while RefreshPrinterList runs, so a refresh event raised from
        /// the progress dialog's message loop cannot start a second load.
        /// </summary>
        private bool                  isRefreshDisabled         = false;
        /// <summary>
        /// Result of the last CheckCluster; while false, RefreshPrinterList does nothing, and each
        /// refresh path runs the check again first.
        /// </summary>
        private bool                  clusterCheckOk            = false;
        /// <summary>
        /// Windows error code that, on a failed PVL run, makes ProcessPVL check whether the TPOG
        /// driver exists for the current architecture.
        /// </summary>
        private const int             ERROR_UNKNOWN_PRINTER_DRIVER  = 1797;
        /// <summary>
        /// Last sort column and direction, updated by OnSortCompleted and applied again after each
        /// load; they start at column 1, the printer name, ascending.
        /// </summary>
        private int                   m_LastSortColumn;
        private bool                  m_LastSortDescending;
        /// <summary>
        /// Replaced by each refresh and edited by RunPVLTask when PVL is turned on or off, so
        /// lookups see the change without a reload.
        /// </summary>
        private PrinterListWMI        printerList;
        /// <summary>
        /// Names of printers whose driver is not available for the current architecture;
        /// FillPrinterList rebuilds it and ProcessPVL reads it for its error text.
        /// </summary>
        private List<string>          incompatibleDriverPrinters;
        /// <summary>
        /// Created for the server in OnInitialize; if construction throws, the error is logged and
        /// the field stays null.
        /// </summary>
        private WMI.SnapInActivation  snapIn;

        private Logger logger = new Logger("PrinterView");
        #endregion

        #region - - - - - - - MmcListView overrides - - - - - - -
        /// <summary>
        /// Initialize the view
        /// </summary>
        /// <param name="status"></param>
        /// <seealso cref="Microsoft.ManagementConsole.MmcListView.OnInitialize"/>
        protected override void OnInitialize(AsyncStatus status)
        {
            // The scope node must be a PVLViewNode; the cast throws for any other node type.
            PVLViewNode node = (PVLViewNode)ScopeNode;
            strServer = node.Server;

            try
            {
                snapIn = new WMI.SnapInActivation(node.Server);
            }
            catch (Exception e)
            {
                logger.Fatal(e.Message);
            }
            // An empty server name becomes null so the later `?? Environment.MachineName`
            // fallbacks pick the local machine.
            if (string.IsNullOrEmpty(strServer))
            {
                strServer = null;
            }
            // The base call runs before the columns are set up, and Columns[0] is expected to
            // exist when it returns.
            base.OnInitialize(status);
            // Set-up the columns.
            // The first column is a just a small placeholder for the printer icon, so make it a small fixed width.    
            Columns[0].Title = " ";
            // Column 0 only shows the node icon, because SetNodeFromPrinter leaves DisplayName
            // empty.
            Columns[0].SetWidth(22);
            // The second column contains the printer name, which is somewhat wide.
            var printerNameColumn = new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTERNAME"), 250);
            // The order of the columns added here must match the order in which SetNodeFromPrinter
            // adds sub-items: name, TPOG printer, PVL active, virtual copy, driver, share,
            // comment, location.
            Columns.Add(printerNameColumn);
            // Subsequent columns describe the printer.    
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_TPOGPRINTER"), 200));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTER_PVLACTIVE"), 60));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_VIRTUALCOPY_NOAMP"), 60));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTER_DRIVERNAME"), 200));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTER_SHARE"), 100));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTER_COMMENT"), 200));
            Columns.Add(new MmcListViewColumn(LocalizedResources.GetString("CAPTION_PRINTER_LOCATION"), 200));
            #region standard conform actions

            // Each action is found again by its Tag in OnSelectionAction; the ImageIndex values
            // point into the snap-in's image list.
            enablePvl.DisplayName = LocalizedResources.GetString("CAPTION_ENABLEPVL");
            enablePvl.Tag = commandEnable;
            enablePvl.ImageIndex = 0;
            enablePvl.Enabled = false;

            disablePvl.DisplayName = LocalizedResources.GetString("CAPTION_DISABLEPVL");
            disablePvl.Tag = commandDisable;
            disablePvl.ImageIndex = 2;
            disablePvl.Enabled = false;

            virtualcoy.DisplayName = LocalizedResources.GetString("CAPTION_VIRTUALCOPY");
            virtualcoy.Tag = commandVirtualCopy;
            virtualcoy.ImageIndex = 6;
            virtualcoy.Enabled = false;

            openConfig.DisplayName = LocalizedResources.GetString("CAPTION_CONFIGPRINTER");
            openConfig.Tag = commandConfigPrinter;
            openConfig.ImageIndex = 6;
            openConfig.Enabled = false;

            // Placing the actions in the selection pane makes MMC send their clicks to
            // OnSelectionAction and not to OnAction.
            SelectionData.ActionsPaneItems.Add(enablePvl);
            SelectionData.ActionsPaneItems.Add(disablePvl);
            SelectionData.ActionsPaneItems.Add(virtualcoy);
            SelectionData.ActionsPaneItems.Add(openConfig);
            #endregion

            // Report mode is needed for the columns to show.
            Mode = MmcListViewMode.Report;
            PVLViewNode ownNode = (PVLViewNode)ScopeNode;
            // The node keeps a reference back to this view, and its RefreshEvent is routed to
            // ControlRefresh until OnShutdown unhooks it.
            ownNode.ChildView = this;
            ownNode.RefreshEvent += new EventHandler(ControlRefresh);
            // The default sort is ascending by printer name; OnSortCompleted updates it
            // afterwards.
            m_LastSortColumn = 1;
            m_LastSortDescending = false;
            try
            {
                // The cluster check must run before the load, because it may swap strServer for
                // the cluster network name that the load then uses.
                clusterCheckOk = CheckCluster();
                RefreshPrinterList();
                ownNode.EnabledStandardVerbs = StandardVerbs.Refresh;
            }
            catch (Exception e)
            {
                // A failure here is only logged; if it is thrown before the next line, the Refresh
                // verb is not enabled on the node.
                logger.Trace("View: Error while CheckCluster and RefreshPrinterList: " + e.ToString());
            }
        }

        private void ControlRefresh(object sender, EventArgs e)
        {
            // The event may come from another PVLViewNode, so only events from this view's own
            // scope node lead to a refresh.
            if ((PVLViewNode)sender == ScopeNode)
            {
                // A failed cluster check is tried again on each refresh, because
                // RefreshPrinterList returns at once while clusterCheckOk is false.
                if (!clusterCheckOk)
                    clusterCheckOk = CheckCluster();

                RefreshPrinterList();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            ((PVLViewNode)ScopeNode).RefreshEvent -= ControlRefresh;
            // A running refresh is below this call on the same thread, in the message loop of its
            // progress dialog, and can only finish after it returns: it is marked canceled, so it
            // ends as a canceled refresh once its load is done. The handler is unhooked first so
            // no new refresh can start.
            if (isRefreshDisabled)
                wasCanceled = true;
            // The base shutdown runs only after the refresh handler is unhooked and any running
            // load is marked canceled.
            base.OnShutdown(status);
        }

        public bool GetCheckClusterOK()
        {
            return clusterCheckOk;
        }

        public void SetCheckClusterOK(bool value)
        {
            clusterCheckOk = value;
        }

        /// <summary>
        /// Runs cluster detection for strServer; when ProcessDetectionResults accepts the result,
        /// the node's IsCluster is set, and for a spooler resource strServer becomes the cluster
        /// network name. Returns WasHostFound, or false when the detection result is null.
        /// </summary>
        public bool CheckCluster()
        {
            // do cluster check
            ClusterDetectionProcessor clusterDetectionProcessor = new ClusterDetectionProcessor();
            ClusterDetectionResult detectionResult = clusterDetectionProcessor.ProcessClusterDetection(strServer, this.SnapIn.Console);
            if (clusterDetectionProcessor.ProcessDetectionResults(detectionResult, strServer, this.SnapIn.Console, null))
            {
                ((PVLViewNode)ScopeNode).IsCluster = detectionResult.IsSpoolerResource;
                logger.Trace("Current machine {0} is in a cluster and a spooler resource: {1}. Machine will be adressed now using the name: {2}", new object[] { strServer, detectionResult.IsSpoolerResource, detectionResult.NetworkName });
                // After this swap, later checks, loads and WMI calls all go to the network name
                // and no longer to the name the node gave.
                if (detectionResult.IsSpoolerResource)
                {
                    // ... and replace server name with cluster resource name in order to get access to cluster resources
                    strServer = detectionResult.NetworkName;
                }
            }
            if (detectionResult == null)
            {
                logger.Warn("ClusterDetectionResult is null.");
                return false;
            }
            return detectionResult.WasHostFound;
        }

        /// <summary>
        /// Selection has changed. Turn ym some toolbar action buttons and description bar text
        /// </summary>
        /// <param name="status"></param>
        protected override void OnSelectionChanged(SyncStatus status)
        {
            // An empty selection turns all four actions off and gives the Refresh verb back to the
            // scope node. Otherwise the multi-selection flag is passed to SelectionData, the
            // actions are worked out again, and the scope node's verbs are cleared, while
            // UpdateSelectionActions offers Refresh through the selection instead.
            PVLViewNode ownNode = (PVLViewNode)ScopeNode;
            // Nothing selected? Disable action buttons and set empty description bar text
            if (SelectedNodes.Count == 0)
            {
                enablePvl.Enabled = false;
                enablePvl.Description = string.Empty;
                disablePvl.Enabled = false;
                disablePvl.Description = string.Empty;
                virtualcoy.Enabled = false;
                virtualcoy.Description = string.Empty;

                openConfig.Enabled = false;
                openConfig.Description = string.Empty;

                ownNode.EnabledStandardVerbs = StandardVerbs.Refresh;
                return;
            }
            // Else enable selection related actions
            SelectionData.Update(
                null,
                (SelectedNodes.Count > 1),
                null,
                null
                );
            UpdateSelectionActions();
            if (SelectedNodes.Count >= 1)
            {
                ownNode.EnabledStandardVerbs = StandardVerbs.None;
            }
        }

        /// <summary>
        /// General case action
        /// </summary>
        /// <param name="action"></param>
        /// <param name="status"></param>
        protected override void OnAction(Action action, AsyncStatus status)
        {
            // Only the refresh tag is handled here; any other tag, or none, is ignored.
            var cmd = action.Tag as string;
            if (string.IsNullOrEmpty(cmd))
            {
                return;
            }
            if (cmd.CompareTo(commandRefresh) == 0)
            {
                if (!clusterCheckOk)
                    clusterCheckOk = CheckCluster();

                // Manual completion keeps MMC's status open while the modal load runs, and
                // Complete closes it afterwards.
                status.EnableManualCompletion();
                RefreshPrinterList();
                status.Complete("", true);
            }
        }

        /// <summary>
        /// Selected case actions.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="status"></param>
        protected override void OnSelectionAction(Action action, AsyncStatus status)
        {
            // Enable and disable fall through to the shared code below; the two dialog commands
            // and unknown tags return from inside their branch.
            var shouldEnable = false;
            var cmd = action.Tag as string;
            if (cmd == commandEnable)
            {
                shouldEnable = true;
            }
            else if (cmd == commandDisable)
            {
                shouldEnable = false;
            }
            else if (cmd == commandVirtualCopy)
            { // Open virtual copy dialog
                OpenVirtualCopyDlg();
                return;
            }
            else if (cmd == commandConfigPrinter)
            { // Open config dialog
                // The configuration dialog can change the printer, so each selected row is redrawn
                // from its printer object, icon included.
                OpenConfigurationDlg();
                foreach (ResultNode node in SelectedNodes)
                {
                    UpdatePrinterEntry(node);
                }
                return;
            }
            else
            {
                return;
            }

            var printers = new List<Printer>();
            // Only printers that are not yet in the requested state are kept. For example,
            // choosing Enable on three rows where one has IsVLPrinter already true leaves two
            // printers, all with IsVLPrinter false. RunPVLTask relies on this when it takes its
            // progress text from the first printer.
            foreach (ResultNode node in SelectedNodes)
            {
                var printer = ((ResultNode)node).Tag as Printer;
                if (printer.IsVLPrinter != shouldEnable)
                {
                    printers.Add(printer);
                }
            }
            if (printers.Count == 0)
            {
                return;
            }

            // Check if one of the printers holds a vcopy-target so we don't duplicate this question
            if (shouldEnable)
            {
                // Turning PVL on for a virtual copy target ends the whole action here, with no
                // message and no change to any printer.
                foreach (var printer in printers)
                {
                    if (IsVirtualCopyTarget(printer))
                    {
                        return;
                    }
                }
            }
            // Only ask if the target does not have a vcopy attached
            if (!ProcessPVL(printers, shouldEnable))
            {
                return;
            }

            // PVL state and shared status may have changed, so each row's icon and cells are set
            // again.
            foreach (ResultNode node in SelectedNodes)
            {
                UpdatePrinterEntry(node);
            }
            // Update the Action Button Descriptions
            var nodes = ResultNodes.ToArray();
            ResultNodes.Clear();
            ResultNodes.AddRange(nodes);
            UpdateSelectionActions();
        }

        /// <summary>
        /// Works on exactly one selected printer; the dialog gets the printer whose name equals
        /// this printer's VLDestinationPrinter (null when there is none), the printer itself, and
        /// the cluster flag. Cells are rebuilt from the printer objects once the modal dialog
        /// closes.
        /// </summary>
        private void OpenConfigurationDlg()
        {
            if (SelectedNodes.Count != 1)
                return;

            var printer = SelectedNodes[0].Tag as Printer;
            if (printer != null)
            {
                var owner = new MainWindowWrapper();
                var isCluster = ((PVLViewNode)ScopeNode).IsCluster;
                var printerConfigDlg = new PrinterConfig(GetCorrespondingNativePrinter(printer), printer, isCluster);
                printerConfigDlg.ShowDialog(owner);
                SoftlyRefreshList();
            }
        }

        /// <summary>
        /// Linear search of the loaded list for the first printer whose Name equals
        /// VLDestinationPrinter; returns null when nothing matches. It reads printerList, so it
        /// needs a completed load, and RunPVLTask also calls it from the worker thread.
        /// </summary>
        private Printer GetCorrespondingNativePrinter(Printer printer)
        {
            foreach (Printer nativePrinter in printerList.Printers)
            {
                if (printer.VLDestinationPrinter == nativePrinter.Name)
                {
                    return nativePrinter;
                }
            }
            return null;
        }

        /// <summary>
        /// Single selection only, like the configuration dialog. The dialog gets the whole loaded
        /// printerList and may change it, which is why the description bar then marks the list as
        /// out of date and the cells are rebuilt.
        /// </summary>
        private void OpenVirtualCopyDlg()
        {
            if (SelectedNodes.Count != 1) // only for one printer ==> dlg (a lot of dlg checks fail for multiple printers) ==> velmebex-67269
                return;

            var printer = SelectedNodes[0].Tag as Printer;
            if (printer != null)
            {
                var nativePrintersToAmp = new ArrayList();
                var owner = new MainWindowWrapper();
                var isCluster = ((PVLViewNode)ScopeNode).IsCluster;
                var vcopyDlg = new VirtualCopyConfig(printer, printerList, isCluster, null);
                vcopyDlg.ShowDialog(owner);
                DescriptionBarText = LocalizedResources.GetString("CAPTION_LISTVIEW_OBSOLETE");
                foreach (string printerName in nativePrintersToAmp)
                    if (!IsVirtualCopyTarget(printerName))
                        printerList.VirtualCopyPrinters.Add(printerName);
                SoftlyRefreshList();
            }
        }

        /// <summary>
        /// Rebuilds every row's cells from the printer object already on its Tag, without asking
        /// the server again. SetNodeFromPrinter does not touch ImageIndex, so icons keep their old
        /// values.
        /// </summary>
        private void SoftlyRefreshList()
        {
            var nodes = ResultNodes.ToArray();
            ResultNodes.Clear();
            foreach (ResultNode node in nodes)
            {
                SetNodeFromPrinter(node, node.Tag as Printer);
                ResultNodes.Add(node);
            }
        }

        /// <summary>
        /// Same steps as the refresh branch of OnAction: repeat a failed cluster check, then load
        /// while MMC's status is held open.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status)
        {
            if (!clusterCheckOk)
                clusterCheckOk = CheckCluster();

            status.EnableManualCompletion();
            RefreshPrinterList();
            status.Complete("", true);
        }

        /// <summary>
        /// Counts the selected rows by icon: images 2 and 3, which UpdatePrinterEntry gives to
        /// printers with IsVLPrinter false, go into vlPrinterCount and make Enable available;
        /// images 0 and 1 go into nativePrinterCount and make Disable available. For example, one
        /// selected row with image 0 gives nativePrinterCount 1, so Disable, virtual copy and
        /// configure are on and Enable is off, unless that printer is a virtual copy target.
        /// </summary>
        private void UpdateSelectionActions()
        {
            var nativePrinterCount = 0u;
            var vlPrinterCount = 0u;
            var amPrinterCount = 0u;
            foreach (ResultNode node in SelectedNodes)
            {
                if (node.ImageIndex >= 2)
                {
                    vlPrinterCount++;
                }
                else
                {
                    nativePrinterCount++;
                }
                // Only rows tagged with a Printer can count as virtual copy targets.
                if (typeof(Printer).IsAssignableFrom(node.Tag.GetType()))
                {
                    var printer = (Printer)node.Tag;
                    if (IsVirtualCopyTarget(printer))
                    {
                        amPrinterCount++;
                    }
                }
            }
            string descEnablePvl, descDisablePvl, descVirtualcopy, descRenamePrinter;
            // Multi-selection texts exist only for enable and disable; the virtual copy and
            // configure actions get empty descriptions.
            if (SelectedNodes.Count == 1)
            {
                descEnablePvl = LocalizedResources.GetString("DESC_ENABLEPVL_SINGLE");
                descDisablePvl = LocalizedResources.GetString("DESC_DISABLEPVL_SINGLE");
                descVirtualcopy = LocalizedResources.GetString("DESC_VIRTUAL_COPY");
                descRenamePrinter = LocalizedResources.GetString("DESC_RENAME_PRINTER");
            }
            else
            {
                descEnablePvl = LocalizedResources.GetString("DESC_ENABLEPVL_MULTI");
                descDisablePvl = LocalizedResources.GetString("DESC_DISABLEPVL_MULTI");
                descVirtualcopy = string.Empty;
                descRenamePrinter = string.Empty;
                virtualcoy.Enabled = false;/* don't enable if not "single selection" */
            }
            // When the selection mixes both kinds, both actions stay available, because
            // OnSelectionAction skips printers that are already in the target state.
            if (vlPrinterCount != 0 && nativePrinterCount != 0)
            {
                enablePvl.Enabled = true;
                enablePvl.Description = descEnablePvl;
                disablePvl.Enabled = true;
                disablePvl.Description = descDisablePvl;
            }
            else if (vlPrinterCount != 0)
            {
                enablePvl.Enabled = true;
                enablePvl.Description = descEnablePvl;
                disablePvl.Enabled = false;
                disablePvl.Description = string.Empty;
            }
            else if (nativePrinterCount != 0)
            {
                enablePvl.Enabled = false;
                enablePvl.Description = string.Empty;
                disablePvl.Enabled = true;
                disablePvl.Description = descDisablePvl;
                if (SelectedNodes.Count == 1)
                {  // see above "single selection" ==> velmebex-67269
                    virtualcoy.Enabled = true;
                    virtualcoy.Description = descVirtualcopy;
                }
            }
            // if one of the printers is a virtual copy target, don't allow enabling the pvl
            // (makes no sense, because the target can't have a pvl of its own printer port)
            if (amPrinterCount > 0)
            {
                enablePvl.Enabled = false;
            }

            // Configure needs exactly one row with image 0 or 1 and no virtual copy target in the
            // selection; OpenConfigurationDlg then checks again that only one row is selected.
            openConfig.Enabled = (nativePrinterCount == 1 && amPrinterCount == 0); /* don't enable if not "single selection" */
            openConfig.Description = descRenamePrinter;

            // Refresh is offered through the selection, because OnSelectionChanged clears the
            // scope node's verbs while rows are selected.
            SelectionData.EnabledStandardVerbs = StandardVerbs.Refresh;

        }

        /// <summary>
        /// Refresh the list of printers.
        /// </summary>
        public void RefreshPrinterList()
        {
            // Loads a fresh list for strServer on the worker while the modal progress dialog
            // blocks here, then fills the rows and applies the last sort again. A canceled load
            // leaves the list empty. A failed load shows the OS error and asks whether to load
            // again.
            if (isRefreshDisabled || !clusterCheckOk)
                return;
            DescriptionBarText = "";
            // Set before the progress dialog opens, because its message loop can deliver another
            // refresh request while this one is still running.
            isRefreshDisabled = true;
            var retry = false;
            logger.Trace("View: Loading printer list.");
            try
            {
                InitProgressForm();
                frmProgress.TitleText = LocalizedResources.GetString("MSG_REFRESHLIST");

                InitBackgroundWorker();
                // The shared field is replaced before the load starts, so lookups made during the
                // load already see the new, still loading list.
                printerList = new PrinterListWMI(strServer);

                bwWorker.RunWorkerAsync(printerList);
                logger.Trace("View: BackgroundWorker started -> show progress.");
                var owner = new MainWindowWrapper();
                // Blocks until the completion handler closes the dialog, so wasCanceled and
                // lastError are final when it returns.
                frmProgress.ShowDialog(owner);
                logger.Trace("View: BackgroundWorker finished -> check result.");
                if (wasCanceled)
                {
                    logger.Trace("View: Refreshing printer list was canceled.");
                    ResultNodes.Clear();
                    return;
                }
                // After a failed load the list shows what was loaded, and the user may load again.
                if (lastError != null)
                {
                    logger.Error("View: Refreshing printer list failed.");
                    // The message text gets two arguments: the OS error code and the OS error
                    // text.
                    var errorText = string.Format(LocalizedResources.GetString("MSG_ERROR_REFRESHLIST"), lastError.LastError.OsErrorCode, lastError.LastError.OsErrorText);
                    // Cleared here so the next run does not see the error again.
                    lastError = null;
                    ResultNodes.Clear();
                    // Yes sets retry; the new load only starts after the finally block has cleared
                    // the guard.
                    retry = MsgBox.Show(IntPtr.Zero, errorText, LocalizedResources.GetString("MSG_CAPTION"), MMCForms.MessageBoxButtons.YesNo, MMCForms.MessageBoxIcon.Error) == MMCForms.DialogResult.Yes;
                }
                logger.Trace("View: Refreshing printer list was successful.");
                FillPrinterList(printerList);
                // ResultNodes was cleared and refilled, so the sort the user last chose is applied
                // again.
                Sort(m_LastSortColumn, m_LastSortDescending);
                bwWorker = null;
                frmProgress = null;
            }
            finally
            {
                isRefreshDisabled = false;
            }
            // Runs outside the try, because the guard would make a call from inside it return at
            // once. Each Yes answer leads to one more load.
            if (retry)
                RefreshPrinterList();
        }

        /// <summary>
        /// Prepared the background worker to enable/disable the PVL with the passed printers.
        /// </summary>
        /// <param name="printers"></param>
        /// <param name="shouldEnable"></param>
        private bool ProcessPVL(List<Printer> printers, bool shouldEnable)
        {
            // Asks one question first: for disable, whether to transfer settings; for enable,
            // whether to share the new printer. Cancel on either returns false and nothing runs.
            // Otherwise the worker runs RunPVLTask behind the progress dialog, and a failure is
            // reported in one message box. Returns true even after a failure, so the caller still
            // redraws the rows.
            logger.Trace("View: Preparing PVL.");
            var workerParams = new WorkerParams();
            workerParams.printers = printers;
            workerParams.doTransferSettings = false;
            workerParams.isCluster = ((PVLViewNode)ScopeNode).IsCluster;
            // The worker thread would otherwise use its own UI culture; DoWork applies this one so
            // the localized progress texts match the console's language.
            workerParams.cultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
            if (!shouldEnable)
            {
                var result = MsgBox.Show(IntPtr.Zero,
                    LocalizedResources.GetString("MSG_TRANSFER_SETTINGS"),
                    LocalizedResources.GetString("MSG_CAPTION"),
                    MMCForms.MessageBoxButtons.YesNoCancel,
                    MMCForms.MessageBoxIcon.Question);
                if (result == MMCForms.DialogResult.Cancel)
                {
                    return false;
                }
                else if (result == MMCForms.DialogResult.Yes)
                {
                    workerParams.doTransferSettings = true;
                }
            }
            else
            {
                MMCForms.DialogResult result = MsgBox.Show(IntPtr.Zero,
                    LocalizedResources.GetString("MSG_APPLY_SHARING_NATIVE"),
                    LocalizedResources.GetString("MSG_CAPTION"),
                    MMCForms.MessageBoxButtons.YesNoCancel,
                    MMCForms.MessageBoxIcon.Question);
                if (result == MMCForms.DialogResult.Cancel)
                {
                    return false;
                }
                if (result == MMCForms.DialogResult.Yes)
                {
                    workerParams.doEnableNetworkSharing = true;
                }
                else
                {
                    workerParams.doEnableNetworkSharing = false;
                }
            }
            // A new form and worker are made for this run, since RefreshPrinterList set the
            // previous ones to null.
            InitProgressForm();
            if (shouldEnable)
            {
                frmProgress.TitleText = LocalizedResources.GetString("MSG_ENABLEPVL");
            }
            else
            {
                frmProgress.TitleText = LocalizedResources.GetString("MSG_DISABLEPVL");
            }

            InitBackgroundWorker();
            logger.Trace("View: Starting BackgroundWorker.");
            bwWorker.RunWorkerAsync(workerParams);
            logger.Trace("View: BackgroundWorker started -> Show progress.");
            var owner = new MainWindowWrapper();
            frmProgress.ShowDialog(owner);
            logger.Trace("View: Progress finished -> updating view.");
            if (lastError != null)
            {
                var msg = string.Empty;
                // The detail text starts as the converted error and may be replaced by one of the
                // two architecture messages below; when both apply, the driver message wins.
                var errorMsg = ErrorCodeToText.Convert(lastError);

                // For error 1797 the TPOG driver is looked up on the first printer's server; a
                // null server name is passed when the list is empty.
                if (lastError.LastError.OsErrorCode == ERROR_UNKNOWN_PRINTER_DRIVER)
                    if (new PrintDriverInfo(printers?.Count > 0 ? printers[0].Server : null).TPOGAvailForCurrentArch() == false)
                        errorMsg = string.Format(LocalizedResources.GetString("MSG_ERROR_TPOG_ARCHITECTURE"), strServer ?? Environment.MachineName);
                
                // The names come from the current selection, which may contain rows that were
                // already in the target state and so were not processed.
                string[] printerNames = GetSelectedPrintersNames();
                if (printerNames != null)
                {
                    foreach (var printerName in printerNames)
                    {
                        if (incompatibleDriverPrinters.Contains(printerName))
                        {
                            errorMsg = string.Format(LocalizedResources.GetString("MSG_ERROR_DRIVER_ARCHITECTURE"), strServer ?? Environment.MachineName);
                            break;
                        }
                    }
                }

                if (shouldEnable)
                    msg = LocalizedResources.GetString("MSG_ERROR_ENABLEPVL");
                else
                    msg = LocalizedResources.GetString("MSG_ERROR_DISABLEPVL");
                // The message gets the processed printer names joined by ", " and the server name;
                // for example, enabling A and B on the local machine names "A, B" and the machine
                // name, followed by the detail text.
                msg = string.Format(msg, string.Join(", ", printers.ConvertAll(p => p.Name)), strServer ?? Environment.MachineName);
                msg += errorMsg;

                MsgBox.Show(IntPtr.Zero,
                    msg,
                    LocalizedResources.GetString("MSG_CAPTION"),
                    MMCForms.MessageBoxButtons.OK,
                    MMCForms.MessageBoxIcon.Error);
            }
            // Reset on both the success and the error path so the next run starts clean.
            lastError = null;
            bwWorker = null;
            frmProgress = null;
            return true;
        }

        /// <summary>
        /// Returns null for an empty selection, otherwise the tagged printers' names in selection
        /// order.
        /// </summary>
        private string[] GetSelectedPrintersNames()
        {
            if (SelectedNodes.Count == 0)
                return null;

            var names = new string[SelectedNodes.Count];
            for (int index = 0; index < SelectedNodes.Count; index++)
            {
                names[index] = (SelectedNodes[index].Tag as Printer).Name;
            }
            return names;
        }

        #endregion

        #region - - - - - - - other private functions - - - - - - -
        /// <summary>
        /// Initialized the progress bar form.
        /// </summary>
        private void InitProgressForm()
        {
            // A new form is made for each run, so the cancel handler is subscribed on that form
            // only. The marquee style fits because the worker reports only text and no percentage.
            frmProgress = null;
            frmProgress = new FormProgress();
            frmProgress.TopPanelFontColor = Color.Black;
            frmProgress.ButtonText = LocalizedResources.GetString("CAPTION_CANCEL");
            frmProgress.Text = LocalizedResources.GetString("CAPTION_PleaseWait");
            frmProgress.ProgressBarStyle = ProgressBarStyle.Marquee;
            frmProgress.CancelButtonPressedEvent += new EventHandler(OnFormProgress_CancelButtonPressedEvent);
        }

        /// <summary>
        /// Initializes the background worker.
        /// </summary>
        private void InitBackgroundWorker()
        {
            // Resetting wasCanceled and lastError here keeps the result of one run from being
            // taken as the result of the next. Progress reporting carries RunPVLTask's per-printer
            // text, and cancellation support lets the dialog's cancel button work.
            bwWorker = null;
            bwWorker = new BackgroundWorker();
            bwWorker.DoWork += new DoWorkEventHandler(OnBackgroundWorker_DoWork);
            bwWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBackgroundWorker_RunWorkerCompleted);
            bwWorker.ProgressChanged += new ProgressChangedEventHandler(OnBackgroundWorker_ProgressChanged);
            bwWorker.WorkerReportsProgress = true;
            bwWorker.WorkerSupportsCancellation = true;
            this.wasCanceled = false;
            lastError = null;
        }

        /// <summary>
        /// Sets the result node properties to the printer's properties.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="printer"></param>
        private void SetNodeFromPrinter(ResultNode node, Printer printer)
        {
            // Name, PVL Printer name or native Printer name
            var printerName = printer.IsVLPrinter ? printer.VLDestinationPrinter : printer.Name;
            // Set name of the node
            node.DisplayName = "";
            // Clearing is needed because this method runs again on nodes that already have cells,
            // from SoftlyRefreshList and UpdatePrinterEntry; without it the cells would be added a
            // second time.
            node.SubItemDisplayNames.Clear();
            node.SubItemDisplayNames.Add(printerName);

            // Set "TP OG printer" cell
            node.SubItemDisplayNames.Add(printer.IsVLPrinter ? printer.Name : "");

            // Set "PVL active" cell
            if (printer.IsVLPrinter)
            {
                node.SubItemDisplayNames.Add(LocalizedResources.GetString("CAPTION_PRINTER_PVLACTIVE_YES"));
            }
            else
            {
                node.SubItemDisplayNames.Add(LocalizedResources.GetString("CAPTION_PRINTER_PVLACTIVE_NO"));
            }
            // Set "VC source printer" cell
            if (IsVirtualCopyTarget(printer))
            {
                node.SubItemDisplayNames.Add(LocalizedResources.GetString("CAPTION_PRINTER_PVLACTIVE_YES"));
            }
            else
            {
                node.SubItemDisplayNames.Add(LocalizedResources.GetString("CAPTION_PRINTER_PVLACTIVE_NO"));
            }
            // Set "Driver" cell
            node.SubItemDisplayNames.Add((printer.Driver == null) ? string.Empty : printer.Driver);
            // Set "Share" cell
            if (printer.ShareName != null && printer.IsVLPrinter)
            {
                node.SubItemDisplayNames.Add(printer.ShareName);
            }
            else
            {
                node.SubItemDisplayNames.Add(string.Empty);
            }

            // Set "Comment" cell
            node.SubItemDisplayNames.Add((printer.Comment == null) ? string.Empty : printer.Comment);
            // Set "Location" cell
            node.SubItemDisplayNames.Add((printer.Location == null) ? string.Empty : printer.Location);
        }

        /// <summary>
        /// Walks through a printer list and fill the view's result list with nodes and
        /// correct icons.
        /// </summary>
        /// <param name="printerList"></param>
        private void FillPrinterList(PrinterList printerList)
        {
            // Rebuilds every row from the loaded list. Printers with an OS error, or with "_#" in
            // their name, are left out. A printer that another printer with IsVLPrinter true names
            // as its VLDestinationPrinter gets no row of its own, since that printer's row already
            // shows its name. The inner scan makes this quadratic in the number of printers.
            incompatibleDriverPrinters = new List<string>();
            PrintDriverInfo driverInfo = new PrintDriverInfo(strServer);

            this.ResultNodes.Clear();

            foreach (Printer printer in printerList.Printers)
            {
                if (printer.LastError.OsErrorCode != 0 /*no error*/)
                {
                    logger.Error(printer.Name + " failed with " + printer.LastError.OsErrorText);
                    continue;
                }
                // Any name containing "_#" is skipped without being logged.
                if (printer.Name.Contains("_#"))
                {
                    continue;
                }
                // Check if there is a PVL entry for the printer.
                // If so, the PVL entry will be added to the view.
                // Otherwise, the printer itself will be displayed.
                var hasPVLEntry = false;
                foreach (Printer innerPrinter in printerList.Printers)
                {
                    if (innerPrinter.IsVLPrinter && innerPrinter.VLDestinationPrinter == printer.Name)
                    {
                        hasPVLEntry = true;
                        break;
                    }
                }

                // The driver check runs before the hidden-row test, so printers that only appear
                // through their PVL row are also recorded as incompatible.
                if (null != printer && driverInfo.IsDriverAvailForCurrentArch(printer.Driver) == false)
                {
                    incompatibleDriverPrinters.Add(printer.Name);
                }

                if (!hasPVLEntry)
                {
                    var node = new ResultNode();
                    SetNodeFromPrinter(node, printer);
                    // The Tag must be set before UpdatePrinterEntry, which reads the printer from
                    // it to choose the icon.
                    node.Tag = printer;
                    UpdatePrinterEntry(node);
                    ResultNodes.Add(node);
                }
            }
        }
        #endregion

        #region - - - - - - - events - - - - - - -
        /// <summary>
        /// Called when cancel button of the progress bar was pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormProgress_CancelButtonPressedEvent(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending. A load stops only after Load returns, and
            // a PVL run stops after the printer it is working on.
            if (bwWorker != null)
            {
                bwWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Background worker's work function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The work chosen depends on the argument type: a PrinterList is loaded, and
            // WorkerParams runs the PVL changes. Both paths set e.Result to a VLayerErrorInfo, and
            // the completion handler casts it to that type.
            logger.Trace("View: BackgroundWorker active '{0}'.", e.Argument);
            if (e.Argument.GetType() == typeof(PrinterList) || typeof(PrinterList).IsAssignableFrom(e.Argument.GetType()))
            {
                logger.Trace("View: Refreshing printer list.");
                var printerList = (PrinterList)e.Argument;
                var err = new VLayerErrorInfo();
                // On failure only the OS error code is copied into the result; a zero code with an
                // Ok VLayer error counts as success in the completion handler.
                if (printerList.Load())
                {
                    logger.Trace("View: Refreshing printer list finished.");
                }
                else
                {
                    err.LastError.OsErrorCode = printerList.LastError.OsErrorCode;
                    logger.Error("View: Refreshing printer list failed.");
                }
                e.Result = err;
            }
            else if (e.Argument.GetType() == typeof(WorkerParams))
            {
                logger.Trace("View: Enabling/Disabling PVL.");
                var workerParams = (WorkerParams)e.Argument;
                // The worker thread is given the caller's UI culture and its own localization
                // setup, which is cleaned up once RunPVLTask returns.
                Thread.CurrentThread.CurrentUICulture = workerParams.cultureInfo;
                if (!LocalizedResources.Initialize("DalroTo.VelmeBex.WELROTRO.Localization"))
                {
                    logger.Error("View: Localization failed!");
                }

                e.Result = RunPVLTask(workerParams);
                logger.Trace("View: Enabling/Disabling PVL finished.");
                LocalizedResources.Cleanup();
            }
            // Are we supposed to cancel?
            if (bwWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the background worker completed the task.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Each of the three outcomes ends with the dialog closing, which lets the ShowDialog
            // call in RefreshPrinterList or ProcessPVL return.
            logger.Trace("View: BackgroundWorker completed.");
            if (e.Cancelled == true)
            {
                logger.Trace("View: BackgroundWorker was canceled.");
                wasCanceled = true;
            }
            else if (e.Error != null)
            {
                // Result would throw again here, and the progress dialog below would never close.
                logger.Error("View: BackgroundWorker failed: " + e.Error.Message);
            }
            else
            {
                // Success needs both VLayerError.Ok and OS error code 0; any other value is kept
                // in lastError for the method that started the run.
                VLayerErrorInfo result = (VLayerErrorInfo)e.Result;
                // success means no error
                if (result.LastVLayerError == VLayerError.Ok && result.LastError.OsErrorCode == 0)
                {
                    logger.Trace("View: BackgroundWorker finished successfully.");
                }
                else
                {
                    logger.Error("View: BackgroundWorker failed.");
                    this.lastError = result;
                }
            }
            frmProgress.DelayedClose(DialogResult.OK);
        }

        /// <summary>
        /// Update progress bar window content.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Shows the per-printer text that RunPVLTask sends as UserState; calls without a state
            // object, or after the form is gone, change nothing.
            logger.Trace("View: BackgroundWorker progress has changed.");
            // Update text
            if (frmProgress != null && e.UserState != null)
            {
                frmProgress.TitleText = e.UserState.ToString();
            }
        }
        #endregion

        #region - - - - - - - worker task functions - - - - - - -
        /// <summary>
        /// Run the enable/disable PVL operation on the passed printers.
        /// </summary>
        /// <param name="workerParams"></param>
        /// <returns></returns>
        private VLayerErrorInfo RunPVLTask(WorkerParams workerParams)
        {
            // Handles the printers one at a time and stops at the first failure, returning an
            // error info that describes it. Printers handled before that keep their new state.
            // After each change printerList is updated in place, so no reload is needed, and the
            // printer's own properties are reloaded.
            logger.Trace("View: Starting to perform PVL actions.");
            var msgBox = string.Empty;
            var msg = string.Empty;
            var msgSet = false;
            var errInfo = new VLayerErrorInfo();
            var wmi = new VLayerWMI(strServer);
            foreach (Printer printer in workerParams.printers)
            {
                // get the correct text for the progress bar before the task has been completed
                if (!msgSet)
                {
                    msgSet = true;
                    msgBox = printer.IsVLPrinter ? LocalizedResources.GetString("MSG_DISABLEPVLPRINTER") : LocalizedResources.GetString("MSG_ENABLEPVLPRINTER");
                }
                msg = string.Format(msgBox, printer.Name);
                bwWorker.ReportProgress(0, msg);

                if (printer.IsVLPrinter == true)
                { // PVL disable
                    logger.Trace("View: Disable PVL for printer '{0}'.", printer.Name);
                    // Turning PVL off passes on the user's choice about transferring settings and
                    // the cluster flag.
                    var r = wmi.DisableVLayer(printer, workerParams.doTransferSettings, workerParams.isCluster);
                    if (r == false)
                    {
                        logger.Error("View: Disable PVL for printer '{0}' failed.", printer.Name);
                        if (wmi.LastVLayerError == VLayerError.PortNameAlreadyExists ||
                            wmi.LastVLayerError == VLayerError.PrinterNameAlreadyExists ||
                            wmi.LastVLayerError == VLayerError.PrinterSettingsFailed ||
                            wmi.LastVLayerError == VLayerError.IsCopyPrinterMemberOfAnotherGroup)
                        {
                            // For these four errors the printer is reloaded before returning, so
                            // its object matches what is on the server.
                            printer.Refresh();
                        }
                        // The WMI object itself is returned as the error info, carrying its last
                        // VLayer and OS error to the completion handler.
                        return wmi;
                    }
                    // remove printer from original printerList
                    this.printerList.Printers.Remove(GetCorrespondingNativePrinter(printer));
                    logger.Trace("View: Disable PVL for printer '{0}' finished.", printer.Name);
                }
                else
                { // PVL enable
                    logger.Trace("View: Enable PVL for printer '{0}'.", printer.Name);
                    var slavePrinterName = wmi.EnableVLayer(printer, workerParams.isCluster);
                    // An empty returned name means turning PVL on failed; otherwise it is the name
                    // of the printer that was created.
                    if (slavePrinterName == string.Empty)
                    {
                        logger.Error("View: Enable PVL for printer '{0}' failed.", printer.Name);
                        return wmi;
                    }
                    // Enabling printer sharing if selected
                    if (workerParams.doEnableNetworkSharing)
                    {
                        // A sharing failure is only logged and does not stop the run.
                        if (!wmi.SetPrinterSharingStatus(strServer, slavePrinterName, true))
                        {
                            logger.Error("View: Could not enable printer sharing for '{0}' on server '{1}'", printer.Name, strServer);
                        }
                        else
                        {
                            logger.Trace("View: Enable sharing for printer '{0}' succeeded.", printer.Name);
                        }
                    }

                    // insert new value into original printerList without reloading it
                    Printer innerPrinter = new PrinterWMI(strServer);
                    innerPrinter.Name = slavePrinterName;
                    innerPrinter.Refresh();
                    this.printerList.Printers.Add(innerPrinter);
                    logger.Trace("View: Enable PVL for printer '{0}' finished.", printer.Name);
                }
                logger.Trace("View: Reloading printer props for '{0}'.", printer.Name);
                // The processed printer is reloaded because its IsVLPrinter and related fields
                // have changed; a failed reload ends the run with that printer's OS error code.
                if (!printer.Refresh())
                {
                    logger.Error("View: Reloading printer props for '{0}' failed.", printer.Name);
                    var result = new VLayerErrorInfo();
                    result.LastError.OsErrorCode = printer.LastError.OsErrorCode;
                    return result;
                }
                //Did we get cancel request?
                if (bwWorker.CancellationPending)
                {
                    logger.Trace("View: PVL actions were canceled.");
                    return errInfo;
                }
            }
            logger.Trace("View: PVL actions finished successfully.");
            return errInfo;
        }
        #endregion

        #region - - - - - - - WMI calls & Helper functions   - - - - - - -
        /// <summary>
        /// Update the icon & description of our printer node.
        /// </summary>
        /// <param name="node"></param>
        private void UpdatePrinterEntry(ResultNode node)
        {
            // Icons: 0 for an unshared and 1 for a shared printer with IsVLPrinter true; 2 for an
            // unshared and 3 for a shared printer otherwise. UpdateSelectionActions relies on the
            // split at 2. The cells are rebuilt at the end.
            var printer = (Printer)node.Tag;
            if (printer.IsVLPrinter == true)
            {
                bool isShared;

                // Lookup printer status (shared/not shared)
                isShared = printer.IsShared;

                // Lookup native printer (if corresponding printer is not yet created --> race condition?)
                var nativePrinter = GetCorrespondingNativePrinter(printer);
                if (nativePrinter != null)
                {
                    // Update shared status
                    isShared |= nativePrinter.IsShared;
                }

                // Set displayed icon
                if (isShared)
                {
                    node.ImageIndex = 1; // sharedPVL
                }
                else
                {
                    node.ImageIndex = 0; // unsharedPVL
                }
            }
            else
            {
                if (printer.IsShared)
                {
                    node.ImageIndex = 3; // sharedNativePrinter
                }
                else
                {
                    node.ImageIndex = 2; // unsharedNativePrinter
                }
            }
            SetNodeFromPrinter(node, printer);
        }

        /// <summary>
        /// Remembered so that RefreshPrinterList can apply the user's sort again after it refills
        /// the rows.
        /// </summary>
        protected override void OnSortCompleted(int columnIndex, bool descending)
        {
            m_LastSortColumn = columnIndex;
            m_LastSortDescending = descending;
        }

        /// <summary>
        /// True when the printer's own name, or the printer it points at through
        /// VLDestinationPrinter, is in the list of virtual copy printers; a null printer or an
        /// empty name gives false.
        /// </summary>
        private bool IsVirtualCopyTarget(Printer printer)
        {
            if (printer == null || string.IsNullOrEmpty(printer.Name))
                return false;
            // The native printer lookup may return null, and this same overload then returns false
            // for it.
            return IsVirtualCopyTarget(printer.Name) || IsVirtualCopyTarget(GetCorrespondingNativePrinter(printer));
        }

        /// <summary>
        /// Before the first load there is no list, so no name counts as a target.
        /// </summary>
        private bool IsVirtualCopyTarget(string printerName)
        {
            if (printerList == null)
            {
                return false;
            }

            return printerList.VirtualCopyPrinters.Contains(printerName);
        }
        #endregion
    }
}
