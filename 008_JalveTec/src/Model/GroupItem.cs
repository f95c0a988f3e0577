/*
 * Holds one group entry of a printer (group name, location, comment, duplex and color flags),
 * stored in PrinterModel.GroupList.
 */
namespace JalveTec.Model
{
    public class GroupItem : ModelBase<GroupItem>
    {
        private string group;

        public string Group
        {
            get => group;
            set => group = value;
        }

        public bool IsDuplex { get; set; }

        public bool IsColor { get; set; }

        public string Location { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Compares the five properties directly instead of ModelBase's JSON comparison;
        /// PrinterModel.Equals reaches this through SequenceEqual.
        /// </summary>
        public override bool Equals(GroupItem other)
        {
            if (other is null) return false;
            return Comment == other.Comment && Location == other.Location &&
                  IsDuplex == other.IsDuplex && IsColor == other.IsColor && Group == other.Group;
        }

    }
}
