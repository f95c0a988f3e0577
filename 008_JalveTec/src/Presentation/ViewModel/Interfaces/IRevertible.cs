namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IRevertible
    {
        /// <summary>
        /// Cancel is the counterpart that discards pending changes.
        /// </summary>
        void Accept(); // called when the user commits the changes before leaving
        void Cancel();
    }
}
