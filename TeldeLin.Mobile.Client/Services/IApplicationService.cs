namespace BraroLin.TeldeLin.Mobile.Client.Services
{
    /// <summary>
    /// Interface for application services.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Implemented with Stop by every application service, including barcode scanning services.
        /// </summary>
        void Start();

        void Stop();
    }
}
