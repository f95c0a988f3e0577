// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): status, verbs and the actions pane.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
	[Flags]
	public enum StandardVerbs
	{
		None = 0, Cut = 1, Copy = 2, Paste = 4, Delete = 8, Properties = 16, Rename = 32, Refresh = 64, Print = 128
	}

	/// <summary>Progress of a call into the snap-in; the console shows the title in its status bar.</summary>
	public class Status
	{
		internal static event Action<string> TitleShown;
		string title;

		internal Status() { }

		public string Title
		{
			get { return title; }
			set { title = value; TitleShown?.Invoke(value); }
		}

		/// <summary>
		/// Complete only shows the status text in this stub and ignores succeeded; in MMC it also
		/// ends the operation.
		/// </summary>
		public void Complete(string statusText, bool succeeded)
		{
			TitleShown?.Invoke(statusText);
		}
	}

	public sealed class AsyncStatus : Status
	{
		/// <summary>
		/// EnableManualCompletion does nothing in this stub; in MMC it keeps the operation open
		/// until Complete is called, instead of ending it when the handler returns.
		/// </summary>
		public void EnableManualCompletion() { }
	}

	public sealed class SyncStatus : Status
	{
	}

	/// <summary>Raised on any change of the console's model, so that the window redraws.</summary>
	internal static class Changes
	{
		internal static event System.Action Changed;
		internal static void Raise() { Changed?.Invoke(); }
	}

	public abstract class ActionsPaneItem
	{
		object tag;
		public object Tag { get { return tag; } set { tag = value; Changes.Raise(); } }
	}

	public abstract class ActionsPaneExtendedItem : ActionsPaneItem
	{
		string displayName, description;
		int imageIndex = -1;
		bool enabled = true;
		public string DisplayName { get { return displayName; } set { displayName = value; Changes.Raise(); } }
		public string Description { get { return description; } set { description = value; Changes.Raise(); } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Changes.Raise(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; Changes.Raise(); } }
	}

	public abstract class ActionBase : ActionsPaneExtendedItem
	{
	}

	public sealed class ActionEventArgs : EventArgs
	{
		public ActionEventArgs(Action action, AsyncStatus status) { Action = action; Status = status; }
		public Action Action { get; private set; }
		public AsyncStatus Status { get; private set; }
	}

	public sealed class Action : ActionBase
	{
		public delegate void ActionEventHandler(object sender, ActionEventArgs e);

		public event ActionEventHandler Triggered;

		public Action() { }
		public Action(string displayName, string description) { DisplayName = displayName; Description = description; }
		public Action(string displayName, string description, int imageIndex) : this(displayName, description) { ImageIndex = imageIndex; }

		internal void RaiseTriggered(object sender, AsyncStatus status)
		{
			Triggered?.Invoke(sender, new ActionEventArgs(this, status));
		}
	}

	public sealed class ActionSeparator : ActionsPaneItem
	{
	}

	public sealed class ActionsPaneItemCollection : IEnumerable
	{
		readonly List<ActionsPaneItem> items = new List<ActionsPaneItem>();

		public int Count { get { lock (items) return items.Count; } }

		public ActionsPaneItem this[int index]
		{
			get { lock (items) return items[index]; }
			set { lock (items) items[index] = value; Changes.Raise(); }
		}

		public int Add(ActionsPaneItem item)
		{
			int index;
			lock (items) { items.Add(item); index = items.Count - 1; }
			Changes.Raise();
			return index;
		}

		public void Insert(int index, ActionsPaneItem item) { lock (items) items.Insert(index, item); Changes.Raise(); }
		public void Clear() { lock (items) items.Clear(); Changes.Raise(); }
		public IEnumerator GetEnumerator() { return ToArray().GetEnumerator(); }
		internal ActionsPaneItem[] ToArray() { lock (items) return items.ToArray(); }
	}
}
