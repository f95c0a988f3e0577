/*
 * Change entry that can be cloned through ICloneable and carries a settable selection flag.
 */
using System;

namespace JalveTec.Model.Interfaces
{
    public interface IPrinterChange : ICloneable
    {
        bool IsSelected { get; set; }
    }
}
