/*
 * Represents one printer in a list with sample values: names, a comment, location, group, colour
 * flag, and navigation and configuration mocks set to the summary page with grouping on.
 * Everything else starts at defaults: null commands and references, false flags. Only
 * IsInTransition is computed, and the four operations all throw. The printer list mock creates
 * three of these and overrides names, colour and group through object initializers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using JalveTec.Manager.Interfaces;
using JalveTec.Model;
using JalveTec.Model.Interfaces;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterItemViewModel : ViewModelBase, IPrinterItemViewModel
    {
        /// <summary>
        /// These initializers run before the constructor, which then replaces both instances, so
        /// the ones created here are discarded.
        /// </summary>
        public INavViewModel NavViewModel { get; set; } = new MockNavViewModel();

        public ICfgViewModel CfgViewModel { get; set; } = new MockCfgViewModel();

        public MockPrinterItemViewModel()
        {
            SessionPrinterName = "PhazorTec Deathray 2050XL";
            // The display name is copied once here. An object initializer that later sets
            // SessionPrinterName does not change it, so list items keep this constructor name for
            // display.
            SessionPrinterNameForDisplay = SessionPrinterName;
            TargetPrinterName = "PhazorTec Deathray 2050XL";
            IsColor = true;
            Comment = "High radiation, beware!";
            Location = "Example Street 1a, OG 5";
            Group = "關於線上圖書館上有（宋）王應麟 1819年刊本，還有香港中文大學《三字經釋句》版本，但不知此版本源於";
            // Summary page with grouping on is the pair for which CloseButtonVisibilityConverter
            // returns Visible.
            CfgViewModel = new MockCfgViewModel() { IsGroupingEnabled = true };
            NavViewModel = new MockNavViewModel() { Current = Pages.Summary };
        }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Get-only, so the constructor is the only place it can be set.
        /// </summary>
        public string Comment { get; }

        public bool IsAccessible { get; set; }

        public bool IsColor { get; set; }

        public bool IsDefault { get; set; }

        public bool IsDuplex { get; set; }

        public bool IsLocal { get; set; }

        public bool IsNew { get; set; }

        public string Location { get; set; }

        public string SessionPrinterName { get; set; }

        public string SessionPrinterNameForDisplay { get; set; }

        public bool HasProposed { get; set; }

        public bool HasWaiting { get; set; }

        public bool HasChanging { get; set; }

        public bool IsPrinterExisting { get; set; }

        /// <summary>
        /// True when either flag is set: HasWaiting true and HasChanging false gives true, and both
        /// false gives false.
        /// </summary>
        public bool IsInTransition => HasChanging || HasWaiting;

        public bool IsValidating { get; set; }

        public EntryMode EntryMode { get; set; }

        public string TargetPrinterName { get; set; }

        public PrinterModel Inner { get; set; }

        public IPrinterStatus Status { get; set; }


        public IChangeManager<IPrinterChange> Change { get; set; }

        public ICommand MakeDefaultCommand { get; set; }

        public ICommand OpenPrinterCommand { get; set; }

        public ICommand SelectCommand { get; set; }

        public ICommand ShowAccessHintCommand { get; set; }

        public ICommand RemoveCommand { get; set; }

        public bool IsFailed { get; set; }

        public string Group { get; set; }

        public void Accept()
        {
            throw new NotImplementedException();
        }

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            throw new NotImplementedException();
        }

        public void Unselect(ICollection<PrinterModel> unselectPrinters)
        {
            throw new NotImplementedException();
        }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

    }
}
