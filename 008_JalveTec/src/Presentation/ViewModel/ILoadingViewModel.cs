/*
 * View model contract that adds a settable IsWorking flag to IViewModelBase.
 */
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel
{
    public interface ILoadingViewModel : IViewModelBase
    {
        bool IsWorking { get; set; }
    }
}
