// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): data that a node publishes to extensions
// (clipboard formats such as MMC_SNAPIN_MACHINE_NAME).
using System;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
	public abstract class SharedDataItemBase
	{
		internal SharedDataItemBase(string clipboardFormatId) { ClipboardFormatId = clipboardFormatId; }
		public string ClipboardFormatId { get; private set; }
		public abstract byte[] GetData();
	}

	/// <summary>An item an extension asks for; its data comes from the node the extension is attached to.</summary>
	public class SharedDataItem : SharedDataItemBase
	{
		internal SharedData Owner;
		public SharedDataItem(string clipboardFormatId) : base(clipboardFormatId) { }
		public override byte[] GetData() { return Owner?.Resolve(ClipboardFormatId); }
	}

	public class WritableSharedDataItem : SharedDataItemBase
	{
		byte[] data;
		public WritableSharedDataItem(string clipboardFormatId, bool requiresCallback) : base(clipboardFormatId) { RequiresCallback = requiresCallback; }
		public bool RequiresCallback { get; private set; }
		public void SetData(byte[] data) { this.data = data; }
		public override byte[] GetData() { return data; }
	}

	public sealed class SharedData
	{
		readonly Dictionary<string, SharedDataItem> items = new Dictionary<string, SharedDataItem>();
		internal ScopeNode Source;

		public void Add(SharedDataItem item) { lock (items) items[item.ClipboardFormatId] = item; item.Owner = this; }

		public SharedDataItem GetItem(string clipboardFormatId)
		{
			lock (items) { SharedDataItem item; return items.TryGetValue(clipboardFormatId, out item) ? item : null; }
		}

		internal byte[] Resolve(string clipboardFormatId)
		{
			var published = Source?.SharedData.GetItem(clipboardFormatId);
			if (published == null)
				return null;
			return published.RequiresCallback ? Source.GetSharedDataFor(published) : published.GetData();
		}
	}

	public sealed class WritableSharedData
	{
		readonly Dictionary<string, WritableSharedDataItem> items = new Dictionary<string, WritableSharedDataItem>();

		public void Add(WritableSharedDataItem item) { lock (items) items[item.ClipboardFormatId] = item; }

		public WritableSharedDataItem GetItem(string clipboardFormatId)
		{
			lock (items) { WritableSharedDataItem item; return items.TryGetValue(clipboardFormatId, out item) ? item : null; }
		}
	}
}
