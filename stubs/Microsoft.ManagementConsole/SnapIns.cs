// Stand-in for MMC 3.0 (Microsoft.ManagementConsole): the snap-in base classes. The console runs
// every snap-in instance on its own thread; Invoke marshals calls to it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	public sealed class SnapInImageList
	{
		readonly List<Image> images = new List<Image>();
		Color transparentColor = Color.Empty;

		public int Count { get { lock (images) return images.Count; } }
		public Color TransparentColor { get { return transparentColor; } set { transparentColor = value; } }

		public int Add(Icon icon) { return Add(icon.ToBitmap()); }

		public int Add(Image image, Color transparentColor)
		{
			var bitmap = new Bitmap(image);
			bitmap.MakeTransparent(transparentColor);
			return Add(bitmap);
		}

		/// <summary>Splits a horizontal strip into square images of the strip's height.</summary>
		public int AddStrip(Image strip)
		{
			int first = Count, size = strip.Height;
			for (int x = 0; x + size <= strip.Width; x += size)
				Add(new Bitmap(strip).Clone(new Rectangle(x, 0, size, size), System.Drawing.Imaging.PixelFormat.Format32bppArgb));
			return first;
		}

		int Add(Image image)
		{
			lock (images) { images.Add(image); return images.Count - 1; }
		}

		internal Image Get(int index)
		{
			lock (images)
			{
				if (index < 0 || index >= images.Count)
					return null;
				var image = images[index];
				if (transparentColor != Color.Empty && image is Bitmap)
				{
					var copy = new Bitmap(image);
					copy.MakeTransparent(transparentColor);
					return copy;
				}
				return image;
			}
		}
	}

	public abstract class SnapInBase : ISynchronizeInvoke
	{
		bool modified;

		protected SnapInBase()
		{
			SmallImages = new SnapInImageList();
			LargeImages = new SnapInImageList();
		}

		public SnapInImageList SmallImages { get; private set; }
		public SnapInImageList LargeImages { get; private set; }
		public bool IsModified { get { return modified; } set { modified = value; Changes.Raise(); } }

		/// <summary>The snap-in's thread, set by the console.</summary>
		internal ISynchronizeInvoke Thread;

		public bool InvokeRequired { get { return Thread != null && Thread.InvokeRequired; } }

		public IAsyncResult BeginInvoke(Delegate method, object[] args) { return Thread.BeginInvoke(method, args); }

		public object EndInvoke(IAsyncResult result) { return Thread.EndInvoke(result); }

		/// <summary>Runs the delegate on the snap-in's thread; out parameters come back in args.</summary>
		public object Invoke(Delegate method, object[] args)
		{
			if (!InvokeRequired)
				return method.DynamicInvoke(args);
			object result = null;
			Thread.Invoke((MethodInvoker)delegate { result = method.DynamicInvoke(args); }, null);
			return result;
		}

		protected virtual void OnInitialize() { }
		protected virtual void OnShutdown(AsyncStatus status) { }

		internal void Initialize() { OnInitialize(); }
		internal void Shutdown(AsyncStatus status) { OnShutdown(status); }
	}

	public abstract class NamespaceSnapInBase : SnapInBase
	{
		public Advanced.Console Console { get; internal set; }

		protected virtual void OnLoadCustomData(AsyncStatus status, byte[] persistenceData) { }
		protected virtual byte[] OnSaveCustomData(SyncStatus status) { return null; }

		internal void LoadCustomData(byte[] data) { OnLoadCustomData(new AsyncStatus(), data); }
		internal byte[] SaveCustomData() { return OnSaveCustomData(new SyncStatus()); }
	}

	public abstract class SnapIn : NamespaceSnapInBase
	{
		ScopeNode rootNode;

		public ScopeNode RootNode
		{
			get { return rootNode; }
			set { rootNode = value; ScopeNodeCollection.SetSnapIn(value, this); Changes.Raise(); }
		}

		protected virtual bool OnShowInitializationWizard() { return true; }

		internal bool ShowInitializationWizard() { return OnShowInitializationWizard(); }
	}

	[RunInstaller(false)]
	public class SnapInInstaller : Installer
	{
		/// <summary>
		/// Mono's Installer.Install and Uninstall run none of the OnBefore/OnAfter methods; they run
		/// here around them, as on .NET.
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			OnBeforeInstall(stateSaver);
			base.Install(stateSaver);
			OnAfterInstall(stateSaver);
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			OnBeforeUninstall(savedState);
			base.Uninstall(savedState);
			OnAfterUninstall(savedState);
		}

		/// <summary>
		/// Removes the registration (FX:{guid}) of each snap-in of the installer's assembly, as MMC's
		/// does. Here, not in Uninstall: Mono's installutil /u runs OnBeforeUninstall, Install and
		/// OnAfterUninstall.
		/// </summary>
		protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
		{
			base.OnAfterUninstall(savedState);
			foreach (var type in GetType().Assembly.GetTypes())
				foreach (SnapInSettingsAttribute settings in type.GetCustomAttributes(typeof(SnapInSettingsAttribute), false))
					Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MMC\SnapIns\FX:{" + settings.Guid + "}", false);
		}
	}
}

namespace Microsoft.ManagementConsole.Advanced
{
	public abstract class NamespaceExtension : NamespaceSnapInBase
	{
		protected NamespaceExtension() { PrimaryNode = new PrimaryScopeNode(this); }

		public PrimaryScopeNode PrimaryNode { get; private set; }
	}

	/// <summary>The node of the primary snap-in that an extension is attached to.</summary>
	public sealed class PrimaryScopeNode
	{
		internal PrimaryScopeNode(NamespaceExtension extension)
		{
			Extension = extension;
			Children = new ScopeNodeCollection(this);
			SharedData = new SharedData();
		}

		internal NamespaceExtension Extension;
		internal ScopeNode Target { get { return SharedData.Source; } set { SharedData.Source = value; } }

		public ScopeNodeCollection Children { get; private set; }
		public SharedData SharedData { get; private set; }
		public Guid NodeType { get { return Target != null ? Target.NodeType : Guid.Empty; } }
	}

	public sealed class MessageBoxParameters
	{
		public string Caption { get; set; }
		public string Text { get; set; }
		public MessageBoxButtons Buttons { get; set; }
		public MessageBoxIcon Icon { get; set; }
	}

	/// <summary>The console as seen by a snap-in: modal dialogs shown on the snap-in's thread.</summary>
	public sealed class Console
	{
		internal Console() { }

		public DialogResult ShowDialog(Form form) { return form.ShowDialog(); }

		public DialogResult ShowDialog(MessageBoxParameters parameters)
		{
			return MessageBox.Show(parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
		}
	}
}
