/*
 * Tests the add-on that extends the node named DalroTo, which the helpers call LorlaTia. The
 * console starts with TPSnapIn and PVLSnapInExtension from the console file in the state folder.
 * Tests mount the add-on's PVLViewNode, list printers in its PrinterView and run the selection
 * actions that start and stop V-Layer, set virtual copy targets and configure a queue. Mount calls
 * the extension's non-public EnableRemoting through reflection and then asks
 * EVTERIARegister.Instance to add the child node. Printer state is read back separately through
 * PrinterListWMI.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalroTo.VelmeBex;
using DalroTo.VelmeBex.Printing;
using DalroTo.VelmeBex.WELROTRO;
using DalroTo.VelmeBex.WELROTRO.Gui;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;
using Xunit;

namespace DalroTo.Tests
{
	public class WELROTROTests : StandInState
	{
		/// <summary>
		/// The same Guid goes to EnableRemoting and to AddChildNode, which links the mounted node
		/// to the served extension.
		/// </summary>
		const string Guid = "e94333d9-cafa-4565-85b8-be91c25386c4";

		static ConsoleEngine StartConsole()
		{
			// This is the ConsoleFile path that StandInState builds, so each test class opens the
			// file in its own folder.
			var file = Path.Combine(Environment.GetEnvironmentVariable("DALROTO_STATE"), "DalroTo.msc");
			return ConsoleEngine.Start(new[] { typeof(TPSnapIn), typeof(PVLSnapInExtension) }, file, false);
		}

		static ScopeNode LorlaTia(ConsoleEngine engine) { return engine.Node(engine.Root, "DalroTo"); }

		/// <summary>
		/// Behind the licence check: the add-on serves LorlaTia over IPC as its OnInitialize does with a
		/// granted licence, and LorlaTia mounts it for this computer.
		/// </summary>
		static PVLViewNode Mount(ConsoleEngine engine, string machine = "")
		{
			// Single fails unless exactly one PVLSnapInExtension extends the node.
			var extension = engine.Extensions(LorlaTia(engine)).OfType<PVLSnapInExtension>().Single();
			// The call runs on the extension's own thread through engine.ThreadOf. Reflection
			// binds the test to the method's name and its single string parameter.
			engine.ThreadOf(extension).Run(() => typeof(PVLSnapInExtension).GetMethod("EnableRemoting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(extension, new object[] { Guid }));
			// AddChildNode must return true. An empty machine name mounts this computer, as the
			// display name check in the mounting test shows.
			Assert.True(engine.Run(LorlaTia(engine), () => EVTERIARegister.Instance.AddChildNode(Guid, machine)));
			return engine.Children(LorlaTia(engine)).OfType<PVLViewNode>().Single();
		}

		static PrinterView Show(ConsoleEngine engine)
		{
			// Selecting the mounted node returns its PrinterView, and the cast fails for any other
			// view.
			return (PrinterView)engine.Select(Mount(engine));
		}

		/// <summary>Rows as "printer|TPOG printer|status|virtual copy|driver|share".</summary>
		static string[] Rows(ConsoleEngine engine, PrinterView view)
		{
			// Take(6) keeps the six columns named above, joined with "|". An empty column yields
			// "||", as in "Accounting||inactive".
			return engine.Run(view.ScopeNode, () => view.ResultNodes.Cast<ResultNode>()
				.Select(n => string.Join("|", n.SubItemDisplayNames.Cast<string>().Take(6))).ToArray());
		}

		static ResultNode Row(ConsoleEngine engine, PrinterView view, string printer)
		{
			return engine.Run(view.ScopeNode, () => view.ResultNodes.Cast<ResultNode>().Single(n => n.SubItemDisplayNames[0] == printer));
		}

		/// <summary>Selects a row and starts an action of the selection; the action's dialogs are left to the caller.</summary>
		static Task Start(ConsoleEngine engine, PrinterView view, string printer, string action)
		{
			// The row is selected before the lookup, because the selection actions depend on the
			// selected row.
			engine.SelectResults(Row(engine, view, printer));
			var item = engine.SelectionActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == action);
			// The trigger runs on a task, so the caller must answer the action's dialogs and then
			// wait on the returned Task.
			return Task.Run(() => engine.Trigger(item));
		}

		static PrinterWMI Printer(string name)
		{
			// A new list is loaded on each call, so it reflects the printers as they are now.
			var list = new PrinterListWMI(null);
			Assert.True(list.Load());
			// SingleOrDefault returns null for a missing printer, and the stop test relies on
			// that.
			return (PrinterWMI)list.Printers.SingleOrDefault(p => p.Name == name);
		}

		[Fact]
		public void TheRefusedLicenceKeepsTheAddOnAway()
		{
			// The first run uses the state as seeded.
			Isolated.Run(AddOnStaysAway);
			// A machine state that cannot be read refuses as well.
			File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("DALROTO_STATE"), "machines", "local.xml"), "<machine");
			Isolated.Run(AddOnStaysAway);
		}

		static void AddOnStaysAway()
		{
			using (var engine = StartConsole())
			{
				// The extension still loads exactly once. Nothing registers, no node appears under
				// LorlaTia or Computer, and no error is recorded.
				Assert.Single(engine.Extensions(LorlaTia(engine)).OfType<PVLSnapInExtension>());
				Assert.Empty(EVTERIARegister.Instance.RegisteredExtensions);
				Assert.Empty(engine.Children(LorlaTia(engine)));
				Assert.Empty(engine.Children(engine.Computer).OfType<PVLViewNode>());
				Assert.Empty(engine.Errors);
			}
		}

		[Fact]
		public void MountingAddsTheMachineNodeAndItsRemoveActionTakesItAway()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var node = Mount(engine);
					// The mounted node's name puts this computer's name, in upper case, inside
					// "V-Layer ( )".
					Assert.Equal("V-Layer (" + SystemInformation.ComputerName.ToUpper() + ")", node.DisplayName);
					engine.Select(node);
					// Remove is a node action, so the node is selected first.
					engine.Trigger(engine.NodeActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == "Remove"));
					Assert.Empty(engine.Children(LorlaTia(engine)));
					// As in MMC, the parent of the removed node is selected.
					ConsoleExtensions.WaitUntil(() => engine.SelectedNode == LorlaTia(engine));
					Assert.Empty(EVTERIARegister.Instance.MountedExtensions);
				}
			});
		}

		[Fact]
		public void TheListShowsThePrintersWithTheirVLayerState()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = Show(engine);
					// Reception (native) is the only active printer, and its TPOG printer is named
					// Reception.
					Assert.Equal(new[]
					{
						"Accounting||inactive|inactive|Generic PCL 6|",
						"Reception (native)|Reception|active|inactive|TP Output Gateway|",
						"Warehouse Labels||inactive|inactive|Generic Text Only|"
					}, Rows(engine, view));
					Assert.Equal(3, Row(engine, view, "Accounting").ImageIndex);
				}
			});
		}

		[Fact]
		public void AFailedLoadIsReportedAndCanBeRetried()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					// PRINTSRV1 answers WMI but has no V-Layer class.
					var node = Mount(engine, "PRINTSRV1");
					// Select blocks on the failure message boxes, so it runs on a task.
					var select = Task.Run(() => engine.Select(node));
					// Yes leads to a second load and a second failed box. No ends the attempt and
					// leaves the view empty.
					foreach (var answer in new[] { DialogResult.Yes, DialogResult.No })
					{
						var box = Dialogs.WaitMessageBox();
						Assert.StartsWith("Refreshing the list of V-Layer queues failed (error ", Dialogs.MessageText(box));
						Dialogs.Close(box, answer);
					}
					var view = (PrinterView)select.Result;
					Assert.Empty(Rows(engine, view));
				}
			});
		}

		[Fact]
		public void AShutdownDuringARefreshCancelsIt()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = Show(engine);
					Task refresh;
					// While the stand-ins' state is held, the load waits and the refresh's progress
					// dialog stays open: the console shuts the view down meanwhile, as it does when it closes.
					lock (string.Intern("DalroTo.StandIn.MachineState"))
					{
						refresh = Task.Run(() => engine.Verb(StandardVerbs.Refresh));
						// The progress dialog appearing shows that the load has started and is
						// waiting on the lock.
						Dialogs.Wait<DalroTo.Common.UIComponents.FormProgress>();
						// Shutdown is non-public on View, so it is invoked through reflection on
						// the node's thread with a new SyncStatus.
						var shutdown = Task.Run(() => engine.Run(view.ScopeNode, () =>
							typeof(Microsoft.ManagementConsole.View).GetMethod("Shutdown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new SyncStatus() })));
						// Shutdown must end within 20 seconds while the lock is still held, so it
						// cannot wait for the blocked load.
						Assert.True(shutdown.Wait(20000));
					}
					Assert.True(refresh.Wait(20000));
					// Because the refresh was cancelled, no rows are filled in.
					Assert.Empty(Rows(engine, view));
				}
			});
		}

		[Fact]
		public void StartingAndStoppingVLayerChangeThePrinters()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = Show(engine);
					var start = Start(engine, view, "Accounting", "Start V-Layer");
					// The question is answered No, and the rows below show that the start takes
					// place anyway.
					Dialogs.Close(Dialogs.WaitMessageBox(), DialogResult.No);
					start.Wait();
					// Accounting becomes Accounting (native). A TP Output Gateway printer named
					// Accounting takes its place and is shared as Accounting.
					Assert.Contains("Accounting (native)|Accounting|active|inactive|TP Output Gateway|Accounting", Rows(engine, view));
					// The renamed native printer keeps the original driver.
					Assert.Equal("Generic PCL 6", Printer("Accounting (native)").Driver);

					var stop = Start(engine, view, "Reception (native)", "Stop V-Layer");
					Dialogs.Close(Dialogs.WaitMessageBox(), DialogResult.Yes);
					stop.Wait();
					// Stopping restores Reception with the native driver Generic PostScript, and
					// the native printer is removed, so Printer returns null.
					Assert.Contains("Reception||inactive|inactive|Generic PostScript|", Rows(engine, view));
					Assert.Null(Printer("Reception (native)"));
					Assert.Empty(engine.Errors);
				}
			});
		}

		[Fact]
		public void VirtualCopyStoresTheTargetsAndAStopOfATargetIsRefused()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = Show(engine);
					// Warehouse Labels is started first so that its native printer can be offered
					// as a copy target.
					var start = Start(engine, view, "Warehouse Labels", "Start V-Layer");
					Dialogs.Close(Dialogs.WaitMessageBox(), DialogResult.No);
					start.Wait();
					var open = Start(engine, view, "Reception (native)", "Virtual Copy...");
					Dialogs.On(Dialogs.Wait<VirtualCopyConfig>(), f =>
					{
						var first = Controls.Named<ComboBox>(f, "cbVP1");
						// Neither Reception nor Reception (native) is offered as a target for
						// itself.
						Assert.Equal(new[] { "---", "Accounting", "Warehouse Labels (native)" }, first.Items.Cast<string>().ToArray());
						first.SelectedItem = "Warehouse Labels (native)";
						((Button)f.AcceptButton).PerformClick();
					});
					open.Wait();
					// The targets are stored on the TPOG printer Reception.
					Assert.Equal(new[] { "Warehouse Labels (native)" }, Printer("Reception").VirtualCopyTargets);

					// The server refuses to stop V-Layer on a printer whose native printer is a virtual copy target.
					var stop = Start(engine, view, "Warehouse Labels (native)", "Stop V-Layer");
					Dialogs.Close(Dialogs.WaitMessageBox(), DialogResult.No);
					// After the first box is answered, the server's refusal arrives in a second
					// box.
					var error = Dialogs.WaitMessageBox();
					Assert.StartsWith("V-Layer could not be stopped for 'Warehouse Labels' at '" + SystemInformation.ComputerName.ToUpper() + "'. The network copy", Dialogs.MessageText(error));
					Dialogs.Close(error, DialogResult.OK);
					stop.Wait();
				}
			});
		}

		[Fact]
		public void ConfigureRenamesAndSharesAndRefusesANameInUse()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var view = Show(engine);
					var open = Start(engine, view, "Reception (native)", "Configure DalroTo print queue");
					// The dialog is kept, because it stays open after the refusal and is edited a
					// second time.
					var dialog = Dialogs.Wait<PrinterConfig>();
					Dialogs.On(dialog, f =>
					{
						// Accounting is already a printer name, so applying it is refused.
						Controls.Named<TextBox>(f, "txtNativeName").Text = "Accounting";
						((Button)f.AcceptButton).PerformClick();
					});
					var refused = Dialogs.WaitMessageBox();
					Assert.StartsWith("The name 'Accounting' can't be applied.", Dialogs.MessageText(refused));
					Dialogs.Close(refused, DialogResult.OK);
					// OK is enabled again after the refusal, and only then is the second edit
					// made.
					ConsoleExtensions.WaitUntil(() => Controls.Named<Button>(dialog, "btnOk").Enabled);
					Dialogs.On(dialog, f =>
					{
						Controls.Named<TextBox>(f, "txtNativeName").Text = "Reception PS";
						Controls.Named<TextBox>(f, "txtTPOGName").Text = "Front Desk";
						Controls.Named<CheckBox>(f, "cbTPOGShare").Checked = true;
						((Button)f.AcceptButton).PerformClick();
					});
					open.Wait();
					var printer = Printer("Front Desk");
					// The share name stays Reception even though the TPOG printer is renamed to
					// Front Desk.
					Assert.Equal(new object[] { "Reception PS", true, "Reception" }, new object[] { printer.VLDestinationPrinter, printer.IsShared, printer.ShareName });
					Assert.Contains("Reception PS|Front Desk|active|inactive|TP Output Gateway|Reception", Rows(engine, view));
				}
			});
		}
	}
}
