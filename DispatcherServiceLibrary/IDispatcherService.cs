using System.ServiceModel;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary
{
    /// <summary>
    /// Сервис диспетчера: пользователи, документы в работе, весовые маски, управление синхронизацией с 1С.
    /// </summary>
    [ServiceContract]
    public interface IDispatcherService
    {
        [OperationContract]
        void Authorize(string password);

        [OperationContract]
        void Noop();

        #region Пользователи

        [OperationContract]
        UserDto[] GetUsers();

        [OperationContract]
        UserDto GetVirtualDocumentUser(string userLogin);

        [OperationContract]
        void UpdateUser(UserDto userDto);

        [OperationContract]
        void SetUserPassword(UserDto userDto, string password);

        #endregion

        #region Документы

        [OperationContract]
        DocumentDto[] GetDocumentsInWork();

        [OperationContract]
        DocumentDto GetVirtualDocument(UserDto userDto);

        [OperationContract]
        DocumentLineDto[] GetDocumentLines(DocumentDto documentDto);

        [OperationContract]
        LineAndBarcode[] GetDocumentLinesWithBarcodes(DocumentDto documentDto);

        [OperationContract]
        void UnarchiveDocument(DocumentDto documentDto, bool clear);

        [OperationContract]
        void DeleteDocument(DocumentDto documentDto);

        #endregion

        #region Синхронизация с 1С

        [OperationContract]
        SynchronizationStatus SynchronizeNomenclature();

        [OperationContract]
        void PauseComConnection();

        [OperationContract]
        void ResumeComConnection();

        #endregion

        #region Весовые маски

        [OperationContract]
        WeightMaskDto[] GetWeightMasks();

        [OperationContract]
        void AddWeightMask(WeightMaskDto weightMaskDto);

        [OperationContract]
        void UpdateWeightMask(WeightMaskDto weightMaskDto);

        [OperationContract]
        void DeleteWeightMask(WeightMaskDto weightMaskDto);

        #endregion
    }
}
