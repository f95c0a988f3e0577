/*
 * Binds a DataGridView to a list that the subclass builds, and creates the columns itself from
 * property descriptors. Subclasses supply the resources, the registry path parts, cloning, list
 * creation and column visibility. ApplyDataSource sets Initialized, which allows width saving and
 * ends the waiting text in OnPaint. A grid that is not editable sends double clicks and Enter to
 * OpenEditorFunc.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using Microsoft.Win32;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// Grid over a binding list made from a data entity. The columns are the list's browsable
	/// properties in TypeDescriptor order, headed by their display names, sized by the column
	/// width attributes and drawn with the cell template of MappingGridCellTemplate. The widths
	/// the user sets are kept per unit and machine under HKCU\Software\DalroTo.
	/// </summary>
	public abstract class MappingGridView<TEnum, TList, TData> : DataGridView, IGridView
		where TData : class
	{
		public class CellValidationEventArgs : EventArgs
		{
			public int ColumnIndex { get; set; }
			public int RowIndex { get; set; }
			public object FormattedValue { get; set; }
		}

		private int greyOutStartingLine_ = -1;

		protected abstract ResourceManager ResourceManager { get; }
		protected abstract string UnitName { get; }
		protected abstract string MachineDiscriminator { get; }
		protected abstract TData Clone(Enum type, TData source);
		protected abstract TList NewBindingSourceList(TEnum type, TData data);
		protected abstract IEnumerable<PropertyDescriptor> GetDefaultNewElementPropertyDescriptor(TEnum type);
		protected abstract bool IsColumnVisible(DataGridViewColumn col);

		public event EventHandler<CellValidationEventArgs> CellValidation;

		/// <summary>
		/// Raised by a double click on a row or Enter while the grid is not Editable.
		/// </summary>
		public event Func<bool> OpenEditorFunc;

		public bool Initialized { get; set; }

		public bool Editable { get; set; }

		public bool DrawOwnModernBorder { get; set; }

		public bool DrawOnlyTopBorderLine { get; set; }

		/// <summary>
		/// Rows from this index on are drawn grey; -1 greys none.
		/// </summary>
		public int GreyOutStartingLine
		{
			get { return greyOutStartingLine_; }
			set
			{
				greyOutStartingLine_ = value;
				// Repainting makes OnCellFormatting run again, so the grey text moves to the rows
				// now in range.
				Invalidate();
			}
		}

		protected MappingGridView()
		{
			AutoGenerateColumns = false;
			// Rows are added and removed through the binding list (the editors' buttons), not by
			// the grid's own new-row line.
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			BorderStyle = BorderStyle.None;
			BackgroundColor = MappingGridViewConstants.DefaultNoContentBackColor;
			GridColor = MappingGridViewConstants.DefaultGridColor;
			DefaultCellStyle.Font = MappingGridViewConstants.DefaultFont;
			DefaultCellStyle.SelectionBackColor = MappingGridViewConstants.DefaultSelectionBackColor;
			AlternatingRowsDefaultCellStyle.BackColor = MappingGridViewConstants.DefaultAlternateRowColor;
			RowHeadersVisible = false;
			ShowCellToolTips = true;
		}

		private string ColumnWidthKey
		{
			// For example, unit Foo and discriminator Bar give
			// HKCU\Software\DalroTo\Foo\Bar\ColumnWidths, with one value per column's data
			// property.
			get { return @"Software\DalroTo\" + UnitName + @"\" + MachineDiscriminator + @"\ColumnWidths"; }
		}

		public void ApplyDataSource(Enum entityType, object dataSource, bool bWorkOnCopy = true)
		{
			// The cast through object unboxes the argument and fails at run time when entityType
			// is not a TEnum.
			TEnum type = (TEnum)(object)entityType;
			// A source that is not a TData becomes null here, and that null is passed on to Clone
			// or to the list factory.
			TData data = dataSource as TData;
			TList list = NewBindingSourceList(type, bWorkOnCopy ? Clone(entityType, data) : data);

			// The grid is unbound before Columns.Clear, and the new list is bound only after every
			// column exists.
			DataSource = null;
			Columns.Clear();
			// A list that implements ITypedList defines the columns; otherwise the subclass's
			// default descriptors for the type are used.
			IEnumerable<PropertyDescriptor> properties = (list as ITypedList)?.GetItemProperties(null).Cast<PropertyDescriptor>()
				?? GetDefaultNewElementPropertyDescriptor(type);
			// The key may not exist yet, and then widths is null and each column keeps its
			// attribute width or default width.
			using (var widths = Registry.CurrentUser.OpenSubKey(ColumnWidthKey))
			{
				foreach (var property in properties.Where(p => p.IsBrowsable))
				{
					var column = CreateColumn(property);
					object width = widths?.GetValue(property.Name);
					// Only int values are used, and a saved width below the minimum is raised to
					// it: a saved 3 with minimum 5 gives 5.
					if (width is int)
						column.Width = Math.Max((int)width, column.MinimumWidth);
					Columns.Add(column);
					// The column is added first, so it already belongs to this grid when
					// IsColumnVisible inspects it.
					column.Visible = IsColumnVisible(column);
				}
			}
			DataSource = list;
			// From here on, dragged widths are saved and the waiting text is no longer painted.
			Initialized = true;
		}

		private static DataGridViewColumn CreateColumn(PropertyDescriptor property)
		{
			// Without a MappingGridCellTemplate attribute, a DataGridViewTextBoxCellExt is used.
			var template = property.Attributes.OfType<MappingGridCellTemplate>().FirstOrDefault();
			// The template type needs a parameterless constructor and must be a DataGridViewCell,
			// or this line throws.
			var cell = template == null ? new DataGridViewTextBoxCellExt() : (DataGridViewCell)Activator.CreateInstance(template.Type);
			var templateCell = cell as IDataGridViewCellTemplate;
			if (templateCell != null)
			{
				templateCell.Parameter = template.Parameter;
				templateCell.Discriminator = template.Discriminator;
			}
			// MinimumWidth falls back to 5 when the property has no MinimumColumnWidthAttribute,
			// and ReadOnly follows the descriptor.
			var column = new DataGridViewColumn(cell)
			{
				Name = property.Name,
				DataPropertyName = property.Name,
				HeaderText = property.DisplayName,
				ReadOnly = property.IsReadOnly,
				MinimumWidth = property.Attributes.OfType<MinimumColumnWidthAttribute>().FirstOrDefault()?.Width ?? 5
			};
			var width = property.Attributes.OfType<DefaultColumnWidthAttribute>().FirstOrDefault();
			if (width != null)
				column.Width = width.Width;
			return column;
		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			// Only changes made while the left button is held, that is a user dragging a divider,
			// are saved; widths set by code are not.
			if (Initialized && MouseButtons == MouseButtons.Left)
			{
				// CreateSubKey opens or creates the key, and the value is named by the data
				// property name, which ApplyDataSource reads back by property name.
				using (var widths = Registry.CurrentUser.CreateSubKey(ColumnWidthKey))
					widths.SetValue(e.Column.DataPropertyName, e.Column.Width, RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Edits start from code only; F2 opens the current cell.
		/// </summary>
		public void SetupProgrammaticEditMode()
		{
			EditMode = DataGridViewEditMode.EditProgrammatically;
			KeyDown += (s, e) =>
			{
				// BeginEdit(true) selects the whole cell content; F2 is ignored in a read-only
				// grid or when there is no current cell.
				if (e.KeyCode == Keys.F2 && !ReadOnly && CurrentCell != null)
					BeginEdit(true);
			};
		}

		/// <summary>
		/// The cell at a point of the grid's client area, or null.
		/// </summary>
		public DataGridViewCell GetCellAtScreenLocation(Point location)
		{
			HitTestInfo hit = HitTest(location.X, location.Y);
			// HitTest gives -1 indexes over headers and empty space, and those yield null.
			return hit.RowIndex >= 0 && hit.ColumnIndex >= 0 ? this[hit.ColumnIndex, hit.RowIndex] : null;
		}

		public void SelectCellAndRow(DataGridViewCell cell)
		{
			// Clearing first leaves the given cell, and in full-row mode its row, as the only
			// selection.
			ClearSelection();
			CurrentCell = cell;
			cell.Selected = true;
			if (SelectionMode == DataGridViewSelectionMode.FullRowSelect)
				cell.OwningRow.Selected = true;
		}

		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			base.OnCellValidating(e);
			CellValidation?.Invoke(this, new CellValidationEventArgs { ColumnIndex = e.ColumnIndex, RowIndex = e.RowIndex, FormattedValue = e.FormattedValue });
		}

		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			base.OnCellFormatting(e);
			// For example, with GreyOutStartingLine 3, rows 0 to 2 keep their color and rows 3 and
			// later use GrayText.
			if (GreyOutStartingLine >= 0 && e.RowIndex >= GreyOutStartingLine)
				e.CellStyle.ForeColor = SystemColors.GrayText;
		}

		protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
		{
			base.OnCellToolTipTextNeeded(e);
			// Hints come only when the bound list implements IPropertyHintGenerator, and a header
			// cell passes a null item and true.
			var hints = DataSource as IPropertyHintGenerator;
			if (hints != null && e.ColumnIndex >= 0)
			{
				object item = e.RowIndex >= 0 ? Rows[e.RowIndex].DataBoundItem : null;
				e.ToolTipText = hints.GetHint(item, Columns[e.ColumnIndex].DataPropertyName, e.RowIndex < 0);
			}
		}

		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			base.OnCellDoubleClick(e);
			// A double click on the header row (index -1) is ignored.
			if (!Editable && e.RowIndex >= 0)
				OpenEditorFunc?.Invoke();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!Editable && e.KeyCode == Keys.Enter && OpenEditorFunc != null)
			{
				// Marking the key handled and returning keeps the base grid from moving to the
				// next row on Enter.
				e.Handled = true;
				OpenEditorFunc();
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!Initialized)
			{
				// The waiting message comes from the subclass's resources and is drawn centered
				// over the empty grid.
				TextRenderer.DrawText(e.Graphics, ResourceManager.GetString("MAPPINGGRIDVIEW_WaitingForData"), Font, ClientRectangle, SystemColors.GrayText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
			// A full border takes precedence, so the top line is drawn only when no full border is
			// requested.
			if (DrawOwnModernBorder)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, MappingGridViewConstants.DefaultBorderColor, ButtonBorderStyle.Solid);
			else if (DrawOnlyTopBorderLine)
				using (var pen = new Pen(MappingGridViewConstants.DefaultBorderColor))
					e.Graphics.DrawLine(pen, 0, 0, Width, 0);
		}
	}
}
