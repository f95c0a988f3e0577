// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): scope nodes (the tree) and result nodes (list rows).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ManagementConsole
{
	public abstract class Node
	{
		string displayName;
		int imageIndex;
		object tag;

		public string DisplayName { get { return displayName; } set { displayName = value; Changes.Raise(); } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Changes.Raise(); } }
		public object Tag { get { return tag; } set { tag = value; } }
		public NamespaceSnapInBase SnapIn { get; internal set; }
	}

	public class ScopeNode : Node
	{
		int selectedImageIndex;
		StandardVerbs verbs;
		PropertySheet openSheet;

		public ScopeNode() : this(false) { }

		/// <summary>
		/// The hideExpandIcon argument is ignored in this stub, so the node is built the same
		/// either way, unlike MMC, where true hides the node's expand icon.
		/// </summary>
		public ScopeNode(bool hideExpandIcon)
		{
			ViewDescriptions = new ViewDescriptionCollection();
			ActionsPaneItems = new ActionsPaneItemCollection();
			SharedData = new WritableSharedData();
			Children = new ScopeNodeCollection(this);
			var attribute = (NodeTypeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NodeTypeAttribute));
			NodeType = attribute != null ? attribute.Guid : Guid.Empty;
		}

		public int SelectedImageIndex { get { return selectedImageIndex; } set { selectedImageIndex = value; Changes.Raise(); } }
		public ViewDescriptionCollection ViewDescriptions { get; private set; }
		public StandardVerbs EnabledStandardVerbs { get { return verbs; } set { verbs = value; Changes.Raise(); } }
		public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
		public WritableSharedData SharedData { get; private set; }

		/// <summary>The node's own children (the console root and the computer node use them).</summary>
		internal ScopeNodeCollection Children { get; private set; }
		internal Guid NodeType;
		internal ScopeNode Parent;

		/// <summary>Shows the node's property pages in a modal sheet; false when its sheet is already open.</summary>
		public bool ShowPropertySheet(string title)
		{
			if (openSheet != null)
				return false;
			openSheet = new PropertySheet(title, null);
			try
			{
				OnAddPropertyPages(openSheet.Pages);
				openSheet.Show();
			}
			finally
			{
				openSheet = null;
			}
			return true;
		}

		protected virtual void OnRefresh(AsyncStatus status) { }
		protected virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }
		protected virtual byte[] OnGetSharedData(WritableSharedDataItem item, SyncStatus status) { return null; }

		internal void Refresh(AsyncStatus status) { OnRefresh(status); }
		internal byte[] GetSharedDataFor(WritableSharedDataItem item) { return OnGetSharedData(item, new SyncStatus()); }
	}

	public sealed class ScopeNodeCollection : IEnumerable
	{
		readonly List<ScopeNode> nodes = new List<ScopeNode>();
		readonly ScopeNode ownerNode;
		readonly Advanced.PrimaryScopeNode ownerPrimary;

		internal ScopeNodeCollection(ScopeNode owner) { ownerNode = owner; }
		internal ScopeNodeCollection(Advanced.PrimaryScopeNode owner) { ownerPrimary = owner; }

		internal NamespaceSnapInBase OwnerSnapIn { get { return ownerPrimary != null ? ownerPrimary.Extension : ownerNode.SnapIn; } }

		public int Count { get { lock (nodes) return nodes.Count; } }
		public ScopeNode this[int index] { get { lock (nodes) return nodes[index]; } }

		public void Add(ScopeNode node)
		{
			node.Parent = ownerNode ?? ownerPrimary.Target;
			SetSnapIn(node, OwnerSnapIn);
			lock (nodes) nodes.Add(node);
			Changes.Raise();
		}

		public void Remove(ScopeNode node)
		{
			lock (nodes) nodes.Remove(node);
			Changes.Raise();
		}

		public IEnumerator GetEnumerator() { return ToArray().GetEnumerator(); }
		internal ScopeNode[] ToArray() { lock (nodes) return nodes.ToArray(); }

		internal static void SetSnapIn(ScopeNode node, NamespaceSnapInBase snapIn)
		{
			if (snapIn == null)
				return;
			node.SnapIn = snapIn;
			foreach (var child in node.Children.ToArray())
				SetSnapIn(child, snapIn);
		}
	}

	public class ResultNode : Node
	{
		public ResultNode() { SubItemDisplayNames = new SubItemDisplayNameCollection(); }
		public SubItemDisplayNameCollection SubItemDisplayNames { get; private set; }
	}

	public sealed class SubItemDisplayNameCollection : IEnumerable
	{
		readonly List<string> names = new List<string>();
		public int Count { get { return names.Count; } }
		public string this[int index] { get { return names[index]; } set { names[index] = value; Changes.Raise(); } }
		public int Add(string name) { names.Add(name); Changes.Raise(); return names.Count - 1; }
		public void Clear() { names.Clear(); Changes.Raise(); }
		public IEnumerator GetEnumerator() { return names.ToArray().GetEnumerator(); }
	}

	public sealed class ResultNodeCollection : IEnumerable
	{
		readonly List<ResultNode> nodes = new List<ResultNode>();
		readonly MmcListView owner;

		internal ResultNodeCollection(MmcListView owner) { this.owner = owner; }

		public int Count { get { lock (nodes) return nodes.Count; } }
		public ResultNode this[int index] { get { lock (nodes) return nodes[index]; } }

		public void Add(ResultNode node) { lock (nodes) nodes.Add(node); Changed(); }
		public void AddRange(ResultNode[] range) { lock (nodes) nodes.AddRange(range); Changed(); }
		public void Remove(ResultNode node) { lock (nodes) nodes.Remove(node); Changed(); }
		public void Clear() { lock (nodes) nodes.Clear(); Changed(); }
		public ResultNode[] ToArray() { lock (nodes) return nodes.ToArray(); }
		public IEnumerator GetEnumerator() { return ToArray().GetEnumerator(); }

		void Changed() { owner.ResultsChanged(); }
	}

	public sealed class NodeSubsetCollection : IEnumerable
	{
		Node[] nodes = new Node[0];
		public int Count { get { return nodes.Length; } }
		public Node this[int index] { get { return nodes[index]; } }
		public IEnumerator GetEnumerator() { return nodes.GetEnumerator(); }
		internal void Set(IEnumerable<Node> selection) { nodes = selection.ToArray(); }
	}
}
