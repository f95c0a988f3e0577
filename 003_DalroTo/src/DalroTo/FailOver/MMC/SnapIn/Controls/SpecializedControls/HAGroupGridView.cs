/*
 * Grid of group data entities for the snap-in, tied to one server name, with its mapping, cloning
 * and binding behaviour built on MappingGridView. Escape cancels a cell edit, and the built-in
 * clipboard copy is turned off. Private helpers write the selected rows as semicolon-separated
 * text, and paste name='value'; pairs back into cells row by row. When a paste needs more rows
 * than remain below its start, the helper adds rows through the binding list first. New elements
 * take their property descriptors from the load-balanced or the failover entity type.
 */
namespace DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Resources;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	using DalroTo.FailOver.MMC.Data;
	using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
	using DalroTo.MMC.CoreUI.UserControls;

	[DesignerCategory("Code")]
	public class HAGroupGridView : MappingGridView<EntityDataType, BindingSourceList, DataEntity>
	{
		protected override ResourceManager ResourceManager => Resources.ResourceManager;

		protected override string UnitName => "BrilaRa";

		protected override string MachineDiscriminator { get; }

		public HAGroupGridView(string serverName) : base()
		{
			// The server name is exposed to the base class as MachineDiscriminator.
			MachineDiscriminator = serverName;
			// Built-in Ctrl+C copying of cells is turned off.
			ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;

			KeyDown += HAGroupGridView_KeyDown;
		}

        private void HAGroupGridView_KeyDown(object sender, KeyEventArgs e)
        {
			HAGroupGridView gridView = sender as HAGroupGridView;

			if (gridView == null)
				return;

			if (e.KeyCode == Keys.Escape)
				gridView.CancelEdit();
        }

        private void ClipboardCopyGridSelection(HAGroupGridView gridView)
		{
			Clipboard.Clear();

			string gridSelectionTxt = GridSelectionAsString(gridView);
			Clipboard.SetText(gridSelectionTxt);
        }

		private void ClipboardPasteGridData(HAGroupGridView gridView, IEnumerable<DataGridViewCell> selectedCells)
		{
			string clipboardTxt = Clipboard.GetText();

			// Each match is column='value'; followed by at most one CR or LF character: group 1
			// holds the DataPropertyName, group 2 the value, and group 3 the line break.
			Regex regEx = new Regex(@"(.+?)='(.*?)';([\r\n]{0,1})");
			MatchCollection minfo = regEx.Matches(clipboardTxt);

			// Rows the paste spans, counted as LF characters; for example, three lines that each
			// end in \n give 3.
			int pasteLines = string.IsNullOrEmpty(clipboardTxt) ? 0 : clipboardTxt.Count(x => x == '\n');
			DataGridViewRow startRow = selectedCells.FirstOrDefault()?.OwningRow;

			if (minfo.Count > 0)
			{
				//checking the amount of available lines
				int rowsCount = gridView.RowCount;
				// The ?? applies to the whole subtraction, so with no selected cell availLines is
				// 0; with 10 rows and the start at index 8 it is 2.
				int availLines = rowsCount - (startRow?.Index) ?? 0;

				if (pasteLines > 1 && availLines < pasteLines)
				{
					// Pasting 3 lines where 2 are available adds 1 row; with no start row, the
					// last grid row becomes the start.
					for (int i = 0; i < pasteLines - availLines; i++)
					{
						(gridView.DataSource as BindingSourceList)?.AddNew();

						if (startRow == null)
							startRow = gridView.Rows[gridView.RowCount - 1];
					}
				}

				//mapping the columns
				Dictionary<string, DataGridViewColumn> cols = new Dictionary<string, DataGridViewColumn>();
				gridView.Columns.Cast<DataGridViewColumn>().
					ForEach(x => cols.Add(x.DataPropertyName, x));

				foreach (Match info in minfo.Cast<Match>())
				{
					if (info.Groups.Count >= 2)
					{
						string cname = info.Groups[1].Value;
						DataGridViewColumn col = cols.ContainsKey(cname) ?
							cols[cname] :
							null;

						startRow.Cells.Cast<DataGridViewCell>().First(x => x.OwningColumn == col).Value =
							info.Groups[2].Value;

						// Only an LF moves pasting on to the next grid row; at the last row, later
						// pairs keep writing into that same row.
						if (info.Groups.Count > 2 && info.Groups[3].Value == "\n")
							if (gridView.RowCount > startRow.Index + 1)
								startRow = gridView.Rows[startRow.Index + 1];
					}
				}
			}
		}

        private string GridSelectionAsString(HAGroupGridView gridView)
        {
            // The header line lists each column's DataPropertyName, and each data line lists cell
            // values in column order, all separated by semicolons.
            string gridSelectionTxt =
			   string.Join(";", gridView.Columns.Cast<DataGridViewColumn>().Select(c => c.DataPropertyName).ToArray());
			gridSelectionTxt += "\n";

			foreach (DataGridViewRow row in gridView.Rows.Cast<DataGridViewRow>()
				.Where(r => r.Selected || r.Cells.Cast<DataGridViewCell>().Any(c => c.Selected)))
			{
				// The new-row placeholder is left out of the copied text.
				if (!row.IsNewRow)
				{
					IEnumerable<DataGridViewCell> dataCells = row.Cells.Cast<DataGridViewCell>();
					if (dataCells.Any())
					{
						gridSelectionTxt += string.Join(";", dataCells.Select(c => $"{c.Value}").ToArray());
						gridSelectionTxt += "\n";
					}
				}
			}

			return gridSelectionTxt;
        }

        protected override DataEntity Clone(Enum type, DataEntity source) =>
			source.Clone<RootDataEntity>() as DataEntity;

        protected override BindingSourceList NewBindingSourceList(EntityDataType type, DataEntity data) =>
			new BindingSourceList(type, data as RootDataEntity);

		protected override IEnumerable<PropertyDescriptor> GetDefaultNewElementPropertyDescriptor(EntityDataType type)
		{
			switch (type)
			{
				case EntityDataType.LoadBalanced:
					return TypeDescriptor.GetProperties(typeof(LoadBalancedDataEntity)).Cast<PropertyDescriptor>();
				case EntityDataType.FailOver:
				// Any type other than LoadBalanced falls back to the failover entity's properties.
				default:
					return TypeDescriptor.GetProperties(typeof(FailOverDataEntity)).Cast<PropertyDescriptor>();
			}
        }
        protected override bool IsColumnVisible(DataGridViewColumn col)
		{
			return true;
        }
    }
}
