// Stand-in for MMC: the console window. Left the scope tree, in the middle the selected node's view,
// right the actions pane (node, view and selection actions and the standard verbs), a status bar,
// and File > Save / Exit. It never waits for a snap-in's thread: calls into snap-ins are queued.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Internal
{
	public sealed class ConsoleWindow : Form
	{
		readonly ConsoleEngine engine;
		readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		readonly Panel resultPane = new Panel { Dock = DockStyle.Fill };
		readonly FlowLayoutPanel actionsPane = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
		readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
		readonly ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
		readonly Dictionary<Tuple<NamespaceSnapInBase, int>, int> imageIndexes = new Dictionary<Tuple<NamespaceSnapInBase, int>, int>();
		bool redrawPending, closeAllowed;

		internal ConsoleWindow(ConsoleEngine engine)
		{
			this.engine = engine;
			Text = "Console Root - DalroTo console";
			ClientSize = new Size(1230, 700);
			images.Images.Add(new Bitmap(16, 16));
			tree.ImageList = images;
			tree.AfterSelect += (s, e) => Queue(() => engine.Select((ScopeNode)e.Node.Tag));

			var menu = new MenuStrip();
			var file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Save", null, (s, e) => Queue(engine.Save));
			file.DropDownItems.Add("E&xit", null, (s, e) => Close());
			menu.Items.Add(file);
			var view = new ToolStripMenuItem("&View");
			view.DropDownOpening += (s, e) =>
			{
				view.DropDownItems.Clear();
				var node = engine.SelectedNode;
				for (int i = 0; node != null && i < node.ViewDescriptions.Count; i++)
				{
					int index = i;
					view.DropDownItems.Add(node.ViewDescriptions[i].DisplayName ?? string.Empty, null, (o, a) => Queue(() => engine.SelectView(index)));
				}
			};
			menu.Items.Add(view);

			var right = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2 };
			right.Panel1.Controls.Add(resultPane);
			right.Panel2.Controls.Add(actionsPane);
			var main = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
			main.Panel1.Controls.Add(tree);
			main.Panel2.Controls.Add(right);
			// Mono sizes a status strip to its items, and an empty label is a few pixels high.
			var statusBar = new StatusStrip { AutoSize = false, Height = 24 };
			statusBar.Items.Add(status);

			Controls.Add(main);
			Controls.Add(menu);
			Controls.Add(statusBar);
			MainMenuStrip = menu;
			// The result pane is 800 pixels wide, as wide as the widest view (the fail-over view of 003).
			Load += (s, e) => { main.SplitterDistance = 230; right.SplitterDistance = right.Width - 180; };
		}

		/// <summary>Runs a call into the engine off the window's thread; a failure shows in the status bar.</summary>
		void Queue(System.Action action)
		{
			Task.Run(() =>
			{
				try { action(); }
				catch (Exception e) { SnapInThread.Report(e.InnerException ?? e); }
			});
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (!closeAllowed)
			{
				e.Cancel = true;
				Queue(engine.Close);
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Mono's modal dialogs (sheets, message boxes) disable and enable every open form from their
		/// own thread; the window's controls follow the change on the window's thread.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke((MethodInvoker)(() => base.OnEnabledChanged(e)));
			else
				base.OnEnabledChanged(e);
		}

		internal void CloseWindow()
		{
			closeAllowed = true;
			Close();
		}

		internal void ShowStatus(string text)
		{
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker)(() => status.Text = text ?? string.Empty));
		}

		internal void ShowView(Control host)
		{
			BeginInvoke((MethodInvoker)(() => ShowViewNow(host)));
		}

		internal void ShowViewNow(Control host)
		{
			resultPane.Controls.Clear();
			if (host != null)
				resultPane.Controls.Add(host);
		}

		/// <summary>Redraws the tree and the actions pane from the engine's model, once per burst of changes.</summary>
		internal void Redraw()
		{
			if (redrawPending || !IsHandleCreated)
				return;
			redrawPending = true;
			BeginInvoke((MethodInvoker)(() =>
			{
				redrawPending = false;
				var selected = tree.SelectedNode?.Tag as ScopeNode;
				tree.BeginUpdate();
				SyncNodes(tree.Nodes, new[] { engine.Root });
				tree.EndUpdate();
				// A removed node's item gives the selection to the node the engine selected instead.
				if (selected != null && Find(tree.Nodes, selected) == null)
					tree.SelectedNode = Find(tree.Nodes, engine.SelectedNode);
				RedrawActions();
				engine.ShowDescription();
			}));
		}

		void SyncNodes(TreeNodeCollection items, ScopeNode[] nodes)
		{
			for (int i = items.Count - 1; i >= 0; i--)
				if (!nodes.Contains(items[i].Tag))
					items.RemoveAt(i);
			foreach (var node in nodes)
			{
				var item = items.Cast<TreeNode>().FirstOrDefault(t => t.Tag == node);
				if (item == null)
				{
					item = items.Add(node.DisplayName ?? string.Empty);
					item.Tag = node;
					if (node.Parent == null || node.Parent.Parent == null)
						item.Expand();
				}
				if (item.Text != (node.DisplayName ?? string.Empty))
					item.Text = node.DisplayName ?? string.Empty;
				item.ImageIndex = ImageIndex(node.SnapIn, node.ImageIndex);
				item.SelectedImageIndex = ImageIndex(node.SnapIn, node.SelectedImageIndex != 0 ? node.SelectedImageIndex : node.ImageIndex);
				SyncNodes(item.Nodes, engine.Children(node));
			}
		}

		static TreeNode Find(TreeNodeCollection items, ScopeNode node)
		{
			foreach (TreeNode item in items)
			{
				var found = item.Tag == node ? item : Find(item.Nodes, node);
				if (found != null)
					return found;
			}
			return null;
		}

		int ImageIndex(NamespaceSnapInBase snapIn, int index)
		{
			if (snapIn == null)
				return 0;
			var key = Tuple.Create(snapIn, index);
			int result;
			if (!imageIndexes.TryGetValue(key, out result))
			{
				var image = snapIn.SmallImages.Get(index);
				if (image == null)
					return 0;
				images.Images.Add(image);
				result = imageIndexes[key] = images.Images.Count - 1;
			}
			return result;
		}

		void RedrawActions()
		{
			actionsPane.SuspendLayout();
			actionsPane.Controls.Clear();
			var node = engine.SelectedNode;
			if (node != null)
			{
				AddHeader(node.DisplayName);
				AddActions(engine.NodeActions);
				AddVerbs(engine.NodeVerbs, false);
				AddActions(engine.ViewActions);
				var selection = engine.SelectionActions;
				var verbs = engine.SelectionVerbs;
				if (selection.Length > 0 || verbs != StandardVerbs.None)
				{
					AddHeader("Selected items");
					AddActions(selection);
					AddVerbs(verbs, true);
				}
			}
			actionsPane.ResumeLayout();
		}

		void AddHeader(string text)
		{
			actionsPane.Controls.Add(new Label { Text = text ?? string.Empty, Font = new Font(Font, FontStyle.Bold), AutoSize = true, Margin = new Padding(3, 8, 3, 3) });
		}

		void AddActions(ActionsPaneItem[] items)
		{
			foreach (var item in items)
			{
				var action = item as Action;
				if (action == null)
				{
					actionsPane.Controls.Add(new Label { Height = 2, Width = 160, BorderStyle = BorderStyle.Fixed3D });
					continue;
				}
				AddLink(action.DisplayName, action.Description, action.Enabled, () => engine.Trigger(action));
			}
		}

		void AddVerbs(StandardVerbs verbs, bool onSelection)
		{
			foreach (var verb in new[] { StandardVerbs.Refresh, StandardVerbs.Delete, StandardVerbs.Properties })
				if ((verbs & verb) != 0)
					AddLink(verb.ToString(), null, true, () => engine.Verb(verb, onSelection));
		}

		void AddLink(string text, string tip, bool enabled, System.Action run)
		{
			var link = new LinkLabel { Text = text ?? string.Empty, AutoSize = true, Enabled = enabled, Margin = new Padding(12, 3, 3, 3) };
			link.LinkClicked += (s, e) => Queue(run);
			if (!string.IsNullOrEmpty(tip))
				new ToolTip().SetToolTip(link, tip);
			actionsPane.Controls.Add(link);
		}
	}
}
