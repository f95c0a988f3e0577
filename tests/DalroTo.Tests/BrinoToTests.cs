/*
 * Drives the Connection Service snap-in through a console engine as a user would, clicking its
 * pane's context menus, links and dialogs, then reads the resulting sessions and setup data back
 * over WMI. Each test runs in a fresh application domain through Isolated.Run and starts its own
 * console with StartConsole. A click that opens a modal sheet or message box blocks the snap-in's
 * thread until the dialog closes. Such clicks therefore run on a Task, while the test thread finds
 * the dialog with Dialogs.Wait and answers it on the dialog's own thread.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dalroto.VelmeBex.BrinoTo;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;
using Xunit;

namespace DalroTo.Tests
{
	public class BrinoToTests : StandInState
	{
		/// <summary>
		/// Register comes before the engine loads the snap-in, so the native library already holds
		/// this domain's COM factory and start-mode callbacks when the snap-in first needs them.
		/// </summary>
		static ConsoleEngine StartConsole()
		{
			DalroTo.StandIn.Win32.Register();
			return ConsoleEngine.Start(new[] { typeof(BrinoTo) }, null, false);
		}

		/// <summary>
		/// Returns null when the computer node has no child of that name, because
		/// ConsoleExtensions.Node uses FirstOrDefault.
		/// </summary>
		static ScopeNode Node(ConsoleEngine engine) { return engine.Node(engine.Computer, "Connection Service"); }

		/// <summary>
		/// The cast throws unless selecting the node yields a FormView; its Control is the root
		/// that the Named and ClickLink searches start from.
		/// </summary>
		static Control Pane(ConsoleEngine engine) { return ((FormView)engine.Select(Node(engine))).Control; }

		static string[] Texts(ConsoleEngine engine, Control pane, string list)
		{
			// The list view belongs to the snap-in's thread, so it is read there. Each row becomes
			// its trimmed subitem texts joined by "|", so cells "1001 " and "x" give "1001|x".
			return engine.Run(Node(engine), () => Controls.Named<ListView>(pane, list).Items.Cast<ListViewItem>()
				.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text.Trim()))).ToArray());
		}

		static ManagementObject[] Sessions(string machine) { return new WMIMethods(machine).GetInstances().Cast<ManagementObject>().ToArray(); }

		/// <summary>
		/// Single throws unless the machine has exactly one setup object.
		/// </summary>
		static ManagementObject Setup(string machine) { return new WMIMethods(machine).GetSetupData().Cast<ManagementObject>().Single(); }

		/// <summary>Runs a click that opens a modal sheet or dialog, and answers it on its thread.</summary>
		static void WithDialog(ConsoleEngine engine, System.Action open, Func<Form, bool> match, Action<Form> answer)
		{
			// engine.Run does not return while the modal dialog is open, so the click runs on a
			// task and the test thread stays free to answer the dialog.
			var opened = Task.Run(() => engine.Run(Node(engine), open));
			var dialog = Dialogs.Wait(match);
			// If the answer throws, the catch closes the dialog with Cancel so the blocked click
			// can end, then rethrows.
			try { Dialogs.On(dialog, answer); }
			catch
			{
				// A failed answer closes the dialog, so that the test fails instead of hanging.
				Dialogs.Close(dialog, DialogResult.Cancel);
				throw;
			}
			// Returns only after the dialog has closed, and rethrows any exception from the click
			// wrapped in an AggregateException.
			opened.Wait();
		}

		[Fact]
		public void TheNodeAppearsOnlyWithTheService()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
					Assert.NotNull(Node(engine));
				// The console started before this call showed the node. After SetService is called
				// for TPConnect with a null state, a new console is expected to show no child at
				// all under the computer.
				SetService("local", "TPConnect", null);
				using (var engine = StartConsole())
					Assert.Empty(engine.Children(engine.Computer));
			});
		}

		[Fact]
		public void ThePaneListsSessionsAndSettings()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var pane = Pane(engine);
					// Take(2) keeps only the first two columns of each session row, so the other
					// columns do not affect the comparison.
					Assert.Equal(new[] { "192.168.10.21|1001", "192.168.10.22|1002" }, Texts(engine, pane, "lvTPClients").Select(t => string.Join("|", t.Split('|').Take(2))).ToArray());
					Assert.Equal(new[] { "Server port|4000", "Client port|4001", "Print server authorization|Enabled", "Enabled for|192.168.10.10" }, Texts(engine, pane, "lvSettings"));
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
					var pane = Pane(engine);
					// The service is set to Paused first, so the Running status read afterwards
					// can only come from the restart; engine.Errors must also stay empty.
					SetService("local", "TPConnect", "Paused");
					engine.Run(Node(engine), () => Controls.ContextMenu(Controls.Named<ListView>(pane, "lvSettings"), "Restart service"));
					Assert.Equal(System.ServiceProcess.ServiceControllerStatus.Running, new System.ServiceProcess.ServiceController("TPConnect", ".").Status);
					Assert.Empty(engine.Errors);
				}
			});
		}

		/// <summary>Types an authentication key into a row's cell: the current cell moves there (ending an edit), edits and ends.</summary>
		static void Type(DataGridView grid, int row, string authKey)
		{
			grid.CurrentCell = grid["AuthID", row];
			grid.BeginEdit(true);
			// EditingControl exists only between BeginEdit and EndEdit. EndEdit commits the typed
			// text into the bound item.
			grid.EditingControl.Text = authKey;
			grid.EndEdit();
		}

		[Fact]
		public void TheClientEditorCreatesEditsAndDeletesSessions()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var pane = Pane(engine);
					WithDialog(engine, () => Controls.ContextMenu(Controls.Named<ListView>(pane, "lvTPClients"), "Configure connections"), f => f is EditClientListDialog, dialog =>
					{
						// Typed into the grid's cells as a user does: an edit, two new rows, a deletion.
						var grid = Controls.Named<DataGridView>(dialog, "dgvMain");
						// Row indices are taken from the bound list before any rows are added or
						// deleted, and are used to find the rows for TPUIDs 1001 and 1002.
						var clients = ((BindingSource)grid.DataSource).Cast<BindingSourceClient>().ToList();
						Type(grid, clients.FindIndex(c => c.TPUID == 1001), "777");
						foreach (var tpuid in new[] { "3001", "3002" })
						{
							// Pressing "+" is expected to add a row with an edit already open in
							// its TPUID cell, because the text is written straight into
							// EditingControl. Type then moves to the key cell, which ends that
							// edit.
							Controls.Press(dialog, "+");
							grid.EditingControl.Text = tpuid;
							Type(grid, grid.CurrentCell.RowIndex, "55");
						}
						// The selection is cleared first so that "X" deletes only the 1002 row.
						grid.ClearSelection();
						grid.Rows[clients.FindIndex(c => c.TPUID == 1002)].Selected = true;
						Controls.Press(dialog, "X");
						Controls.Press(dialog, "OK");
					});
					var sessions = Sessions(".").ToDictionary(s => Convert.ToUInt32(s["TPUID"]), s => Convert.ToUInt32(s["AuthKey"]));
					// Expected result: 1002 is deleted, 1001 keeps its TPUID with key 777, and
					// both new TPUIDs exist with key 55.
					Assert.Equal(new uint[] { 1001, 3001, 3002 }, sessions.Keys.OrderBy(k => k).ToArray());
					Assert.Equal(777u, sessions[1001]);
					Assert.Equal(55u, sessions[3002]);
				}
			});
		}

		[Fact]
		public void GeneralSettingsWritePortsAndTheServerList()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var pane = Pane(engine);
					WithDialog(engine, () => Controls.ContextMenu(Controls.Named<ListView>(pane, "lvSettings"), "Settings"), f => f.Text == "General Settings", sheet =>
					{
						Controls.Named<TextBox>(sheet, "txtServerPort").Text = "4100";
						Controls.Named<TextBox>(sheet, "txtClientPort").Text = "4101";
						// "Add..." opens EditPrintServerDialog modally on the sheet's thread, so
						// its answer is started on a task before the press. PerformClick returns
						// once that dialog closes, and add.Wait rethrows any failure from the
						// answer.
						var add = Task.Run(() => Dialogs.On(Dialogs.Wait(f => f is EditPrintServerDialog), d =>
						{
							((EditPrintServerDialog)d).Value = "printsrv9 ";
							Controls.Press(d, "OK");
						}));
						Controls.Press(sheet, "Add...");
						add.Wait();
						Controls.Press(sheet, "OK");
					});
					var setup = Setup(".");
					Assert.Equal(4100, setup["ServerPort"]);
					Assert.Equal(4101, setup["ClientPort"]);
					// The server name was typed with a trailing space but is expected trimmed in
					// IPList.
					Assert.Equal(new[] { "192.168.10.10", "printsrv9" }, (string[])setup["IPList"]);
				}
			});
		}

		[Fact]
		public void TheTpuidListAndTheNewTpuidSheetCreateASession()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					engine.Select(Node(engine));
					// View index 1 is expected to be the TPUID list; the cast throws otherwise.
					var list = (TPConnectListView)engine.SelectView(1);
					Assert.Equal(new[] { "1001", "1002" }, list.ResultNodes.ToArray().Select(n => n.DisplayName).ToArray());
					// The create action is found by its image index 1. Trigger blocks while the
					// New TPUID sheet is open, so it runs on a task.
					var create = Task.Run(() => engine.Trigger((Microsoft.ManagementConsole.Action)engine.ViewActions.First(a => (a as Microsoft.ManagementConsole.Action)?.ImageIndex == 1)));
					var sheet = Dialogs.Wait(f => f.Text == "New TPUID");
					var boxes = Controls.All<TextBox>(sheet).ToArray();
					// An empty key is refused with a message, and the sheet stays open.
					sheet.BeginInvoke((MethodInvoker)(() =>
					{
						boxes.Single(b => b.Name == "TPUID_EDIT").Text = "4002";
						Controls.Press(sheet, "OK");
					}));
					var refused = Dialogs.WaitMessageBox();
					Assert.Equal("TPUID and AuthKey must be numbers from 0 to 4294967295!", Dialogs.MessageText(refused));
					Dialogs.Close(refused, DialogResult.OK);
					// A key above Int32's range is a valid unsigned key.
					Dialogs.On(sheet, f =>
					{
						// 3000000000 is above Int32.MaxValue (2147483647) but within
						// UInt32.MaxValue (4294967295), so it must be accepted. The TPUID typed
						// earlier is still in its box.
						boxes.Single(b => b.Name == "AUTHKEY_EDIT").Text = "3000000000";
						Controls.Press(f, "OK");
					});
					create.Wait();
					Assert.Equal(3000000000u, Convert.ToUInt32(Sessions(".").Single(s => Convert.ToUInt32(s["TPUID"]) == 4002)["AuthKey"]));
					// The new session must also appear in the result list that was already shown.
					Assert.Contains("4002", list.ResultNodes.ToArray().Select(n => n.DisplayName));
				}
			});
		}

		[Fact]
		public void GatewayAndSessionManagerPagesWriteTheirValues()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					engine.Select(Node(engine));
					engine.SelectView(1);
					// The action with image index 2 opens the "TPConnect Setup" sheet. Trigger
					// blocks while the sheet is open, so it runs on a task.
					var setup = Task.Run(() => engine.Trigger((Microsoft.ManagementConsole.Action)engine.ViewActions.First(a => (a as Microsoft.ManagementConsole.Action)?.ImageIndex == 2)));
					Dialogs.On(Dialogs.Wait(f => f.Text == "TPConnect Setup"), sheet =>
					{
						Controls.Named<TextBox>(sheet, "GC_TPSERVERCONN_EDIT").Text = "5000";
						Controls.Named<TextBox>(sheet, "SM_MAXSESSIONINACT_EDIT").Text = "900";
						Controls.Press(sheet, "OK");
					});
					setup.Wait();
					// Values from both the gateway page and the session manager page end up in the
					// one setup object.
					Assert.Equal(5000, Setup(".")["ServerPort"]);
					Assert.Equal(900, Setup(".")["SessionTO"]);
				}
			});
		}

		[Fact]
		public void SendConfigurationCopiesSettingsAndSessionsToThePickedServer()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole())
				{
					var pane = Pane(engine);
					// The picker's answer is set before the link is clicked, because the link's
					// handler asks the picker while it runs.
					DalroTo.StandIn.ObjectPicker.Choose("PRINTSRV2");
					// The link's handler ends with a modal message box, so the click runs on a
					// task that finishes only after the box is closed.
					var send = Task.Run(() => engine.Run(Node(engine), () => Controls.ClickLink(pane, "Send configuration")));
					var box = Dialogs.WaitMessageBox();
					Assert.Equal("The configuration was sent successfully.", Dialogs.MessageText(box));
					Dialogs.Close(box, DialogResult.OK);
					send.Wait();
					var target = Setup("PRINTSRV2");
					// The target is expected to hold the same port, server list and TPUIDs that
					// ThePaneListsSessionsAndSettings shows for the local machine.
					Assert.Equal(4000, target["ServerPort"]);
					Assert.Equal(new[] { "192.168.10.10" }, (string[])target["IPList"]);
					Assert.Equal(new uint[] { 1001, 1002 }, Sessions("PRINTSRV2").Select(s => Convert.ToUInt32(s["TPUID"])).OrderBy(t => t).ToArray());
				}
			});
		}
	}
}
