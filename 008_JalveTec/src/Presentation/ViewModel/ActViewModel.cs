/*
 * Drives the printer-selection page: user commands and per-item actions go to the printer manager
 * and backends, and each printer set the manager publishes is reshaped before it reaches the group
 * list. Data from prnManager.DataChanged is marked failed, pruned by name, stripped of project
 * duplicates of local printers and given single-group info, then passed to prnGroupList.Update.
 * Selected new printers that don't exist yet then prompt a confirmation dialog. Manager calls run
 * through Task.Run and are skipped while self-service is disabled, and busy and validation state
 * are mirrored from the loading view model and the group list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JetBrains.Annotations;
using JalveTec.Backend.Interfaces;
using JalveTec.Presentation.Commands;
using JalveTec.Extensions;
using JalveTec.Manager;
using JalveTec.Manager.Interfaces;
using JalveTec.Model;
using JalveTec.Model.Interfaces;
using JalveTec.Presentation.ViewModel.Interfaces;
using System.Collections.Generic;
using JalveTec.Presentation.Views;
using NLog;
using System.ComponentModel.DataAnnotations;
using JalveTec.Services.Interfaces;



namespace JalveTec.Presentation.ViewModel {
    public class ActViewModel : ViewModelBase, IActViewModel, System.ComponentModel.ISupportInitialize {

        [NotNull] private readonly IPrinterGroupListViewModel prnGroupList;
        /// <summary>
        /// Change state owned by this view model alone; HasWaiting, HasChanging and HasProposed
        /// read from it, and SetIsfailed depends on those three.
        /// </summary>
        private readonly IChangeManager<IPrinterChange> change = new ChangeManager<IPrinterChange>();
        private readonly IPrnManager prnManager;

        private readonly INavViewModel navViewModel;
        private readonly ICfgViewModel cfgViewModel;
        private readonly IDefaultPrinterBackend defaultPrinterBackend;
        private readonly IPrinterSettingBackend printerSettingBackend;
        private readonly IExceptionQueueService exceptionQueueService;

        private readonly ILoadingViewModel loadingViewModel;
        /// <summary>
        /// Starts true, the same value the group list handler sets when its Selected count is 0.
        /// </summary>
        private bool isValidating = true;

        public ActViewModel(
            [NotNull] IPrinterGroupListViewModel prnGroupList,
            INavViewModel navViewModel,
            ICfgViewModel cfgViewModel,
            IPrnManager prnManager,
            IDefaultPrinterBackend defaultPrinterBackend,
            IPrinterSettingBackend printerSettingBackend,
            IExceptionQueueService exceptionQueueService,
            ILoadingViewModel loadingViewModel) {

            this.defaultPrinterBackend = defaultPrinterBackend;
            this.printerSettingBackend = printerSettingBackend;
            this.exceptionQueueService = exceptionQueueService;
            this.loadingViewModel = loadingViewModel;

            this.cfgViewModel = cfgViewModel;
            this.prnGroupList = prnGroupList;
            this.navViewModel = navViewModel;
            this.prnManager = prnManager;

            AcceptCommand = new RelayCommand(this.Accept);
            CancelCommand = new RelayCommand(this.Cancel);
            UpdateCommand = new RelayCommand(this.Update);
            ReloadCommand = new RelayCommand(this.Reload);
            CloseCommand = new WindowShutdownCommand();

            this.HookupEvents();
        }

        /// <summary>
        /// Creates no commands and subscribes to no events; every dependency field stays null.
        /// </summary>
        public ActViewModel() {
        }

        /// <summary>
        /// IsWorking is re-raised from the loading view model. IsValidating copies the group list's
        /// flag, and a change of Selected also sets it, to true only when Selected is 0, so
        /// whichever event arrives last wins.
        /// </summary>
        private void HookupEvents() {
            loadingViewModel.PropertyChanged += (sender, args) => {
                if (args.PropertyName == nameof(this.IsWorking))
                    OnPropertyChanged(nameof(this.IsWorking));
            };
            prnManager.DataChanged += this.WhenBackendDataChanged;
            prnManager.WorkChanged += this.WhenBackendWorkChanged;

            prnGroupList.RequestPrnListAction += this.RequestPrnListAction;
            prnGroupList.RequestPrnItemAction += this.RequestPrnItemAction;
            prnGroupList.PropertyChanged += (sender, args) => {
                if (args.PropertyName == nameof(prnGroupList.IsValidating)) {
                    this.IsValidating = this.prnGroupList.IsValidating;
                }
                if (args.PropertyName == nameof(prnGroupList.Selected)) {
                    this.IsValidating = this.prnGroupList.Selected == 0;
                }
            };
        }

        #region private methods & properties
        /// <summary>
        /// Senders that aren't printer items are ignored. Default sets the default printer and then
        /// refetches the data; Properties only opens the dialog; Remove applies the pending changes
        /// without the selection limit check.
        /// </summary>
        private async void RequestPrnItemAction(object sender, PrnItemAction prnItemAction) {
            if (!(sender is IPrinterItemViewModel printerItem)) { return; }
            switch (prnItemAction) {
                case PrnItemAction.Default:
                    this.defaultPrinterBackend.SetDefaultPrinter(printerItem.SessionPrinterName);
                    await this.FetchAsync();
                    break;
                case PrnItemAction.Properties:
                    this.printerSettingBackend.OpenPrinterPropertiesDialog(printerItem.SessionPrinterName);
                    break;
                case PrnItemAction.Remove:
                    await this.ApplyAsync(true);
                    break;
            }
        }

        private void RequestPrnListAction(object sender, PrnListAction prnListAction) {}
        #endregion

        #region view commands
        [NotNull] public ICommand AcceptCommand { get; }
        [NotNull] public ICommand CancelCommand { get; }
        [NotNull] public ICommand UpdateCommand { get; }
        [NotNull] public ICommand ReloadCommand { get; }
        [NotNull] public ICommand CloseCommand { get; }
        #endregion

        #region data binding impl

        public bool IsValidating {
            get => this.isValidating;
            private set {
                if (value == this.isValidating) { return; }
                this.isValidating = value;
                this.OnPropertyChanged(nameof(this.IsValidating));
            }
        }
        #endregion

        private void WhenBackendWorkChanged(object sender, bool value) {
            this.loadingViewModel.IsWorking = value;
        }

        private async void WhenBackendDataChanged(object sender, ICollection<PrinterModel> printerItems) {
            // IsFailed must be set first, because SetNewList uses it to pick which of two
            // same-named printers to drop.
            printerItems = this.SetIsfailed(printerItems);
            // After pruning by name, a printer that isn't OnlySel and doesn't exist yet is dropped
            // by reference when a LocCur printer has the same target and session name, so only the
            // local entry reaches the list.
            printerItems = this.SetNewList(printerItems);

            // Collect the local printers
            var localPrinters = printerItems.Where(p => p.EntryMode == EntryMode.LocCur).ToArray();

            // Build list of project duplicates
            var duplicates = printerItems
                .Where(p => p.EntryMode != EntryMode.OnlySel)
                .Where(p => !p.IsExisting)
                .Where(p => localPrinters.Any(lp => lp.TargetPrinterName == p.TargetPrinterName && lp.SessionPrinterName == p.SessionPrinterName)).ToList();

            // Remove project duplicates of local printers from printerItems not to be added in viewModels
            printerItems = printerItems.Where(p => !duplicates.Any(dp => ReferenceEquals(dp, p))).ToList();


            // take the infos of the single group entry for newly mapped printers
            printerItems.Where(p => p.EntryMode == EntryMode.MapNew).Where(p => p.GroupList?.Count == 1).ForEach(p => {
                // Only MapNew printers with exactly one group entry copy colour, duplex, comment,
                // location and group from it; with zero or several entries, or a null list, they
                // keep their own values.
                p.IsColor = p.GroupList.First().IsColor;
                p.IsDuplex = p.GroupList.First().IsDuplex;
                p.Comment = p.GroupList.First().Comment;
                p.Location = p.GroupList.First().Location;
                p.Group = p.GroupList.First().Group;
            });

            /* take the infos of the single group entry for custom existing printers */
            printerItems.Where(p => p.EntryMode == EntryMode.MapCur && !p.IsExisting).Where(p => p.GroupList?.Count == 1).ForEach(p => {
                // MapCur printers that don't exist yet copy the same fields except Group, which
                // keeps its own value.
                p.Comment = p.GroupList.First().Comment;
                p.Location = p.GroupList.First().Location;
                p.IsColor = p.GroupList.First().IsColor;
                p.IsDuplex = p.GroupList.First().IsDuplex;
            });

            this.prnGroupList.Update(printerItems);

            // For example, a selected MapNew printer with IsExisting false triggers the dialog,
            // while a selected DpmNew printer that already exists does not.
            var problematicPrinters = printerItems
                .Where(i => i.IsSelected)
                .Where(i => i.EntryMode == EntryMode.DpmNew || i.EntryMode == EntryMode.MapNew)
                .Where(i => !i.IsExisting).ToArray();
            if (problematicPrinters.Any()) {

                var result = new UpdateConf().ShowDialog();
                // Only an explicit true result starts a remap; any other result unselects those
                // printers.
                if (true == result)
                    await this.RemapAsync();
                else
                    this.prnGroupList.Unselect(problematicPrinters);
            }

            // Runs last, after any remap or unselect.
            this.prnGroupList.UpdateVisibilePrinters();
        }

        /// <summary>
        /// These wrappers pass null for both manager arguments and, through Task.Run, run the
        /// manager call on the thread pool rather than the calling thread.
        /// </summary>
        private async Task FetchAsync() {
            if (!cfgViewModel.IsSelfServiceEnabled) { return; }
            await Task.Run(async () => { await this.prnManager.FetchAsync(null, null); });
        }
        private async Task RefreshAndFetchAsync() {
            if (!cfgViewModel.IsSelfServiceEnabled) { return; }
            await Task.Run(async () => { await this.prnManager.RefreshAndFetchAsync(null, null); });
        }
        private async Task RemapAsync() {
            if (!cfgViewModel.IsSelfServiceEnabled) { return; }
            await Task.Run(async () => { await this.prnManager.RemapAsync(null, null); });
        }
        /// <summary>
        /// isRemove skips the limit check, and a limit that isn't positive disables it. Example:
        /// limit 5 with 7 selected, 3 of them with a proposed change, throws with curNew 3, curOld
        /// 4, max 5 before the group list's Accept runs.
        /// </summary>
        private async Task ApplyAsync(bool isRemove) {
            if (!cfgViewModel.IsSelfServiceEnabled) { return; }
            var allPrinters = this.prnGroupList.GetPrinterModels().ToArray();
            // Throw if too many printers selected
            if (false == isRemove) {
                var maxSelectedPrinters = this.cfgViewModel.MaxSelectedPrinters;
                if (maxSelectedPrinters > 0) {
                    var selectedPrinters = allPrinters.Where(p => p.IsSelected).ToArray();
                    var all = (uint) selectedPrinters.Length;
                    if (all > maxSelectedPrinters) {
                        var cur = (uint) selectedPrinters.Count(p => p.Change?.HasProposed ?? false);
                        throw new PrnSelLimitExceededException(cur, all - cur, maxSelectedPrinters);
                    }
                }
            }

            this.prnGroupList.Accept();
            await this.ApplyInternAsync(allPrinters);
        }




        /// <summary>
        /// Returns early unless some item HasWaiting; otherwise the inner model of every item, not
        /// just the waiting ones, goes to the manager, together with actions that start and
        /// complete the apply on each item's Change.
        /// </summary>
        private async Task ApplyInternAsync(IPrinterItemViewModel[] allPrinters) {
            if (!allPrinters.Any(p => p.HasWaiting)) { return; }
            var curPrintersInner = allPrinters.Select(p => p.Inner).ToList();
            var changed = allPrinters.ToList();

            Action before = () => { foreach (var p in changed) { p.Change.StartApplyChanges(); } };
            Action after = () => { foreach (var p in changed) { p.Change.CompleteApplyChanges(); } };

            await Task.Run(async () => { await this.prnManager.ApplyAsync(before, after, curPrintersInner); });
        }













        #region command methods
        /// <summary>
        /// A selection over the limit is queued for display and keeps the user on this page; other
        /// exceptions are not caught here.
        /// </summary>
        private async void Accept() {
            try {
                await this.ApplyAsync(false);
            } catch (PrnSelLimitExceededException e) {
                exceptionQueueService.EnqueueException(e);
                return;
            }

            this.navViewModel.SwitchToPageCommand.Execute(Pages.Summary);
        }

        private void Cancel() {
            this.prnGroupList.Cancel();
            this.navViewModel.SwitchToPageCommand.Execute(Pages.Summary);
        }

        private async void Reload() {
            await this.RefreshAndFetchAsync();

        }

        private async void Update() {
            await this.RemapAsync();
        }
        #endregion View Commands

        public bool IsWorking => this.loadingViewModel.IsWorking;
        /// <summary>
        /// The first fetch starts here and is not awaited.
        /// </summary>
        public async void BeginInit() { await this.FetchAsync(); }
        public void EndInit() { }
        public virtual bool HasWaiting => this.change.HasWaiting;
        public virtual bool HasChanging => this.change.HasChanging;
        public virtual bool HasProposed => this.change.HasProposed;

        /// <summary>
        /// Sets IsFailed to true only for printers that are selected and don't exist yet, and only
        /// while this view model's change manager has nothing changing, proposed or waiting; every
        /// other printer gets false. Returns the same collection.
        /// </summary>
        public virtual ICollection<PrinterModel> SetIsfailed(ICollection<PrinterModel> printerItems) {
            foreach (var p in printerItems) {
                p.IsFailed =
                    p.IsSelected &&
                    !p.IsExisting &&
                    !this.HasChanging &&
                    !this.HasProposed &&
                    !this.HasWaiting;
            }

            return printerItems;
        }

        /// <summary>
        /// Keys by the text after the last backslash, so a server path ending in P1 and a plain P1
        /// collide. On a collision, a failed first-seen entry is removed, otherwise a failed
        /// newcomer is; if neither failed, both stay. Items are removed from the passed collection
        /// while a copy is iterated.
        /// </summary>
        public ICollection<PrinterModel> SetNewList(ICollection<PrinterModel> printerItems) {
            Dictionary<string, PrinterModel> res = new Dictionary<string, PrinterModel>();

            var prnList = printerItems.ToList();
            foreach (var prn in prnList) {
                var name = prn.SessionPrinterName.Substring(prn.SessionPrinterName.LastIndexOf('\\') + 1);
                var failed = prn.IsFailed;
                if (res.ContainsKey(name)) {
                    if (res[name].IsFailed) {
                        printerItems.Remove(res[name]);
                    } else if (failed) {

                        printerItems.Remove(prn);
                    }



                } else {
                    res.Add(name, prn);
                }
            }

            return printerItems;
        }
    }
}
