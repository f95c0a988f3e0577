using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// A gradient panel that blends from top to bottom by default but can be toggled
	/// to deactivate.
	/// </summary>
	internal class GradientPanel : Panel
	{
		/// <summary>
		/// The gradientEnabled attribute determines whether the panel has 
		/// a gradient effect (enabled = TRUE) or just paints the background
		/// color (enabled = FALSE).
		/// </summary>
		protected bool gradientEnabled;

		/// <summary>
		/// This function returns the GradientEnabled attribute.
		/// </summary>
		public bool GradientEnabled {
			// Changing the flag invalidates the panel so the new mode is drawn right away.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return gradientEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				gradientEnabled = value;
				Invalidate();
			}
		}

		/// <summary>
		/// This function initializes the GradientPanel class by setting the 
		/// DoubleBuffered property (for nice redraws) and turns the gradient
		/// effect on by default.
		/// </summary>
		public GradientPanel() {
			// If construction throws partway, the panel disposes itself before the exception
			// leaves the constructor.
			bool successfulConstruction = false;
			try {
				this.DoubleBuffered = true;
				this.gradientEnabled = true;
				successfulConstruction = true;
			}
			finally {
				if(! successfulConstruction) {
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// This function handles the panel's redraw, and is responsible for
		/// drawing the gradient effect over the top of the existing background.
		/// </summary>
		/// <param name="e">PaintEventArgs about the Paint function</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The base paint runs first, so the gradient is drawn over the background and child
            // controls still draw on top of it.
            base.OnPaint(e);
            if (this.gradientEnabled && ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                // Set colors
                Color colorEnd = SystemColors.ControlDark;
                // System colors are read on every paint, so a theme change is picked up at the
                // next redraw. The gradient goes from Control at the top to ControlDark at the
                // bottom.
                Color colorStart = SystemColors.Control;

                // Declare brush for background gradient - uses VerticalGradient
                Brush backgroundGradient = new LinearGradientBrush(ClientRectangle, colorStart, colorEnd, LinearGradientMode.Vertical);

                // Draw filled rectangle over the background
                Rectangle contentRect = ClientRectangle;
                // A zero-height client area makes the LinearGradientBrush constructor throw, so
                // this is reached only when the panel has a size.
                e.Graphics.FillRectangle(backgroundGradient, contentRect);

                // Cleanup
                if (backgroundGradient != null)
                    backgroundGradient.Dispose();
            }
        }
	}
}
