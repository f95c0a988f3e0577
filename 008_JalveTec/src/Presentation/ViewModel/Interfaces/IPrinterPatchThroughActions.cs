using System.Collections.Generic;
using JalveTec.Model;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    /// <summary>
    /// Patch through action as outsourced by accept / cancel dialog commands.
    /// </summary>
    public interface IPrinterPatchThroughActions
    {
        /// <summary>
        /// Accept commits and Cancel discards; Update and Unselect take the printers to act on.
        /// </summary>
        void Accept();
        void Cancel();
        void Update(ICollection<PrinterModel> updatePrinters);
        void Unselect(ICollection<PrinterModel> unselectPrinters);
    }
}
