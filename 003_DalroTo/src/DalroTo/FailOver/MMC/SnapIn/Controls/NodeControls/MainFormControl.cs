/*
 * Hosts a grid of high-availability groups inside an MMC form view, loads it asynchronously and
 * sends edits made in a modal editor back through the node's WMI source. Initialize reads two
 * group-policy flags, builds the grid, caption, buttons and context menu from them, and subscribes
 * to the node's refresh and edit events. A refresh moves the shared `_state` from Idle to
 * Refreshing, blanks the view and starts a retrieve task whose callback fills the grid and returns
 * to Idle. Editing sets Editing and opens the editor with UpdateDataSource as its save callback.
 * That callback pushes data asynchronously, and the push completion resets the state and starts a
 * new refresh. The checks of `_state` that decide whether a refresh or edit may start are made
 * under `_stateSync`, so overlapping requests are dropped rather than queued.
 */
using Microsoft.ManagementConsole;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DalroTo.FailOver.MMC.Data;
using DalroTo.FailOver.MMC.SnapIn.Controls.FormViews;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.FailOver.MMC.SnapIn.Forms.Editing;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.FailOver.MMC.SnapIn.Controls.NodeControls
{
    /// <summary>
    /// Implements IFormViewControl; the constructor only builds the designer layout, and nothing
    /// reacts to data or events until the form view passes itself to Initialize.
    /// </summary>
    public class MainFormControl : UserControl, IFormViewControl
    {
        private const int DATAGRID_MIN_WIDTH = 600;
        /// <summary>
        /// Used both as the scrollable minimum width of the whole control and as the minimum width
        /// of the grid row panel, in pixels.
        /// </summary>
        private const int MAINFORM_MIN_WIDTH = 800;
        private const string HELP_LINK = "http://www.vendor.example";

        /// <summary>
        /// Lock object for testing and switching `_state`, so a refresh and an edit started from
        /// different events cannot both pass the Idle check.
        /// </summary>
        private readonly object _stateSync = new object();

        private MainFormFormView parentView_;

        private MainNode parentNode_;

        private FormView parentComponent_;

        /// <summary>
        /// Refresh and edit only proceed while this is Idle; Refreshing lasts until the retrieve
        /// callback, Editing until the editor declines or the push callback runs.
        /// </summary>
        private SnapinState _state;

        /// <summary>
        /// True when the groups setting is controlled via group policy; then the grid is read-only
        /// with no edit button, context menu or click handler, and DataGrid-focused edits are
        /// refused.
        /// </summary>
        private bool bGroupsControlledByPolicy = false;
        /// <summary>
        /// True when the mode setting is policy-controlled; disables the mode link and refuses
        /// ModeBox-focused edits.
        /// </summary>
        private bool bModeControlledByPolicy = false;


        #region Participating task members
        /// <summary>
        /// The waiter for retrieving data asynchronously.
        /// </summary>
        private RetrieveDataTaskWaiter _retreiveWaiter;
        /// <summary>
        /// The waiter for pushing data asynchronously.
        /// </summary>
        private PushDataTaskWaiter _pushWaiter;
        #endregion

        private TableLayoutPanel tableLayoutPanel;
        private LinkLabel linkLabelMode;
        private Button buttonEdit;
        private Button buttonRefresh;
        private Label labelRelatedResources;
        private LinkLabel linkLabelRelatedResources;
        private Panel panelRow1;
        private Panel panelRow2;
        private Panel panelRow3;
        private CollapsibleDataView collapsibleDataView;
        private Button buttonSnapinName;
        private Label labelGroupCount;
        /// <summary>
        /// Despite its name this holds the flat caption Button created in CreateCaptionPanel.
        /// </summary>
        private Button labelModeCaption;

        public MainFormControl()
        {
            InitializeComponent();
        }

        #region IFormViewControl Members

        /// <summary>
        /// Wires everything from the form view: node, policy flags, grid, caption, buttons, layout
        /// sizes and event handlers, ending with a Load handler that performs the first refresh.
        /// </summary>
        public void Initialize(FormView view)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");

            // set private member vars
            this.parentComponent_ = view;
            this.parentView_ = view as MainFormFormView;
            // Yields null if the scope node is not a MainNode, and the next lines dereference it
            // immediately.
            this.parentNode_ = view.ScopeNode as MainNode;

            linkLabelRelatedResources.LinkColor = linkLabelRelatedResources.VisitedLinkColor = linkLabelRelatedResources.ActiveLinkColor = MappingGridViewConstants.DefaultSelectionBackColor;

            buttonSnapinName.Text = Resources.NODECAPTION_FailOver;
            // Both flags must be known before CreateCaptionPanel runs, because it reads the mode
            // flag to enable the link.
            bGroupsControlledByPolicy = parentNode_.WmiSource.IsControlledViaGroupPolicy("HA3Groups", ClassType.DalroToServerGlobalExtension);
            bModeControlledByPolicy = parentNode_.WmiSource.IsControlledViaGroupPolicy("HA3Mode", ClassType.DalroToServerGlobalExtension);

            {
                // DataGrid
                HAGroupGridView view_ = new HAGroupGridView(parentNode_.ServerName)
                {
                    Dock = DockStyle.Fill,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    AllowUserToResizeColumns = true,
                    ReadOnly = true,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    GreyOutStartingLine = 0
                };

                // The grid starts with GreyOutStartingLine 0; it is switched to -1 only when
                // groups are editable, and the editing hooks are attached in the same case.
                if (!bGroupsControlledByPolicy)
                {
                    view_.GreyOutStartingLine = -1;
                    // setup context menu
                    view_.ContextMenu = CreateContextMenu();
                    view_.CellMouseClick += DataGrid_CellMouseClick;
                    view_.OpenEditorFunc += StartEdit;
                }

                collapsibleDataView.AddCaptionControl(CreateCaptionPanel());
                // The grid must be the main control before CalcGridHeight is called below, since
                // that method reads it back from MainControl.
                collapsibleDataView.SetMainControl(view_);

                if (!bGroupsControlledByPolicy)
                {
                    // When groups are policy-controlled no edit button is created and buttonEdit
                    // stays null; only the refresh button exists.
                    buttonEdit = collapsibleDataView.AddButton(Resources.ACTION_EditGroup);
                    buttonEdit.TabIndex = 1;
                    buttonEdit.Click += (sender, e) => StartEdit();
                    buttonEdit.Text = Resources.ACTION_EditGroup;
                }
                buttonRefresh = collapsibleDataView.AddButton(Resources.ACTION_Refresh);
                buttonRefresh.TabIndex = 2;
                buttonRefresh.Click += (sender, e) => MainForm_Refresh(e);
                buttonRefresh.Text = Resources.ACTION_Refresh;

                this.Dock = DockStyle.Fill;
                this.AutoScroll = true;
                // Example with a row height of 22 and a header of 23: CalcGridHeight(5) is
                // 5*22+23+7 = 140, so the minimum height is panelRow1.Height + 20 + 140 +
                // DefaultHeight + 20 + panelRow3.Height.
                this.AutoScrollMinSize = new Size(MAINFORM_MIN_WIDTH, panelRow1.Height + 20 + CalcGridHeight(5) + collapsibleDataView.DefaultHeight + 20 + panelRow3.Height);
                panelRow2.MinimumSize = new Size(MAINFORM_MIN_WIDTH, CalcGridHeight(5) + collapsibleDataView.DefaultHeight);
                // Caps the grid row at a five-row height until data arrives;
                // RetrieveDataFinished_Callback replaces this cap with the grid's preferred
                // height.
                panelRow2.MaximumSize = new Size(int.MaxValue, CalcGridHeight(5) + collapsibleDataView.DefaultHeight);

                parentNode_.RefreshEvent += (sender, args) => MainForm_Refresh(args);
                // only add edit event when management mode and modification are allowed
                if (!bGroupsControlledByPolicy || !bModeControlledByPolicy)
                {
                    parentNode_.EditEvent += (sender, args) => StartEdit();
                }

                // The first data load happens when the control loads, not during Initialize.
                this.Load += (sender, args) => MainForm_Refresh(args);

                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            }
        }

        #endregion

        #region Event handling
        /// <summary>
        /// Height of a grid showing rowCount rows: rows times the template row height, plus the
        /// column header height and a fixed 7 pixel allowance; it expects MainControl to be the
        /// HAGroupGridView.
        /// </summary>
        private int CalcGridHeight(int rowCount)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");

            HAGroupGridView grid = collapsibleDataView.MainControl as HAGroupGridView;
            int height = rowCount * grid.RowTemplate.Height + grid.ColumnHeadersHeight + 7;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return height;
        }

        /// <summary>
        /// Builds the strip above the grid holding the mode caption and the link showing the
        /// current mode, which doubles as the entry to the editor focused on the mode box.
        /// </summary>
        private Panel CreateCaptionPanel()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");

            #region separated row panel
            Panel separatedPanel = new Panel();
            separatedPanel.BackColor = Color.FromArgb(248, 248, 248);
            separatedPanel.Dock = DockStyle.Fill;
            separatedPanel.Margin = new Padding(0);

            FlowLayoutPanel captionPanel = new FlowLayoutPanel();
            captionPanel.Dock = DockStyle.Fill;
            // With right-to-left flow the first added control sits rightmost, so adding the link
            // before the caption shows caption then link when read left to right.
            captionPanel.FlowDirection = FlowDirection.RightToLeft;

            Button caption = new Button();
            caption.Text = Resources.CAPTION_HAMode ?? "";
            caption.Anchor = AnchorStyles.Bottom;
            caption.TabStop = false;
            caption.FlatStyle = FlatStyle.Flat;
            caption.AutoSize = true;
            caption.TextAlign = ContentAlignment.MiddleLeft;
            caption.Font = new Font("Segoe UI", 9F);
            caption.FlatAppearance.BorderColor = SystemColors.Control;
            caption.FlatAppearance.BorderSize = 0;
            caption.FlatAppearance.MouseDownBackColor = Color.Transparent;
            caption.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // Mouse clicks arrive with MouseEventArgs and are ignored here, so only a keyboard or
            // programmatic click on the caption opens the editor.
            caption.Click += (s, e) =>
            {
                if (!(e is MouseEventArgs))
                {
                    StartEdit(EditorStartFocus.ModeBox);
                }
            };
            labelModeCaption = caption;

            LinkLabel link = new LinkLabel();
            link.Text = "";
            link.Size = new Size(100, 25);
            link.TabStop = false;
            link.TextAlign = ContentAlignment.TopLeft;
            link.Font = new Font("Segoe UI", 9F);
            link.ForeColor = MappingGridViewConstants.DefaultSelectionBackColor;
            link.LinkColor = MappingGridViewConstants.DefaultSelectionBackColor;
            link.VisitedLinkColor = MappingGridViewConstants.DefaultSelectionBackColor;
            link.ActiveLinkColor = MappingGridViewConstants.DefaultSelectionBackColor;
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.Padding = new Padding(0, 8, 0, 0);
            // The link stays visible to show the mode but cannot be clicked when the mode is
            // policy-controlled.
            link.Enabled = !bModeControlledByPolicy;
            link.LinkClicked += (s, e) => { StartEdit(EditorStartFocus.ModeBox); };
            linkLabelMode = link;

            captionPanel.Controls.Add(linkLabelMode);
            captionPanel.Controls.Add(caption);
            separatedPanel.Controls.Add(captionPanel);
            #endregion
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return separatedPanel;
        }
        /// <summary>
        /// Right-click menu for the grid with edit and refresh entries; it is attached only when
        /// groups are editable.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            ContextMenu context_ = new ContextMenu();
            context_.MenuItems.Add(new MenuItem(Resources.ACTION_EditGroup, (sender, EventArgs) => { StartEdit(); }));
            context_.MenuItems.Add(new MenuItem(Resources.ACTION_Refresh, (sender, EventArgs) => { MainForm_Refresh(EventArgs); }));
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return context_;
        }

        #region Starting data grid
        /// <summary>
        /// Puts the view into a waiting state: all buttons disabled, the grid marked uninitialized
        /// and emptied, and the mode link showing the retrieving text. Clearing Initialized makes
        /// StartEdit refuse until new data is applied.
        /// </summary>
        private void DisableView()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            HAGroupGridView view = collapsibleDataView.MainControl as HAGroupGridView;

            collapsibleDataView.Buttons.ForEach(b =>
            {
                b.Enabled = false;
            });

            view.Initialized = false;
            view.DataSource = null;

            linkLabelMode.Text = Resources.MODE_RetrieveData;
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }

        /// <summary>
        /// Entry point for every refresh (Load, refresh button, context menu, node event, push
        /// completion); it re-invokes itself on the UI thread, then tests and sets the state before
        /// starting the retrieve.
        /// </summary>
        private void MainForm_Refresh(EventArgs args)
        {
            if (this.InvokeRequired)
            {
                this.SafeInvoke(() => MainForm_Refresh(args));
                return;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");

            // check if refresh can be performed or not
            lock (_stateSync)
            {
                // A refresh requested while another refresh or an edit is in progress is dropped,
                // not deferred.
                if (_state != SnapinState.Idle)
                {
                    Log.Debug(string.Format("{0} ...Is currently {1}", MethodBase.GetCurrentMethod().Name, _state));
                    Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
                    return;
                }

                _state = SnapinState.Refreshing;
            }

            // set default settings
            DisableView();

            // The string argument of the lambda is not used; the task only reads through the
            // node's WMI source.
            RetrieveDataFuture task = new RetrieveDataFuture((string s) => FailOverUtils.RetrieveData(parentNode_.WmiSource));

            // The waiter calls RetrieveDataFinished_Callback with the finished task; null is
            // passed through as its param.
            _retreiveWaiter = new RetrieveDataTaskWaiter(RetrieveDataFinished_Callback, null);
            _retreiveWaiter.Add(task);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }

        /// <summary>
        /// Applies the retrieved data on the UI thread, re-enables the buttons, resizes the grid
        /// row and returns the state to Idle.
        /// </summary>
        private void RetrieveDataFinished_Callback(object task, object param)
        {
            if (this.InvokeRequired)
            {
                this.SafeInvoke(() => RetrieveDataFinished_Callback(task, param)); return;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            RootDataEntity result = (task as RetrieveDataFuture).Value;

            this.SuspendLayout();
            HAGroupGridView view = collapsibleDataView.MainControl as HAGroupGridView;
            // The failover list takes precedence: if both lists are present, only the failover
            // data is shown. For example, a failover list of 3 groups sets the count label to the
            // groups text followed by " | 3".
            if (result.FailOverList != null)
            {
                Log.Debug(MethodBase.GetCurrentMethod().Name + " ...Apply FailOver list");

                view.ApplyDataSource(EntityDataType.FailOver, result, true);
                linkLabelMode.Text = EntityDataType.FailOver.ToString().GetDisplayName<EntityDataType>();
                labelGroupCount.Text = String.Format("{0} | {1}", Resources.TEXT_HAGroups, result.FailOverList.Count);
            }
            else if (result.LoadBalancedList != null)
            {
                Log.Debug(MethodBase.GetCurrentMethod().Name + " ...Apply Load Balanced list");

                view.ApplyDataSource(EntityDataType.LoadBalanced, result, true);
                linkLabelMode.Text = EntityDataType.LoadBalanced.ToString().GetDisplayName<EntityDataType>();
                labelGroupCount.Text = String.Format("{0} | {1}", Resources.TEXT_HAGroups, result.LoadBalancedList.Count);
            }
            else
            {
                Log.Debug(MethodBase.GetCurrentMethod().Name + " ...Could not retreive any data");

                linkLabelMode.Text = "N/A";
                labelGroupCount.Text = "N/A";
            }

            // Buttons are re-enabled even when no list was retrieved, so the user can try another
            // refresh.
            collapsibleDataView.Buttons.ForEach(b =>
            {
                b.Enabled = true;
            });
            // The row may now grow or shrink to the grid's actual content height plus the
            // collapsible view's own height.
            this.panelRow2.MaximumSize = new Size(int.MaxValue, collapsibleDataView.MainControl.PreferredSize.Height + collapsibleDataView.DefaultHeight);
            this.ResumeLayout(false);

            // Set without taking `_stateSync`; only this callback leaves the Refreshing state.
            _state = SnapinState.Idle;

            // release waiter
            _retreiveWaiter.StopWaiting();
            _retreiveWaiter = null;
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }
        #endregion
        #region Pushing data grid
        /// <summary>
        /// Save callback handed to GroupEditor; it blanks the view and starts a push of the edited
        /// data paired with its mode type. Data that is not a RootDataEntity is sent as null.
        /// </summary>
        private void UpdateDataSource(EntityDataType type, DataEntity data)
        {
            if (this.InvokeRequired)
            {
                this.SafeInvoke(() => UpdateDataSource(type, data)); return;
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            DisableView();

            PushDataFuture task =
              new PushDataFuture(s =>
              FailOverUtils.PushData(parentNode_.WmiSource, DalroTo.MMC.CoreUI.Tools.Tuple.New(type, data as RootDataEntity)));

            _pushWaiter = new PushDataTaskWaiter(PushDataFinished_Callback, null);
            _pushWaiter.Add(task);
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }

        /// <summary>
        /// Runs when the push task finishes; it leaves Editing for Idle so that the following
        /// refresh passes its Idle check. The refresh runs whatever the push's outcome, and
        /// MainForm_Refresh switches to the UI thread itself.
        /// </summary>
        private void PushDataFinished_Callback(object task, object param)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            lock (_stateSync)
            {
                // If the state is not Editing here, it stays unchanged, and the refresh below
                // returns without loading.
                if (_state == SnapinState.Editing)
                    _state = SnapinState.Idle;
            }
            // retreive new data if push succeeded
            MainForm_Refresh(new EventArgs());
            // release waiter
            _pushWaiter.StopWaiting();
            _pushWaiter = null;
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }
        #endregion

        #region Starting editor
        /// <summary>
        /// Default edit entry used by the edit button, the context menu, the grid's editor request
        /// and the node's edit event; it opens the editor focused on the group grid.
        /// </summary>
        private bool StartEdit()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            bool groupsStarted = StartEdit(EditorStartFocus.DataGrid);
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return groupsStarted;
        }

        /// <summary>
        /// Opens the modal group editor after checking under the lock that the view is idle, the
        /// grid holds data and the requested part is not policy-controlled. It returns true when
        /// the editor reports it started, and the state then stays Editing until
        /// PushDataFinished_Callback.
        /// </summary>
        private bool StartEdit(EditorStartFocus startFocus)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            bool groupsStarted = false;

            HAGroupGridView view = collapsibleDataView.MainControl as HAGroupGridView;
            lock (_stateSync)
            {
                if (_state != SnapinState.Idle || !view.Initialized)
                {
                    Log.Info(String.Format("{0} ...is currently {1}", MethodBase.GetCurrentMethod().Name, _state));

                    Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
                    return groupsStarted;
                }

                if ((startFocus == EditorStartFocus.DataGrid && bGroupsControlledByPolicy)
                 || (startFocus == EditorStartFocus.ModeBox && bModeControlledByPolicy))
                {
                    Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
                    return groupsStarted;
                }

                _state = SnapinState.Editing;
            }

            // The editor receives the mode type and root entity that the grid's binding list
            // currently holds.
            BindingSourceList wmiSource = (view.DataSource as BindingSourceList);
            EditorStartSettings settings = new EditorStartSettings()
            {
                StartWithFocus = startFocus,
                AllowGroupModification = !bGroupsControlledByPolicy,
                AllowModeModification = !bModeControlledByPolicy
            };

            // add selected rows to editor settings
            if (startFocus == EditorStartFocus.DataGrid)
            {
                // Passes the indices of the selected rows, in the grid's SelectedRows order, so
                // the editor can open on the same groups.
                foreach (DataGridViewRow row in view.SelectedRows)
                {
                    settings.RowSelection.Add(row.Index);
                }
            }

            groupsStarted = GroupEditor.ShowModal(parentNode_, wmiSource.SourceType, wmiSource.SourceRoot, UpdateDataSource, settings);
            // When the editor does not start, the state is reset here; otherwise no further
            // refresh or edit could begin.
            if (!groupsStarted)
            {
                _state = SnapinState.Idle;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
            return groupsStarted;
        }
        #endregion

        #region Related Resources

        /// <summary>
        /// Opens the documentation target named by the help resource through the shell.
        /// </summary>
        private void RelatedResources_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Log.Trace($"{MethodBase.GetCurrentMethod()?.Name} ...Begin");
            Process.Start(Resources.LINK_DocuHAClient);
            Log.Trace($"{MethodBase.GetCurrentMethod()?.Name} ...End");
        }
        #endregion

        /// <summary>
        /// Shows the grid's context menu for a single right click on a data row; RowIndex -1 is the
        /// header row and is excluded. It is only subscribed when groups are editable, which is
        /// also when the grid has a ContextMenu.
        /// </summary>
        private void DataGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");

            Control grid_ = sender as Control;
            // select row on right mouse click (no auto selection triggered by DataGridViewCellMouseEventArgs!!!)
            // show context menu if row was right clicked
            if (e.Button.Equals(MouseButtons.Right) && e.RowIndex != -1 && e.Clicks == 1 && grid_ != null)
            {
                grid_.ContextMenu.Show(grid_, grid_.PointToClient(new Point(MousePosition.X, MousePosition.Y)));
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// Designer layout: a one-column table with a 90 pixel header row, a stretching grid row, a
        /// 20 pixel spacer and a 60 pixel row of related resources. The snap-in name text set here
        /// is replaced in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainFormControl));
            this.tableLayoutPanel = new TableLayoutPanel();
            this.panelRow3 = new Panel();
            this.linkLabelRelatedResources = new LinkLabel();
            this.labelRelatedResources = new Label();
            this.panelRow1 = new Panel();
            this.labelGroupCount = new Label();
            this.buttonSnapinName = new Button();
            this.panelRow2 = new Panel();
            this.collapsibleDataView = new CollapsibleDataView();
            this.tableLayoutPanel.SuspendLayout();
            this.panelRow3.SuspendLayout();
            this.panelRow1.SuspendLayout();
            this.panelRow2.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.BackColor = Color.FromArgb(248, 248, 248);
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.panelRow3, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.panelRow1, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.panelRow2, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 90F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new Size(680, 441);
            this.tableLayoutPanel.TabIndex = 0;
            //
            // panelRow3
            //
            this.panelRow3.BackColor = Color.FromArgb(248, 248, 248);
            this.panelRow3.Controls.Add(this.linkLabelRelatedResources);
            this.panelRow3.Controls.Add(this.labelRelatedResources);
            this.panelRow3.Dock = DockStyle.Fill;
            this.panelRow3.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.panelRow3.Location = new Point(3, 384);
            this.panelRow3.Name = "panelRow3";
            this.panelRow3.Size = new Size(674, 54);
            this.panelRow3.TabIndex = 6;
            //
            // linkLabelRelatedResources
            //
            this.linkLabelRelatedResources.AutoSize = true;
            this.linkLabelRelatedResources.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelRelatedResources.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabelRelatedResources.LinkColor = SystemColors.Highlight;
            this.linkLabelRelatedResources.Location = new Point(15, 30);
            this.linkLabelRelatedResources.Name = "linkLabelRelatedResources";
            this.linkLabelRelatedResources.Size = new Size(64, 15);
            this.linkLabelRelatedResources.TabIndex = 3;
            this.linkLabelRelatedResources.TabStop = true;
            this.linkLabelRelatedResources.Text = Resources.TEXT_Help;
            this.linkLabelRelatedResources.LinkClicked += new LinkLabelLinkClickedEventHandler(this.RelatedResources_LinkClicked);
            //
            // labelRelatedResources
            //
            this.labelRelatedResources.AutoSize = true;
            this.labelRelatedResources.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelRelatedResources.ForeColor = Color.DimGray;
            this.labelRelatedResources.Location = new Point(0, 0);
            this.labelRelatedResources.Name = "labelRelatedResources";
            this.labelRelatedResources.Size = new Size(177, 17);
            this.labelRelatedResources.TabIndex = 0;
            this.labelRelatedResources.Text = Resources.CAPTION_RelatedResources;
            //
            // panelRow1
            //
            this.panelRow1.Controls.Add(this.labelGroupCount);
            this.panelRow1.Controls.Add(this.buttonSnapinName);
            this.panelRow1.Dock = DockStyle.Fill;
            this.panelRow1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.panelRow1.Location = new Point(0, 0);
            this.panelRow1.Margin = new Padding(0);
            this.panelRow1.Name = "panelRow1";
            this.panelRow1.Size = new Size(680, 90);
            this.panelRow1.TabIndex = 2;
            //
            // labelGroupCount
            //
            this.labelGroupCount.AutoSize = true;
            this.labelGroupCount.Font = new Font("Segoe UI", 9F);
            this.labelGroupCount.ForeColor = Color.DimGray;
            this.labelGroupCount.ImeMode = ImeMode.NoControl;
            this.labelGroupCount.Location = new Point(16, 46);
            this.labelGroupCount.Margin = new Padding(16, 0, 3, 0);
            this.labelGroupCount.Name = "labelGroupCount";
            this.labelGroupCount.Size = new Size(29, 15);
            this.labelGroupCount.TabIndex = 8;
            this.labelGroupCount.Text = "N/A";
            //
            // buttonSnapinName
            //
            this.buttonSnapinName.AutoSize = true;
            this.buttonSnapinName.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonSnapinName.FlatAppearance.BorderSize = 0;
            this.buttonSnapinName.FlatAppearance.MouseDownBackColor = Color.FromArgb(248, 248, 248);
            this.buttonSnapinName.FlatAppearance.MouseOverBackColor = Color.FromArgb(248, 248, 248);
            this.buttonSnapinName.FlatStyle = FlatStyle.Flat;
            this.buttonSnapinName.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.buttonSnapinName.ForeColor = Color.DimGray;
            this.buttonSnapinName.Image = Resources.IMG_high_availability_client;
            this.buttonSnapinName.ImageAlign = ContentAlignment.TopLeft;
            this.buttonSnapinName.ImeMode = ImeMode.NoControl;
            this.buttonSnapinName.Location = new Point(15, 15);
            this.buttonSnapinName.Margin = new Padding(15, 15, 15, 0);
            this.buttonSnapinName.Name = "buttonSnapinName";
            this.buttonSnapinName.Size = new Size(230, 31);
            this.buttonSnapinName.TabIndex = 10;
            this.buttonSnapinName.TabStop = false;
            this.buttonSnapinName.Text = "NODECAPTION_FailOver";
            this.buttonSnapinName.TextAlign = ContentAlignment.TopLeft;
            this.buttonSnapinName.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.buttonSnapinName.UseVisualStyleBackColor = true;
            //
            // panelRow2
            //
            this.panelRow2.Controls.Add(this.collapsibleDataView);
            this.panelRow2.Dock = DockStyle.Fill;
            this.panelRow2.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.panelRow2.Location = new Point(3, 93);
            this.panelRow2.MaximumSize = new Size(99999999, 300);
            this.panelRow2.Name = "panelRow2";
            this.panelRow2.Padding = new Padding(8);
            this.panelRow2.Size = new Size(674, 265);
            this.panelRow2.TabIndex = 3;
            //
            // collapsibleDataView
            //
            this.collapsibleDataView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.collapsibleDataView.Collapsed = false;
            this.collapsibleDataView.CollapsedImage = ((Image)(resources.GetObject("collapsibleDataView.CollapsedImage")));
            this.collapsibleDataView.Collapsible = false;
            this.collapsibleDataView.Dock = DockStyle.Fill;
            this.collapsibleDataView.ExpandedImage = ((Image)(resources.GetObject("collapsibleDataView.ExpandedImage")));
            this.collapsibleDataView.Location = new Point(8, 8);
            this.collapsibleDataView.Margin = new Padding(10);
            this.collapsibleDataView.Name = "collapsibleDataView";
            this.collapsibleDataView.RegistrySubFolderName = null;
            this.collapsibleDataView.Size = new Size(658, 249);
            this.collapsibleDataView.TabIndex = 4;
            this.collapsibleDataView.UseFullWidth = false;
            //
            // MainFormControl
            //
            this.AutoScroll = true;
            this.BackColor = Color.FromArgb(248, 248, 248);
            this.Controls.Add(this.tableLayoutPanel);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MainFormControl";
            this.Size = new Size(680, 441);
            this.tableLayoutPanel.ResumeLayout(false);
            this.panelRow3.ResumeLayout(false);
            this.panelRow3.PerformLayout();
            this.panelRow1.ResumeLayout(false);
            this.panelRow1.PerformLayout();
            this.panelRow2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
