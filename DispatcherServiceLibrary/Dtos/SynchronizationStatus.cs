namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    public enum SynchronizationStatus
    {
        Started,
        AlreadyRunning
    }
}
