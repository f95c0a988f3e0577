/*
 * Tests the LorlaTia root snap-in with a fake add-on that registers over IPC and records each
 * AddMachine and RemoveMachine call it receives. Each test starts a console from the state
 * folder's console file in its own application domain, registers add-ons, and clicks item links on
 * the snap-in thread. A click that opens the computer dialog runs on a task while the test fills
 * the dialog in. Assertions compare recorded calls with the register's mounted extensions and the
 * items' enabled state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalroTo.VelmeBex;
using DalroTo.VelmeBex.INC;
using Microsoft.ManagementConsole.Internal;
using Xunit;

namespace DalroTo.Tests
{
	/// <summary>An add-on as 007 is one: it registers with LorlaTia over IPC and serves ITPSnapInExtNET.</summary>
	public class FakeAddOn : MarshalByRefObject, ITPSnapInExtNET
	{
		public const string Guid = "0d3c36a7-2f4e-4b3f-9d6a-5a4c0f1b2e11";
		/// <summary>
		/// The list is static, so each domain from Isolated.Run starts empty. It is locked because
		/// remoting calls come in on channel threads.
		/// </summary>
		public static readonly List<string> Calls = new List<string>();
		static ulong next;

		public void AddMachine(string machineName, out ulong hNode)
		{
			// Pre-increment makes the first node handle 1, the value the removal test expects.
			hNode = ++next;
			lock (Calls) Calls.Add("add " + machineName);
		}

		public void RemoveMachine(ulong hNode)
		{
			lock (Calls) Calls.Add("remove " + hNode);
		}

		/// <summary>
		/// A null lease keeps the marshalled object alive for the life of the domain instead of
		/// letting it expire.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		/// <summary>
		/// The process id in the port name keeps concurrent test processes apart.
		/// </summary>
		static string Port { get { return "LORLATIA-" + Process.GetCurrentProcess().Id; } }

		public static ITPMMCRegisterNET Register()
		{
			return (ITPMMCRegisterNET)RemotingServices.Connect(typeof(ITPMMCRegisterNET), "ipc://" + Port + "/EVTERIARegisterNET");
		}

		/// <summary>Serves this add-on and registers it; other names register only.</summary>
		public static void RegisterWithLorlaTia(string name, string guid, ulong priority, bool singleton)
		{
			// The channel and server object are set up once per domain, and only for this add-on's
			// Guid. Any other Guid is only registered.
			if (guid == Guid && ChannelServices.GetChannel("ipc") == null)
			{
				ChannelServices.RegisterChannel(new IpcChannel(new Hashtable { { "portName", Port + "-" + Guid } }, null, null), false);
				RemotingServices.Marshal(new FakeAddOn(), "TPSnapInExtNET");
			}
			var icon = new MemoryStream();
			// A blank 16x16 bitmap is turned into icon bytes to pass as the extension's icon. The
			// singleton flag is sent as 1 or 0.
			Icon.FromHandle(new Bitmap(16, 16).GetHicon()).Save(icon);
			Register().RegisterExtension(name, singleton ? 1 : 0, guid, priority, icon.ToArray());
		}
	}

	public class LorlaTiaTests : StandInState
	{
		static ConsoleEngine StartConsole()
		{
			DalroTo.StandIn.Win32.Register();
			var file = Path.Combine(Environment.GetEnvironmentVariable("DALROTO_STATE"), "DalroTo.msc");
			return ConsoleEngine.Start(new[] { typeof(TPSnapIn) }, file, false);
		}

		static TPFormViewItem[] Items(ConsoleEngine engine, TPFormView view)
		{
			// Items are read on the snap-in thread that owns the view's controls.
			return engine.Run(view.ScopeNode, () => ((TPFormViewContent)view.Control).TPPanel.Controls.OfType<TPFormViewItem>().ToArray());
		}

		static LinkLabel Link(TPFormViewItem item) { return item.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<LinkLabel>().Single(); }

		static TPFormView ShowRoot(ConsoleEngine engine)
		{
			return (TPFormView)engine.Select(engine.Node(engine.Root, "DalroTo"));
		}

		static void MountThroughTheDialog(ConsoleEngine engine, TPFormViewItem item, string computer)
		{
			// Clicking opens the modal computer dialog, so the click runs on a task while this
			// thread waits for the dialog and fills it in.
			var click = Task.Run(() => engine.Run(engine.SelectedNode, () => ConsoleExtensions.Click(Link(item))));
			var dialog = Dialogs.Wait<FormSelectComputer>();
			Dialogs.On(dialog, f =>
			{
				var radios = f.Controls.OfType<RadioButton>().ToArray();
				// The first radio button picks this computer (computer is null). The second picks
				// the computer named in the text box.
				radios[computer == null ? 0 : 1].Checked = true;
				f.Controls.OfType<TextBox>().Single().Text = computer ?? string.Empty;
				((Button)f.AcceptButton).PerformClick();
			});
			// An unknown host brings up a message box, which must be closed before the click can
			// finish.
			if (computer == "NOSUCHHOST")
			{
				var box = Dialogs.WaitMessageBox();
				Assert.StartsWith("The computer could not be found", Dialogs.MessageText(box));
				Dialogs.Close(box, DialogResult.OK);
			}
			click.Wait();
		}

		[Fact]
		public void LoadsAndShowsTheRootWithItsFormView()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = ShowRoot(engine);
					Assert.IsType<TPFormViewContent>(view.Control);
					Assert.Empty(engine.Errors);
				}
			});
		}

		[Fact]
		public void RegisteredAddOnsAreListedByPriority()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = ShowRoot(engine);
					FakeAddOn.RegisterWithLorlaTia("Second", "11111111-2222-3333-4444-555555555555", 5, false);
					FakeAddOn.RegisterWithLorlaTia("First", FakeAddOn.Guid, 2, false);
					// Lower priority numbers come first: First (2) is listed before Second (5),
					// even though it was registered after it.
					Assert.Equal(new[] { "First", "Second" }, Items(engine, view).Select(i => i.TPText).ToArray());
				}
			});
		}

		[Fact]
		public void MountingForThisComputerCallsTheAddOnAndKeepsTheNode()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("V-Layer", FakeAddOn.Guid, 2, false);
					var view = ShowRoot(engine);
					MountThroughTheDialog(engine, Items(engine, view).Single(), null);
					// This computer's own DNS name, in whatever case, is the same mount.
					MountThroughTheDialog(engine, Items(engine, view).Single(), Environment.MachineName.ToLower() + ".dalroto.local");
					// A single AddMachine call, with an empty machine name, shows the second mount
					// counted as the same one.
					Assert.Equal(new[] { "add " }, FakeAddOn.Calls);
					Assert.True(EVTERIARegister.Instance.Contains(FakeAddOn.Guid, string.Empty));
					Assert.True(engine.IsModified);
				}
			});
		}

		[Fact]
		public void AnUnknownComputerIsNotFound()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("V-Layer", FakeAddOn.Guid, 2, false);
					var view = ShowRoot(engine);
					MountThroughTheDialog(engine, Items(engine, view).Single(), "NOSUCHHOST");
					Assert.Empty(FakeAddOn.Calls);
					Assert.Empty(EVTERIARegister.Instance.MountedExtensions);
				}
			});
		}

		[Fact]
		public void RemovingCallsTheAddOnBackAndEnablesTheLinkAgain()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("Singleton", FakeAddOn.Guid, 1, true);
					var view = ShowRoot(engine);
					var item = Items(engine, view).Single();
					// A singleton add-on is mounted by the click itself, with no computer dialog,
					// and its link is then disabled.
					engine.Run(view.ScopeNode, () => ConsoleExtensions.Click(Link(item)));
					Assert.False(engine.Run(view.ScopeNode, () => item.TPEnabled));

					// Removing through the register with the stored node handle calls the add-on's
					// RemoveMachine(1) and enables the link again.
					FakeAddOn.Register().RemoveMachine(FakeAddOn.Guid, EVTERIARegister.Instance.MountedExtensions.Single()._hNode);
					Assert.Equal(new[] { "add ", "remove 1" }, FakeAddOn.Calls);
					Assert.True(engine.Run(view.ScopeNode, () => item.TPEnabled));
					Assert.Empty(EVTERIARegister.Instance.MountedExtensions);
				}
			});
		}

		[Fact]
		public void TheProbeOfOtherExtensionsChangesNothing()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("Singleton", FakeAddOn.Guid, 1, true);
					var view = ShowRoot(engine);
					engine.Run(view.ScopeNode, () => ConsoleExtensions.Click(Link(Items(engine, view).Single())));
					// A call with a null Guid and handle 0 leaves both the mount and the add-on
					// untouched.
					FakeAddOn.Register().RemoveMachine(null, 0);
					Assert.Single(EVTERIARegister.Instance.MountedExtensions);
					Assert.Equal(new[] { "add " }, FakeAddOn.Calls);
				}
			});
		}

		[Fact]
		public void TheConsoleFileRestoresTheMounts()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("V-Layer", FakeAddOn.Guid, 2, false);
					var view = ShowRoot(engine);
					MountThroughTheDialog(engine, Items(engine, view).Single(), "PRINTSRV1");
				}
			});
			// A second domain starts with an empty Calls list, so its only AddMachine comes from
			// restoring the mount through the shared console file.
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					FakeAddOn.RegisterWithLorlaTia("V-Layer", FakeAddOn.Guid, 2, false);
					ShowRoot(engine);
					Assert.Equal(new[] { "add PRINTSRV1" }, FakeAddOn.Calls);
					Assert.True(EVTERIARegister.Instance.Contains(FakeAddOn.Guid, "PRINTSRV1"));
				}
			});
		}
	}
}
