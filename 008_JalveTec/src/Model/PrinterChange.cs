/*
 * A change record holding only a selection flag, with ModelBase's JSON cloning and equality.
 */
using System.ComponentModel.DataAnnotations;
using JalveTec.Model.Interfaces;

namespace JalveTec.Model
{
    public class PrinterChange : ModelBase<PrinterChange>, IPrinterChange
    {
        public bool IsSelected { get; set; }
    }
}
