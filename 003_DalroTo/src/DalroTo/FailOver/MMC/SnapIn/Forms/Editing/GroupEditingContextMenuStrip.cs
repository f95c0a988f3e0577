/*
 * Context menu with add-row and remove-row items separated by a line, each calling the handler
 * given to the constructor. Both items are public properties, so the owning form can change their
 * state after construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using config       = DalroTo.FailOver.MMC.Data;
using configSPC    = DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;

namespace DalroTo.FailOver.MMC.SnapIn.Forms.Editing
{
	[DesignerCategory("Code")]
	public class GroupEditingContextMenuStrip : ContextMenuStrip
	{
		public ToolStripMenuItem AddRow
		{
			get;
			set;
		}

		public ToolStripMenuItem RemoveRow
		{
			get;
			set;
		}

		public GroupEditingContextMenuStrip(EventHandler addRowOnClick, EventHandler removeRowOnClick) : base()
		{
			AddRow = new ToolStripMenuItem(Resources.ACTION_AddRow, Resources.IMG_add_row_after, addRowOnClick)
				{
					Enabled = true
				};

			// The lambda looks up removeRowOnClick only when the item is clicked, not when it is
			// built.
			RemoveRow = new ToolStripMenuItem(Resources.ACTION_DeleteRow, Resources.IMG_remove_row, (sender, e) => removeRowOnClick.Invoke(sender, e));

			Items.Add(AddRow);
			// Adding the string "-" makes the ToolStrip insert a separator rather than a text
			// item.
			Items.Add("-");
			Items.Add(RemoveRow);
		}
	}
}
