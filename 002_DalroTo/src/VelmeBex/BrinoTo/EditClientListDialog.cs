/*
 * Shows one server's client list in an editable grid and writes the edited list back through WMI
 * methods. Each load, refresh or apply takes a fresh IContentGenerator from the supplied delegate.
 * ApplyContent wraps each IClient in a BindingSourceClient inside a BindingSourceList, which a
 * BindingSource feeds to dgvMain. New rows, edits and deletions change only that list until
 * btnApply_Click (also run by OK) compares it with the server's current clients, edits or creates
 * each one with a positive TPUID, deletes the rest and has the main pane show the result.
 * ListViewColumnSorter is a separate comparer that orders ListViewItems by one sub-item column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Management;
using DalroTo.Common.Localization;

namespace Dalroto.VelmeBex.BrinoTo
{
    /// <summary>
    /// Orders ListViewItems by the sub-item at ByColumn, typed by the Type stored in that
    /// sub-item's Tag, and follows the owning ListView's Sorting direction.
    /// </summary>
    internal class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Records which column the most recent Compare call used.
        /// </summary>
        private int m_LastSort = 0;
        public int LastSort
        {
            get { return m_LastSort; }
        }

        private int m_Column;
        public int ByColumn
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        /// <summary>
        /// Returns -1 when the two objects differ in type or are not ListViewItems, and 0 when
        /// either item lacks a sub-item at the column. Sub-items whose Tag is not a Type, or whose
        /// Tags are not the same object, compare as strings. Types other than int, string and
        /// DateTime compare as 0.
        /// </summary>
        public virtual int Compare(object x, object y)
        {
            m_LastSort = m_Column;
            int result = -1;

            if (x.GetType() == y.GetType())
                if (y.GetType() == typeof(System.Windows.Forms.ListViewItem))
                {
                    System.Windows.Forms.ListViewItem lviX = (System.Windows.Forms.ListViewItem)x;
                    System.Windows.Forms.ListViewItem lviY = (System.Windows.Forms.ListViewItem)y;

                    result = 0;
                    if (lviX.SubItems.Count - 1 >= m_Column)
                        if (lviY.SubItems.Count - 1 >= m_Column)
                        {
                            Type oType;
                            if ((lviX.SubItems[m_Column].Tag as Type == null)
                                || !(lviY.SubItems[m_Column].Tag == lviX.SubItems[m_Column].Tag))
                                oType = typeof(string);
                            else
                                oType = (Type)lviX.SubItems[m_Column].Tag;
                            int iBaseResult = 0;
                            // The values are parsed as unsigned and subtracted, then cast back to
                            // int; for 3 and 5 the unsigned difference wraps to 4294967294, which
                            // casts to -2.
                            if (oType == typeof(int))
                                iBaseResult = (int)(Convert.ToUInt32(lviX.SubItems[m_Column].Text) - Convert.ToUInt32(lviY.SubItems[m_Column].Text));
                            else if (oType == typeof(string))
                                iBaseResult = lviX.SubItems[m_Column].Text.CompareTo(lviY.SubItems[m_Column].Text);
                            else if (oType == typeof(DateTime))
                            {
                                DateTime oDate1 = Convert.ToDateTime(lviX.SubItems[m_Column].Text);
                                DateTime oDate2 = Convert.ToDateTime(lviY.SubItems[m_Column].Text);
                                iBaseResult = oDate1.CompareTo(oDate2);
                            }

                            // Descending order negates the result, so 3 before 5 (-2) becomes 2.
                            if (lviX.ListView.Sorting == System.Windows.Forms.SortOrder.Descending)
                                result = -iBaseResult;
                            else
                                result = iBaseResult;
                        }
                }

            return result;
        }
    }

    /// <summary>
    /// Simple Dialog
    /// </summary>
    public class EditClientListDialog : Form
    {
        /// <summary>
        /// Wraps m_datasource for the grid. ApplyContent replaces both on every reload, and rows
        /// removed through this source also leave m_datasource.
        /// </summary>
        private BindingSource m_source = null;
        private BindingSourceList m_datasource = null;

        /// <summary>
        /// Supplies the object that m_source.AddNew inserts, so each new row starts as a
        /// DefaultClient.
        /// </summary>
        private void OnAddingNew(object inst, AddingNewEventArgs args)
        {
            args.NewObject = new BindingSourceClient(new DefaultClient(null));
        }

        /// <summary>
        /// Called for a fresh snapshot of the server's clients each time the grid is loaded or
        /// changes are applied.
        /// </summary>
        private CreateNewContentGeneratorDelegate m_content;
        private MainResultPaneControl m_main = null;
        private string m_serverName = null;
        /// <summary>
        /// Matched against the values in column 1 (TPUID) by SelectRowAtIndex, not used as a row
        /// position.
        /// </summary>
        private int m_selectedRow = 0;

        private int m_oldValue = 0;

        /// <summary>
        /// Set while CellValidating has redirected the user to a row's TPUID cell, so the next
        /// validation pass does not redirect again. CellValidated clears it.
        /// </summary>
        private bool m_invalidCidVal = false;

        /// <summary>
        /// Set by grid edits and deletions, cleared after a successful apply, in step with
        /// btnApply.Enabled.
        /// </summary>
        private bool m_dirty = false;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lDesc;
        private System.Windows.Forms.Label lCompName;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.DataGridViewTextBoxColumn Address;
        private System.Windows.Forms.DataGridViewTextBoxColumn TPUID;
        private System.Windows.Forms.DataGridViewTextBoxColumn AuthID;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastConnectionStartTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastConnectionEndTime;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Valid;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Connected;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Locked;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ThinClient;

        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.DataGridView dgvMain;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Builds a new list from the backing IClient objects of whatever rows the grid holds now,
        /// including new and edited ones.
        /// </summary>
        public IEnumerable<IClient> Clients
        {
            get
            {
                List<IClient> list = new List<IClient>(m_datasource.Count);
                foreach (BindingSourceClient source in m_datasource)
                {
                    list.Add(source.GetBackingData());
                }
                return list;
            }
        }

        public EditClientListDialog(MainResultPaneControl main
            , CreateNewContentGeneratorDelegate content
            , string strServerName
            , int selectedIndex)
        {
            m_content = content;
            m_main = main;
            m_serverName = strServerName;
            m_selectedRow = selectedIndex;

            // If any setup step throws, the finally block disposes the form before the exception
            // leaves the constructor.
            bool bDisposeRequired = false;
            try
            {
                InitializeComponent();

                // Loads and binds the grid at once, so the delegate and its content must be usable
                // during construction.
                ApplyContent(m_content());
                lCompName.Text = strServerName;
                toolTip.SetToolTip(btnDelete, LocalizedResources.GetString("TOOLTIP_RemoveRow"));
                toolTip.SetToolTip(btnRefresh, LocalizedResources.GetString("TOOLTIP_RefreshTable"));

                m_invalidCidVal = false;
            }
            catch
            {
                bDisposeRequired = true;
                throw;
            }
            finally
            {
                if (bDisposeRequired)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components first; base.Dispose runs even if that throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditClientListDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvMain = new System.Windows.Forms.DataGridView();
            this.Address = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TPUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AuthID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastConnectionStartTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastConnectionEndTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Valid = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Connected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Locked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ThinClient = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.lDesc = new System.Windows.Forms.Label();
            this.lCompName = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToOrderColumns = true;
            // Rows are added with btnNew: Mono's grid loses what is typed into its new-row line.
            this.dgvMain.AllowUserToAddRows = false;
            resources.ApplyResources(this.dgvMain, "dgvMain");
            this.dgvMain.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvMain.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvMain.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Address,
            this.TPUID,
            this.AuthID,
            this.LastConnectionStartTime,
            this.LastConnectionEndTime,
            this.Valid,
            this.Connected,
            this.Locked,
            this.ThinClient});
            this.dgvMain.GridColor = System.Drawing.SystemColors.AppWorkspace;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dgvMain_SortCompare);
            this.dgvMain.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvMain_ColumnHeaderMouseClick);
            this.dgvMain.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvMain_CellValidated);
            this.dgvMain.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvMain_CellValidating);
            this.dgvMain.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvMain_CellEndEdit);
            this.dgvMain.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMain_DataError);
            this.dgvMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvMain_KeyDown);
            // 
            // Address
            // 
            this.Address.DataPropertyName = "Address";
            resources.ApplyResources(this.Address, "Address");
            this.Address.Name = "Address";
            this.Address.ReadOnly = true;
            // 
            // TPUID
            // 
            this.TPUID.DataPropertyName = "TPUID";
            resources.ApplyResources(this.TPUID, "TPUID");
            this.TPUID.Name = "TPUID";
            // 
            // AuthID
            // 
            this.AuthID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.AuthID.DataPropertyName = "AuthId";
            resources.ApplyResources(this.AuthID, "AuthID");
            this.AuthID.MaxInputLength = 9;
            this.AuthID.Name = "AuthID";
            this.AuthID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // LastConnectionStartTime
            // 
            this.LastConnectionStartTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.LastConnectionStartTime.DataPropertyName = "LastConnectionStartTime";
            resources.ApplyResources(this.LastConnectionStartTime, "LastConnectionStartTime");
            this.LastConnectionStartTime.Name = "LastConnectionStartTime";
            this.LastConnectionStartTime.ReadOnly = true;
            // 
            // LastConnectionEndTime
            // 
            this.LastConnectionEndTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.LastConnectionEndTime.DataPropertyName = "LastConnectionEndTime";
            resources.ApplyResources(this.LastConnectionEndTime, "LastConnectionEndTime");
            this.LastConnectionEndTime.Name = "LastConnectionEndTime";
            this.LastConnectionEndTime.ReadOnly = true;
            // 
            // Valid
            // 
            this.Valid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Valid.DataPropertyName = "Valid";
            resources.ApplyResources(this.Valid, "Valid");
            this.Valid.Name = "Valid";
            this.Valid.ReadOnly = true;
            // 
            // Connected
            // 
            this.Connected.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Connected.DataPropertyName = "Connected";
            resources.ApplyResources(this.Connected, "Connected");
            this.Connected.Name = "Connected";
            this.Connected.ReadOnly = true;
            // 
            // Locked
            // 
            this.Locked.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Locked.DataPropertyName = "Locked";
            resources.ApplyResources(this.Locked, "Locked");
            this.Locked.Name = "Locked";
            this.Locked.ReadOnly = true;
            // 
            // ThinClient
            // 
            this.ThinClient.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ThinClient.DataPropertyName = "ThinClient";
            resources.ApplyResources(this.ThinClient, "ThinClient");
            this.ThinClient.Name = "ThinClient";
            this.ThinClient.ReadOnly = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnDelete
            // 
            this.btnDelete.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnNew
            // 
            this.btnNew.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.Name = "btnNew";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lDesc
            // 
            resources.ApplyResources(this.lDesc, "lDesc");
            this.lDesc.Name = "lDesc";
            // 
            // lCompName
            // 
            resources.ApplyResources(this.lCompName, "lCompName");
            this.lCompName.Name = "lCompName";
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // EditClientListDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.lCompName);
            this.Controls.Add(this.lDesc);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.dgvMain);
            this.Name = "EditClientListDialog";
            this.Shown += new System.EventHandler(this.EditClientListDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Sets each column's header from the BindingSourceColumnAttribute of the same-named
        /// property on propertyType. Columns without a matching property keep their header, but a
        /// matching property must carry the attribute, since element [0] is read directly.
        /// </summary>
        private void ApplyColumnLabelsFromResources(DataGridView dgv, Type propertyType)
        {
            System.Reflection.PropertyInfo[] properties = propertyType.GetProperties();

            foreach (DataGridViewColumn column in dgv.Columns)
            {
                string dataPropName = column.DataPropertyName;
                BindingSourceColumnAttribute attr = null;
                foreach (System.Reflection.PropertyInfo prop in properties)
                {
                    if (prop.Name == dataPropName)
                    {
                        attr = (BindingSourceColumnAttribute)prop.GetCustomAttributes(typeof(BindingSourceColumnAttribute), true)[0];
                        break;
                    }
                }
                if(attr == null)
                {
                    continue;
                }
                column.HeaderText = LocalizedResources.GetString(attr.ResourceId);
            }
        }

        #endregion
        /// <summary>
        /// btnOk's DialogResult is OK, so the dialog closes after this unless btnApply_Click sets
        /// DialogResult to None on a failure.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            btnApply_Click(sender, e);
        }

        /// <summary>
        /// Drops the last entry with the client's TPUID, so after btnApply_Click's loop the list
        /// holds only server clients absent from the grid. Lists of other IList types are left
        /// unchanged.
        /// </summary>
        private void RemoveFromList(IClient client, IList<IClient> list)
        {
            if (list is List<IClient>)
            {
                int index = ((List<IClient>)list).FindLastIndex(delegate(IClient itr)
                {
                    return itr.TPUID == client.TPUID;
                });
                if (index >= 0)
                {
                    ((List<IClient>)list).RemoveAt(index);
                }
            }
            System.GC.KeepAlive(this);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Rows are removed only from m_source, so the server is unchanged until Apply.
                // Exceptions are swallowed, and the dialog is marked dirty either way.
                if (m_source.Count > 0 && m_source.Current != null)
                {

                    //Select all selected cells rows
                    foreach (DataGridViewCell cell in dgvMain.SelectedCells)
                    {
                        dgvMain.Rows[cell.RowIndex].Selected = true;
                    }

                    foreach (DataGridViewRow row in dgvMain.SelectedRows)
                    {
                        // SelectedRows.Index might be greater than count in cropped data sources
                        if (row.Index < m_source.Count)
                        {
                            BindingSourceClient client = (BindingSourceClient)m_source[row.Index];
                            m_source.Remove(client);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            m_dirty = true;
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Example: the server has TPUIDs 3, 5 and 7 and the grid has 3 and 9. Then 3 is edited, 9
        /// fails the edit and is created, and 5 and 7 are deleted. A failed create stops with an
        /// error, keeps the dialog open and leaves changes already sent in place.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            Cursor cs = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            IContentGenerator oNewContent = m_content();

            TPConnectionService serv = new TPConnectionService(m_serverName);
            // If the service is not running and cannot be started, ViewContent is still tried.
            // Only a TargetHostNotAccessibleException aborts the apply.
            if (!serv.IsRunning() && !serv.Start())
            {
                try
                {
                    m_main.ViewContent(oNewContent);
                }
                catch (TargetHostNotAccessibleException)
                {
                    MessageBox.Show(string.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_serverName),
                        LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Cursor = cs;
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }

            // This copy of the server's clients before any change becomes the list of candidates
            // for deletion.
            IClient[] prevClients = oNewContent.Clients;
            IList<IClient> list = null;
            if (prevClients != null)
            {
                // create copy of the array for reference.
                list = new List<IClient>(prevClients);
            }

            WMIMethods methods = (WMIMethods)oNewContent.DataSource;
            foreach (IClient client in Clients)
            {
                // Rows with no positive TPUID, such as a new row whose TPUID was never set, are
                // not sent and cannot protect a server entry from deletion.
                if (client.TPUID > 0)
                {
                    // Tries an edit first and creates the instance only when the edit does not
                    // succeed.
                    WMIResult res = methods.EditInstance(client.TPUID, Convert.ToUInt32(client.AuthId));
                    if (!res.IsSuccess())
                    {
                        res = methods.CreateInstance(client.TPUID, Convert.ToUInt32(client.AuthId));
                        if (!res.IsSuccess())
                        {
                            MessageBox.Show(string.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_serverName),
                                LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Cursor = cs;
                            this.DialogResult = DialogResult.None;
                            return;
                        }
                    }

                    if (list != null)
                    {
                        RemoveFromList(client, list);
                    }
                }
            }

            if (list != null)
            {
                foreach (IClient client in list)
                {
                    // Deletion results are not checked.
                    methods.DeleteInstance(client.TPUID).IsSuccess();
                }
            }

            m_dirty = false;
            btnApply.Enabled = false;
            // Shows the new state in the main pane; the grid itself is not reloaded here.
            m_main.ViewContent(oNewContent);
            this.Cursor = cs;
        }

        #region DataGrid内容ソート・一致チェック
        /// <summary>
        /// Compares string pairs with string.Compare and int pairs with CompareTo. Other value
        /// types leave SortResult as the grid set it.
        /// </summary>
        private void dgvMain_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Sort strings
            if ((e.CellValue1.GetType() == e.CellValue2.GetType()) && (e.CellValue1.GetType() == typeof(string)))
                e.SortResult = string.Compare((string)e.CellValue1, (string)e.CellValue2);

            if ((e.CellValue1.GetType() == e.CellValue2.GetType()) && (e.CellValue1.GetType() == typeof(int)))
            {
                int i = (int)e.CellValue1;
                e.SortResult = i.CompareTo((int)e.CellValue2);
            }
        }

        private void dgvMain_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Adds a client row (a DefaultClient, through OnAddingNew) and starts editing its TPUID.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            // AddNew raises OnAddingNew for the object, and EndEdit commits it so IndexOf can find
            // its row.
            object client = m_source.AddNew();
            m_source.EndEdit();
            dgvMain.CurrentCell = dgvMain[TPUID.Index, m_source.IndexOf(client)];
            dgvMain.BeginEdit(true);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ApplyContent(m_content());
        }

        /// <summary>
        /// Rebuilds the list and binding from the given content and discards any edit in progress
        /// and any unapplied changes. The current sort column and direction are captured first and
        /// reapplied after rebinding, because the new DataSource loses them.
        /// </summary>
        private void ApplyContent(IContentGenerator content)
        {
            DataGridViewColumn col = dgvMain.SortedColumn;
            ListSortDirection dir = ListSortDirection.Ascending;
            if (col != null)
            {
                if (dgvMain.SortOrder == SortOrder.Ascending)
                {
                    dir = ListSortDirection.Ascending;
                }
                else
                {
                    dir = ListSortDirection.Descending;
                }
            }
            m_datasource = new BindingSourceList();
            IClient[] arrClients = content.Clients;
            if (arrClients != null)
            {
                foreach (IClient client in arrClients)
                {
                    m_datasource.Add(new BindingSourceClient(client));
                }
            }

            m_source = new BindingSource(m_datasource, null);
            m_source.AllowNew = true;
            m_source.AddingNew += new AddingNewEventHandler(this.OnAddingNew);
            // Cancels an open cell edit before the grid switches to the new source.
            dgvMain.CancelEdit();
            dgvMain.AutoGenerateColumns = false;


            dgvMain.DataSource = m_source;

            if (col != null)
            {
                dgvMain.Sort(col, dir);
            }
        }

        private void SelectRowAtIndex(int index)
        {
            /*
             * Form applies the clients from Content. The fist row indicates the DefaultClient and can't be selected anymore
             */
            if (index > 0)
            {
                try
                {
                    dgvMain.ClearSelection();
                    foreach (DataGridViewRow row in dgvMain.Rows)
                    {
                        int curIndex = 0;
                        int.TryParse(row.Cells[1].Value.ToString(), out curIndex);
                        if (curIndex == index)
                        {
                            row.Selected = true;
                            break;
                        }
                    }
                }
                catch (Exception) 
                {
                    dgvMain.ClearSelection();
                }
            }
        }

        private void dgvMain_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            m_dirty = true;
            btnApply.Enabled = true;
        }

        private void dgvMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                ApplyContent(m_content());
            }
        }

        /// <summary>
        /// Cancelling keeps the rejected value in the cell so the user must correct it. The message
        /// appears only when the grid reports an exception.
        /// </summary>
        private void dgvMain_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception != null)
                MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_ERROR_OnlyNumbers"), LocalizedResources.GetString("TITLE_ERROR_Error"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            e.Cancel = true;
        }

        /// <summary>
        /// Column 1 is TPUID. t_tpuid is the committed TPUID of the row and t_authid is the typed
        /// text parsed as uint (0 when it does not parse). All checks except the last apply only
        /// when the grid has more than one row. Rows whose TPUID cell is null are not checked, and
        /// any exception rejects the value.
        /// </summary>
        private void dgvMain_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                DataGridView dgv = (DataGridView)sender;
                if (dgv[1, e.RowIndex].Value != null)
                {
                    uint t_tpuid = 1;
                    uint tpuidoldval = 0;
                    uint t_authid;
                    uint.TryParse(dgv[1, e.RowIndex].Value.ToString(), out t_tpuid);
                    uint.TryParse(dgv.Rows[e.RowIndex].Cells[1].Value.ToString(), out tpuidoldval);

                    bool validAuthid = uint.TryParse(e.FormattedValue.ToString(), out t_authid);
                    // Typing 0 into a row whose TPUID is still 0 reverts the edit and clears the
                    // selection.
                    if (e.ColumnIndex == 1 && t_tpuid == 0 && t_authid == 0 && validAuthid && dgv.RowCount > 1)
                    {
                        e.Cancel = true;
                        dgv.CancelEdit();
                        dgv.ClearSelection();
                    }
                    else if (e.ColumnIndex == 1 && !validAuthid && dgv.RowCount > 1)
                    {
                        MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_ERROR_OnlyNumbers"), LocalizedResources.GetString("TITLE_ERROR_Error"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                    }

                    else if (e.ColumnIndex != 1 && tpuidoldval == 0 && dgv.RowCount > 1 && !m_invalidCidVal)
                    {
                        e.Cancel = true;
                        m_invalidCidVal = true;
                        dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[1];
                        dgv.BeginEdit(true);
                    }
                    else if (t_tpuid > 0 && t_authid == 0 && e.ColumnIndex == 1) // Checks TPUID, if authID does not exist rewritte
                    {
                        MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_ERROR_OnlyNumbers"), LocalizedResources.GetString("TITLE_ERROR_Error"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                        dgv.CancelEdit();
                    }
                }
            }
            catch (Exception)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs after the form is shown, when the bound rows exist and can be selected.
        /// </summary>
        private void EditClientListDialog_Shown(object sender, EventArgs e)
        {
            SelectRowAtIndex(m_selectedRow);
        }

        private void dgvMain_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {

        }

        /// <summary>
        /// Any cell passing validation ends a TPUID redirect, so a later zero-TPUID row can
        /// redirect again.
        /// </summary>
        private void dgvMain_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            m_invalidCidVal = false;
        }
    }
}
