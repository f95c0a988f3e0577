/*
 * Item action request: PrnItemAction lists Default, Properties and Remove, which are passed to a
 * settable handler property.
 */
using System;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public enum PrnItemAction
    {
        Default,
        Properties,
        Remove
    }

    public interface IReqPrnItemAction
    {
        EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }
    }
}
