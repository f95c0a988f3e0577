using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// A data view with a caption line on top, the main control in the middle and a strip of buttons
	/// below. When Collapsible, a click on the caption's image hides or shows the main control.
	/// </summary>
	public class CollapsibleDataView : UserControl
	{
		private const int CAPTION_HEIGHT = 28;

		private readonly Panel caption_ = new Panel { Dock = DockStyle.Top, Height = CAPTION_HEIGHT };
		private readonly PictureBox toggle_ = new PictureBox { Dock = DockStyle.Left, Width = 22, SizeMode = PictureBoxSizeMode.CenterImage, Visible = false };
		private readonly Panel body_ = new Panel { Dock = DockStyle.Fill };
		private readonly FlowLayoutPanel buttonStrip_ = new FlowLayoutPanel
		{
			Dock = DockStyle.Bottom,
			FlowDirection = FlowDirection.RightToLeft,
			Height = GeneralConstants.BUTTON_HEIGHT + 2 * GeneralConstants.BUTTON_DIST
		};
		private bool collapsed_;
		private bool collapsible_;

		public CollapsibleDataView()
		{
			Buttons = new List<Button>();
			caption_.Controls.Add(toggle_);
			toggle_.Click += (s, e) => Collapsed = !Collapsed;
			Controls.Add(body_);
			Controls.Add(buttonStrip_);
			Controls.Add(caption_);
		}

		public Control MainControl { get; private set; }

		public List<Button> Buttons { get; private set; }

		/// <summary>
		/// Height of the caption and the button strip, the part that the main control does not use.
		/// </summary>
		public int DefaultHeight
		{
			get { return caption_.Height + buttonStrip_.Height; }
		}

		public bool Collapsed
		{
			get { return collapsed_; }
			set
			{
				collapsed_ = value;
				body_.Visible = !value;
				toggle_.Image = value ? CollapsedImage : ExpandedImage;
			}
		}

		public bool Collapsible
		{
			get { return collapsible_; }
			set
			{
				collapsible_ = value;
				toggle_.Visible = value;
			}
		}

		public bool UseFullWidth { get; set; }

		public Image CollapsedImage { get; set; }

		public Image ExpandedImage { get; set; }

		public string RegistrySubFolderName { get; set; }

		/// <summary>
		/// The caption control fills the caption line beside the collapse image.
		/// </summary>
		public void AddCaptionControl(Control control)
		{
			control.Dock = DockStyle.Fill;
			caption_.Controls.Add(control);
			control.BringToFront();
		}

		public void SetMainControl(Control control)
		{
			body_.Controls.Clear();
			control.Dock = DockStyle.Fill;
			body_.Controls.Add(control);
			MainControl = control;
		}

		public Button AddButton(string text)
		{
			var button = new Button { Text = text, AutoSize = true, Height = GeneralConstants.BUTTON_HEIGHT, Margin = new Padding(GeneralConstants.BUTTON_DIST / 2, GeneralConstants.BUTTON_DIST, 0, 0) };
			Buttons.Add(button);
			buttonStrip_.Controls.Add(button);
			return button;
		}
	}
}
