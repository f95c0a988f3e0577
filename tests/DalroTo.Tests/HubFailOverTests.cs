using System;
using System.Collections;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalroTo.FailOver.MMC.Data;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.FailOver.MMC.SnapIn.Forms.Editing;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;
using Microsoft.Win32;
using Xunit;

namespace DalroTo.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so deriving from StandInState gives each test its
	/// own state folder and DALROTO_STATE value.
	/// </summary>
	public class HubFailOverTests : StandInState
	{
		static ConsoleEngine StartConsole(Type snapIn)
		{
			DalroTo.StandIn.Win32.Register();
			return ConsoleEngine.Start(new[] { snapIn }, null, false);
		}

		static ScopeNode FailOverNode(ConsoleEngine engine) { return engine.Node(engine.Computer, "High Availability"); }

		static ManagementObject GlobalExtension() { return new ManagementClass(@"\\.\ROOT\DalroTo:TPSrvGlobalEx").GetInstances().Cast<ManagementObject>().Single(); }

		/// <summary>
		/// Each group becomes "Name=Members", such as "Floor3=CLIENT07,CLIENT08", sorted so the
		/// result does not depend on WMI enumeration order.
		/// </summary>
		static string[] Groups() { return new ManagementClass(@"\\.\ROOT\DalroTo:HA3Groups").GetInstances().Cast<ManagementObject>().Select(g => g["Name"] + "=" + g["Members"]).OrderBy(s => s).ToArray(); }

		/// <summary>Shows the fail-over view and waits for its grid to be loaded.</summary>
		static HAGroupGridView Grid(ConsoleEngine engine, int rows)
		{
			// Selecting the node returns its view. The grid is found on the snap-in's thread
			// because that thread owns its controls.
			var view = ((FormView)engine.Select(FailOverNode(engine))).Control;
			var grid = engine.Run(FailOverNode(engine), () => Controls.All<HAGroupGridView>(view).Single());
			// Loading is asynchronous, so this polls, up to the default 20 seconds, until the grid
			// is initialized and holds exactly the given row count.
			ConsoleExtensions.WaitUntil(() => engine.Run(FailOverNode(engine), () => grid.Initialized && grid.Rows.Count == rows));
			return grid;
		}

		static string[] Rows(ConsoleEngine engine, HAGroupGridView grid)
		{
			// Each row's cell values are joined by "|". For example, the seeded Floor1 group reads
			// "CLIENT01|CLIENT02|Floor1".
			return engine.Run(FailOverNode(engine), () => grid.Rows.Cast<DataGridViewRow>()
				.Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray());
		}

		[Fact]
		public void TheHubNodeAppearsOnlyWithTheServerExtension()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole(typeof(DalroTo.Hub.MMC.TPACMMCSnapInExtension)))
					Assert.NotNull(engine.Node(engine.Computer, "Hub Cloud Management"));
				// DALROTO_STATE is a process-wide environment variable, so the isolated domain
				// sees the test's folder. Removing the TPSrvGlobalEx class from local.xml leaves
				// the second console without it.
				var file = System.IO.Path.Combine(Environment.GetEnvironmentVariable("DALROTO_STATE"), "machines", "local.xml");
				var machine = System.Xml.Linq.XDocument.Load(file);
				machine.Descendants("class").Single(c => (string)c.Attribute("name") == "TPSrvGlobalEx").Remove();
				machine.Save(file);
				using (var engine = StartConsole(typeof(DalroTo.Hub.MMC.TPACMMCSnapInExtension)))
					Assert.Empty(engine.Children(engine.Computer));
			});
		}

		[Fact]
		public void TheHubPageShowsTheSnapInDescription()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole(typeof(DalroTo.Hub.MMC.TPACMMCSnapInExtension)))
				{
					var node = engine.Node(engine.Computer, "Hub Cloud Management");
					var page = ((FormView)engine.Select(node)).Control;
					Assert.Equal("HUBCLOUDMGMT.exe management console", engine.Run(node, () => Controls.Named<Label>(page, "description").Text));
				}
			});
		}

		[Fact]
		public void TheInstallersRegisterTheirSnapInNames()
		{
			// Deleting the MMC key first means every value read below was written by these
			// installers. This test does not use Isolated.Run.
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MMC", false);
			new DalroTo.Hub.MMC.CysaRelSnapIn().Install(new Hashtable());
			new DalroTo.FailOver.MMC.BrilaRaSnapIn().Install(new Hashtable());
			var hub = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}");
			var failOver = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MMC\SnapIns\FX:{614ED486-532E-451C-A886-3C5C4F1BE46D}");
			Assert.Equal("HUBCLOUDMGMT.exe", hub.GetValue("NameString"));
			Assert.Equal(typeof(DalroTo.Hub.MMC.CysaRelSnapIn).Assembly.GetName().Version.ToString(), hub.GetValue("Version"));
			Assert.Equal(1, failOver.GetValue("SuppressActionsPane"));
			new DalroTo.Hub.MMC.CysaRelSnapIn().Uninstall(new Hashtable());
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}"));
		}

		[Fact]
		public void TheFailOverViewListsTheGroupsAndTheModeAndTheConsoleRefreshReloadsThem()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole(typeof(DalroTo.FailOver.MMC.TPACMMCSnapInExtension)))
				{
					var grid = Grid(engine, 2);
					Assert.Equal(new[] { "CLIENT01|CLIENT02|Floor1", "CLIENT03|CLIENT04,CLIENT05|Floor2" }, Rows(engine, grid));
					var view = ((FormView)engine.SelectedView).Control;
					Assert.Contains("Fail-over", engine.Run(FailOverNode(engine), () => Controls.All<LinkLabel>(view).Select(l => l.Text).ToArray()));

					// A group added straight to WMI shows in the view only after the Refresh verb,
					// which the second Grid call waits for.
					var group = new ManagementClass(@"\\.\ROOT\DalroTo:HA3Groups").CreateInstance();
					group["Name"] = "Floor3";
					group["Members"] = "CLIENT06";
					group.Put();
					engine.Verb(StandardVerbs.Refresh);
					Grid(engine, 3);
				}
			});
		}

		[Fact]
		public void TheEditorWritesGroupsAndModeBack()
		{
			Isolated.Run(() =>
			{
				using (var engine = StartConsole(typeof(DalroTo.FailOver.MMC.TPACMMCSnapInExtension)))
				{
					Grid(engine, 2);
					var edit = engine.NodeActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == "Edit groups");
					// The action is triggered on a task so this thread stays free to find and
					// drive the editor; open.Wait then waits for that task to end.
					var open = Task.Run(() => engine.Trigger(edit));
					Dialogs.On(Dialogs.Wait<GroupEditor>(), editor =>
					{
						var mode = Controls.Named<ComboBox>(editor, "comboBoxMode");
						mode.SelectedItem = EntityDataType.LoadBalanced;
						// Setting SelectedItem in code does not raise SelectionChangeCommitted, so
						// the handler is invoked as a user's choice would invoke it.
						typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mode, new object[] { EventArgs.Empty });
						var grid = Controls.Named<HAGroupGridView>(editor, "haGroupGridView");
						// The grid indexer takes column, then row: column 1 of row 1 holds the
						// Floor2 group's name.
						grid[1, 1].Value = "Floor2a";
						// "Delete group" of the context menu, while a click has a cell of that group in its editor.
						grid.ClearSelection();
						grid.CurrentCell = grid[1, 0];
						grid.BeginEdit(true);
						((GroupEditingContextMenuStrip)typeof(GroupEditor).GetProperty("GridContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor)).RemoveRow.PerformClick();
						Controls.Named<Button>(editor, "btnAddRow").PerformClick();
						grid[0, 1].Value = "CLIENT07,CLIENT08";
						grid[1, 1].Value = "Floor3";
						Controls.Press(editor, "OK");
					});
					open.Wait();
					// The groups reach WMI after the dialog closes, so the test polls for the new
					// group before comparing the full list.
					ConsoleExtensions.WaitUntil(() => Groups().Contains("Floor3=CLIENT07,CLIENT08"));
					Assert.Equal(new[] { "Floor2a=CLIENT03,CLIENT04,CLIENT05", "Floor3=CLIENT07,CLIENT08" }, Groups());
					Assert.Equal(0u, GlobalExtension()["HA3Mode"]);
				}
			});
		}

		[Fact]
		public void AGroupPolicyLockKeepsTheEditorClosed()
		{
			Isolated.Run(() =>
			{
				// The policy flags are stored before the console starts, so it reads them as it
				// loads.
				var settings = GlobalExtension();
				settings["isgp_HA3Groups"] = true;
				settings["isgp_HA3Mode"] = true;
				settings.Put();
				using (var engine = StartConsole(typeof(DalroTo.FailOver.MMC.TPACMMCSnapInExtension)))
				{
					var grid = Grid(engine, 2);
					Assert.False(engine.NodeActions.OfType<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == "Edit groups").Enabled);
					Assert.Equal(0, engine.Run(FailOverNode(engine), () => grid.GreyOutStartingLine));
				}
			});
		}

		[Fact]
		public void TheValidatorReportsEmptyNamesCommasAndDuplicates()
		{
			var root = new RootDataEntity
			{
				LoadBalancedList = new System.Collections.ObjectModel.Collection<LoadBalancedDataEntity>
				{
					new LoadBalancedDataEntity("") { Clients = "A,B" },
					new LoadBalancedDataEntity("X,Y") { Clients = "C,D" },
					new LoadBalancedDataEntity("Floor") { Clients = "E,F" },
					new LoadBalancedDataEntity("Floor") { Clients = "G,H" }
				}
			};
			Assert.False(DataEntityValidator.ValidateData(new BindingSourceList(EntityDataType.LoadBalanced, root)));
			// Each entity's name error sits in CustomProperties under "ErrorInfo::Name", with the
			// message as Second. Both duplicates are flagged, not only the later one.
			var errors = root.LoadBalancedList.Select(e => ((DalroTo.MMC.CoreUI.Tools.Tuple<DalroTo.MMC.CoreUI.Types.ErrorIcon, string>)e.CustomProperties["ErrorInfo::Name"]).Second).ToArray();
			Assert.Equal(new[] { "You haven't entered a name!", "The character \",\" is not allowed.", "The key \"Floor\" already exists.", "The key \"Floor\" already exists." }, errors);
		}
	}
}
