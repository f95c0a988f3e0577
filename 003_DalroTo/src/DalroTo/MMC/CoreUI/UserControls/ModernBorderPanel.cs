/*
 * Panel that paints its own one-pixel solid border in the grid border colour instead of a system
 * border. The 1 px Padding keeps docked children inside that border, and ResizeRedraw with double
 * buffering repaints the full client area on every resize.
 */
using System.Windows.Forms;
using System.Drawing;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.MMC.CoreUI.UserControls
{
    public class ModernBorderPanel : Panel
    {
        public bool DrawModernBorder { get; set; }

        public ModernBorderPanel()
        {
            BorderStyle = BorderStyle.None;
            DrawModernBorder = true;
            Padding = new Padding(1);
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The border is drawn before and after base.OnPaint so it stays visible even if the base
        /// painting covers the edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DrawModernBorder)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, MappingGridViewConstants.DefaultBorderColor, ButtonBorderStyle.Solid);
            }
            base.OnPaint(e);
            if (DrawModernBorder)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, MappingGridViewConstants.DefaultBorderColor, ButtonBorderStyle.Solid);
            }
        }
    }
}
