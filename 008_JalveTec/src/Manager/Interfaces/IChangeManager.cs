namespace JalveTec.Manager.Interfaces
{
    /// <summary>A value on its way from proposed through waiting and changing to current.</summary>
    public interface IChangeManager<T>
    {
        bool HasProposed { get; }
        bool HasWaiting { get; }
        bool HasChanging { get; }
        T Value { get; set; }
        T Intended { get; }
        void StartApplyChanges();
        void CompleteApplyChanges();
        void AcceptProposed();
        void AcceptAsCurrent(T resulting);
        void CancelProposed();
    }
}
