/*
 * List action request: PrnListAction lists UpdateMask, UpdateBase and UpdateSelectionCount, which
 * are passed to a settable handler property.
 */
using System;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public enum PrnListAction
    {
        UpdateMask,
        UpdateBase,
        UpdateSelectionCount
    }

    public interface IReqPrnListAction
    {
        EventHandler<PrnListAction> RequestPrnListAction { get; set; }
    }
}
