/*
 * Describes a printer entry: session and target names, group data, location, comment, capability
 * and state flags, and a list of GroupItem entries. Clone copies the properties by hand; it gives
 * the group list its own List but shares the GroupItem objects and the IsCopiedFrom reference.
 * CreatePrinterModelForGroupListItems expands one model into a model per group entry. Each is a
 * clone with that entry's values overlaid and linked back to the source. Equals compares every
 * property except IsCopiedFrom and treats null and empty group lists alike, while GetHashCode uses
 * only the two names.
 */
using System.Collections.Generic;
using System.Linq;
using JalveTec.Extensions;
using JalveTec.Model.Interfaces;

namespace JalveTec.Model
{
    public class PrinterModel : ModelBase<PrinterModel>, IPrinterChange, IPrinterStatus
    {
        public override object Clone()
        {
            // Replaces the JSON round trip, so a property added to the class must also be added
            // here or clones lose it.
            var newInstance = new PrinterModel
            {
                Comment = Comment,
                SessionPrinterName = SessionPrinterName,
                IsDefault = IsDefault,
                IsFailed = IsFailed,
                IsSelected = IsSelected,
                IsNew = IsNew,
                Group = Group,
                GroupList = GroupList?.ToList(),
                Location = Location,
                IsDuplex = IsDuplex,
                IsColor = IsColor,
                IsExisting = IsExisting,
                EntryMode = EntryMode,
                TargetPrinterName = TargetPrinterName,
                TableComment = TableComment,
                Profile = Profile,
                IsCopiedFrom = IsCopiedFrom
            };

            return newInstance;
        }

        /// <summary>
        /// Set by CreatePrinterModelForGroupListItems to the model a copy was expanded from; Equals
        /// ignores it.
        /// </summary>
        public IPrinterStatus IsCopiedFrom { get; set; }

        public static IEnumerable<PrinterModel> CreatePrinterModelForGroupListItems(PrinterModel source)
        {
            // A null list gives null, not an empty sequence, so callers must check; an empty list
            // gives an empty sequence.
            if (source.GroupList == null) return null;
            // Select is lazy: every enumeration clones again, producing new objects and reading
            // the source's values as they are at that moment.
            return source.GroupList.Select(e =>
            {
                // The clone also copies GroupList, so each expanded model still carries the full
                // list of the source.
                var printerModel = (PrinterModel)source.Clone();
                printerModel.IsColor = e.IsColor;
                printerModel.IsDuplex = e.IsDuplex;
                printerModel.Location = e.Location;
                printerModel.Comment = e.Comment;
                printerModel.Group = e.Group;
                printerModel.IsCopiedFrom = source;
                return printerModel;
            });
        }

        public bool IsSelected { get; set; }

        public string SessionPrinterName { get; set; }

        public string TargetPrinterName { get; set; }

        private string group;

        public string Group
        {
            get => group;
            set => group = value;
        }

        public List<GroupItem> GroupList { get; set; }

        public bool IsDuplex { get; set; }

        public bool IsColor { get; set; }

        public string Location { get; set; }

        public string Comment { get; set; }

        public bool IsDefault { get; set; }

        public bool IsFailed { get; set; }

        public bool IsNew { get; set; }

        public bool IsExisting { get; set; }

        public string TableComment { get; set; }

        public EntryMode EntryMode { get; set; }

        public uint Profile { get; set; }

        /// <summary>
        /// Checks scalar properties first and returns at the first difference; the group lists are
        /// compared last.
        /// </summary>
        public override bool Equals(PrinterModel other)
        {
            if (other is null) return false;
            if (Comment != other.Comment) return false;
            if (SessionPrinterName != other.SessionPrinterName) return false;
            if (IsDefault != other.IsDefault) return false;
            if (IsSelected != other.IsSelected) return false;
            if (IsNew != other.IsNew) return false;
            if (Location != other.Location) return false;
            if (IsDuplex != other.IsDuplex) return false;
            if (IsColor != other.IsColor) return false;
            if (Group != other.Group) return false;
            if (IsFailed != other.IsFailed) return false;
            if (IsExisting != other.IsExisting) return false;
            if (EntryMode != other.EntryMode) return false;
            if (TargetPrinterName != other.TargetPrinterName) return false;
            if (TableComment != other.TableComment) return false;
            if (Profile != other.Profile) return false;
            // A null list counts as empty: null against an empty list is equal, null against one
            // item is not.
            var firstListEmptyOrNull = GroupList?.IsNullOrEmpty() ?? true;
            var secondListEmptyOrNull = other.GroupList?.IsNullOrEmpty() ?? true;
            if (firstListEmptyOrNull != secondListEmptyOrNull) return false;
            if (firstListEmptyOrNull && secondListEmptyOrNull) return true;
            // Both lists are non-empty here; SequenceEqual compares items in order with
            // GroupItem.Equals, so the same items in another order are unequal.
            return GroupList?.SequenceEqual(other.GroupList) ?? true;
        }

        /// <summary>
        /// Built from the printer names, which Equals compares too, so models that Equals finds
        /// equal hash alike whatever their group lists and copy sources.
        /// </summary>
        public override int GetHashCode()
        {
            return (SessionPrinterName, TargetPrinterName).GetHashCode();
        }
    }
}
