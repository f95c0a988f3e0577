using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// This control handles children tasks in a manner similar to the Windows
	/// Explorer "Common Tasks" items.  This item consists of a clickable image
	/// preceeding some clickable text.  Also associated with the task is a
	/// Tag parameter that can be used to store anything from strings to complete
	/// objects.  The desired image and desired string do not start at the very
	/// left-edge of the control.  Instead it insets them by a certain amount
	/// horizontally and vertically.
	/// </summary>
	internal class TaskItem : UserControl
	{
		/// <summary>
		/// The delegate that also defines the Clicked event type.
		/// </summary>
		public delegate void TaskItemClickedEventHandler(object sender);

		/// <summary>
		/// The event associated with raising a click event.
		/// </summary>
		public event TaskItemClickedEventHandler TaskClicked;

		/// <summary>
		/// The image that preceeds the text in the ItemPanel.
		/// </summary>
		protected PictureBox picImage;

		/// <summary>
		/// The actual text of the Task
		/// </summary>
		protected LinkLabelHotKey lblTask;

		/// <summary>
		/// The width of the padding added after the text
		/// </summary>
		protected static uint LeftSpacingWidth = 5;

		/// <summary>
		/// The width of the padding between the image and the text
		/// </summary>
		protected static uint ControlPaddingWidth = 5;

		/// <summary>
		/// The height of the spacers above and below the listing
		/// </summary>
		protected static uint TopSpacingHeight = 3;

		/// <summary>
		/// Hiding the picture moves the text back to the picture's left edge, so no empty gap is
		/// left. With an image, the text starts 5 pixels past it, e.g. 5 + 16 + 5 = 26.
		/// </summary>
		public Image TaskImage {
			get {
				return picImage.Image;
			}
			set {
				picImage.Visible = (value != null);
				picImage.Image = value;
				if(value == null) {
					lblTask.Left = picImage.Left;
				}
				else {
					lblTask.Left = (picImage.Width + picImage.Left + 5);
				}
				UpdateMinSize();
			}
		}
		public string TaskText {
			get {
				return lblTask.Text;
			}
			set {
				// Null is stored as an empty string and the label is hidden, so UpdateMinSize
				// leaves out the text width.
				lblTask.Visible = (! string.IsNullOrEmpty(value));
				lblTask.Text = ((string.IsNullOrEmpty(value)) ? string.Empty : value);
				UpdateMinSize();
			}
		}

		/// <summary>
		/// The base constructor - it just calls the internal InitializeComponent
		/// function and updates the relative minimum size of the component.
		/// </summary>
		public TaskItem() {
			// Disposes the control if construction throws partway, so no child controls are left
			// behind.
			bool successfulConstruction = false;
			try {
				InitializeComponent();
				UpdateMinSize();
				successfulConstruction = true;
			}
			finally {
				if(!successfulConstruction) {
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// Call this after the system menu font changes. The label is auto-sized, so its width
		/// changes and the minimum size has to be computed again.
		/// </summary>
		public void UpdateUI() {
			lblTask.Font = SystemFonts.MenuFont;
			UpdateMinSize();
		}

		/// <summary>
		/// This function does all the work of initializing the component.  It
		/// sets the sizes and locations of the image and text pieces.
		/// WinForms Designer generated code, do not modify.
		/// </summary>
		protected void InitializeComponent() {
			lblTask = new LinkLabelHotKey();
			PictureBox picImage = new PictureBox();
			this.picImage = picImage;
			((System.ComponentModel.ISupportInitialize)(picImage)).BeginInit();
			this.SuspendLayout();
			this.Controls.Add(picImage);
			this.Controls.Add(lblTask);
			//
			//picImage
			//
			picImage.Name = "picImage";
			picImage.Location = new System.Drawing.Point(5, 3);
			picImage.MaximumSize = new System.Drawing.Size(16, 16);
			picImage.MinimumSize = new System.Drawing.Size(16, 16);
			picImage.Size = new System.Drawing.Size(16, 16);
			picImage.TabStop = false;
			picImage.Click += this.PicImage_Click;
			//
			//lblTask
			//
			lblTask.Name = "lblTask";
			lblTask.AutoSize = true;
			lblTask.ActiveLinkColor = Color.Red;
			lblTask.Cursor = Cursors.Hand;
			lblTask.Location = picImage.Location;
			lblTask.Size = new System.Drawing.Size(31, 13);
			lblTask.TabIndex = 1;
			lblTask.TabStop = true;
			lblTask.Text = "Task";
			lblTask.VisitedLinkColor = Color.Blue;
			lblTask.Font = SystemFonts.MenuFont;
			lblTask.LinkBehavior = LinkBehavior.HoverUnderline;
			lblTask.LinkClicked += this.LblTask_LinkClicked;
			//
			//TaskItem
			//
			this.Name = "TaskItem";
			Cursor = Cursors.Hand;
			BackColor = Color.Transparent;
			DoubleBuffered = true;
			((System.ComponentModel.ISupportInitialize)this.picImage).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// This function updates the relative minimum size when the control
		/// is resized or when elements are changed.
		/// </summary>
		protected void UpdateMinSize() {
			// Height is the taller of the label and the picture plus 3 pixels above and below.
			// Width is 5, plus picture and padding when there is an image, plus text and padding
			// when there is text. For example, a 16 pixel image and a 40x13 label give 16+6 = 22
			// high and 5+16+5+40+5 = 71 wide.
			Size newSize = new Size();

			newSize.Height = Math.Max(lblTask.Height, picImage.Height);

			newSize.Height += (int)(2 * TopSpacingHeight);

			newSize.Width = 5;
			if (picImage.Image != null) {
				newSize.Width += picImage.Width;
				newSize.Width += (int)ControlPaddingWidth;
			}
			if (! string.IsNullOrEmpty(lblTask.Text)) {
				newSize.Width += lblTask.Width;
				newSize.Width += (int)LeftSpacingWidth;
			}

			// The size is set outright as well as the minimum, so the item shrinks again when the
			// image or text is removed.
			MinimumSize = newSize;
			Size = newSize;
		}

		/// <summary>
		/// This function handles the picImage.Click event and just raises the
		/// TaskClicked event.
		/// </summary>
		protected void PicImage_Click(object sender, EventArgs e) {
			if(TaskClicked != null) {
				TaskClicked(this);
			}
		}

		/// <summary>
		/// This function handles the lblTask.LinkClicked event and just raises the
		/// TaskClicked event.
		/// </summary>
		protected void LblTask_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			if(TaskClicked != null) {
				TaskClicked(this);
			}
		}

		/// <summary>
		/// This function handles the panel's OnResize and defines the
		/// behavior for when the panel is resized.  Since we are vertically 
		/// center-aligned, then we need to update the vertical offsets relative
		/// to the center of our height.  Thus, no matter our height, our elements
		/// will always remain centered.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e) {
			// Both parts are re-centered whenever the list gives the item a height above its
			// minimum.
			base.OnResize(e);

			// Vertical Center Image
			int top = (picImage.Height / 2);
			picImage.Top = this.Height / 2 - top;

			// Vertical Center Text
			top = (lblTask.Height / 2);
			lblTask.Top = this.Height / 2 - top;
		}
	}
}
