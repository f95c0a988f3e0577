using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// A bordered panel with a grid that fills it and custom panels (such as add and remove buttons)
	/// below the grid.
	/// </summary>
	public class EditableGridView : ModernBorderPanel
	{
		public void AddGridControl(Control grid)
		{
			grid.Dock = DockStyle.Fill;
			Controls.Add(grid);
			grid.BringToFront();
		}

		public void AddCustomPanel(Control panel)
		{
			panel.Dock = DockStyle.Bottom;
			panel.AutoSize = true;
			Controls.Add(panel);
		}
	}
}
