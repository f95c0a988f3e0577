namespace JalveTec.Presentation.ViewModel
{
    /// <summary>Whether the printer manager is busy (the loading page).</summary>
    public class LoadingViewModel : ViewModelBase, ILoadingViewModel
    {
        private bool isWorking;

        public bool IsWorking
        {
            get => isWorking;
            set
            {
                isWorking = value;
                OnPropertyChanged(nameof(this.IsWorking));
            }
        }
    }
}
