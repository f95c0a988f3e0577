/*
 * Runs a modal dialog that edits a list of high-availability group entries in a grid, switches the
 * list between the FailOver and LoadBalanced modes, and pushes the result through a delegate
 * supplied by the caller. ShowModal builds the form, shows it through the console and disposes it.
 * OnCreateControl loads the data, applies the requested focus and row selection, validates, and
 * restores the saved window layout. Grid edits, row additions and deletions, and mode switches
 * each mark the data as changed and call ValidateDataSource, which refreshes the OK and Apply
 * buttons. Apply hands the current source type and root to the delegate, and OK runs Apply before
 * closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalroTo.FailOver.MMC.Data;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.FailOver.MMC.SnapIn.Forms.Editing
{
    public class GroupEditor : Form
    {
        private const string FO_LB_NAME = "Name";
        /// <summary>
        /// DataPropertyName values that the mode switch and DataGrid_CellEndEdit match to find the
        /// column whose value is mirrored into a name column.
        /// </summary>
        private const string FO_ACTIVE_CLIENT = "ActiveClient";
        private const string LB_CLIENTS = "Clients";
        /// <summary>
        /// Column indexes that receive that mirrored value: FO_NAME_INDEX in the FailOver layout
        /// and LB_NAME_INDEX in the LoadBalanced layout.
        /// </summary>
        private const int FO_NAME_INDEX = 2;
        private const int LB_NAME_INDEX = 1;

        /// <summary>
        /// Each ShowModal call replaces this with a new editor and disposes it once the dialog
        /// returns.
        /// </summary>
        private static GroupEditor _singleton;
        private Button btnMode;
        /// <summary>
        /// Called by buttonApply_Click with the source type and root; when null, Apply only clears
        /// the changed flag.
        /// </summary>
        private WriteDataSourceDelegate _applySourceFunc;

        private Button buttonApply;
        private Button buttonCancel;
        private Button buttonOk;
        private ComboBox comboBoxMode;
        private IContainer components;
        private EntityDataType _dataType;
        private DataEntity _dataSource;

        /// <summary>
        /// Key combinations mapped to buttons that ProcessCmdKey clicks. It is filled only when
        /// group modification is allowed, so otherwise these keys do nothing here.
        /// </summary>
        private Dictionary<Keys, Button> _hotkeyButtons = new Dictionary<Keys, Button>();
        private EditableGridView editableGridView;
        /// <summary>
        /// Read in the constructor for the two modification permissions and in OnCreateControl for
        /// start focus and row selection.
        /// </summary>
        private EditorStartSettings _startSettings;
        private HAGroupGridView haGroupGridView;
        private bool _needsValidation;
        /// <summary>
        /// True once the user changed anything since the last load or Apply. It gates the Apply
        /// button, whether Apply pushes anything, and whether OK returns DialogResult.OK.
        /// </summary>
        private bool _changedData;
        private Panel panelAboveGrid;
        private Panel panelBottom;

        private Panel panelSettingsLeft;
        private Panel panelSettingsRight;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelSettings;

        private ToolStripButton toolStripButtonAddRow;
        private ToolStripButton toolStripButtonDeleteRow;

        /// <summary>
        /// The grid starts read-only with full-row selection. Only AllowGroupModification makes it
        /// editable and adds the add and remove buttons. Data is not bound here; OnCreateControl
        /// binds it.
        /// </summary>
        public GroupEditor(string serverName, WriteDataSourceDelegate applySourceFunc, EditorStartSettings startSettings, EntityDataType dataType, DataEntity dataSource)
        {
            _applySourceFunc = applySourceFunc;
            _startSettings = startSettings;
            _dataType = dataType;
            _dataSource = dataSource;
            // Must run before the lines below, because it creates btnMode, comboBoxMode, the
            // bottom buttons and editableGridView.
            InitializeComponent();
            Text = Resources.CAPTION_GroupEditor ?? "";
            btnMode.Text = Resources.CAPTION_HAMode ?? "";

            // The items are the enum values themselves. The Format handler only changes the shown
            // text, so SelectedItem can still be cast back to EntityDataType in
            // comboBoxMode_SelectionChangeCommitted.
            comboBoxMode.Items.Add(EntityDataType.FailOver);
            comboBoxMode.Items.Add(EntityDataType.LoadBalanced);
            comboBoxMode.Format += (sender, e) => e.Value = FailOverUtils.GetDisplayName<EntityDataType>(e.Value.ToString());
            comboBoxMode.Enabled = _startSettings.AllowModeModification;

            haGroupGridView = new HAGroupGridView(serverName)
            {
                Name = "haGroupGridView",
                Editable = true,
                DrawOwnModernBorder = false,
                DrawOnlyTopBorderLine = true,
                EditMode = DataGridViewEditMode.EditProgrammatically,
                AllowUserToResizeColumns = true,
                ReadOnly = true,
                GreyOutStartingLine = 0,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            // The context menu uses the same add and delete handlers as the buttons and hotkeys,
            // so every path behaves the same.
            GridContextMenu = new GroupEditingContextMenuStrip(DataGrid_AddRow, DataGrid_DeleteRow);
            haGroupGridView.SetupProgrammaticEditMode();
            haGroupGridView.MouseDown += DataGrid_MouseDown;
            haGroupGridView.MouseClick += DataGrid_MouseClick;
            haGroupGridView.CellValueChanged += DataGrid_ValueChanged;
            haGroupGridView.CellValidation += DataGrid_CellValidation;
            haGroupGridView.CellEnter += DataGrid_NewCellEnter;
            haGroupGridView.CellEndEdit += DataGrid_CellEndEdit;

            var addRowFlowPanel = new FlowLayoutPanel()
            {
                Padding = new Padding(0),
                Margin = new Padding(0),
            };
            // Overrides the read-only defaults set above: cell selection, editable cells, and
            // GreyOutStartingLine moved from 0 to -1.
            if (_startSettings.AllowGroupModification)
            {
                haGroupGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
                haGroupGridView.ReadOnly = false;
                haGroupGridView.GreyOutStartingLine = -1;

                var btnAddRow = new Button
                {
                    Name = "btnAddRow",
                    FlatAppearance = { BorderSize = 0 },
                    FlatStyle = FlatStyle.Flat,
                    Image = Resources.IMG_add_row_after,
                    Margin = new Padding(0, 13, 0, 3),
                    Height = 30,
                    Width = 30,
                };
                var btnRemoveRow = new Button
                {
                    Name = "btnRemoveRow",
                    FlatAppearance = { BorderSize = 0 },
                    FlatStyle = FlatStyle.Flat,
                    Image = Resources.IMG_remove_row,
                    Margin = new Padding(0, 13, 0, 3),
                    Height = 30,
                    Width = 30,
                };
                SetupToolTip(btnAddRow, Resources.TOOLTIP_AddRowAtEnd);
                SetupToolTip(btnRemoveRow, Resources.TOOLTIP_RemoveRow);
                // Alt+N and Delete reach these buttons only through ProcessCmdKey, which ignores
                // them while a cell editor is open, so Delete inside an editor still edits text.
                _hotkeyButtons[Keys.N | Keys.Alt] = btnAddRow;
                _hotkeyButtons[Keys.Delete] = btnRemoveRow;

                btnAddRow.Click += DataGrid_AddRow;
                btnRemoveRow.Click += DataGrid_DeleteRow;
                addRowFlowPanel.Controls.AddRange(new Control[] { btnAddRow, btnRemoveRow });
            }

            buttonOk.Text = Resources.ACTION_OK;
            buttonCancel.Text = Resources.ACTION_Cancel;
            buttonApply.Text = Resources.ACTION_Apply;

            // The grid and the add/remove button panel are hosted inside editableGridView rather
            // than added to the form directly.
            editableGridView.AddGridControl(haGroupGridView);
            editableGridView.AddCustomPanel(addRowFlowPanel);
        }

        public delegate void WriteDataSourceDelegate(EntityDataType type, DataEntity data);

        /// <summary>
        /// Result of the last ValidateDataSource call. It enables OK, and it enables Apply together
        /// with _changedData.
        /// </summary>
        private bool ValidData { get; set; }

        private GroupEditingContextMenuStrip GridContextMenu { get; set; }

        /// <summary>
        /// Returns true only for DialogResult.OK, which buttonOk_Click sets only when it pushed
        /// changes. Escape, Cancel and OK without changes all return false.
        /// </summary>
        public static bool ShowModal(MainNode parentNode, EntityDataType type, DataEntity dataSource, WriteDataSourceDelegate applySourceFunc, EditorStartSettings startSettings)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "ShowModal");

            _singleton = new GroupEditor(parentNode.ServerName, applySourceFunc, startSettings, type, dataSource);
            _singleton.StartPosition = FormStartPosition.CenterScreen;
            var result = parentNode.SnapIn.Console.ShowDialog(_singleton);
            // ShowDialog does not dispose the form when it closes, so it is disposed here once the
            // result is taken.
            _singleton.Dispose();

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "ShowModal");

            return result == DialogResult.OK;
        }

        /// <summary>
        /// Creates a separate ToolTip for each control; it is not registered in components.
        /// </summary>
        private void SetupToolTip(Control ctrl, string tooltip)
        {
            var tt = new ToolTip();
            tt.SetToolTip(ctrl, tooltip);
        }
        /// <summary>
        /// Selects the mode in the combo, then binds the data. _changedData is reset after binding
        /// so the freshly loaded data counts as unchanged, whatever the bind raised.
        /// </summary>
        public void AddDataSource(EntityDataType type, DataEntity dataSource)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "AddDataSource");

            comboBoxMode.SelectedItem = type;
            _needsValidation = true;
            haGroupGridView.ApplyDataSource(type, dataSource, true);
            _changedData = false;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "AddDataSource");
        }

        /// <summary>
        /// Clears every cell's error text, then validates the whole source under a lock on it, the
        /// same lock DataGrid_DeleteRow takes while removing items. lock needs a non-null source.
        /// If the source is not a BindingSourceList, the validator receives null.
        /// </summary>
        private void ValidateDataSource(object source)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "ValidateDataSource");

            foreach (DataGridViewRow row in haGroupGridView.Rows)
                foreach (DataGridViewCell cell in row.Cells)
                    cell.ErrorText = string.Empty;

            lock (source)
                ValidData = DataEntityValidator.ValidateData(source as BindingSourceList);

            UpdateOkApplyButtons();

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "ValidateDataSource");
        }

        /// <summary>
        /// Marshals to the UI thread when called from elsewhere. Example: ValidData true and
        /// _changedData false leave OK enabled and Apply disabled.
        /// </summary>
        private void UpdateOkApplyButtons()
        {
            if (InvokeRequired)
            {
                this.SafeInvoke(() => UpdateOkApplyButtons(), true, false);
                return;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "UpdateOkApplyButtons");

            buttonOk.Enabled = ValidData;
            buttonApply.Enabled = ValidData && _changedData;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "UpdateOkApplyButtons");
        }

        private void SelectCellAndRow(DataGridViewCell cell, bool bClearSelection = true)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "SelectCellAndRow");

            if (bClearSelection)
                haGroupGridView.ClearSelection();
            cell.Selected = true;
            cell.OwningRow.Selected = true;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "SelectCellAndRow");
        }

        #region overwrites

        /// <summary>
        /// Base first, then data, then focus. With null start settings it returns before validation
        /// and layout restore. Every RowSelection entry indexes Rows directly, so it must be below
        /// the row count.
        /// </summary>
        protected override void OnCreateControl()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "OnCreateControl");

            Log.Trace(MethodBase.GetCurrentMethod().Name + " Call(base.OnCreateControl)", "OnCreateControl");
            base.OnCreateControl();

            AddDataSource(_dataType, _dataSource);

            if (_startSettings == null)
            {
                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "OnCreateControl");
                return;
            }
            var focusRequest = _startSettings.StartWithFocus;
            switch (focusRequest)
            {
                case EditorStartFocus.ModeBox:
                    comboBoxMode.Select();
                    break;
                default:
                    haGroupGridView.Select();
                    foreach (int row in _startSettings.RowSelection)
                    {
                        foreach (DataGridViewCell cell in haGroupGridView.Rows[row].Cells)
                        {
                            cell.Selected = true;
                            cell.OwningRow.Selected = true;
                        }
                    }
                    // Discards any pending cell edit so the dialog opens with rows selected but no
                    // cell being edited.
                    haGroupGridView.CancelEdit();
                    break;
            }

            // Run after loading so OK reflects the loaded data. Apply stays disabled because
            // AddDataSource cleared _changedData.
            ValidateDataSource(haGroupGridView.DataSource);
            // Uses the same two keys as PersistSizeAndLocation in OnClosing, so the saved size and
            // position come back on the next open.
            PersistentControl.RestoreSizeAndPosition("BrilaRa", "GroupEditor", this);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "OnCreateControl");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "OnClosing");

            Log.Trace(MethodBase.GetCurrentMethod().Name + " Call(base.OnClosing)", "OnClosing");
            base.OnClosing(e);

            PersistentControl.PersistSizeAndLocation("BrilaRa", "GroupEditor", this);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "OnClosing");
        }

        /// <summary>
        /// Outside edit mode a key matching a hotkey clicks its button; the dictionary has unique
        /// keys, so at most one is clicked. The key still goes on to the base handler. Inside edit
        /// mode, Escape first cancels the cell edit and then also closes the dialog with Cancel.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!haGroupGridView.IsCurrentCellInEditMode)
            {
                foreach (var item in _hotkeyButtons)
                    if (item.Key == keyData)
                        item.Value.PerformClick();
            }
            else if (keyData == Keys.Escape)
                haGroupGridView.CancelEdit();

            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion overwrites

        #region Events-EventHandler

        /// <summary>
        /// Converts every entry of the current root list to the other mode, rebinds, restores
        /// scroll and selection, and fills the name columns. When the chosen mode equals the
        /// current source type, newRoot stays null and nothing changes.
        /// </summary>
        private void comboBoxMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                this.SafeInvoke(() => comboBoxMode_SelectionChangeCommitted(sender, e), true, false);
                return;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "comboBoxMode_SelectionChangeCommitted");

            var comboBox = sender as ComboBox;
            var sourceRoot = (haGroupGridView.DataSource as BindingSourceList).SourceRoot;
            var sourceType = (haGroupGridView.DataSource as BindingSourceList).SourceType;
            RootDataEntity newRoot = null;
            // This is -1 when no row is displayed, which is why the restore below checks for 0 or
            // more.
            int scrollStart = haGroupGridView.FirstDisplayedScrollingRowIndex;
            var scrollSelection = new List<DalroTo.MMC.CoreUI.Tools.Tuple<int, int>>(); //ugly but selected rows get deleted from grid, so have to extra save it
            foreach (var cell in haGroupGridView.SelectedCells)
                scrollSelection.Add(DalroTo.MMC.CoreUI.Tools.Tuple.New<int, int>(((DataGridViewCell)cell).RowIndex, ((DataGridViewCell)cell).ColumnIndex));

            if (sourceType == EntityDataType.FailOver && (EntityDataType)comboBox.SelectedItem == EntityDataType.LoadBalanced)
            {
                newRoot = new RootDataEntity();
                newRoot.LoadBalancedList = new System.Collections.ObjectModel.Collection<LoadBalancedDataEntity>();

                foreach (var item in sourceRoot.FailOverList)
                {
                    newRoot.LoadBalancedList.Add(item.ToLoadBalancedDataEntity());
                }
            }
            else if (sourceType == EntityDataType.LoadBalanced && (EntityDataType)comboBox.SelectedItem == EntityDataType.FailOver)
            {
                newRoot = new RootDataEntity();
                newRoot.FailOverList = new System.Collections.ObjectModel.Collection<FailOverDataEntity>();

                foreach (var item in sourceRoot.LoadBalancedList)
                {
                    newRoot.FailOverList.Add(item.ToFailOverDataEntity());
                }
            }

            if (newRoot != null)
            {
                haGroupGridView.SuspendLayout();
                var newType = (EntityDataType)comboBox.SelectedItem;
                haGroupGridView.ApplyDataSource(newType, newRoot, true);
                if (scrollStart >= 0)
                    haGroupGridView.FirstDisplayedScrollingRowIndex = scrollStart;
                //restore selection
                foreach (var scroll in scrollSelection)
                {
                    // Old selections map to the new layout. Going to LoadBalanced, columns 0 and 1
                    // map to 0 and any other column to 1. Going to FailOver, column 0 maps to 0
                    // and 1, column 1 maps to 2, and others are dropped. Example: row 3, column 1
                    // becomes row 3, column 2. Rows past the new count are skipped.
                    if (scroll.First < haGroupGridView.Rows.Count) //fo row is selected, after loc row added fo row no longer valid!
                    {
                        if (newType == EntityDataType.LoadBalanced)
                            haGroupGridView.Rows[scroll.First].Cells[scroll.Second == 0 || scroll.Second == 1 ? 0 : 1].Selected = true;
                        else
                        {
                            if (scroll.Second == 0)
                            {
                                haGroupGridView.Rows[scroll.First].Cells[0].Selected = true;
                                haGroupGridView.Rows[scroll.First].Cells[1].Selected = true;
                            }
                            else if (scroll.Second == 1)
                                haGroupGridView.Rows[scroll.First].Cells[2].Selected = true;
                        }
                    }
                }
                //copy data if any
                foreach (DataGridViewColumn column in haGroupGridView.Columns)
                {
                    // FailOver rows get the whole ActiveClient value in column FO_NAME_INDEX.
                    // LoadBalanced rows get the first comma-separated entry of Clients in
                    // LB_NAME_INDEX, so "a,b,c" gives "a", and a null or non-string value gives
                    // null.
                    if (string.Equals(column.DataPropertyName, FO_ACTIVE_CLIENT))
                        foreach (DataGridViewRow row in haGroupGridView.Rows)
                            haGroupGridView[FO_NAME_INDEX, row.Index].Value = haGroupGridView[column.Index, row.Index]?.Value ?? null;
                    if (string.Equals(column.DataPropertyName, LB_CLIENTS))
                        foreach (DataGridViewRow row in haGroupGridView.Rows)
                            haGroupGridView[LB_NAME_INDEX, row.Index].Value = (haGroupGridView[column.Index, row.Index]?.Value as string)?.Split(',')[0];
                }
                haGroupGridView.ResumeLayout();
                // Marks the converted list as unsaved, so Apply is enabled if validation passes.
                _changedData = true;
                ValidateDataSource(haGroupGridView.DataSource);
            }                    

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "comboBoxMode_SelectionChangeCommitted");
        }

        /// <summary>
        /// Only traces; validation of the whole list happens in ValidateDataSource.
        /// </summary>
        private void DataGrid_CellValidation(object sender, MappingGridView<EntityDataType, BindingSourceList, DataEntity>.CellValidationEventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_CellValidation");

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_CellValidation");
        }

        /// <summary>
        /// Every cell change marks the data dirty and revalidates the full source, not just the
        /// changed cell.
        /// </summary>
        private void DataGrid_ValueChanged(object sender, DataGridViewCellEventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_ValueChanged");

            var grid = sender as HAGroupGridView;
            _needsValidation = true;
            _changedData = true;
            ValidateDataSource(grid.DataSource);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_ValueChanged");
        }

        /// <summary>
        /// Appends through the BindingSourceList when the grid is bound to one. The current cell
        /// then moves to the cell of the last grid row whose column is displayed first
        /// (DisplayIndex 0), which may not be column index 0. Moving the current cell raises
        /// CellEnter, so DataGrid_NewCellEnter starts editing if that row is the new row.
        /// </summary>
        private void DataGrid_AddRow(object sender, EventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_AddRow");

            (haGroupGridView.DataSource as BindingSourceList)?.AddNew();
            foreach (DataGridViewCell cell in haGroupGridView.Rows[haGroupGridView.Rows.Count - 1].Cells)
            {
                if (haGroupGridView.Columns[cell.ColumnIndex].DisplayIndex == 0)
                {
                    haGroupGridView.CurrentCell = cell;
                    break;
                }
            }
            ValidateDataSource(haGroupGridView.DataSource);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_AddRow");
        }

        private void DataGrid_DeleteRow(object sender, EventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_DeleteRow");

            // An open cell editor is ended first; else it commits its text into the row that
            // moves up into its place.
            haGroupGridView.EndEdit();
            var toDelete = new List<DataGridViewRow>();
            // Lowest selected row index, or 0 with no selection. Example: cells selected in rows 4
            // and 2 give 2, so afterwards row 2, now holding the row that followed, is selected;
            // the index is clamped below to the last row.
            int rowToSelect = (haGroupGridView.SelectedCells.Cast<DataGridViewCell>()
                .OrderBy(row => row.RowIndex)
                .FirstOrDefault()?.RowIndex) ?? 0;

            foreach (DataGridViewCell cell in haGroupGridView.SelectedCells)
            {
                var row = haGroupGridView.Rows[cell.RowIndex];
                // Each row is collected once even with several selected cells. The new-row
                // placeholder is skipped, since it has no bound item to remove.
                if (!toDelete.Contains(row) && !row.IsNewRow)
                    toDelete.Add(haGroupGridView.Rows[cell.RowIndex]);
            }
            var source = haGroupGridView.DataSource as BindingSourceList;
            // Items are removed from the source by their bound item under the same lock
            // ValidateDataSource uses.
            lock (source)
                toDelete.ForEach(e => source.Remove(e.DataBoundItem));
            if (haGroupGridView.RowCount > 0)
            {
                int pos = rowToSelect;
                if (pos >= haGroupGridView.RowCount)
                    pos = haGroupGridView.RowCount - 1;
                haGroupGridView.SelectCellAndRow(haGroupGridView.Rows[pos].Cells[0]);
            }
            // |= keeps earlier changes marked. A delete that removed nothing does not mark the
            // data dirty.
            _changedData |= toDelete.Count > 0;

            ValidateDataSource(haGroupGridView.DataSource);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_DeleteRow");
        }

        //fixing grid issue that row for editing is deleted...but it is visible and persists as editable row
        private void DataGrid_MouseDown(object sender, MouseEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_MouseDown");

            // A right single click on empty space clears the selection and ends editing. On an
            // unselected cell, it replaces the selection with that cell. Inside the current
            // selection, it keeps the selection, so Remove then applies to all selected rows.
            if (e.Button.Equals(MouseButtons.Right) && e.Clicks == 1)
            {
                var hitTest = haGroupGridView.GetCellAtScreenLocation(haGroupGridView.PointToClient(MousePosition));
                if (hitTest == null)
                {
                    haGroupGridView.ClearSelection();
                    haGroupGridView.EndEdit();
                }
                else if (hitTest.RowIndex >= 0)
                {
                    if (!haGroupGridView.SelectedCells.Contains(hitTest))
                    {
                        haGroupGridView.ClearSelection();
                        haGroupGridView.EndEdit();
                        hitTest.Selected = true;
                    }
                }
                // disable attempts on app new case !
                foreach (DataGridViewCell selection in haGroupGridView.SelectedCells)
                {
                    // The new row's cell is deselected before RemoveRow is computed, so the
                    // placeholder alone does not enable Remove; the loop stops after the first
                    // such cell.
                    if (haGroupGridView.NewRowIndex == selection.RowIndex)
                    {
                        selection.Selected = false;
                        break;
                    }
                }

                GridContextMenu.RemoveRow.Enabled = haGroupGridView.SelectedCells.Count > 0;
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_MouseDown");
        }

        /// <summary>
        /// The menu only appears on an editable grid, which exists only with group modification
        /// allowed. It shows for a right single click on a cell or any row other than -1, at the
        /// cursor converted to grid coordinates.
        /// </summary>
        private void DataGrid_MouseClick(object sender, MouseEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_MouseClick");

            var grid = sender as Control;
            var hit = (grid as DataGridView).HitTest(e.X, e.Y);
            if (!(grid as DataGridView).ReadOnly)
            {
                if (e.Button.Equals(MouseButtons.Right) && e.Clicks == 1 && (hit?.Type == DataGridViewHitTestType.Cell || hit?.RowIndex != -1))
                    GridContextMenu.Show(grid, haGroupGridView.PointToClient(new Point(MousePosition.X, MousePosition.Y)));
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_MouseClick");
        }

        /// <summary>
        /// With EditProgrammatically set, cells do not open editors by themselves. Entering a cell
        /// of the new-row placeholder makes it current and opens its editor with all text selected;
        /// other rows are left alone.
        /// </summary>
        private void DataGrid_NewCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_NewCellEnter");

            var grid = sender as HAGroupGridView;
            // force edit mode for new row
            if (e.RowIndex != grid?.NewRowIndex)
                return;
            grid.CurrentCell = grid[e.ColumnIndex, e.RowIndex];
            grid.BeginEdit(true);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_NewCellEnter");
        }

        /// <summary>
        /// Removes every space from the edited text, so "a, b" becomes "a,b", and null becomes an
        /// empty string. It then mirrors the value: Clients "srv1,srv2" sets the name to "srv1",
        /// while ActiveClient is copied whole.
        /// </summary>
        private void DataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "DataGrid_CellEndEdit");

            var grid = sender as HAGroupGridView;
            // user helpfulness: nobody wants to have spaces baked in names
            string rawValue = grid[e.ColumnIndex, e.RowIndex].Value as string;
            rawValue = rawValue?.Replace(" ", "") ?? string.Empty;
            grid[e.ColumnIndex, e.RowIndex].Value = rawValue;

            if (string.Equals(grid[e.ColumnIndex, e.RowIndex].OwningColumn.DataPropertyName, LB_CLIENTS))
                grid[LB_NAME_INDEX, e.RowIndex].Value = rawValue?.Split(',')[0];
            else if (string.Equals(grid[e.ColumnIndex, e.RowIndex].OwningColumn.DataPropertyName, FO_ACTIVE_CLIENT))
                grid[FO_NAME_INDEX, e.RowIndex].Value = rawValue;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "DataGrid_CellEndEdit");
        }
        #endregion Events-EventHandler

        #region Button-EventHandler

        /// <summary>
        /// Does nothing when unchanged. Otherwise it clears the flag, disables Apply, and passes
        /// the whole current root with its type to the delegate, not just the edited rows.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "buttonApply_Click");

            if (!_changedData)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name + " ...Nothing has changed", "buttonApply_Click");
                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "buttonApply_Click");
                return;
            }
            _changedData = false;
            buttonApply.Enabled = false;
            var source = haGroupGridView.DataSource as BindingSourceList;
            _applySourceFunc?.Invoke(source.SourceType, source.SourceRoot);

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "buttonApply_Click");
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog. Data already pushed by an earlier Apply
        /// stays pushed.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "buttonCancel_Click");

            DialogResult = DialogResult.Cancel;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "buttonCancel_Click");
        }

        private void buttonOk_Click(object sender, EventArgs args)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "buttonOk_Click");

            // Apply. OK reports a confirmed edit only when it pushed changes: the caller then waits
            // for the push to finish, which a dialog without changes never starts.
            bool changed = _changedData;
            // changed is read before this call because the call clears _changedData. Example:
            // after an Apply with no later edits, changed is false, nothing is pushed, and the
            // dialog returns Cancel.
            buttonApply_Click(sender, args);
            DialogResult = changed ? DialogResult.OK : DialogResult.Cancel;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "buttonOk_Click");
        }
        #endregion Button-EventHandler

        #region Greyed Out UI

        private void Btn_MouseLeave(object sender, EventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "Btn_MouseLeave");

            Cursor = Cursors.Arrow;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "Btn_MouseLeave");
        }

        private void Btn_MouseEnter(object sender, EventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "Btn_MouseEnter");

            Cursor = Cursors.Hand;

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "Btn_MouseEnter");
        }

        /// <summary>
        /// A mouse click on a Button raises Click with MouseEventArgs, while keyboard activation or
        /// PerformClick pass plain EventArgs. Only the latter focus the combo and open its list.
        /// </summary>
        private void BtnMode_Click(object sender, EventArgs e)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "BtnMode_Click");

            // simulated
            if (!(e is MouseEventArgs))
            {
                comboBoxMode.Focus();
                comboBoxMode.DroppedDown = true;
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "BtnMode_Click");
        }

        #endregion Greyed Out UI

        #region UI-Generated

        /// <summary>
        /// Disposes the designer's components container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a four-row layout: a 65-pixel settings row with the mode label button and combo,
        /// a zero-height spacer panel, the grid host filling the rest, and a 40-pixel bar with OK,
        /// Cancel and Apply. Apply starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupEditor));
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.panelAboveGrid = new System.Windows.Forms.Panel();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.panelSettingsLeft = new System.Windows.Forms.Panel();
            this.btnMode = new System.Windows.Forms.Button();
            this.panelSettingsRight = new System.Windows.Forms.Panel();
            this.comboBoxMode = new System.Windows.Forms.ComboBox();
            this.editableGridView = new DalroTo.MMC.CoreUI.UserControls.EditableGridView();
            this.toolStripButtonAddRow = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteRow = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.tableLayoutPanelSettings.SuspendLayout();
            this.panelSettingsLeft.SuspendLayout();
            this.panelSettingsRight.SuspendLayout();
            this.SuspendLayout();
            // tableLayoutPanelMain
            this.tableLayoutPanelMain.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.panelBottom, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.panelAboveGrid, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSettings, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.editableGridView, 0, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 4;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(950, 527);
            this.tableLayoutPanelMain.TabIndex = 0;
            // panelBottom
            this.panelBottom.Controls.Add(this.buttonOk);
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonApply);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(3, 490);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(944, 34);
            this.panelBottom.TabIndex = 2;
            // buttonOk
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(659, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(90, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // buttonCancel
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(755, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // buttonApply
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(851, 3);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(90, 23);
            this.buttonApply.TabIndex = 0;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // panelAboveGrid
            this.panelAboveGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAboveGrid.Location = new System.Drawing.Point(0, 65);
            this.panelAboveGrid.Margin = new System.Windows.Forms.Padding(0);
            this.panelAboveGrid.Name = "panelAboveGrid";
            this.panelAboveGrid.Size = new System.Drawing.Size(950, 1);
            this.panelAboveGrid.TabIndex = 3;
            // tableLayoutPanelSettings
            this.tableLayoutPanelSettings.ColumnCount = 2;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Controls.Add(this.panelSettingsLeft, 0, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.panelSettingsRight, 1, 0);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 1;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(944, 59);
            this.tableLayoutPanelSettings.TabIndex = 4;
            // panelSettingsLeft
            this.panelSettingsLeft.BackColor = System.Drawing.SystemColors.Control;
            this.panelSettingsLeft.Controls.Add(this.btnMode);
            this.panelSettingsLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSettingsLeft.Location = new System.Drawing.Point(0, 0);
            this.panelSettingsLeft.Margin = new System.Windows.Forms.Padding(0);
            this.panelSettingsLeft.Name = "panelSettingsLeft";
            this.panelSettingsLeft.Size = new System.Drawing.Size(160, 59);
            this.panelSettingsLeft.TabIndex = 0;
            // btnMode
            this.btnMode.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnMode.FlatAppearance.BorderSize = 0;
            this.btnMode.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnMode.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnMode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMode.Location = new System.Drawing.Point(3, 15);
            this.btnMode.Name = "btnMode";
            this.btnMode.Size = new System.Drawing.Size(157, 23);
            this.btnMode.TabIndex = 0;
            this.btnMode.TabStop = false;
            this.btnMode.Text = "CAPTION_HAMode";
            this.btnMode.UseVisualStyleBackColor = true;
            this.btnMode.Click += new System.EventHandler(this.BtnMode_Click);
            // panelSettingsRight
            this.panelSettingsRight.BackColor = System.Drawing.SystemColors.Control;
            this.panelSettingsRight.Controls.Add(this.comboBoxMode);
            this.panelSettingsRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSettingsRight.Location = new System.Drawing.Point(163, 3);
            this.panelSettingsRight.Name = "panelSettingsRight";
            this.panelSettingsRight.Size = new System.Drawing.Size(778, 53);
            this.panelSettingsRight.TabIndex = 1;
            // comboBoxMode
            this.comboBoxMode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMode.FormattingEnabled = true;
            this.comboBoxMode.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.comboBoxMode.Location = new System.Drawing.Point(3, 13);
            this.comboBoxMode.Margin = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.comboBoxMode.MaxDropDownItems = 2;
            this.comboBoxMode.Name = "comboBoxMode";
            this.comboBoxMode.Size = new System.Drawing.Size(150, 23);
            this.comboBoxMode.TabIndex = 0;
            this.comboBoxMode.SelectionChangeCommitted += new System.EventHandler(this.comboBoxMode_SelectionChangeCommitted);
            // editableGridView
            this.editableGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editableGridView.DrawModernBorder = true;
            this.editableGridView.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.editableGridView.Location = new System.Drawing.Point(3, 68);
            this.editableGridView.Name = "editableGridView";
            this.editableGridView.Padding = new System.Windows.Forms.Padding(1);
            this.editableGridView.Size = new System.Drawing.Size(944, 416);
            this.editableGridView.TabIndex = 5;
            // toolStripButtonAddRow
            this.toolStripButtonAddRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddRow.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAddRow.Image")));
            this.toolStripButtonAddRow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAddRow.Margin = new System.Windows.Forms.Padding(0, 1, 1, 2);
            this.toolStripButtonAddRow.Name = "toolStripButtonAddRow";
            this.toolStripButtonAddRow.Size = new System.Drawing.Size(23, 27);
            // toolStripButtonDeleteRow
            this.toolStripButtonDeleteRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDeleteRow.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDeleteRow.Image")));
            this.toolStripButtonDeleteRow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDeleteRow.Name = "toolStripButtonDeleteRow";
            this.toolStripButtonDeleteRow.Size = new System.Drawing.Size(23, 27);
            // GroupEditor
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(950, 527);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = Resources.ICO_high_availability_client;
            this.MinimumSize = new System.Drawing.Size(800, 400);
            this.Name = "GroupEditor";
            this.ShowInTaskbar = false;
            this.Text = "GroupEditor";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.panelSettingsLeft.ResumeLayout(false);
            this.panelSettingsRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion UI-Generated
    }
}
