// Stand-in for MMC: the console engine. It finds the snap-ins, runs each instance on its own thread,
// keeps the scope tree (console root, a computer node for this machine, the primary snap-ins' root
// nodes and the extensions' nodes), builds the views, dispatches actions and verbs, and keeps the
// primary snap-ins' custom data in a console file. The window (ConsoleWindow) and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole.Internal
{
	public sealed class ConsoleEngine : IDisposable
	{
		public static readonly Guid ComputerNodeType = new Guid("C9296E3E-F649-4d14-A1FA-E22A34D5865C");
		public const string MachineNameFormat = "MMC_SNAPIN_MACHINE_NAME";

		readonly string consoleFile;
		readonly List<Type> primaryTypes = new List<Type>();
		readonly Dictionary<Guid, List<Type>> extensionTypes = new Dictionary<Guid, List<Type>>();
		readonly List<NamespaceSnapInBase> snapIns = new List<NamespaceSnapInBase>();
		readonly Dictionary<NamespaceSnapInBase, SnapInThread> threads = new Dictionary<NamespaceSnapInBase, SnapInThread>();
		readonly Dictionary<ScopeNode, List<NamespaceExtension>> attached = new Dictionary<ScopeNode, List<NamespaceExtension>>();
		readonly Dictionary<Tuple<ScopeNode, int>, View> views = new Dictionary<Tuple<ScopeNode, int>, View>();
		readonly Dictionary<ScopeNode, int> chosenViews = new Dictionary<ScopeNode, int>();
		readonly Dictionary<View, Control> viewHosts = new Dictionary<View, Control>();
		readonly List<Exception> errors = new List<Exception>();
		readonly ManualResetEvent closed = new ManualResetEvent(false);
		readonly object treeLock = new object(), selectLock = new object();
		int syncPending;
		bool loaded, closing;

		public ScopeNode Root { get; private set; }
		public ScopeNode Computer { get; private set; }
		public string MachineName { get; private set; }
		public ScopeNode SelectedNode { get; private set; }
		public View SelectedView { get; private set; }
		public ConsoleWindow Window { get; private set; }
		public SnapInThread UiThread { get; private set; }

		/// <summary>Exceptions that snap-in code threw on the snap-in threads.</summary>
		public Exception[] Errors { get { lock (errors) return errors.ToArray(); } }

		/// <summary>The snap-in classes in the assemblies of a folder, as MMC finds registered snap-ins.</summary>
		public static List<Type> FindSnapIns(string folder)
		{
			var types = new List<Type>();
			foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
			{
				try
				{
					var assembly = Assembly.LoadFrom(file);
					if (!assembly.GetReferencedAssemblies().Any(r => r.Name == typeof(SnapInBase).Assembly.GetName().Name))
						continue;
					types.AddRange(assembly.GetTypes().Where(IsSnapIn));
				}
				catch (Exception e)
				{
					System.Console.Error.WriteLine("{0}: {1}", Path.GetFileName(file), e.Message);
				}
			}
			return types;
		}

		static bool IsSnapIn(Type type)
		{
			return !type.IsAbstract && Attribute.IsDefined(type, typeof(SnapInSettingsAttribute)) &&
				(typeof(SnapIn).IsAssignableFrom(type) || typeof(NamespaceExtension).IsAssignableFrom(type));
		}

		/// <summary>Loads the snap-ins into a new console; the window is shown unless told otherwise.</summary>
		public static ConsoleEngine Start(IEnumerable<Type> snapInTypes, string consoleFile, bool showWindow = true)
		{
			// Mono names every IPC channel "unix"; registering the client channel under the name .NET
			// gives it lets the snap-ins find it by that name.
			if (ChannelServices.GetChannel("ipc client") == null)
				ChannelServices.RegisterChannel(new IpcClientChannel(new Hashtable { { "name", "ipc client" } }, null), false);
			var engine = new ConsoleEngine(snapInTypes, consoleFile);
			engine.UiThread = new SnapInThread("console");
			if (showWindow)
				engine.UiThread.Run(() => { engine.Window = new ConsoleWindow(engine); engine.Window.Show(); });
			engine.Load();
			return engine;
		}

		ConsoleEngine(IEnumerable<Type> snapInTypes, string consoleFile)
		{
			this.consoleFile = consoleFile;
			foreach (var type in snapInTypes)
			{
				if (typeof(SnapIn).IsAssignableFrom(type))
					primaryTypes.Add(type);
				foreach (ExtendsNodeTypeAttribute extends in type.GetCustomAttributes(typeof(ExtendsNodeTypeAttribute), false))
				{
					if (!extensionTypes.ContainsKey(extends.Guid))
						extensionTypes[extends.Guid] = new List<Type>();
					extensionTypes[extends.Guid].Add(type);
				}
			}
			SnapInThread.Error += Report;
			Changes.Changed += ScheduleSync;
			Status.TitleShown += ShowStatus;
		}

		void ShowStatus(string text) { Window?.ShowStatus(text); }

		void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			System.Console.Error.WriteLine(e);
			lock (errors) errors.Add(e);
			Window?.ShowStatus(e.Message);
		}

		void Load()
		{
			MachineName = Environment.MachineName;
			Root = new ScopeNode { DisplayName = "Console Root" };
			Computer = new ScopeNode { DisplayName = string.Format("Computer ({0})", MachineName) };
			Computer.NodeType = ComputerNodeType;
			var machine = new WritableSharedDataItem(MachineNameFormat, false);
			machine.SetData(Encoding.Unicode.GetBytes(MachineName));
			Computer.SharedData.Add(machine);
			Root.Children.Add(Computer);

			var saved = ReadConsoleFile();
			foreach (var type in primaryTypes)
			{
				var thread = new SnapInThread(type.Name);
				try
				{
					var snapIn = thread.Run(() => (SnapIn)Activator.CreateInstance(type));
					Register(snapIn, thread);
					var guid = SnapInGuid(snapIn);
					var keep = thread.Run(() =>
					{
						snapIn.Initialize();
						if (saved.ContainsKey(guid))
						{
							snapIn.LoadCustomData(saved[guid]);
							return true;
						}
						return snapIn.ShowInitializationWizard();
					});
					if (!keep)
					{
						Unregister(snapIn);
						continue;
					}
					if (snapIn.RootNode != null)
						Root.Children.Add(snapIn.RootNode);
				}
				catch (Exception e)
				{
					Report(e);
					thread.Stop();
				}
			}
			loaded = true;
			Sync();
		}

		void Register(NamespaceSnapInBase snapIn, SnapInThread thread)
		{
			snapIn.Thread = thread;
			snapIn.Console = new Advanced.Console();
			lock (treeLock)
			{
				snapIns.Add(snapIn);
				threads[snapIn] = thread;
			}
		}

		void Unregister(NamespaceSnapInBase snapIn)
		{
			lock (treeLock)
			{
				snapIns.Remove(snapIn);
				threads[snapIn].Stop();
				threads.Remove(snapIn);
			}
		}

		static Guid SnapInGuid(SnapInBase snapIn)
		{
			return ((SnapInSettingsAttribute)Attribute.GetCustomAttribute(snapIn.GetType(), typeof(SnapInSettingsAttribute))).Guid;
		}

		/// <summary>The children of a node in the tree: its own and those the extensions attached to it add.</summary>
		public ScopeNode[] Children(ScopeNode node)
		{
			List<NamespaceExtension> extensions;
			lock (treeLock)
				extensions = attached.TryGetValue(node, out extensions) ? extensions.ToList() : new List<NamespaceExtension>();
			return node.Children.ToArray().Concat(extensions.SelectMany(e => e.PrimaryNode.Children.ToArray())).ToArray();
		}

		/// <summary>The extensions attached to a node.</summary>
		public NamespaceExtension[] Extensions(ScopeNode node)
		{
			lock (treeLock)
			{
				List<NamespaceExtension> extensions;
				return attached.TryGetValue(node, out extensions) ? extensions.ToArray() : new NamespaceExtension[0];
			}
		}

		/// <summary>The thread of the snap-in that owns a node or a view.</summary>
		public SnapInThread ThreadOf(NamespaceSnapInBase snapIn)
		{
			lock (treeLock)
			{
				SnapInThread thread;
				return snapIn != null && threads.TryGetValue(snapIn, out thread) ? thread : UiThread;
			}
		}

		void ScheduleSync()
		{
			if (Interlocked.Exchange(ref syncPending, 1) == 0)
				ThreadPool.QueueUserWorkItem(_ =>
				{
					syncPending = 0;
					try { Sync(); }
					catch (Exception e) { Report(e); }
				});
		}

		/// <summary>Attaches extensions to the nodes of the types they extend, then redraws the window.</summary>
		void Sync()
		{
			if (!loaded || closing)
				return;
			var inTree = new HashSet<ScopeNode>();
			lock (attached)
			{
				var pending = new Stack<ScopeNode>();
				pending.Push(Root);
				while (pending.Count > 0)
				{
					var node = pending.Pop();
					inTree.Add(node);
					bool known;
					lock (treeLock)
						known = attached.ContainsKey(node);
					if (!known)
						Attach(node);
					foreach (var child in Children(node))
						pending.Push(child);
				}
			}
			// As in MMC, the parent of a removed node that was selected is selected.
			var selected = SelectedNode;
			if (selected != null && !inTree.Contains(selected))
			{
				while (selected.Parent != null && !inTree.Contains(selected))
					selected = selected.Parent;
				Select(selected);
			}
			Window?.Redraw();
		}

		void Attach(ScopeNode node)
		{
			lock (treeLock)
				attached[node] = new List<NamespaceExtension>();
			List<Type> types;
			if (!extensionTypes.TryGetValue(node.NodeType, out types))
				return;
			foreach (var type in types)
			{
				var thread = new SnapInThread(type.Name);
				try
				{
					var extension = thread.Run(() => (NamespaceExtension)Activator.CreateInstance(type));
					extension.PrimaryNode.Target = node;
					Register(extension, thread);
					lock (treeLock)
						attached[node].Add(extension);
					thread.Run(() => extension.Initialize());
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
		}

		/// <summary>Selects a node: builds its view once (IFormViewControl.Initialize, then OnInitialize) and shows it.</summary>
		public View Select(ScopeNode node)
		{
			int index;
			lock (treeLock)
				index = chosenViews.TryGetValue(node, out index) ? index : node.ViewDescriptions.DefaultIndex;
			return Select(node, index);
		}

		/// <summary>Shows another of the selected node's views (MMC's View menu).</summary>
		public View SelectView(int index)
		{
			return Select(SelectedNode, index);
		}

		View Select(ScopeNode node, int index)
		{
			lock (selectLock)
			{
				int current;
				if (SelectedNode == node && chosenViews.TryGetValue(node, out current) && current == index)
					return SelectedView;
				var old = SelectedView;
				if (old != null)
					ThreadOf(old.SnapIn).Run(() => old.Hide());
				SelectedNode = node;
				SelectedView = null;
				Control host = null;
				if (node.SnapIn != null && node.ViewDescriptions.Count > 0)
				{
					lock (treeLock)
						chosenViews[node] = index;
					SelectedView = ThreadOf(node.SnapIn).Run(() => ShowView(node, index));
					lock (treeLock)
						host = viewHosts[SelectedView];
				}
				Window?.ShowView(host);
				Changes.Raise();
				return SelectedView;
			}
		}

		View ShowView(ScopeNode node, int index)
		{
			View view;
			var key = Tuple.Create(node, index);
			lock (treeLock)
				views.TryGetValue(key, out view);
			if (view == null)
			{
				var description = node.ViewDescriptions[index];
				view = (View)Activator.CreateInstance(description.ViewType ?? typeof(FormView));
				view.ScopeNode = node;
				view.SnapIn = node.SnapIn;
				var formView = view as FormView;
				var formDescription = description as FormViewDescription;
				if (formView != null && formDescription != null && formDescription.ControlType != null)
				{
					formView.Control = (Control)Activator.CreateInstance(formDescription.ControlType);
					(formView.Control as IFormViewControl)?.Initialize(formView);
				}
				var host = new Panel { Dock = DockStyle.Fill };
				var description_ = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20, Name = "DescriptionBar" };
				if (view.ViewControl != null)
				{
					view.ViewControl.Dock = DockStyle.Fill;
					host.Controls.Add(view.ViewControl);
				}
				host.Controls.Add(description_);
				// The window handles are made here, so that the view's controls live on this
				// thread once the console window shows them.
				host.CreateControl();
				lock (treeLock)
				{
					views[key] = view;
					viewHosts[view] = host;
				}
				view.Initialize(new AsyncStatus());
			}
			view.Show();
			return view;
		}

		/// <summary>Updates the description bar of the selected view on its thread.</summary>
		internal void ShowDescription()
		{
			var view = SelectedView;
			Control host;
			lock (treeLock)
				if (view == null || !viewHosts.TryGetValue(view, out host))
					return;
			ThreadOf(view.SnapIn).Post(() =>
			{
				var bar = host.Controls["DescriptionBar"];
				bar.Text = view.DescriptionBarText ?? string.Empty;
				bar.Visible = !string.IsNullOrEmpty(view.DescriptionBarText);
			});
		}

		/// <summary>Selects result nodes of the selected list view, as a click in the list does.</summary>
		public void SelectResults(params ResultNode[] nodes)
		{
			var list = (MmcListView)SelectedView;
			ThreadOf(list.SnapIn).Run(() => list.SelectionChanged(nodes));
		}

		/// <summary>The action items the actions pane shows: the node's, the view's and the selection's.</summary>
		public ActionsPaneItem[] NodeActions { get { return SelectedNode?.ActionsPaneItems.ToArray() ?? new ActionsPaneItem[0]; } }
		public ActionsPaneItem[] ViewActions { get { return SelectedView?.ActionsPaneItems.ToArray() ?? new ActionsPaneItem[0]; } }

		public ActionsPaneItem[] SelectionActions
		{
			get
			{
				var view = SelectedView;
				return view != null && view.SelectionData.HasSelection ? view.SelectionData.ActionsPaneItems.ToArray() : new ActionsPaneItem[0];
			}
		}

		public StandardVerbs NodeVerbs { get { return SelectedNode?.EnabledStandardVerbs ?? StandardVerbs.None; } }

		public StandardVerbs SelectionVerbs
		{
			get
			{
				var view = SelectedView;
				return view != null && view.SelectionData.HasSelection ? view.SelectionData.EnabledStandardVerbs : StandardVerbs.None;
			}
		}

		/// <summary>Runs an action of the actions pane on its snap-in's thread and waits for it.</summary>
		public void Trigger(Action action)
		{
			if (!action.Enabled)
				throw new InvalidOperationException(action.DisplayName + " is disabled.");
			var node = SelectedNode;
			var view = SelectedView;
			if (NodeActions.Contains(action))
				ThreadOf(node.SnapIn).Run(() => action.RaiseTriggered(node, new AsyncStatus()));
			else if (ViewActions.Contains(action))
				ThreadOf(view.SnapIn).Run(() => view.RunAction(action, new AsyncStatus()));
			else if (SelectionActions.Contains(action))
				ThreadOf(view.SnapIn).Run(() => view.RunSelectionAction(action, new AsyncStatus()));
			else
				throw new ArgumentException("The action is not in the actions pane.");
		}

		/// <summary>Runs a standard verb of the selected node, or of the selection in its view.</summary>
		public void Verb(StandardVerbs verb, bool onSelection = false)
		{
			var node = SelectedNode;
			var view = SelectedView;
			if ((onSelection ? SelectionVerbs : NodeVerbs & verb) == 0)
				throw new InvalidOperationException(verb + " is not enabled.");
			var thread = ThreadOf(node.SnapIn);
			switch (verb)
			{
				case StandardVerbs.Refresh:
					if (onSelection)
						thread.Run(() => view.Refresh(new AsyncStatus()));
					else
						thread.Run(() => node.Refresh(new AsyncStatus()));
					break;
				case StandardVerbs.Properties:
					if (onSelection)
						thread.Run(() => view.SelectionData.ShowPropertySheet((view.SelectionData.SelectionObject as Node)?.DisplayName ?? node.DisplayName));
					else
						thread.Run(() => node.ShowPropertySheet(node.DisplayName));
					break;
				case StandardVerbs.Delete:
					thread.Run(() => view.Delete(new SyncStatus()));
					break;
			}
		}

		Dictionary<Guid, byte[]> ReadConsoleFile()
		{
			var saved = new Dictionary<Guid, byte[]>();
			if (consoleFile != null && File.Exists(consoleFile))
			{
				foreach (var line in File.ReadAllLines(consoleFile))
				{
					var parts = line.Split(' ');
					if (parts.Length == 2)
						saved[new Guid(parts[0])] = Convert.FromBase64String(parts[1]);
				}
			}
			return saved;
		}

		/// <summary>File > Save: writes the primary snap-ins' custom data to the console file.</summary>
		public void Save()
		{
			if (consoleFile == null)
				return;
			var lines = new List<string>();
			foreach (var snapIn in snapIns.OfType<SnapIn>().ToArray())
			{
				var data = ThreadOf(snapIn).Run(() => snapIn.SaveCustomData());
				if (data != null)
					lines.Add(SnapInGuid(snapIn) + " " + Convert.ToBase64String(data));
				snapIn.IsModified = false;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(consoleFile)));
			File.WriteAllLines(consoleFile, lines);
		}

		public bool IsModified { get { return snapIns.OfType<SnapIn>().Any(s => s.IsModified); } }

		/// <summary>Closes the console: saves a modified console file, shuts the views and snap-ins down.</summary>
		public void Close()
		{
			lock (selectLock)
			{
				if (closing)
					return;
				if (IsModified)
					Save();
				closing = true;
			}
			if (Window != null)
				UiThread.Run(() => Window.ShowViewNow(null));
			foreach (var pair in views.ToArray())
				TryRun(pair.Value.SnapIn, () =>
				{
					pair.Value.Shutdown(new SyncStatus());
					viewHosts[pair.Value].Dispose();
				});
			foreach (var snapIn in snapIns.ToArray())
				TryRun(snapIn, () => snapIn.Shutdown(new AsyncStatus()));
			foreach (var thread in threads.Values)
				thread.Stop();
			Changes.Changed -= ScheduleSync;
			SnapInThread.Error -= Report;
			Status.TitleShown -= ShowStatus;
			if (Window != null)
				UiThread.Run(() => Window.CloseWindow());
			UiThread.Stop();
			closed.Set();
		}

		void TryRun(NamespaceSnapInBase snapIn, System.Action action)
		{
			try { ThreadOf(snapIn).Run(action); }
			catch (Exception e) { Report(e); }
		}

		public void WaitForExit() { closed.WaitOne(); }

		public void Dispose() { Close(); }
	}
}
