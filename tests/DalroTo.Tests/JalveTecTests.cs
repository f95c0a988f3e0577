/*
 * Exercises the app's non-WPF layers: printer backends driven through the task creators, registry
 * settings and policies, exception handling, localization, filter matching, the selection states
 * of printer view models, and model equality. The constructor copies TPAutoConnect.exe and its
 * seed file into a DalroTo folder under Folder, then points CommonProgramFiles at Folder. As a
 * result, every backend that Tpac builds uses the tool in the test's own folder. Registry keys
 * written by a test are deleted in finally blocks, so later tests see the defaults again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalveTec.Backend;
using JalveTec.Backend.Exceptions;
using JalveTec.Backend.Mock;
using JalveTec.Infrastructure.Commands;
using JalveTec.Infrastructure.ExceptionManagement;
using JalveTec.Infrastructure.ExceptionManagement.Handlers;
using JalveTec.Manager.Tasks;
using JalveTec.Model;
using JalveTec.Presentation.Converter.Helpers;
using JalveTec.Presentation.ViewModel;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services;
using Microsoft.Win32;
using Xunit;

namespace DalroTo.Tests
{
	/// <summary>The layers of the Printer Self Service app (008) that run without WPF.</summary>
	public class JalveTecTests : StandInState
	{
		/// <summary>
		/// A single adapter with an XmlSspsEntityFilter is shared by all tests; the tests hold no
		/// per-test state in it.
		/// </summary>
		static readonly PrinterAdapter Adapter = new PrinterAdapter(new XmlSspsEntityFilter());

		/// <summary>The selection tool where the app looks for it: %CommonProgramFiles%\DalroTo.</summary>
		public JalveTecTests()
		{
			var tool = Path.Combine(Folder, "DalroTo");
			Directory.CreateDirectory(Path.Combine(tool, "seed"));
			var output = Path.GetDirectoryName(typeof(PrinterBackend).Assembly.Location);
			File.Copy(Path.Combine(output, "TPAutoConnect.exe"), Path.Combine(tool, "TPAutoConnect.exe"));
			File.Copy(Path.Combine(output, "seed", "tpautoconnect.xml"), Path.Combine(tool, "seed", "tpautoconnect.xml"));
			// The variable is process-wide. xUnit constructs the class again for each test, so
			// each test sets it again to its own folder.
			Environment.SetEnvironmentVariable("CommonProgramFiles", Folder);
		}

		static PrinterBackend Tpac()
		{
			// A new backend is built on every call, so a test that changes registry values builds
			// it after the change.
			return new PrinterBackend(new TpacSettingsBackend(new DalroToRegistryBackend()), new AsyncProcessCreator(), new TpacPreconditionGuard());
		}

		static ICollection<PrinterModel> Run(TaskCreatorBase task, ICollection<PrinterModel> printers = null)
		{
			// GetAwaiter().GetResult() blocks and rethrows the task's own exception rather than an
			// AggregateException.
			return task.CreateTask(printers).GetAwaiter().GetResult();
		}

		static string States(IEnumerable<PrinterModel> printers)
		{
			// Each printer becomes name:XY, where X is "s" if selected and Y is "e" if existing,
			// with "-" for false. A selected printer that does not exist gives "P:s-".
			return string.Join(" ", printers.Select(p => p.TargetPrinterName + ":" + (p.IsSelected ? "s" : "-") + (p.IsExisting ? "e" : "-")));
		}

		static void SetPolicy(string key, string name, object value)
		{
			using (var opened = Registry.CurrentUser.CreateSubKey(key))
				opened.SetValue(name, value);
		}

		[Fact]
		public void FetchThroughTheSelectionToolGivesThePrinters()
		{
			var printers = Run(new FetchTaskCreator(Tpac(), Adapter));
			// The seed file is expected to give three printers, of which only Accounting is
			// selected and connected.
			Assert.Equal("Accounting:se Reception:-- Warehouse Labels:--", States(printers));
			Assert.Equal(@"\\PRINTSRV1\Accounting", printers.First().SessionPrinterName);
		}

		[Fact]
		public void ApplyWritesTheSelectionAndTheToolConnectsIt()
		{
			var printers = Run(new FetchTaskCreator(Tpac(), Adapter));
			printers.Single(p => p.TargetPrinterName == "Reception").IsSelected = true;
			printers.Single(p => p.TargetPrinterName == "Accounting").IsSelected = false;
			// After the selection is swapped and applied, Reception is expected to be selected and
			// existing while Accounting loses both.
			Assert.Equal("Accounting:-- Reception:se Warehouse Labels:--", States(Run(new ApplyTaskCreator(Tpac(), Adapter), printers)));
		}

		[Fact]
		public void ReloadAndRemapConnectTheSelection()
		{
			var state = Path.Combine(Folder, "tpautoconnect.xml");
			Run(new FetchTaskCreator(Tpac(), Adapter));
			foreach (var task in new TaskCreatorBase[] { new RefreshAndFetchTaskCreator(Tpac(), Adapter), new RemapTaskCreator(Tpac(), Adapter) })
			{
				var document = XDocument.Load(state);
				// The first printer in the saved state is marked as not existing before each task.
				// The expected "se" for Accounting then shows that both refresh and remap
				// connected it again.
				document.Root.Elements("Printer").First().SetElementValue("IsExisting", "0");
				document.Save(state);
				Assert.Equal("Accounting:se Reception:-- Warehouse Labels:--", States(Run(task)));
			}
		}

		[Fact]
		public void TheFileBackendKeepsTheSelection()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
			var backend = new FilePrinterBackend(Adapter);
			// XDG_DATA_HOME places the file backend's storage in the test folder, so nothing is
			// stored yet and the first fetch is empty.
			Assert.Empty(Run(new FetchTaskCreator(backend, Adapter)));
			var printers = new List<PrinterModel>
			{
				new PrinterModel { TargetPrinterName = "P1", SessionPrinterName = @"\\S\P1", IsSelected = true, EntryMode = EntryMode.MapCur,
					GroupList = new List<GroupItem> { new GroupItem { Group = "G", IsColor = true } } },
				new PrinterModel { TargetPrinterName = "P2", EntryMode = EntryMode.DpmNew }
			};
			var fetched = Run(new ApplyTaskCreator(backend, Adapter), printers);
			Assert.Equal("P1:se P2:--", States(fetched));
			// The group list and the entry mode are expected to survive the store-and-read round
			// trip; P2 is neither selected nor existing.
			Assert.Equal(printers[0].GroupList, fetched.First().GroupList);
			Assert.Equal(EntryMode.DpmNew, fetched.Last().EntryMode);
		}

		[Fact]
		public void RegistrySettingsGiveTheFlagsAndPoliciesComeFirst()
		{
			var localization = new LocalizationService(new SettingsLocalizationPersistance(new DalroToRegistryBackend()));
			var settings = new CfgViewModel(localization, new DalroToRegistryBackend());
			settings.BeginInit();
			Assert.False(settings.IsSelfServiceEnabled);
			// With no keys present, the defaults are self-service off and grouping on.
			Assert.True(settings.IsGroupingEnabled);

			SetPolicy(@"SOFTWARE\DalroTo\GardeRel", "PrinterSelfService", 1);
			SetPolicy(@"SOFTWARE\DalroTo\JalveTec", "IsGroupingEnabled", 1);
			// The policy value 0 is expected to win over the value 1 under the plain key.
			SetPolicy(@"SOFTWARE\Policies\DalroTo\JalveTec", "IsGroupingEnabled", 0);
			SetPolicy(@"SOFTWARE\DalroTo\JalveTec", "PrnSelLimit", 3);
			try
			{
				settings.BeginInit();
				// Assert.Equal compares the object arrays element by element with Equals, so the
				// limit must come back as uint: 3u passes, but an int 3 would not.
				Assert.Equal(new object[] { true, false, 3u }, new object[] { settings.IsSelfServiceEnabled, settings.IsGroupingEnabled, settings.MaxSelectedPrinters });
			}
			finally
			{
				// DeleteSubKeyTree throws if a key is missing; both trees were created by
				// SetPolicy above.
				Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\DalroTo");
				Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Policies\DalroTo");
			}

			// The designer's registry answers with self-service on.
			var mock = new CfgViewModel(localization, new MockDalroToRegistryBackend());
			mock.BeginInit();
			Assert.True(mock.IsSelfServiceEnabled);
			Assert.Equal("Summary", localization.GetLocalizedString("APP_HEADING_SUMMARY"));
		}

		[Fact]
		public void ToolErrorsBecomeTheAttentionMessageAndUnreachableUserDataCanBeRetried()
		{
			var manager = new ExceptionManager(null, new LocalizationService(new SettingsLocalizationPersistance(new DalroToRegistryBackend())));
			// As the exception queue does: each exception the policy throws is handled in turn, up to the one the dialog shows.
			Func<Exception, DetailException> handle = e =>
			{
				// HandleException must return true with the next exception each time; otherwise
				// the assertion fails instead of the loop continuing.
				while (!(e is DetailException))
					Assert.True(manager.HandleException(e, "default", out e));
				return (DetailException)e;
			};

			// An unknown command option makes the tool call fail. The detail is expected to carry
			// error code 1, the option as its parameter, and no retry.
			SetPolicy(@"SOFTWARE\DalroTo\TPAutoConnect", "GetPrinterSelectionCmd", "-Unknown");
			try
			{
				var failed = Assert.Throws<PrinterBackendException>(() => Tpac().GetData().GetAwaiter().GetResult());
				var detail = handle(failed);
				Assert.StartsWith("Call to TPAC self service.getprinterlist failed.", detail.Message);
				Assert.Equal(new object[] { 1u, "-Unknown", false }, new object[] { detail.ErrorCode, detail.Parameters, detail.CanRetry });
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\DalroTo");
			}

			var busy = handle(new AggregateException(new PrinterBackendException(PrinterBackendException.ErrorContext.WhileOpGet,
				new TpacCallException(TpacCallException.ErrorContext.Call, "", "-GetPrinterSelection", 236))));
			// A call failure with that exit code, wrapped as the exception queue receives it, is
			// expected to give this message and allow a retry.
			Assert.Equal(new object[] { "Group selected printers in the taskbar area.", true }, new object[] { busy.Message, busy.CanRetry });

			SetService("local", "TPAutoConnSvc", "Stopped");
			var stopped = Assert.Throws<PrinterBackendException>(() => Tpac().GetData().GetAwaiter().GetResult());
			// With TPAutoConnSvc stopped, the error context sits on the inner
			// PrinterBackendException, not on the exception thrown.
			Assert.Equal(PrinterBackendException.ErrorContext.ServiceNotRunning, ((PrinterBackendException)stopped.InnerException).Context);
		}

		[Fact]
		public void AnEventSourceThatCantBeRegisteredLeavesTheHandlingToTheDialog()
		{
			// Mono's file event log under a file (the tests' assembly) can't register a source, as
			// a user without administrative rights can't; the source is looked up once per domain.
			Isolated.Run(() =>
			{
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(typeof(JalveTecTests).Assembly.Location, "log"));
				try
				{
					var detail = new DetailException("Printer list failed.");
					// When the source cannot be registered, the handler must return the very same
					// exception so the dialog can handle it.
					Assert.Same(detail, new ELogHandler(null).HandleException(detail, Guid.NewGuid()));
				}
				finally
				{
					// The variable is process-wide, so it is cleared before any other test writes
					// to the event log.
					Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
				}
			});
		}

		[Fact]
		public void TheChosenLanguageGivesItsTranslations()
		{
			// The thread's UI culture is saved and restored in finally together with the locale,
			// so later tests on this thread read English texts.
			var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			var localization = new LocalizationService(new SettingsLocalizationPersistance(new MockDalroToRegistryBackend()));
			try
			{
				// As the language list of the About page sets it: a regional culture stands for its language.
				var settings = new CfgViewModel(localization, new MockDalroToRegistryBackend());
				settings.Language = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
				// The locale kept is the neutral language de, not de-DE.
				Assert.Equal("de", localization.SelectedLanguage.Name);
				Assert.Equal("Übersicht", localization.GetLocalizedString("APP_HEADING_SUMMARY"));
				// Static filter labels are expected to follow the new language as well.
				Assert.Equal("Farbdruck möglich", FltItemViewModel.FilterColor.Label);
				settings.Language = System.Globalization.CultureInfo.GetCultureInfo("it");
				Assert.Equal("Riepilogo", localization.GetLocalizedString("APP_HEADING_SUMMARY"));
			}
			finally
			{
				localization.SetLocale("en");
				System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void FilterKeywordsMatchTheirPropertiesAndOtherTextBecomesARecentSearch()
		{
			Func<string, bool, bool, IPrinterItemViewModel> item = (name, color, duplex) =>
				new PrinterItemViewModel(new PrinterModel { SessionPrinterName = name, TargetPrinterName = name, IsColor = color, IsDuplex = duplex, Location = "Floor 1" }, null, null, null, null, null);
			var printers = new[] { item("Color", true, false), item("Mono", false, true) };
			Func<string, string> matching = filter => string.Join(",", printers.Where(p => PrinterFilterProvider.FilterMainPredicate(p, filter)).Select(p => p.SessionPrinterName));
			// Traced: is:color matches Color, is:grayscale and is:duplex match Mono, "floor"
			// matches both through Location, "olo" matches the name Color, and is:Color with a
			// capital letter matches nothing.
			Assert.Equal(new[] { "Color", "Mono", "Mono", "Color,Mono", "", "Color" },
				new[] { matching("is:color"), matching("is:grayscale"), matching("is:duplex"), matching("floor"), matching("is:Color"), matching("olo") });

			var localization = new LocalizationService(new SettingsLocalizationPersistance(new MockDalroToRegistryBackend()));
			var filters = new FltViewModel(new NavViewModel(new CfgViewModel(localization, new MockDalroToRegistryBackend()), new LoadingViewModel()), localization);
			foreach (var text in new[] { "is:color", "first", "second", "third", " " })
			{
				filters.Filter = text;
				filters.LeaveFilterCommand.Execute(null);
			}
			var recent = filters.Filters.Where(f => f.FilterIcon == FilterType.IconRecent).Select(f => f.Filter);
			// The keyword and the blank text are not recorded, and of first, second and third only
			// the two newest remain, in order.
			Assert.Equal(new[] { "second", "third" }, recent);
		}

		[Fact]
		public void ASelectionGoesFromProposedThroughWaitingToTheBackendsState()
		{
			var list = new PrinterListViewModel(m => new PrinterItemViewModel(m, null, null, null, null, null));
			var counts = 0;
			list.RequestPrnListAction += (s, a) => counts += a == PrnListAction.UpdateSelectionCount ? 1 : 0;
			var fetched = Run(new FetchTaskCreator(Tpac(), Adapter));
			list.Update(fetched);
			var reception = list.Printers.Single(p => p.TargetPrinterName == "Reception");
			reception.IsSelected = true;
			// Proposing a selection changes the model's IsSelected at once, before Accept is
			// called.
			Assert.True(reception.HasProposed && reception.Inner.IsSelected);
			list.Accept();
			Assert.True(reception.HasWaiting && !reception.HasProposed);

			// StartApplyChanges and CompleteApplyChanges bracket the backend apply, as the app
			// does around it.
			reception.Change.StartApplyChanges();
			var applied = Run(new ApplyTaskCreator(Tpac(), Adapter), list.Printers.Select(p => p.Inner).ToList());
			reception.Change.CompleteApplyChanges();
			list.Update(applied);
			Assert.Equal(3, list.Printers.Count);
			// Update is expected to keep the existing view model for Reception rather than replace
			// it, and to end its transition.
			Assert.Same(reception, list.Printers.Single(p => p.TargetPrinterName == "Reception"));
			Assert.False(reception.IsInTransition);
			Assert.True(reception.IsSelected && reception.Inner.IsExisting);
			Assert.True(counts >= 2);
		}

		[Fact]
		public void ModelCopiesAndCollectionChangesKeepTheirData()
		{
			var failed = new PrinterModel { TargetPrinterName = "P", IsFailed = true };
			// Clone must give an equal model even when IsFailed is set.
			Assert.Equal(failed, failed.Clone());
			// Equal models hash alike: an empty group list counts as none.
			Assert.Contains(new PrinterModel { TargetPrinterName = "P", IsFailed = true, GroupList = new List<GroupItem>() }, new HashSet<PrinterModel> { failed });

			var collection = new RangedObservableCollection<string> { "old" };
			RangeChange<string> change = null;
			collection.RangeChanged += (s, c) => change = c;
			collection[0] = "new";
			// Assigning through the indexer raises a single RangeChanged with the new item in Add
			// and the replaced item in Del.
			Assert.Equal(new[] { "new", "old" }, new[] { change.Add.Single(), change.Del.Single() });
		}
	}
}
