/*
 * Draws a clickable header strip for a collapsible panel. A gradient background holds a state
 * glyph, an optional extra glyph and a bold and a normal caption on the left, with a help glyph
 * and help link aligned to the right. Each child keeps a bool in its Tag that says whether it is
 * shown, and each property that changes such a flag or a caption text calls UpdatePanelHeader,
 * which recomputes positions, the minimum size and the height. When collapsing is enabled, clicks
 * on the background, the state or extra glyph, or either caption toggle the collapsed state
 * through HandleCollapse and raise Collapsed or Expanded. Clicks on the help glyph or help link
 * raise HelpClicked instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalroTo.Common.Native;

namespace DalroTo.Common.UIComponents
{
	internal class CollapsiblePanelHeader : UserControl
	{
		public delegate void PanelCollapsedEventHandler(object sender);

		public delegate void PanelExpandedEventHandler(object sender);

		public delegate void PanelHelpClickedEventHandler(object sender);

		protected const uint VerticalSpacing = 3u;

		protected const uint ControlPadding = 5u;

		protected const uint GlypHeight = 16u;

		protected const uint GlypWidth = 16u;

		protected const uint BaseMinHeight = 24u;

		/// <summary>
		/// Child names that GetControl looks up inside the gradient panel; they must match the Name
		/// values given in InitializeComponent.
		/// </summary>
		protected const string PanelName = "gradientPanel";

		protected const string PicStateName = "picStateGlyph";

		protected const string PicAddName = "picAdditionalGlyph";

		protected const string LblBoldName = "lblBoldCaption";

		protected const string LblNormalName = "lblNormalCaption";

		protected const string PicHelpName = "picHelpGlyph";

		protected const string LblHelpName = "lblHelp";

		/// <summary>
		/// Starts false, matching the state glyph, which first shows imgExpanded.
		/// </summary>
		protected bool isCollapsed;

		protected bool isCollapseEnabled;

		/// <summary>
		/// Zero means the height follows the computed minimum; a positive value is the height the
		/// header grows to and the line its children are centred on.
		/// </summary>
		protected int preferredHeight;

		/// <summary>
		/// Glyphs swapped into the state PictureBox by HandleCollapse, loaded from the assembly
		/// resources in InitializeComponent.
		/// </summary>
		protected Image imgCollapsed;

		protected Image imgExpanded;

		protected Image imgHelp;

		public event PanelCollapsedEventHandler Collapsed;

		public event PanelExpandedEventHandler Expanded;

		public event PanelHelpClickedEventHandler HelpClicked;

		[DefaultValue(true)]
		public bool GradientEnabled
		{
			get
			{
				return ((GradientPanel)Controls["gradientPanel"]).GradientEnabled;
			}
			set
			{
				((GradientPanel)Controls["gradientPanel"]).GradientEnabled = value;
				// Only a repaint is needed, since the gradient flag changes no sizes.
				Invalidate();
			}
		}

		[DefaultValue(true)]
		public bool ShowStateGlyph
		{
			get
			{
				// Each child's Tag holds a boxed bool shown flag that UpdatePanelHeader reads to
				// decide visibility and layout; InitializeComponent seeds all six.
				return (bool)((PictureBox)GetControl("picStateGlyph")).Tag;
			}
			set
			{
				((PictureBox)GetControl("picStateGlyph")).Tag = value;
				UpdatePanelHeader();
			}
		}

		[DefaultValue(false)]
		public bool ShowAdditionalGlyph
		{
			get
			{
				return (bool)((PictureBox)GetControl("picAdditionalGlyph")).Tag;
			}
			set
			{
				((PictureBox)GetControl("picAdditionalGlyph")).Tag = value;
				UpdatePanelHeader();
			}
		}

		public Image AdditionalGlyphImage
		{
			get
			{
				return ((PictureBox)GetControl("picAdditionalGlyph")).Image;
			}
			// No relayout here: the glyph boxes are pinned at 16 by 16 through their minimum and
			// maximum sizes, so a new image cannot change the layout.
			set
			{
				((PictureBox)GetControl("picAdditionalGlyph")).Image = value;
			}
		}

		[DefaultValue("BoldCaptionText")]
		public string BoldText
		{
			get
			{
				return ((LinkLabel)GetControl("lblBoldCaption")).Text;
			}
			set
			{
				LinkLabelHotKey linkLabelHotKey = (LinkLabelHotKey)GetControl("lblBoldCaption");
				((LinkLabel)linkLabelHotKey).Text = value;
				// A null or empty caption clears the shown flag, so the label is hidden and its
				// width and height drop out of the layout.
				linkLabelHotKey.Tag = !string.IsNullOrEmpty(value);
				UpdatePanelHeader();
			}
		}

		[DefaultValue("NormalCaptionText")]
		public string NormalText
		{
			get
			{
				return ((LinkLabel)GetControl("lblNormalCaption")).Text;
			}
			set
			{
				LinkLabelHotKey obj = (LinkLabelHotKey)GetControl("lblNormalCaption");
				((LinkLabel)obj).Text = value;
				obj.Tag = !string.IsNullOrEmpty(value);
				UpdatePanelHeader();
			}
		}

		[DefaultValue(true)]
		public bool ShowHelpGlyph
		{
			get
			{
				return (bool)((PictureBox)GetControl("picHelpGlyph")).Tag;
			}
			set
			{
				((PictureBox)GetControl("picHelpGlyph")).Tag = value;
				UpdatePanelHeader();
			}
		}

		public Image HelpGlyphImage
		{
			get
			{
				return ((PictureBox)GetControl("picHelpGlyph")).Image;
			}
			set
			{
				((PictureBox)GetControl("picHelpGlyph")).Image = value;
			}
		}

		[DefaultValue("HelpText")]
		public string HelpText
		{
			get
			{
				return ((LinkLabel)GetControl("lblHelp")).Text;
			}
			set
			{
				LinkLabelHotKey linkLabelHotKey = (LinkLabelHotKey)GetControl("lblHelp");
				((LinkLabel)linkLabelHotKey).Text = value;
				linkLabelHotKey.Tag = !string.IsNullOrEmpty(value);
				UpdatePanelHeader();
			}
		}

		public bool IsCollapsed
		{
			get
			{
				return isCollapsed;
			}
		}

		public uint PreferredHeight
		{
			get
			{
				// Stored as int so the layout can compare it with signed heights; 0 keeps
				// automatic sizing.
				return (uint)preferredHeight;
			}
			set
			{
				preferredHeight = (int)value;
				UpdatePanelHeader();
			}
		}

		[DefaultValue(true)]
		public bool CollapseEnabled
		{
			get
			{
				return isCollapseEnabled;
			}
			set
			{
				isCollapseEnabled = value;
				GradientPanel gradientPanel = (GradientPanel)Controls["gradientPanel"];
				PictureBox pictureBox = (PictureBox)GetControl("picStateGlyph");
				PictureBox pictureBox2 = (PictureBox)GetControl("picAdditionalGlyph");
				LinkLabelHotKey linkLabelHotKey = (LinkLabelHotKey)GetControl("lblBoldCaption");
				LinkLabelHotKey linkLabelHotKey2 = (LinkLabelHotKey)GetControl("lblNormalCaption");
				// With collapsing off, the header shows the default cursor and both captions leave
				// the tab order; the help glyph and help link keep their cursor and tab stop
				// because their clicks raise HelpClicked and do not toggle.
				Cursor cursor = (value ? Cursors.Hand : Cursors.Default);
				gradientPanel.Cursor = cursor;
				pictureBox.Cursor = cursor;
				pictureBox2.Cursor = cursor;
				linkLabelHotKey.AlternateCursor = (value ? null : Cursors.Default);
				linkLabelHotKey2.AlternateCursor = (value ? null : Cursors.Default);
				base.Cursor = cursor;
				linkLabelHotKey.TabStop = value;
				linkLabelHotKey2.TabStop = value;
			}
		}

		public CollapsiblePanelHeader()
		{
			// flag records that InitializeComponent finished; if it throws, for instance on a
			// missing resource image, the finally block disposes the half-built control and the
			// exception still propagates.
			bool flag = false;
			try
			{
				isCollapsed = false;
				imgCollapsed = null;
				imgExpanded = null;
				imgHelp = null;
				preferredHeight = 0;
				isCollapseEnabled = true;
				InitializeComponent();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public void Collapse()
		{
			// HandleCollapse inverts isCollapsed, so the opposite state is preset here: false is
			// toggled to true and Collapsed is raised.
			isCollapsed = false;
			HandleCollapse();
		}

		public void Expand()
		{
			// Preset to collapsed so the toggle lands on expanded and raises Expanded.
			isCollapsed = true;
			HandleCollapse();
		}

		protected void HandleCollapse()
		{
			// With collapsing disabled nothing changes: no glyph swap and no event.
			if (isCollapseEnabled)
			{
				PictureBox pictureBox = (PictureBox)GetControl("picStateGlyph");
				if (isCollapsed)
				{
					isCollapsed = false;
					pictureBox.Image = imgExpanded;
					this.Expanded?.Invoke(this);
				}
				else
				{
					isCollapsed = true;
					pictureBox.Image = imgCollapsed;
					this.Collapsed?.Invoke(this);
				}
			}
		}

		/// <summary>
		/// Loads the three glyph images, builds the children with their names, tags and handlers,
		/// and sets a first size; the final UpdatePanelHeader call then redoes the layout from the
		/// real flags.
		/// </summary>
		protected void InitializeComponent()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			ResourceManager resourceManager = new ResourceManager("DalroTo.Common.UIComponents.Resources", assembly);
			if (resourceManager == null)
			{
				throw new Exception("Resource stream 'DalroTo.Common.UIComponents.Resources' not found.");
			}
			Image image2 = (imgCollapsed = (Image)resourceManager.GetObject("CollapsedHorizontal"));
			if (image2 == null)
			{
				throw new Exception("CollapsedHorizontal image not found in resource stream.");
			}
			Image image3 = (imgExpanded = (Image)resourceManager.GetObject("ExpandedHorizontal"));
			if (image3 == null)
			{
				throw new Exception("ExpandedHorizontal image not found in resource stream.");
			}
			Image image4 = (imgHelp = (Image)resourceManager.GetObject("Help"));
			if (image4 == null)
			{
				throw new Exception("Help image not found in resource stream.");
			}
			GradientPanel gradientPanel = new GradientPanel();
			PictureBox pictureBox = new PictureBox();
			PictureBox pictureBox2 = new PictureBox();
			LinkLabelHotKey linkLabelHotKey = new LinkLabelHotKey();
			LinkLabelHotKey linkLabelHotKey2 = new LinkLabelHotKey();
			PictureBox pictureBox3 = new PictureBox();
			LinkLabelHotKey linkLabelHotKey3 = new LinkLabelHotKey();
			gradientPanel.SuspendLayout();
			((ISupportInitialize)pictureBox).BeginInit();
			((ISupportInitialize)pictureBox2).BeginInit();
			((ISupportInitialize)pictureBox3).BeginInit();
			SuspendLayout();
			gradientPanel.Controls.Add(pictureBox);
			gradientPanel.Controls.Add(pictureBox2);
			gradientPanel.Controls.Add(linkLabelHotKey);
			gradientPanel.Controls.Add(linkLabelHotKey2);
			gradientPanel.Controls.Add(pictureBox3);
			gradientPanel.Controls.Add(linkLabelHotKey3);
			gradientPanel.Cursor = Cursors.Hand;
			gradientPanel.GradientEnabled = true;
			gradientPanel.Location = new Point(0, 0);
			gradientPanel.Name = "gradientPanel";
			gradientPanel.TabIndex = 0;
			gradientPanel.Click += new EventHandler(ChildControl_Click);
			pictureBox.Name = "picStateGlyph";
			pictureBox.BackColor = Color.Transparent;
			pictureBox.Cursor = Cursors.Hand;
			pictureBox.Location = new Point(5, Height / 2 - 8);
			pictureBox.MaximumSize = new Size(16, 16);
			pictureBox.MinimumSize = new Size(16, 16);
			pictureBox.Size = new Size(16, 16);
			pictureBox.TabStop = false;
			pictureBox.Image = imgExpanded;
			pictureBox.Click += new EventHandler(ChildControl_Click);
			pictureBox.Tag = true;
			pictureBox2.Name = "picAdditionalGlyph";
			pictureBox2.BackColor = Color.Transparent;
			pictureBox2.Cursor = Cursors.Hand;
			pictureBox2.Location = new Point(pictureBox.Left, pictureBox.Top);
			pictureBox2.MaximumSize = new Size(16, 16);
			pictureBox2.MinimumSize = new Size(16, 16);
			pictureBox2.Size = new Size(16, 16);
			pictureBox2.TabStop = false;
			pictureBox2.Image = null;
			pictureBox2.Visible = false;
			pictureBox2.Tag = false;
			pictureBox2.Click += new EventHandler(ChildControl_Click);
			linkLabelHotKey.Name = "lblBoldCaption";
			linkLabelHotKey.ActiveLinkColor = Color.Black;
			linkLabelHotKey.BackColor = Color.Transparent;
			linkLabelHotKey.LinkColor = Color.Black;
			linkLabelHotKey.VisitedLinkColor = Color.Black;
			((Label)linkLabelHotKey).AutoSize = true;
			linkLabelHotKey.Cursor = Cursors.Hand;
			linkLabelHotKey.Font = SystemFonts.CaptionFont;
			linkLabelHotKey.LinkColor = SystemColors.ControlText;
			linkLabelHotKey.LinkBehavior = LinkBehavior.NeverUnderline;
			((LinkLabel)linkLabelHotKey).Text = "BoldCaption";
			linkLabelHotKey.Tag = true;
			linkLabelHotKey.TabIndex = 1;
			linkLabelHotKey.TabStop = true;
			linkLabelHotKey.LinkClicked += new LinkLabelLinkClickedEventHandler(HotkeyLabel_LinkClicked);
			int num = pictureBox2.Width + pictureBox2.Left + 5;
			linkLabelHotKey.Location = new Point(num, Height / 2 - linkLabelHotKey.Height / 2);
			int num2 = linkLabelHotKey.Width + 26;
			linkLabelHotKey2.Name = "lblNormalCaption";
			linkLabelHotKey2.ActiveLinkColor = Color.Black;
			linkLabelHotKey2.BackColor = Color.Transparent;
			linkLabelHotKey2.LinkColor = Color.Black;
			linkLabelHotKey2.VisitedLinkColor = Color.Black;
			((Label)linkLabelHotKey2).AutoSize = true;
			linkLabelHotKey2.Cursor = Cursors.Hand;
			linkLabelHotKey2.Font = SystemFonts.MenuFont;
			linkLabelHotKey2.LinkColor = SystemColors.ControlText;
			linkLabelHotKey2.LinkBehavior = LinkBehavior.NeverUnderline;
			((LinkLabel)linkLabelHotKey2).Text = "NormalCaption";
			linkLabelHotKey2.Tag = true;
			linkLabelHotKey2.TabIndex = 2;
			linkLabelHotKey2.TabStop = true;
			linkLabelHotKey2.LinkClicked += new LinkLabelLinkClickedEventHandler(HotkeyLabel_LinkClicked);
			num = linkLabelHotKey.Width + linkLabelHotKey.Left + 5;
			linkLabelHotKey2.Location = new Point(num, Height / 2 - linkLabelHotKey2.Height / 2);
			num2 = linkLabelHotKey2.Width + num2 + 5;
			num = linkLabelHotKey2.Width + linkLabelHotKey2.Left + 5;
			pictureBox3.Name = "picHelpGlyph";
			pictureBox3.BackColor = Color.Transparent;
			pictureBox3.Cursor = Cursors.Hand;
			pictureBox3.Location = new Point(num, pictureBox.Top);
			pictureBox3.MaximumSize = new Size(16, 16);
			pictureBox3.MinimumSize = new Size(16, 16);
			pictureBox3.Size = new Size(16, 16);
			pictureBox3.TabStop = false;
			pictureBox3.Image = imgHelp;
			pictureBox3.Tag = true;
			pictureBox3.Click += new EventHandler(ChildControl_Click);
			num2 = pictureBox3.Width + num2 + 5;
			linkLabelHotKey3.Name = "lblHelp";
			linkLabelHotKey3.ActiveLinkColor = Color.Red;
			linkLabelHotKey3.BackColor = Color.Transparent;
			linkLabelHotKey3.LinkColor = Color.Blue;
			linkLabelHotKey3.VisitedLinkColor = Color.Blue;
			((Label)linkLabelHotKey3).AutoSize = true;
			linkLabelHotKey3.Cursor = Cursors.Hand;
			linkLabelHotKey3.Font = SystemFonts.MenuFont;
			linkLabelHotKey3.LinkBehavior = LinkBehavior.HoverUnderline;
			((LinkLabel)linkLabelHotKey3).Text = "HelpText";
			linkLabelHotKey3.Tag = true;
			linkLabelHotKey3.TabIndex = 2;
			linkLabelHotKey3.TabStop = true;
			linkLabelHotKey3.LinkClicked += new LinkLabelLinkClickedEventHandler(HotkeyLabel_LinkClicked);
			num = pictureBox3.Width + pictureBox3.Left + 5;
			linkLabelHotKey3.Location = new Point(num, Height / 2 - linkLabelHotKey3.Height / 2);
			num2 = linkLabelHotKey3.Width + num2 + 10;
			Name = "CollapsiblePanelHeader";
			Controls.Add(gradientPanel);
			Size minimumSize = new Size(num2, 24);
			DoubleBuffered = true;
			Cursor = Cursors.Hand;
			MinimumSize = minimumSize;
			Size = minimumSize;
			gradientPanel.ResumeLayout(false);
			gradientPanel.PerformLayout();
			((ISupportInitialize)pictureBox).EndInit();
			((ISupportInitialize)pictureBox2).EndInit();
			((ISupportInitialize)pictureBox3).EndInit();
			ResumeLayout(false);
			UpdatePanelHeader();
		}

		protected object GetControl(string controlName)
		{
			if (string.IsNullOrEmpty(controlName))
			{
				return null;
			}
			// The children live in the gradient panel's collection, not the header's, so lookups
			// go through it; an unknown name returns null.
			return ((GradientPanel)Controls["gradientPanel"]).Controls[controlName];
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Every resize relays out, which keeps the right-aligned help items against the new
			// width.
			UpdatePanelHeader();
		}

		protected void UpdatePanelHeader()
		{
			// num is the running x cursor for the left-hand items; each shown item after the first
			// adds a 5-pixel gap before itself.
			uint num = 0u;
			Size minimumSize = new Size(0, 24);
			GradientPanel gradientPanel = (GradientPanel)Controls["gradientPanel"];
			PictureBox pictureBox = (PictureBox)GetControl("picStateGlyph");
			PictureBox pictureBox2 = (PictureBox)GetControl("picAdditionalGlyph");
			LinkLabelHotKey linkLabelHotKey = (LinkLabelHotKey)GetControl("lblBoldCaption");
			LinkLabelHotKey linkLabelHotKey2 = (LinkLabelHotKey)GetControl("lblNormalCaption");
			PictureBox pictureBox3 = (PictureBox)GetControl("picHelpGlyph");
			LinkLabelHotKey linkLabelHotKey3 = (LinkLabelHotKey)GetControl("lblHelp");
			gradientPanel.Location = new Point(0, 0);
			gradientPanel.Size = Size;
			// The height floor is 24, raised to 6 pixels more than the tallest shown child: a
			// 16-pixel glyph needs 22 and leaves 24, a 20-pixel caption raises it to 26.
			if ((bool)pictureBox.Tag && minimumSize.Height < pictureBox.Height + 6)
			{
				minimumSize.Height = pictureBox.Height + 6;
			}
			if ((bool)pictureBox2.Tag && minimumSize.Height < pictureBox2.Height + 6)
			{
				minimumSize.Height = pictureBox2.Height + 6;
			}
			if ((bool)linkLabelHotKey.Tag && minimumSize.Height < linkLabelHotKey.Height + 6)
			{
				minimumSize.Height = linkLabelHotKey.Height + 6;
			}
			if ((bool)linkLabelHotKey2.Tag && minimumSize.Height < linkLabelHotKey2.Height + 6)
			{
				minimumSize.Height = linkLabelHotKey2.Height + 6;
			}
			if ((bool)pictureBox3.Tag && minimumSize.Height < pictureBox3.Height + 6)
			{
				minimumSize.Height = pictureBox3.Height + 6;
			}
			if ((bool)linkLabelHotKey3.Tag && minimumSize.Height < linkLabelHotKey3.Height + 6)
			{
				minimumSize.Height = linkLabelHotKey3.Height + 6;
			}
			IntPtr windowDC = User32.GetWindowDC(User32.GetDesktopWindow());
			if (windowDC != IntPtr.Zero)
			{
				// Scales the floor by the desktop's vertical DPI against 96: at 144 DPI a floor of
				// 24 becomes 24*144/96 = 36. Integer division rounds down, and if no DC is
				// obtained the floor is left unscaled.
				int deviceCaps = Gdi32.GetDeviceCaps(windowDC, Gdi32.LOGPIXELSY);
				User32.ReleaseDC(User32.GetDesktopWindow(), windowDC);
				if (deviceCaps != 96)
				{
					minimumSize.Height = minimumSize.Height * deviceCaps / 96;
				}
			}
			if ((bool)pictureBox.Tag)
			{
				int value = preferredHeight;
				// Children are centred on preferredHeight when set, else on the minimum height;
				// glyphs are 16 high, hence the -8.
				int num2 = ((value > 0) ? value : minimumSize.Height);
				pictureBox.Visible = true;
				pictureBox.Location = new Point(5, num2 / 2 - 8);
				// With the state glyph shown the cursor becomes 21 (5 + 16) and the next item sits
				// at 26 after its gap; hidden items add nothing, so later items slide left.
				num = (uint)(pictureBox.Width + 5);
			}
			else
			{
				pictureBox.Visible = false;
			}
			if ((bool)pictureBox2.Tag)
			{
				int value2 = preferredHeight;
				int num3 = ((value2 > 0) ? value2 : minimumSize.Height);
				num += 5u;
				pictureBox2.Visible = true;
				pictureBox2.Location = new Point((int)num, num3 / 2 - 8);
				num = (uint)pictureBox2.Width + num;
			}
			else
			{
				pictureBox2.Visible = false;
			}
			if ((bool)linkLabelHotKey.Tag)
			{
				int value3 = preferredHeight;
				int num4 = ((value3 > 0) ? value3 : minimumSize.Height);
				num += 5u;
				linkLabelHotKey.Visible = true;
				linkLabelHotKey.Location = new Point((int)num, num4 / 2 - linkLabelHotKey.Height / 2);
				num = (uint)linkLabelHotKey.Width + num;
			}
			else
			{
				linkLabelHotKey.Visible = false;
			}
			if ((bool)linkLabelHotKey2.Tag)
			{
				int value4 = preferredHeight;
				int num5 = ((value4 > 0) ? value4 : minimumSize.Height);
				num += 5u;
				linkLabelHotKey2.Visible = true;
				linkLabelHotKey2.Location = new Point((int)num, num5 / 2 - linkLabelHotKey2.Height / 2);
				num = (uint)linkLabelHotKey2.Width + num;
			}
			else
			{
				linkLabelHotKey2.Visible = false;
			}
			// num7 is the width reserved at the right edge: link width + 5 and glyph width + 5 for
			// each of the two that is shown.
			uint num6 = ((!(bool)linkLabelHotKey3.Tag) ? 0u : ((uint)(linkLabelHotKey3.Width + 5)));
			uint num7 = num6 + (uint)(((bool)pictureBox3.Tag) ? (pictureBox3.Width + 5) : 0);
			// The minimum width fits the left run, the reserved right block and a 5-pixel margin.
			minimumSize.Width = (int)(num + num7) + 5;
			// Example: Width 300, link 50 wide, glyph shown gives num7 = 55 + 21 = 76 and num8 =
			// 219; the glyph goes at 224 and the link at 245, ending at 295 with 5 pixels to
			// spare.
			uint num8 = (uint)Width - num7 - 5u;
			if ((bool)pictureBox3.Tag)
			{
				int value5 = preferredHeight;
				int num9 = ((value5 > 0) ? value5 : minimumSize.Height);
				num8 += 5u;
				pictureBox3.Visible = true;
				pictureBox3.Location = new Point((int)num8, num9 / 2 - 8);
				num8 = (uint)pictureBox3.Width + num8;
			}
			else
			{
				pictureBox3.Visible = false;
			}
			if ((bool)linkLabelHotKey3.Tag)
			{
				int value6 = preferredHeight;
				int num10 = ((value6 > 0) ? value6 : minimumSize.Height);
				linkLabelHotKey3.Visible = true;
				linkLabelHotKey3.Location = new Point((int)(num8 + 5u), num10 / 2 - linkLabelHotKey3.Height / 2);
			}
			else
			{
				linkLabelHotKey3.Visible = false;
			}
			// Setting MinimumSize or Height can resize the control, which re-enters this method
			// through OnResize.
			MinimumSize = minimumSize;
			// Automatic mode shrinks the header to the minimum height; with a preferred height it
			// only grows to it and leaves a taller header as is.
			if (preferredHeight == 0)
			{
				if (Height > minimumSize.Height)
				{
					Height = minimumSize.Height;
				}
			}
			else
			{
				int value7 = preferredHeight;
				if (Height <= value7)
				{
					Height = value7;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Shared by the gradient panel and the three glyphs: the help glyph raises HelpClicked,
		/// and any other sender toggles the collapsed state.
		/// </summary>
		protected void ChildControl_Click(object sender, EventArgs e)
		{
			if (sender == GetControl("picHelpGlyph"))
			{
				this.HelpClicked?.Invoke(this);
			}
			else
			{
				HandleCollapse();
			}
		}

		/// <summary>
		/// The same split for the three links: the help link raises HelpClicked, and the captions
		/// toggle.
		/// </summary>
		protected void HotkeyLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (sender == GetControl("lblHelp"))
			{
				this.HelpClicked?.Invoke(this);
			}
			else
			{
				HandleCollapse();
			}
		}

		/// <summary>
		/// Reapplies the system caption and menu fonts and the control-text colour on each paint,
		/// so changed system settings reach the labels; a font change resizes the auto-sized labels
		/// and so needs a relayout, a colour change does not.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			bool flag = false;
			LinkLabelHotKey linkLabelHotKey = (LinkLabelHotKey)GetControl("lblBoldCaption");
			LinkLabelHotKey linkLabelHotKey2 = (LinkLabelHotKey)GetControl("lblNormalCaption");
			LinkLabelHotKey linkLabelHotKey3 = (LinkLabelHotKey)GetControl("lblHelp");
			if (!linkLabelHotKey.Font.Equals(SystemFonts.CaptionFont))
			{
				linkLabelHotKey.Font = SystemFonts.CaptionFont;
				flag = true;
			}
			if (linkLabelHotKey.LinkColor != SystemColors.ControlText)
			{
				linkLabelHotKey.LinkColor = SystemColors.ControlText;
			}
			if (!linkLabelHotKey2.Font.Equals(SystemFonts.MenuFont))
			{
				linkLabelHotKey2.Font = SystemFonts.MenuFont;
				flag = true;
			}
			if (linkLabelHotKey2.LinkColor != SystemColors.ControlText)
			{
				linkLabelHotKey2.LinkColor = SystemColors.ControlText;
			}
			// A replaced help font always relayouts; otherwise the relayout runs only if a caption
			// font was replaced above.
			if (linkLabelHotKey3.Font.Equals(SystemFonts.MenuFont))
			{
				if (flag)
				{
					UpdatePanelHeader();
				}
			}
			else
			{
				linkLabelHotKey3.Font = SystemFonts.MenuFont;
				UpdatePanelHeader();
			}
		}
	}
}
