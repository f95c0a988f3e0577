/*
 * Describes a load-balanced queue whose clients share one editable comma-separated Clients column,
 * unlike the failover split into active and passive. Clients is validated as the Clients type, so
 * a single entry gets only an info marker. Name goes through the KeyName checks.
 */
using DalroTo.FailOver.MMC.Data.Bindings;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.FailOver.MMC.Data
{
  public class LoadBalancedDataEntity : HADataEntity
  {
    /// <summary>
    /// Gets or sets the clients assigned to this queue
    /// </summary>
    [LocalizedDisplayName("PROPERTY_Clients"), DefaultColumnWidth(350), MinimumColumnWidth(50)]
    [MappingGridCellTemplate(typeof(DynamicErrorIconTextBoxCell), Discriminator = EntityDataType.LoadBalanced)]
    [ValidationType(ValidationType.Clients)]
    public override string Clients { get; set; }


    [LocalizedDisplayName("PROPERTY_ClientNameInQueue"),
    System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), DefaultColumnWidth(300), MinimumColumnWidth(50)]
    [MappingGridCellTemplate(typeof(DynamicErrorIconTextBoxCell), Discriminator = EntityDataType.LoadBalanced)]
    [ValidationType(ValidationType.KeyName)]
    public override string Name { get; set; }

    /// <summary>
    /// Both constructors pass the name to the base type, and the parameterless one uses an empty
    /// string.
    /// </summary>
    public LoadBalancedDataEntity(string name) : base(name)
    {
    }

    public LoadBalancedDataEntity() : this(string.Empty)
    {
    }
  }
}
