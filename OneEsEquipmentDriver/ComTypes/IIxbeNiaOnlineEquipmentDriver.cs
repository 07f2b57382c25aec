/*
 * Declares the dual COM contract that a host application uses to drive this equipment driver.
 * Through it the host reads the version and description, reads and sets settings, opens and closes
 * a device, and moves goods tables to and from the device. Most calls return a bool for success,
 * and after a false result the host reads the reason through GetLastError.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BraroLin.IxbeNiaOnline.OneEs.OneEsEquipmentDriver.ComTypes {
    /// <summary>
    /// The fixed GUID and dual type let COM clients bind both through the vtable and through
    /// IDispatch, so changing the GUID or the member order breaks clients that are already
    /// registered.
    /// </summary>
    [Guid("27481BA4-2417-4634-8830-EDD37E02FE78")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIxbeNiaOnlineEquipmentDriver {

        void SetLocale(string locale);

        [Description("Возвращает номер версии драйвера.")]
        string GetVersion();

        [Description("Возвращает информацию о драйвере.")]
        bool GetDescription(
            out string name,
            out string description,
            out string equipmentType,
            out int interfaceRevision,
            out bool integrationLibrary,
            out bool mainDriverInstalled,
            out string downloadUrl);

        /// <summary>
        /// The implementation always returns code 0 and reports a failure only through the text,
        /// which is empty after a successful call.
        /// </summary>
        [Description("Возвращает код и описание последней произошедшей ошибки.")]
        int GetLastError(out string errorDescription);

        [Description("Возвращает список параметров настройки драйвера и их типы, значения по умолчанию и возможные значения.")]
        bool GetParameters(out string parameters);

        [Description("Установка значения параметра по имени.")]
        bool SetParameter(string name, object value);

        /// <summary>
        /// The returned id must be passed back to Close, DownloadTable and ClearTable.
        /// DownloadTable and ClearTable fail when the id differs from the id of the active session.
        /// </summary>
        [Description("Подключает оборудование с текущими значениями параметров, установленных функцией «УстановитьПараметр». Возвращает идентификатор подключенного экземпляра устройства.")]
        bool Open(out string deviceId);

        [Description("Отключает оборудование.")]
        bool Close(string deviceId);

        [Description("Выполняет пробное подключение и опрос устройства с текущими значениями параметров, установленными функцией «УстановитьПараметр». При успешном выполнении подключения в описании возвращается информация об устройстве.")]
        bool DeviceTest(
            out string additionalDescription,
            out string demoModeIsActivated);

        [Description("Получает список действий, которые будут отображаться как дополнительные пункты меню в форме настройки оборудования, доступной администратору. Если действий не предусмотрено, возвращает пустую строку.")]
        bool GetAdditionalActions(out string actions);

        [Description("Команда на выполнение дополнительного действия с определенными именем.")]
        bool DoAdditionalAction(string actionName);

        /// <summary>
        /// The implementation always fails this call, so the host always gets false.
        /// </summary>
        [Description("Выгружает таблицу товаров в ТСД.")]
        bool UploadTable(
            string deviceId,
            string goodsTable,
            string packageStatus);

        [Description("Загружает таблицу из ТСД.")]
        bool DownloadTable(
            string deviceId,
            out string downloadTable);

        [Description("Очищает загруженную ранее таблицу товаров в ТСД.")]
        bool ClearTable(string deviceId);

    }
}
