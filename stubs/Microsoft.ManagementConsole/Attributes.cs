// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): the attributes that describe a snap-in.
using System;

namespace Microsoft.ManagementConsole
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInSettingsAttribute : Attribute
	{
		public SnapInSettingsAttribute(string guid) { Guid = new Guid(guid); }
		public Guid Guid { get; private set; }
		public string DisplayName { get; set; }
		public string Vendor { get; set; }
		public string ConfigurationFile { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInAboutAttribute : Attribute
	{
		public SnapInAboutAttribute(string resourceModule) { ResourceModule = resourceModule; }
		public string ResourceModule { get; private set; }
		public bool ApplicationBaseRelative { get; set; }
		public int IconId { get; set; }
		public int LargeFolderBitmapId { get; set; }
		public int SmallFolderBitmapId { get; set; }
		public int SmallFolderSelectedBitmapId { get; set; }
		public uint FolderBitmapsColorMask { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInHelpTopicAttribute : Attribute
	{
		public SnapInHelpTopicAttribute(string helpTopic) { HelpTopic = helpTopic; }
		public string HelpTopic { get; private set; }
		public bool ApplicationBaseRelative { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInLinkedHelpTopicAttribute : Attribute
	{
		public SnapInLinkedHelpTopicAttribute(string helpTopic) { HelpTopic = helpTopic; }
		public string HelpTopic { get; private set; }
		public bool ApplicationBaseRelative { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class PublishesNodeTypeAttribute : Attribute
	{
		public PublishesNodeTypeAttribute(string guid) { Guid = new Guid(guid); }
		public Guid Guid { get; private set; }
		public string Description { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NodeTypeAttribute : Attribute
	{
		public NodeTypeAttribute(string guid) { Guid = new Guid(guid); }
		public Guid Guid { get; private set; }
		public string Description { get; set; }
	}
}

namespace Microsoft.ManagementConsole.Advanced
{
	/// <summary>The snap-in extends every node of this type; MMC attaches one instance per node.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ExtendsNodeTypeAttribute : Attribute
	{
		public ExtendsNodeTypeAttribute(string guid) { Guid = new Guid(guid); }
		public Guid Guid { get; private set; }
	}
}
