/*
 * Exercises the print-target data layer. It merges target groups by name into the WMI-backed model
 * while keeping existing ids, writes the file database as UTF-16 XML, and reports finished
 * futures, including a failing one, to a TaskWaiter callback. Each test gets its own state folder
 * from StandInState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalroTo.MMC.AutoConnect.Data;
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.MMC.CoreUI.Tools;
using Xunit;

namespace DalroTo.Tests
{
	public class DalroToMMCTests : StandInState
	{
		static Target Printer(string name) { return new Target { SessionPrinterName = name, TargetString = @"\\" + Environment.MachineName + @"\" + name }; }

		[Fact]
		public void TheDataModelMergesTargetGroupsIntoTheWmiDatabase()
		{
			var model = new AutoConnectDataModel(Environment.MachineName);
			model.Value = new RootEntity { TargetList = { new TargetGroup { Id = "{g1}", Name = "Floor1", Targets = new List<Target> { new Target { Id = "{t1}", SessionPrinterName = "Accounting" } } } } };

			model.UpdateTargetGroups(new[]
			{
				new TargetGroup { Name = "Floor1", Targets = new List<Target> { Printer("Accounting"), Printer("Reception") } },
				new TargetGroup { Name = "Floor2", Targets = new List<Target> { Printer("Reception") } }
			});

			// A new model reads back what the update stored, so these checks see the database, not
			// the object that was changed.
			var groups = new AutoConnectDataModel(Environment.MachineName).Value.TargetList;
			Assert.Equal(new[] { "Floor1", "Floor2" }, groups.Select(g => g.Name));
			Assert.Equal("{g1}", groups[0].Id);
			Assert.Equal("{t1}", groups[0].Targets[0].Id);
			// The ids made for the added Reception target and the Floor2 group are checked only by
			// length, because their values differ on each run.
			Assert.Equal(38, groups[0].Targets[1].Id.Length);
			Assert.Equal(38, groups[1].Id.Length);
			Assert.Equal(new object[] { 1, 1, "Generic PCL 6", "Floor 1" }, new object[] { groups[0].Targets[0].Color, groups[0].Targets[0].Duplex, groups[0].Targets[0].PrinterModel, groups[0].Targets[0].PrinterLocation });
			Assert.Equal(0, groups[0].Targets[1].Color);
		}

		[Fact]
		public void TheFileDatabaseIsWrittenForOlderVersionsThroughTPSvc()
		{
			var path = Path.Combine(Folder, "autoconnect.db");
			var model = new AutoConnectDataModel(null, false);
			model.DataSource.DatabaseLocation = path;
			model.Value = new RootEntity { TargetList = { new TargetGroup { Id = "{g1}", Name = "Floor1", Targets = new List<Target>() } } };

			Assert.Contains("<Name>Floor1</Name>", System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(path)));
			// Reading the model back must still work after the file with the .2 suffix is deleted.
			File.Delete(path + ".2");
			Assert.Equal("Floor1", model.Value.TargetList.Single().Name);
		}

		[Fact]
		public void FuturesReportTheirResultAndAFailureToTheWaiter()
		{
			var reported = new List<object>();
			// The callback may run on worker threads, hence the lock. A failed future adds its
			// parameter with nothing after the equals sign.
			var waiter = new TaskWaiter<Future<string>>((task, param) => { lock (reported) reported.Add(param + "=" + ((Future<string>)task).Value); });
			waiter.Add(new Future<string, int>(n => "ok" + n, 1), "first");
			waiter.Add(new Future<string, int>(n => { throw new InvalidOperationException(); }, 2), "second");
			ConsoleExtensions.WaitUntil(() => { lock (reported) return reported.Count == 2; }, 5);
			// Sorting removes the dependence on which future finishes first.
			Assert.Equal(new[] { "first=ok1", "second=" }, reported.Cast<string>().OrderBy(s => s));
		}
	}
}
