// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): property pages and the sheet that shows them
// (a modal dialog with OK, Cancel and Apply on the snap-in's thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	public class PropertyPage
	{
		bool dirty;

		public string Title { get; set; }
		public Control Control { get; set; }
		public PropertySheet ParentSheet { get; internal set; }

		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; ParentSheet?.UpdateButtons(); }
		}

		protected internal virtual void OnInitialize() { }
		protected internal virtual bool OnApply() { return true; }
		protected internal virtual bool OnOK() { return true; }
		protected internal virtual bool QueryCancel() { return true; }
		protected internal virtual void OnCancel() { }
		protected internal virtual void OnDestroy() { }
	}

	public sealed class PropertyPageCollection : IEnumerable
	{
		readonly List<PropertyPage> pages = new List<PropertyPage>();
		public int Count { get { return pages.Count; } }
		public void Add(PropertyPage page) { pages.Add(page); }
		public IEnumerator GetEnumerator() { return pages.GetEnumerator(); }
		internal PropertyPage[] ToArray() { return pages.ToArray(); }
	}

	public sealed class PropertySheet
	{
		readonly string title;
		internal readonly PropertyPageCollection Pages = new PropertyPageCollection();
		internal SheetForm Form;

		internal PropertySheet(string title, object selectionObject)
		{
			this.title = title;
			SelectionObject = selectionObject;
		}

		public object SelectionObject { get; private set; }

		public DialogResult ShowDialog(Form form) { return form.ShowDialog(Form); }

		/// <summary>Builds the pages and shows the sheet modally.</summary>
		internal void Show()
		{
			if (Pages.Count == 0)
				return;
			using (Form = new SheetForm(this, title))
			{
				foreach (var page in Pages.ToArray())
				{
					page.ParentSheet = this;
					var tab = new TabPage(page.Title ?? string.Empty);
					if (page.Control != null)
					{
						// The sheet is as large as its largest page (with room for the tabs and buttons).
						Form.ClientSize = new Size(Math.Max(Form.ClientSize.Width, page.Control.Width + 16), Math.Max(Form.ClientSize.Height, page.Control.Height + 70));
						page.Control.Dock = DockStyle.Fill;
						tab.Controls.Add(page.Control);
					}
					Form.Tabs.TabPages.Add(tab);
					page.OnInitialize();
				}
				UpdateButtons();
				Form.ShowDialog();
				foreach (var page in Pages.ToArray())
					page.OnDestroy();
			}
		}

		internal void UpdateButtons()
		{
			if (Form != null)
				Form.ApplyButton.Enabled = Pages.ToArray().Any(p => p.Dirty);
		}

		internal bool Apply()
		{
			foreach (var page in Pages.ToArray())
				if (!page.OnApply())
					return false;
			foreach (var page in Pages.ToArray())
				page.Dirty = false;
			return true;
		}

		internal bool OK()
		{
			foreach (var page in Pages.ToArray())
				if (!page.OnOK())
					return false;
			return true;
		}

		internal bool Cancel()
		{
			if (!Pages.ToArray().All(p => p.QueryCancel()))
				return false;
			foreach (var page in Pages.ToArray())
				page.OnCancel();
			return true;
		}
	}

	/// <summary>The sheet's window: the pages in tabs, and OK, Cancel and Apply.</summary>
	internal sealed class SheetForm : Form
	{
		internal readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
		internal readonly Button OkButton = new Button { Text = "OK" };
		internal readonly Button CancelButtonControl = new Button { Text = "Cancel" };
		internal readonly Button ApplyButton = new Button { Text = "Apply" };

		public SheetForm(PropertySheet sheet, string title)
		{
			Text = title;
			ClientSize = new Size(480, 520);
			StartPosition = FormStartPosition.CenterScreen;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { ApplyButton, CancelButtonControl, OkButton });
			Controls.Add(Tabs);
			Controls.Add(buttons);
			OkButton.Click += (s, e) => { if (sheet.OK()) { DialogResult = DialogResult.OK; Close(); } };
			CancelButtonControl.Click += (s, e) => { if (sheet.Cancel()) { DialogResult = DialogResult.Cancel; Close(); } };
			ApplyButton.Click += (s, e) => sheet.Apply();
		}
	}
}
