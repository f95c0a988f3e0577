using System;

namespace DalroTo.MMC.CoreUI.Types
{
    /// <summary>
    /// Name used for this property in comma separated output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CommaSeperatedValueNameAttribute : Attribute
    {
        public string Name { get; set; }

        public CommaSeperatedValueNameAttribute(string name)
        {
            this.Name = name;
        }
    }

    /// <summary>
    /// May be repeated; each instance pairs a name with a bit mask.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CommaSeperatedValueBitmaskAttribute : CommaSeperatedValueNameAttribute
    {
        public int Mask { get; set; }

        public CommaSeperatedValueBitmaskAttribute(string name, int mask)
            : base(name)
        {
            this.Mask = mask;
        }
    }

    // This attribute denotes whether a column can be hided via the available hider in the mmc grid view
    // If no attribute was set, the column can be hided
    public class ColumnHideabilityAttribute : Attribute
    {
        /// <summary>
        /// Set through the property; the constructor leaves it false.
        /// </summary>
        public bool Hideable { get; set; }

        public ColumnHideabilityAttribute()
        { }
    }
}
