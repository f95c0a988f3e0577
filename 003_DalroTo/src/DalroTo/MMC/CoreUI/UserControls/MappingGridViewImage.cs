/*
 * Holds an optional image and text for a grid cell and paints them during a DataGridView
 * CellPainting event. With no text, the image is centred in the cell. With text, the image moves
 * to 3 px from the cell's left edge and the text follows it. Hint is carried but not read here.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace DalroTo.MMC.CoreUI.UserControls
{
    using System.Drawing;
    using System.Windows.Forms;

    public class MappingGridViewImage
    {
        public Image Image { get; set; }
        public string Text { get; set; }
        public object Hint { get; set; }

        private static Size MinSize(Size a, Size b)
        {
            return new Size(Math.Min(a.Width, b.Width), Math.Min(a.Height, b.Height));
        }

        /// <summary>
        /// Offset that centres b inside a, halving each size separately with integer division, e.g.
        /// a = 100x20 and b = 16x16 gives (50-8, 10-8) = (42, 2).
        /// </summary>
        private static Point CenterPoint(Size a, Size b)
        {
            return new Point(a.Width / 2 - b.Width / 2, a.Height / 2 - b.Height / 2);
        }

        public void Draw(DataGridViewCellPaintingEventArgs g, Font f)
        {
            var b = g.CellBounds;
            var center = CenterPoint(b.Size, Image != null ? Image.Size : new Size(0, 0));
            if (!string.IsNullOrEmpty(this.Text))
            {
                center.X = 3;
            }
            // The point is relative to the cell until here; adding the cell origin turns it into
            // grid coordinates for drawing.
            center.Offset(b.X, b.Y);
            if (!string.IsNullOrEmpty(this.Text))
            {
                // The clip is narrowed to the cell so long text cannot spill into neighbours, and
                // the saved clip is restored afterwards.
                var clip = g.Graphics.Clip;
                g.Graphics.Clip = new Region(g.CellBounds);
                g.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

                bool selected = (g.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

                // Text starts 3 px after the image, or 3 px after the left offset when there is no
                // image, and switches to selection colours while the row is selected.
                TextRenderer.DrawText(g.Graphics, this.Text, f,
                    new Point(center.X + (this.Image != null ? this.Image.Width : 0) + 3, center.Y),
                    selected ? g.CellStyle.SelectionForeColor : g.CellStyle.ForeColor,
                    selected ? g.CellStyle.SelectionBackColor : g.CellStyle.BackColor);
                g.Graphics.Clip = clip;
            }
            // The image is drawn after the text, so it lies on top of the text's background fill.
            if (this.Image != null)
            {
                g.Graphics.DrawImage(Image, center.X, center.Y);
            }
        }
    }
}
