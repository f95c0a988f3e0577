/*
 * Tests the LPD Service node of CVelvaVelMMC. It covers the node's dependence on the VelvaVel
 * service, the settings list read from the registry, and the settings sheet writing back to the
 * registry and the service start mode. It also covers restarts, sending the configuration to
 * picked computers, and the collapsed panel state surviving a console restart. The constructor
 * clears the registry keys, so each test starts without settings, and tests that need values call
 * HaEnabled before starting the console. Triggered actions run on tasks while the test thread
 * answers their dialogs.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using DalroTo.Common.UIComponents;
using DalroTo.VelmeBex.VelvaVelMMC;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;
using Microsoft.Win32;
using Xunit;

namespace DalroTo.Tests
{
	public class VelvaVelMMCTests : StandInState
	{
		/// <summary>
		/// Registry key under HKLM that holds the service settings read and written by the snap-in.
		/// </summary>
		const string ServiceKey = @"SOFTWARE\DalroTo\VelvaVel\Service";

		public VelvaVelMMCTests()
		{
			// Passing false means no exception is thrown when the key is missing, so the first
			// test on a clean machine runs too.
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\DalroTo", false);
			// The per-user key is cleared too, so nothing an earlier test left there can be read
			// back.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\DalroTo\VelvaVelMMC", false);
		}

		static ConsoleEngine StartConsole()
		{
			DalroTo.StandIn.Win32.Register();
			return ConsoleEngine.Start(new[] { typeof(CVelvaVelMMC) }, null, false);
		}

		static ScopeNode Node(ConsoleEngine engine) { return engine.Node(engine.Computer, "LPD Service"); }

		static CVelvaVelControl View(ConsoleEngine engine) { return (CVelvaVelControl)((FormView)engine.Select(Node(engine))).Control; }

		static string[] Rows(ConsoleEngine engine, CVelvaVelControl view)
		{
			// Only rows with a non-empty third column are kept, each as "second column=third
			// column". Rows with fewer than three sub-items or an empty value are dropped.
			return engine.Run(Node(engine), () => Controls.Named<ListView>(view, "listView").Items.Cast<ListViewItem>()
				.Where(i => i.SubItems.Count > 2 && i.SubItems[2].Text.Length > 0).Select(i => i.SubItems[1].Text + "=" + i.SubItems[2].Text).ToArray());
		}

		static Microsoft.ManagementConsole.Action Action(ConsoleEngine engine, int id)
		{
			return engine.ViewActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.ImageIndex == id);
		}

		static void HaEnabled()
		{
			// CreateSubKey also opens the key if it exists. The values give one queue, one
			// address, port 1515 and BackendHAMode 1, which the view shows as Network load
			// balancing.
			var key = Registry.LocalMachine.CreateSubKey(ServiceKey);
			key.SetValue("BackendHAMode", 1, RegistryValueKind.DWord);
			key.SetValue("LprPort", 1515, RegistryValueKind.DWord);
			key.SetValue("TargetQueues", new[] { "Accounting" }, RegistryValueKind.MultiString);
			key.SetValue("AllowedIpAddresses", new[] { "10.0.0.5" }, RegistryValueKind.MultiString);
		}

		/// <summary>Opens the settings sheet with the action and lets the test edit it, then presses OK.</summary>
		static void EditSettings(ConsoleEngine engine, Action<Form> edit)
		{
			// Action 0 opens the modal settings sheet, so the trigger runs on a task and is
			// awaited only after OK has closed the sheet.
			var open = Task.Run(() => engine.Trigger(Action(engine, 0)));
			Dialogs.On(Dialogs.Wait(f => f.Text == "LPD Service Settings"), sheet =>
			{
				edit(sheet);
				// OK is pressed after the edit, so the edit must leave the sheet open.
				Controls.Press(sheet, "OK");
			});
			open.Wait();
		}

		[Fact]
		public void TheNodeAppearsOnlyWithTheService()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
					Assert.NotNull(Node(engine));
				// Removing VelvaVel from the local machine state between the two starts shows the
				// node needs the service.
				SetService("local", "VelvaVel", null);
				using (var engine = StartConsole())
					Assert.Empty(engine.Children(engine.Computer));
			});
		}

		[Fact]
		public void TheViewShowsTheSettingsFromTheRegistry()
		{
			Isolated.Run(() =>
			{
				HaEnabled();
				using (var engine = StartConsole())
				{
					Assert.Equal(new[] { "TCP port=1515", "Service status=Running", "Health service mode=Network load balancing",
						"Allowed print queues=Accounting", "Allowed IP addresses=10.0.0.5" }, Rows(engine, View(engine)));
					// The restart action (ImageIndex 2) is enabled with this configuration.
					Assert.True(Action(engine, 2).Enabled);
				}
			});
		}

		[Fact]
		public void EditSettingsWritesThemBack()
		{
			Isolated.Run(() =>
			{
				HaEnabled();
				using (var engine = StartConsole())
				{
					View(engine);
					EditSettings(engine, sheet =>
					{
						// Port 515 leaves no LprPort value in the key, as the assertion below
						// shows, yet the view still displays 515.
						Controls.All<TextBox>(sheet).First().Text = "515";
						var queues = Controls.All<CheckedListBox>(sheet).Single();
						// Reception is added after the already checked Accounting, so TargetQueues
						// becomes Accounting, Reception.
						queues.SetItemChecked(queues.Items.IndexOf("Reception"), true);
					});
					var key = Registry.LocalMachine.OpenSubKey(ServiceKey);
					Assert.Null(key.GetValue("LprPort"));
					Assert.Equal(new[] { "Accounting", "Reception" }, (string[])key.GetValue("TargetQueues"));
					Assert.Equal(new[] { "10.0.0.5" }, (string[])key.GetValue("AllowedIpAddresses"));
					Assert.Contains("TCP port=515", Rows(engine, View(engine)));
				}
			});
		}

		[Fact]
		public void TheHaSwitchSetsTheStartMode()
		{
			Isolated.Run(() =>
			{
				HaEnabled();
				using (var engine = StartConsole())
				{
					View(engine);
					// Unchecking the only check box sets the service to Manual start and stops it.
					// It also removes BackendHAMode from the key.
					EditSettings(engine, sheet => Controls.All<CheckBox>(sheet).Single().Checked = false);
					Assert.Equal(ServiceStartMode.Manual, new ServiceController("VelvaVel", ".").StartType);
					Assert.Equal(ServiceControllerStatus.Stopped, new ServiceController("VelvaVel", ".").Status);
					Assert.Null(Registry.LocalMachine.OpenSubKey(ServiceKey).GetValue("BackendHAMode"));
				}
			});
		}

		[Fact]
		public void RestartStopsAndStartsTheService()
		{
			Isolated.Run(() =>
			{
				HaEnabled();
				using (var engine = StartConsole())
				{
					View(engine);
					// Pausing first means Running afterwards can only come from action 2.
					SetService("local", "VelvaVel", "Paused");
					engine.Trigger(Action(engine, 2));
					Assert.Equal(ServiceControllerStatus.Running, new ServiceController("VelvaVel", ".").Status);
				}
			});
		}

		[Fact]
		public void SendConfigurationWritesThePickedComputerAndRestartsItsService()
		{
			Isolated.Run(() =>
			{
				HaEnabled();
				using (var engine = StartConsole())
				{
					View(engine);
					// The remote service is paused, so Running at the end shows that the send
					// restarted it.
					SetService("PRINTSRV2", "VelvaVel", "Paused");
					DalroTo.StandIn.ObjectPicker.Choose("PRINTSRV2");
					// Action 1 sends the configuration. It runs on a task because it asks a
					// question and then reports the result in message boxes.
					var send = Task.Run(() => engine.Trigger(Action(engine, 1)));
					var question = Dialogs.WaitMessageBox();
					Assert.Contains("PRINTSRV2", Dialogs.MessageText(question));
					// The question belongs to the loop of the progress dialog on the snap-in's thread,
					// which takes the user's input; then it is answered with the mouse.
					var asked = engine.Run(Node(engine), () => !question.InvokeRequired);
					if (!asked)
						Dialogs.Close(question, DialogResult.Cancel);
					Assert.True(asked);
					// A press that Mono's X11 driver drops under load is sent once more.
					var yes = Controls.All<Button>(question).Single(b => b.Text == "Yes");
					Dialogs.ClickThroughX(yes);
					// Polls every 50 ms for up to 5 seconds for the first click to close the box
					// before clicking a second time.
					for (var end = DateTime.UtcNow.AddSeconds(5); question.Visible && DateTime.UtcNow < end; )
						System.Threading.Thread.Sleep(50);
					if (question.Visible)
						Dialogs.ClickThroughX(yes);
					ConsoleExtensions.WaitUntil(() => !question.Visible);
					var done = Dialogs.WaitMessageBox();
					Assert.Equal("The configuration was sent successfully.", Dialogs.MessageText(done));
					Dialogs.Close(done, DialogResult.OK);
					send.Wait();
					var target = new VelvaVelConfiguration("PRINTSRV2");
					// The target's configuration is loaded from PRINTSRV2 and must match the local
					// values that HaEnabled wrote.
					target.LoadConfig();
					Assert.Equal(1515, target.GarvinixListenPort);
					Assert.Equal(VelvaVelConfiguration.backend_ha_modes.enabled, target.BackendHAMode);
					Assert.Equal(new[] { "10.0.0.5" }, target.AllowedIpAddresses);
					Assert.Equal(ServiceControllerStatus.Running, new ServiceController("VelvaVel", "PRINTSRV2").Status);
				}
			});
		}

		[Fact]
		public void SendingTheDefaultsReportsAComputerWhoseServicesCantBeReached()
		{
			// PRINTSRV3 is in the directory, but its services can't be reached.
			ChangeDirectory(directory => directory.Add(new XElement("object", new XAttribute("dn", "CN=PRINTSRV3,OU=Servers,DC=dalroto,DC=local"),
				new XAttribute("class", "computer"), new XAttribute("name", "PRINTSRV3"))));
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					View(engine);
					DalroTo.StandIn.ObjectPicker.Choose("PRINTSRV3");
					// HaEnabled is not called here, so the settings sent are what the console
					// shows without any registry values.
					var send = Task.Run(() => engine.Trigger(Action(engine, 1)));
					var failed = Dialogs.WaitMessageBox();
					Assert.StartsWith("The configuration could not be sent to these computers:", Dialogs.MessageText(failed));
					// The failure message names each unreachable computer in single quotes.
					Assert.Contains("'PRINTSRV3'", Dialogs.MessageText(failed));
					Dialogs.Close(failed, DialogResult.OK);
					send.Wait();
				}
			});
		}

		[Fact]
		public void ThePanelStateIsKeptPerServer()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = View(engine);
					// The panel is collapsed on the node's thread, and the console is disposed
					// before the second start.
					engine.Run(Node(engine), () => Controls.Named<CollapsiblePanel>(view, "COLLPANEL_EditSettings").Collapse());
				}
				using (var engine = StartConsole())
				{
					var view = View(engine);
					// The second console can only see the collapsed state through what the first
					// one saved.
					Assert.True(engine.Run(Node(engine), () => Controls.Named<CollapsiblePanel>(view, "COLLPANEL_EditSettings").IsCollapsed));
				}
			});
		}
	}
}
