// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): the views of the result pane. A view lives on
// its snap-in's thread; the console shows its control in the result pane.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	public abstract class ViewDescription
	{
		public string DisplayName { get; set; }
		public Type ViewType { get; set; }
	}

	public sealed class FormViewDescription : ViewDescription
	{
		public FormViewDescription() { ViewType = typeof(FormView); }
		public FormViewDescription(Type controlType) : this() { ControlType = controlType; }
		public Type ControlType { get; set; }
	}

	[Flags]
	public enum MmcListViewOptions { None = 0, ExcludeScopeNodes = 1, SingleSelect = 2 }

	public enum MmcListViewMode { LargeIcon = 0, SmallIcon = 1, List = 2, Report = 3 }

	public sealed class MmcListViewDescription : ViewDescription
	{
		public MmcListViewDescription() { ViewType = typeof(MmcListView); }
		public MmcListViewOptions Options { get; set; }
	}

	public sealed class ViewDescriptionCollection : IEnumerable
	{
		readonly List<ViewDescription> items = new List<ViewDescription>();
		public int Count { get { return items.Count; } }
		public int DefaultIndex { get; set; }
		internal ViewDescription this[int index] { get { return items[index]; } }
		public int Add(ViewDescription description) { items.Add(description); return items.Count - 1; }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>What is selected in the result pane, with the actions and verbs that apply to it.</summary>
	public sealed class SelectionData
	{
		StandardVerbs verbs;
		readonly View view;

		internal SelectionData(View view) { this.view = view; ActionsPaneItems = new ActionsPaneItemCollection(); }

		public object SelectionObject { get; private set; }
		internal bool HasSelection { get; private set; }
		public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
		public StandardVerbs EnabledStandardVerbs { get { return verbs; } set { verbs = value; Changes.Raise(); } }

		/// <summary>
		/// Only the selection object is kept in this stub; the multiSelection, nodeTypes and
		/// sharedData arguments are ignored, whereas MMC keeps them with the selection.
		/// </summary>
		public void Update(object selectionObject, bool multiSelection, Guid[] nodeTypes, WritableSharedData sharedData)
		{
			SelectionObject = selectionObject;
			HasSelection = true;
			Changes.Raise();
		}

		public void Clear()
		{
			SelectionObject = null;
			HasSelection = false;
			Changes.Raise();
		}

		public bool ShowPropertySheet(string title)
		{
			var sheet = new PropertySheet(title, SelectionObject);
			view.AddPropertyPages(sheet.Pages);
			sheet.Show();
			return true;
		}
	}

	public abstract class View
	{
		string description;

		protected View()
		{
			SelectionData = new SelectionData(this);
			ActionsPaneItems = new ActionsPaneItemCollection();
		}

		public ScopeNode ScopeNode { get; internal set; }
		public NamespaceSnapInBase SnapIn { get; internal set; }
		public SelectionData SelectionData { get; private set; }
		public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
		public string DescriptionBarText { get { return description; } set { description = value; Changes.Raise(); } }

		protected virtual void OnInitialize(AsyncStatus status) { }
		protected virtual void OnShow() { }
		protected virtual void OnHide() { }
		protected virtual void OnShutdown(SyncStatus status) { }
		protected virtual void OnAction(Action action, AsyncStatus status) { }
		protected virtual void OnSelectionAction(Action action, AsyncStatus status) { }
		protected virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }
		protected virtual void OnDelete(SyncStatus status) { }
		protected virtual void OnRefresh(AsyncStatus status) { }
		protected virtual byte[] OnGetSharedData(object selectionObject, WritableSharedDataItem item, SyncStatus status) { return null; }
		protected virtual byte[] OnSaveCustomData(SyncStatus status) { return null; }
		protected virtual void OnLoadCustomData(AsyncStatus status, byte[] persistenceData) { }

		/// <summary>The control the console shows for this view.</summary>
		internal abstract Control ViewControl { get; }

		internal void Initialize(AsyncStatus status) { OnInitialize(status); }
		internal void Show() { OnShow(); }
		internal void Hide() { OnHide(); }
		internal void Shutdown(SyncStatus status) { OnShutdown(status); }
		internal void RunAction(Action action, AsyncStatus status) { OnAction(action, status); }
		internal void RunSelectionAction(Action action, AsyncStatus status) { OnSelectionAction(action, status); }
		internal void AddPropertyPages(PropertyPageCollection pages) { OnAddPropertyPages(pages); }
		internal void Delete(SyncStatus status) { OnDelete(status); }
		internal void Refresh(AsyncStatus status) { OnRefresh(status); }
	}

	public interface IFormViewControl
	{
		void Initialize(FormView view);
	}

	public class FormView : View
	{
		public FormView() { }

		public Control Control { get; internal set; }

		internal override Control ViewControl { get { return Control; } }
	}

	public sealed class MmcListViewColumn
	{
		string title;
		int width = 100;
		internal MmcListView Owner;

		public MmcListViewColumn() { }
		public MmcListViewColumn(string title, int width) { this.title = title; this.width = width; }

		public string Title { get { return title; } set { title = value; Owner?.ResultsChanged(); } }
		internal int Width { get { return width; } }
		public void SetWidth(int width) { this.width = width; Owner?.ResultsChanged(); }
	}

	public sealed class MmcListViewColumnCollection : IEnumerable
	{
		readonly List<MmcListViewColumn> columns = new List<MmcListViewColumn>();
		readonly MmcListView owner;

		internal MmcListViewColumnCollection(MmcListView owner) { this.owner = owner; }

		public int Count { get { return columns.Count; } }
		public MmcListViewColumn this[int index] { get { return columns[index]; } }

		public int Add(MmcListViewColumn column)
		{
			column.Owner = owner;
			columns.Add(column);
			owner.ResultsChanged();
			return columns.Count - 1;
		}

		public IEnumerator GetEnumerator() { return columns.GetEnumerator(); }
	}

	/// <summary>A list of result nodes, shown by the console as a report list view.</summary>
	public class MmcListView : View
	{
		ListView list;
		bool renderPending, rendering;

		public MmcListView()
		{
			Columns = new MmcListViewColumnCollection(this);
			Columns.Add(new MmcListViewColumn(string.Empty, 200));
			ResultNodes = new ResultNodeCollection(this);
			SelectedNodes = new NodeSubsetCollection();
		}

		public MmcListViewColumnCollection Columns { get; private set; }
		public ResultNodeCollection ResultNodes { get; private set; }
		public NodeSubsetCollection SelectedNodes { get; private set; }
		public MmcListViewMode Mode { get; set; }

		int sortColumn = -1;
		bool sortDescending;

		public void Sort(int columnIndex, bool descending)
		{
			sortColumn = columnIndex;
			sortDescending = descending;
			ResultsChanged();
			OnSortCompleted(columnIndex, descending);
		}

		protected virtual void OnSelectionChanged(SyncStatus status) { }
		protected virtual void OnSortCompleted(int columnIndex, bool descending) { }

		internal override Control ViewControl
		{
			get
			{
				if (list == null)
				{
					list = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
					list.SelectedIndexChanged += (s, e) => { if (!rendering) SelectionChanged(list.SelectedItems.Cast<ListViewItem>().Select(i => (Node)i.Tag)); };
					list.ColumnClick += (s, e) => Sort(e.Column, e.Column == sortColumn && !sortDescending);
					Render();
				}
				return list;
			}
		}

		/// <summary>The console's selection in the list: fills SelectedNodes and tells the view.</summary>
		internal void SelectionChanged(IEnumerable<Node> nodes)
		{
			SelectedNodes.Set(nodes);
			OnSelectionChanged(new SyncStatus());
			Changes.Raise();
		}

		internal ResultNode[] SortedNodes()
		{
			var nodes = ResultNodes.ToArray();
			if (sortColumn < 0)
				return nodes;
			Func<ResultNode, string> key = n => sortColumn == 0 ? n.DisplayName : (sortColumn - 1 < n.SubItemDisplayNames.Count ? n.SubItemDisplayNames[sortColumn - 1] : null);
			var sorted = nodes.OrderBy(n => key(n) ?? string.Empty, StringComparer.CurrentCultureIgnoreCase);
			return (sortDescending ? sorted.Reverse() : sorted).ToArray();
		}

		/// <summary>Redraws the list on its thread once the current changes are done.</summary>
		internal void ResultsChanged()
		{
			if (list == null || renderPending || !list.IsHandleCreated)
				return;
			renderPending = true;
			list.BeginInvoke((MethodInvoker)Render);
		}

		void Render()
		{
			renderPending = false;
			rendering = true;
			var images = new ImageList();
			for (int i = 0; SnapIn != null && i < SnapIn.SmallImages.Count; i++)
				images.Images.Add(SnapIn.SmallImages.Get(i));
			list.BeginUpdate();
			list.SmallImageList = images;
			list.Columns.Clear();
			foreach (MmcListViewColumn column in Columns)
				list.Columns.Add(column.Title, column.Width);
			list.Items.Clear();
			foreach (var node in SortedNodes())
			{
				var item = new ListViewItem(node.DisplayName ?? string.Empty, node.ImageIndex) { Tag = node };
				foreach (string text in node.SubItemDisplayNames)
					item.SubItems.Add(text ?? string.Empty);
				item.Selected = Array.IndexOf(SelectedNodes.Cast<Node>().ToArray(), node) >= 0;
				list.Items.Add(item);
			}
			list.EndUpdate();
			rendering = false;
		}
	}
}
