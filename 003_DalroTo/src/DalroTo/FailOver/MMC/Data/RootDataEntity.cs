/*
 * Holds the failover and load-balanced collections that BindingSourceList exposes for binding.
 */
using System.Collections.ObjectModel;

namespace DalroTo.FailOver.MMC.Data
{
    public class RootDataEntity : DataEntity
    {
        public Collection<FailOverDataEntity> FailOverList { get; set; }
        public Collection<LoadBalancedDataEntity> LoadBalancedList { get; set; }
    }
}
