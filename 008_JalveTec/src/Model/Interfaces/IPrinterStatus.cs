/*
 * Settable printer status record with session and target names, duplex and color flags, location,
 * comments, default, new and existing flags, entry mode, profile and group data.
 */
using System.Collections.Generic;

namespace JalveTec.Model.Interfaces
{
    public interface IPrinterStatus
    {
        string SessionPrinterName { get; set; }
        string TargetPrinterName { get; set; }
        bool IsDuplex { get; set; }
        bool IsColor { get; set; }
        string Location { get; set; }
        string Comment { get; set; }
        bool IsDefault { get; set; }
        bool IsNew { get; set; }
        bool IsExisting { get; set; }
        string TableComment { get; set; }
        EntryMode EntryMode { get; set; }
        uint Profile { get; set; }
        string Group { get; set; }
        List<GroupItem> GroupList { get; set; }
        /// <summary>
        /// IsCopiedFrom holds another IPrinterStatus, so one status can reference another.
        /// </summary>
        IPrinterStatus IsCopiedFrom { get; set; }
    }
}
