/*
 * Tests the Virtual Channel Gateway node of the CVALVORA snap-in. Each test starts a console,
 * selects the node's form view and reads its list view rows. It then triggers view actions and
 * checks the results through WMIMethods and ServiceController. Each test body runs inside
 * Isolated.Run and opens its own ConsoleEngine in a using block. The helpers look up the node and
 * its view again on every call, and actions are picked by ImageIndex rather than by name.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using DalroTo.Common.UIComponents;
using DalroTo.VelmeBex.VALVORA;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;
using Xunit;

namespace DalroTo.Tests
{
	public class VALVORATests : StandInState
	{
		static ConsoleEngine StartConsole()
		{
			DalroTo.StandIn.Win32.Register();
			// Only CVALVORA is loaded, and the console starts without a console file.
			return ConsoleEngine.Start(new[] { typeof(CVALVORA) }, null, false);
		}

		/// <summary>
		/// The node is found by display name under the Computer node, and it exists only while the
		/// TPVCGateway service does, as the first test shows.
		/// </summary>
		static ScopeNode Node(ConsoleEngine engine) { return engine.Node(engine.Computer, "Virtual Channel Gateway"); }

		/// <summary>
		/// Selecting the node returns its FormView, and the cast fails unless the view's control is
		/// a CTPVCControl.
		/// </summary>
		static CTPVCControl View(ConsoleEngine engine) { return (CTPVCControl)((FormView)engine.Select(Node(engine))).Control; }

		static string[] Rows(ConsoleEngine engine)
		{
			var view = View(engine);
			return engine.Run(Node(engine), () => Controls.Named<ListView>(view, "listView").Items.Cast<ListViewItem>()
				.Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text).ToArray());
		}

		static Microsoft.ManagementConsole.Action Action(ConsoleEngine engine, int id)
		{
			// Single throws unless exactly one view action has this ImageIndex. In these tests 1
			// opens the settings sheet, 2 restarts the service and 3 sends the configuration.
			return engine.ViewActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.ImageIndex == id);
		}

		static ManagementObject Gateway(string machine) { return new WMIMethods(machine).GetVCGData().Cast<ManagementObject>().Single(); }

		[Fact]
		public void TheNodeAppearsOnlyWithTheService()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
					Assert.NotNull(Node(engine));
				// The first console is disposed before the service is removed. The second start
				// then shows that the node depends on the service.
				SetService("local", "TPVCGateway", null);
				using (var engine = StartConsole())
					Assert.Empty(engine.Children(engine.Computer));
			});
		}

		[Fact]
		public void TheViewShowsPortAndSortedAddressesAndTheConsoleRefreshReloadsThem()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					Assert.Equal(new[] { "TCP port=3389", "Allowed IP addresses=10.0.0.2", "=10.0.0.10", "=192.168.1.5" }, Rows(engine));
					Assert.True((engine.NodeVerbs & StandardVerbs.Refresh) != 0);
					// The port changes outside the console, so only a reload by the Refresh verb
					// can make the view show 3390.
					new WMIMethods(Environment.MachineName).SetTCPPort(3390);
					engine.Verb(StandardVerbs.Refresh);
					Assert.Contains("TCP port=3390", Rows(engine));
				}
			});
		}

		[Fact]
		public void EditSettingsWritesPortAndAddresses()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					View(engine);
					// The settings sheet is modal and the trigger returns only after it closes, so
					// the trigger runs on a task while this thread drives the sheet.
					var open = Task.Run(() => engine.Trigger(Action(engine, 1)));
					Dialogs.On(Dialogs.Wait(f => f.Text == "Virtual Channel Gateway Settings"), sheet =>
					{
						Controls.All<TextBox>(sheet).First().Text = "4000";
						// The Add dialog is modal too, so its handler waits on another task before
						// Add... is pressed. Waiting on add ensures the address is entered before
						// OK.
						var add = Task.Run(() => Dialogs.On(Dialogs.Wait<ChangeDialog>(), dialog =>
						{
							Controls.All<IPAddressControl>(dialog).Single().Address = IPAddress.Parse("10.0.0.3");
							Controls.Press(dialog, "OK");
						}));
						Controls.Press(sheet, "Add...");
						add.Wait();
						Controls.Press(sheet, "OK");
					});
					open.Wait();
					var gateway = Gateway(Environment.MachineName);
					Assert.Equal(4000, gateway["VCGPort"]);
					Assert.Equal(new[] { "10.0.0.2", "10.0.0.3", "10.0.0.10", "192.168.1.5" }, (string[])gateway["IPList"]);
					Assert.Contains("TCP port=4000", Rows(engine));
				}
			});
		}

		[Fact]
		public void SendConfigurationWritesThePickedComputers()
		{
			// Print Servers and a second group hold each other: each group is walked once.
			ChangeDirectory(directory =>
			{
				var group = directory.Elements("object").Single(o => (string)o.Attribute("name") == "Print Servers");
				group.Add(new XElement("member", "CN=All Servers,OU=Groups,DC=dalroto,DC=local"));
				// All Servers lists Print Servers back as a member, which closes the loop.
				directory.Add(new XElement("object", new XAttribute("dn", "CN=All Servers,OU=Groups,DC=dalroto,DC=local"), new XAttribute("class", "group"),
					new XAttribute("name", "All Servers"), new XElement("member", (string)group.Attribute("dn"))));
			});
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					View(engine);
					// A group of the directory stands for its member computers.
					DalroTo.StandIn.ObjectPicker.Choose("Print Servers");
					// The send runs on a task so this thread can read and close the success
					// message box.
					var send = Task.Run(() => engine.Trigger(Action(engine, 3)));
					var done = Dialogs.WaitMessageBox();
					Assert.Equal("The configuration was sent successfully.", Dialogs.MessageText(done));
					Dialogs.Close(done, DialogResult.OK);
					send.Wait();
					// Both members of Print Servers receive the local port 3389 and the local
					// address list.
					foreach (var server in new[] { "PRINTSRV1", "PRINTSRV2" })
					{
						var gateway = Gateway(server);
						Assert.Equal(3389, gateway["VCGPort"]);
						Assert.Equal(new[] { "10.0.0.2", "10.0.0.10", "192.168.1.5" }, (string[])gateway["IPList"]);
					}
				}
			});
		}

		[Fact]
		public void RestartStopsAndStartsTheService()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					View(engine);
					// The service is paused first, so Running afterwards can only come from the
					// restart action.
					SetService("local", "TPVCGateway", "Paused");
					engine.Trigger(Action(engine, 2));
					Assert.Equal(ServiceControllerStatus.Running, new ServiceController("TPVCGateway", ".").Status);
				}
			});
		}
	}
}
