/*
 * Holds a failover queue's clients in two editable columns: one active client and a
 * comma-separated list of passive ones. Clients is hidden and not serialized. Its getter rebuilds
 * the list from the two columns, and its setter splits a list back into them.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using DalroTo.FailOver.MMC.Data.Bindings;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.FailOver.MMC.Data
{
  public class FailOverDataEntity : HADataEntity
  {
    /// <summary>
    /// Gets or sets the clients assigned to this queue, first active, then pending
    /// </summary>
    [Browsable(false), XmlIgnore]
    public override string Clients
    {
      get
      {
        // Example: active "A" and passive "" give "A,", and the trim turns that into "A".
        base.Clients = (this.ActiveClient + "," + this.PassiveClient).TrimEnd(new[] { ',', ' ' });
        return base.Clients;
      }
      set
      {
        base.Clients = value;

        // A null list clears both columns instead of failing in Split.
        if(base.Clients == null)
        {
          this.ActiveClient = string.Empty;
          this.PassiveClient = string.Empty;

          return;
        }

        var clients = base.Clients.Split(new[] {','});

        this.ActiveClient = clients[0];
        this.PassiveClient = string.Empty;

        // When the first entry is empty, as in ",B", no passive clients are kept.
        if (this.ActiveClient.Length > 0)
        {
          for (int i = 1; i < clients.Length; i++)
          {
            // Repeats of the active client are dropped, so "A,B,A,C" leaves passive "B,C".
            if (!clients[i].Equals(this.ActiveClient))
            {
              this.PassiveClient += clients[i] + ",";
            }
          }
        }
        // Removes the trailing comma left by the loop.
        this.PassiveClient = this.PassiveClient.Trim(new[] {',', ' '});
      }
    }

    /// <summary>
    /// Gets or sets the active Clients
    /// </summary>
    [LocalizedDisplayName("PROPERTY_ActiveClient"), DefaultColumnWidth(100), MinimumColumnWidth(50)]
    [MappingGridCellTemplate(typeof(DynamicErrorIconTextBoxCell), Discriminator = EntityDataType.FailOver)]
    [ValidationType(ValidationType.ActiveClient)]
    public string ActiveClient
    {
      // The validator's empty-name and duplicate checks apply to this value.
      get; set;
    }
    
    /// <summary>
    /// Gets or sets the pending Clients
    /// </summary>
    [LocalizedDisplayName("PROPERTY_PassiveClient"), DefaultColumnWidth(250), MinimumColumnWidth(50)]
    public string PassiveClient
    {
      get; set;
    }

    [LocalizedDisplayName("PROPERTY_ClientNameInQueue"),
    EditorBrowsable(EditorBrowsableState.Never), DefaultColumnWidth(300), MinimumColumnWidth(50)]
    [MappingGridCellTemplate(typeof(DynamicErrorIconTextBoxCell), Discriminator = EntityDataType.FailOver)]
    [ValidationType(ValidationType.KeyName)]
    public override string Name
    {
      get;
      set;
    }

    public FailOverDataEntity(string name) : base(name)
    {
    }

    public FailOverDataEntity() : this(string.Empty)
    {
    }
  }
}
