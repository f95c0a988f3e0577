/*
 * Supplies hint text for a data entity's property or header; GetHint always returns an empty
 * string.
 */
using System;
using System.ComponentModel;

namespace DalroTo.FailOver.MMC.Data.Metadata
{
    public class GroupDataEntityTypeDescriptor
    {
        public string GetHint(DataEntity data, PropertyDescriptor descr, bool bIsHeader) { return String.Empty; }
    }
}
