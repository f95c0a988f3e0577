/*
 * Details-mode ListView that shows a grid of key/value pairs from IQuickWatchElements, each
 * logical column becoming two list columns: key, then value. A value may be a string or a
 * Future<string>; pending futures are registered with a TaskWaiter that calls UpdateCell per task
 * with its (row, col) and then AllTasksCompleted, which raises PreviewCompleted. Value cells are
 * coloured with the selection blue, and that colour marks them as clickable: hovering underlines
 * them and a mouse-up raises ValueClicked with the identifier the elements give for that cell.
 * Subclasses supply the ResourceManager for placeholder texts.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.MMC.CoreUI.UserControls
{
    public abstract class QuickWatchListView : ListView
    {
        public event EventHandler<ValueClickEventArgs> ValueClicked;
        public event EventHandler PreviewCompleted;

        /// <summary>
        /// Kept so RefreshComponent without an argument and OnMouseUp can reach the last shown
        /// elements; it stays null after the parameterless constructor.
        /// </summary>
        private IQuickWatchElements elements_ = null;
        /// <summary>
        /// Guards setting sub-item text and widening columns in InitContent and UpdateCell.
        /// </summary>
        private object monitor_ = new object();
        private TaskWaiter<Future<string>> waiter_ = null;
        protected abstract ResourceManager ResourceManager { get; }

        /// <summary>
        /// Builds no content and no waiter; contents appear only after RefreshComponent is called
        /// with elements.
        /// </summary>
        public QuickWatchListView()
        {
            InitializeComponent();
        }

        public QuickWatchListView(IQuickWatchElements elements)
        {
            this.elements_ = elements;

            // The waiter must exist before InitContent, which registers pending futures with it.
            this.waiter_ = new TaskWaiter<Future<string>>(UpdateCell, AllTasksCompleted);

            InitializeComponent();

            this.InitContent(elements);
            this.ShowItemToolTips = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (this.waiter_ != null)
            {
                this.waiter_.StopWaiting();
            }
            base.Dispose(disposing);
        }

        private void AllTasksCompleted()
        {
            this.PreviewCompleted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Marshals to the UI thread first. coord.First is the row and coord.Second the logical
        /// column, mapped to the value sub-item Second*2+1, e.g. (3, 1) updates row 3, list column
        /// 3. The bounds check drops results whose row or column no longer exists after a refresh.
        /// </summary>
        private void UpdateCell(object task, object param)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() => { this.UpdateCell(task, param); }));
                return;
            }

            if (param is Tools.Tuple<int, int> && task is Future<string>)
            {
                Future<string> f = (task as Future<string>);
                Tools.Tuple<int, int> coord = (param as Tools.Tuple<int, int>);

                int col = (coord.Second * 2) + 1;
                int row = coord.First;

                if (row < this.Items.Count && col < this.Columns.Count)
                {
                    ListViewItem.ListViewSubItem sub = this.Items[row].SubItems[col];
                    sub.Tag = null;

                    string val = f.Value;
                    // A future that finished with null shows the "not applicable" resource text
                    // instead.
                    if (val == null)
                    {
                        val = this.ResourceManager.GetString(@"EVENTDATA_NotApplicable");
                    }

                    lock (monitor_)
                    {
                        sub.Text = val;

                        Font font = this.Items[row].SubItems[col].Font;
                        Size siz = TextRenderer.MeasureText(val, font);
                        int width = siz.Width + 10;

                        // Column widths only grow: measured text width plus 10 px, never shrinking
                        // when a shorter value arrives.
                        if (width > this.Columns[col].Width)
                        {
                            this.Columns[col].Width = width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without an argument the most recently shown elements are redisplayed.
        /// </summary>
        public void RefreshComponent(IQuickWatchElements elements = null)
        {
            if(this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() => { RefreshComponent(elements); }));
                return;
            }

            // A null argument reuses the stored elements. The old waiter is stopped and a fresh
            // one created before rebuilding, so the new content's futures are tracked by a new
            // waiter.
            this.elements_ = elements ?? elements_;
            if (this.waiter_ != null)
            {
                this.waiter_.StopWaiting();
            }
            this.waiter_ = new TaskWaiter<Future<string>>(UpdateCell, AllTasksCompleted);
            this.InitContent(this.elements_);
        }

        private void InitContent(IQuickWatchElements elems)
        {
            // Rebuilds everything from scratch: items and columns are cleared, then two columns
            // are added per logical column with Width -1, the ListView's size-to-content setting.
            int rows = elems.GetMaxRow();
            int cols = elems.GetMaxColumn();

            this.Items.Clear();
            this.Columns.Clear();

            for(int i=0; i < cols; ++i)
            {
                this.Columns.Add(string.Empty).Width = -1;
                this.Columns.Add(string.Empty).Width = -1;
            }

            for (int row = 0; row < rows;++row )
            {
                var lItem = new ListViewItem();
                lItem.UseItemStyleForSubItems = false;
                this.Items.Add(lItem);

                for (int col = 0; col < cols; ++col)
                {
                    // create subitems
                    while (lItem.SubItems.Count < cols * 2)
                    {
                        lItem.SubItems.Add(string.Empty);
                    }

                    // read contents
                    object val = elems.GetValue(row, col);
                    Future<string> task = val as Future<string>;
                    if (task != null)
                    {
                        // Registered with logical coordinates; UpdateCell converts them to the
                        // value sub-item index.
                        this.waiter_.Add(task,  Tools.Tuple.New(row, col));
                    }

                    string key = elems.GetKey(row, col);

                    // set first column
                    lItem.SubItems[col * 2].Text = key;
                    lItem.SubItems[col * 2].Font = elems.GetStyleFont(row, col) ?? this.Font;
                    // Tag holds the draw-line flag for this key cell, which OnDrawSubItem reads as
                    // a bool.
                    lItem.SubItems[col * 2].Tag = elems.GetStyleDrawLine(row, col);

                    // adjust column size
                    Size siz = TextRenderer.MeasureText(lItem.SubItems[col * 2].Text, lItem.SubItems[col * 2].Font);
                    int width = siz.Width + 10;
                    if (width > this.Columns[col * 2].Width)
                    {
                        this.Columns[col * 2].Width = width;
                    }

                    // add value
                    int subIndex = (col * 2) + 1;
                    lock (monitor_)
                    {
                        // A string is shown as is, a ready future shows its value, a pending one
                        // shows the waiting message, and anything else shows empty text.
                        lItem.SubItems[col * 2 + 1].Text = (val is string) ? (val as string) : ((task == null) ? string.Empty : (task.IsReady ? task.Value : this.ResourceManager.GetString(@"MESSAGE_WaitingForMainComponent")));

                        siz = TextRenderer.MeasureText(lItem.SubItems[subIndex].Text, lItem.SubItems[subIndex].Font);
                        width = siz.Width + 10;
                        if (width > this.Columns[subIndex].Width)
                        {
                            this.Columns[subIndex].Width = width;
                        }

                        // This blue fore colour is the marker MouseMove checks before underlining;
                        // every value cell gets it, but empty ones are not underlined.
                        lItem.SubItems[col * 2 + 1].ForeColor = MappingGridViewConstants.DefaultSelectionBackColor;
                    }
                }
            }
        }

        /// <summary>
        /// Headers are hidden and any item that becomes selected is immediately deselected, so rows
        /// never stay highlighted.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderStyle = ColumnHeaderStyle.None;
            this.AllowColumnReorder = false;
            this.AllowDrop = false;
            this.AutoArrange = true;
            this.CheckBoxes = false;
            this.DoubleBuffered = true;
            this.FullRowSelect = false;
            this.GridLines = false;
            this.HoverSelection = false;
            this.HideSelection = true;
            this.MultiSelect = false;
            this.View = View.Details;

            this.MouseMove += QuickWatchListView_MouseMove;
            this.ItemSelectionChanged += (sender, args) =>
            {
                args.Item.Selected = false;
            };

            SetupModernStyle();
        }

        /// <summary>
        /// Underlines the non-empty blue value cell under the pointer and shows a hand cursor.
        /// Underlines are then cleared only on rows other than the hovered one.
        /// </summary>
        void QuickWatchListView_MouseMove(object sender, MouseEventArgs e)
        {
            var wnd = sender as ListView;
            if (wnd == null) return;
            
            var hitInfo = wnd.HitTest(e.Location);
            var item = wnd.HitTest(e.Location).SubItem;

            if (item != null && !string.IsNullOrEmpty(item.Text) && item.ForeColor == MappingGridViewConstants.DefaultSelectionBackColor)
            {
                item.Font = new Font(item.Font, FontStyle.Underline);
                this.Cursor = Cursors.Hand;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }

            foreach (ListViewItem it in wnd.Items)
            {
                if (hitInfo.Item != it && it.SubItems.Count > 1)
                {
                    foreach (ListViewItem.ListViewSubItem subit in it.SubItems)
                    {
                        // Each font is rebuilt, and only a style that is exactly Underline is
                        // reset to Regular; combined styles are kept.
                        subit.Font = new Font(subit.Font, subit.Font.Style == FontStyle.Underline ? FontStyle.Regular : subit.Font.Style);
                    }
                }
            }
        }

        private void SetupModernStyle()
        {
            this.BackColor = MappingGridViewConstants.DefaultNoContentBackColor;
            this.BorderStyle = BorderStyle.None;
            this.ForeColor = MappingGridViewConstants.DefaultBorderColor;
            this.Font = MappingGridViewConstants.DefaultFont;
            this.OwnerDraw = true;
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// With OwnerDraw on, all painting happens per sub-item in OnDrawSubItem.
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // do nothing, handle painting for subitem rendering
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawText(TextFormatFlags.NoClipping);

            // The line is drawn only under list columns 0 and 2, the key columns of the first two
            // logical columns, when Tag is true. It starts 10 px in, sits 4 px above the bottom,
            // and fades from the grid colour to transparent.
            if (e.ColumnIndex == 0 || e.ColumnIndex == 2)
            {
                if (e.SubItem != null && e.SubItem.Tag is bool && (bool)e.SubItem.Tag)
                {
                    // draw a semi transparent horizontal line
                    var bounds = e.Bounds;
                    var width = bounds.Width-10;
                    bounds.X += 10;
                    var semiLineBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(bounds.X, 0), new Point(bounds.X + width, 0), MappingGridViewConstants.DefaultGridColor, Color.FromArgb(0, 255, 255, 255));
                    e.Graphics.DrawLine(new Pen(semiLineBrush), bounds.X, bounds.Bottom - 4, bounds.X + width, bounds.Bottom - 4);
                }
            }
        }

        /// <summary>
        /// The background turns white while the pointer is over the list and returns to the
        /// empty-area colour when it leaves.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.BackColor = Color.White;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.BackColor = MappingGridViewConstants.DefaultNoContentBackColor;
        }

        /// <summary>
        /// Only odd sub-item indexes, the value columns, raise ValueClicked. The event's Col is the
        /// sub-item index, but GetIdentifierFor receives the logical column, e.g. sub-item 3 maps
        /// to logical column 1.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            var info = this.HitTest(e.Location);

            if (!string.IsNullOrEmpty(info.SubItem?.Text) && this.ValueClicked != null)
            {
                var coords = Tools.Tuple.New(info.Item.Index, info.Item.SubItems.IndexOf(info.SubItem));
                if (coords.Second % 2 == 1) // second col in each pair
                {
                    this.ValueClicked(this, new ValueClickEventArgs(e, coords.First, coords.Second, this.elements_.GetIdentifierFor(coords.First, coords.Second / 2)));
                }
            }
        }

        /// <summary>
        /// Walks the given elements column by column, appending a "key: value" paragraph for each
        /// non-empty key. The value is formatted with string.Format, so a future contributes its
        /// string form rather than its awaited result.
        /// </summary>
        public string GenerateSummaryString(IQuickWatchElements elems)
        {
            string text = string.Empty;
            for (int col = 0; col < elems.GetMaxColumn(); ++col)
            {
                for (int row = 0; row < elems.GetMaxRow(); ++row)
                {
                    string key = elems.GetKey(row, col);
                    if (!string.IsNullOrEmpty(key))
                    {
                        text += string.Format("{0}: {1}\n\n", key, elems.GetValue(row, col));
                    }
                }
            }

            return text;
        }
    }
}
