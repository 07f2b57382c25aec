/*
 * Fault code names and their Russian user messages, shared so the server and the mobile client
 * read each SOAP fault the same way. Codes are compared with SoapException.Code.Name, as
 * IsInvalidSession does. Fields ending in Description hold display text, and those containing {0}
 * need string.Format with a value. Some codes have no message here, while ExciseMarkException and
 * BoxIsProcessed have several each.
 */
using System;
using System.Web.Services.Protocols;

namespace BraroLin.IxbeNiaOnline.Common.WebService
{
    public static class FaultCodes
    {
        /// <summary>
        /// These two are const, so their text is built into compiled callers; the other fields are
        /// static readonly and read at run time.
        /// </summary>
        public const string ServerError = "ServerError";
        public const string ServerErrorDescription = "Серверная ошибка.";

        public static readonly string InvalidSession = "InvalidSession";
        /// <summary>
        /// Shown when the user has logged in on another terminal.
        /// </summary>
        public static readonly string InvalidSessionDescription = "Пользователь зашёл в систему на другом терминале!";

        /// <summary>
        /// Отказал ли сервер веб-сервиса из-за недействительной сессии?
        /// </summary>
        public static bool IsInvalidSession(Exception exception)
        {
            // A non-SOAP exception, or a fault without a code, gives false instead of throwing.
            // Only the code's Name is compared, not its namespace.
            var soapException = exception as SoapException;
            return soapException != null && soapException.Code != null && soapException.Code.Name == InvalidSession;
        }

        public static readonly string UnsupportedDocumentType = "UnsupportedDocumentType";
        /// <summary>
        /// {0} takes the document type.
        /// </summary>
        public static readonly string UnsupportedDocumentTypeDescription = "Тип документов {0} не поддерживается.";

        public static readonly string NoCurrentDocument = "NoCurrentDocument";
        public static readonly string NoCurrentDocumentDescription = "В текущей сессии нет открытого документа!";

        public static readonly string CurrentDocumentOfDifferentType = "CurrentDocumentOfDifferentType";
        /// <summary>
        /// Tells the user to log in again to get back to the open document.
        /// </summary>
        public static readonly string CurrentDocumentOfDifferentTypeDescription = "В текущей сессии уже есть открытый документ, причём другого типа. Перезайдите в систему для возврата к документу.";

        public static readonly string UnfinishedDocument = "UnfinishedDocument";
        /// <summary>
        /// A session cannot end while its document is unfinished.
        /// </summary>
        public static readonly string UnfinishedDocumentDescription = "Невозможно завершить сессию, т. к. в ней есть незавершённый документ!";

        /// <summary>
        /// No messages are paired with these three codes.
        /// </summary>
        public static readonly string InvalidQty = "InvalidQty";
        public static readonly string LockObject = "LockObject";
        public static readonly string LineNotFound = "LineNotFound";

        public static readonly string FillModeConflict = "FillModeConflict";
        public static readonly string FillModeConflictDescription = "Документ уже запущен в другом режиме заполнения!";

        public static readonly string DocumentInUse = "DocumentInUse";
        /// <summary>
        /// {0} takes the document name.
        /// </summary>
        public static readonly string DocumentInUseDescription = "Документ '{0}' находится в работе!";

        public static readonly string NoDocument = "NoDocument";
        public static readonly string NoDocumentDescription = "Документ не найден в 1C!";

        public static readonly string DocumentIsArchived = "DocumentIsArchived";
        /// <summary>
        /// An archived document cannot be started.
        /// </summary>
        public static readonly string DocumentIsArchivedDescription = "Документ находится в архиве и не может быть запущен.";

        /// <summary>
        /// No messages are paired with these codes either.
        /// </summary>
        public static readonly string PriceNotSet = "PriceNotSet";
        public static readonly string TemplateRenderError = "TemplateRenderError";
        public static readonly string DemoLimit = "DemoLimit";

        public static readonly string UnknownExciseMark = "UnknownExciseMark";
        public static readonly string UnknownExciseMarkDescription = "Акцизная марка не содержится в документе!";

        public static readonly string DuplicateSerialNumber = "DuplicateSerialNumber";
        /// <summary>
        /// {0} takes the serial number that was already read.
        /// </summary>
        public static readonly string DuplicateSerialNumberDescription = "Серийный номер '{0}' уже был считан!";

        public static readonly string UnknownDocumentType = "UnknownDocumentType";
        public static readonly string MultipleNamesForDocumentType = "MultipleNamesForDocumentType";
        public static readonly string MultipleTableNames = "MultipleTableNames";
        public static readonly string TableNameConflict = "TableNameConflict";

        /// <summary>
        /// One code with three messages: a mark of other nomenclature, a barcode that is not an
        /// excise mark, and every party mark already processed. Only the message tells them apart.
        /// </summary>
        public static readonly string ExciseMarkException = "ExciseMarkException";
        public static readonly string ExciseMarkNomenclatureMismatchDescription = "Считана акцизная марка другой номенклатуры!";
        public static readonly string InvalidExciseMarkDescription = "Штрихкод не является акцизной маркой!";
        public static readonly string PartyMarkExcessDescription = "Невозможно принять партионную марку, т. к. все партионные марки по данной номенклатуре уже обработаны.";

        public static readonly string ObsoleteVersion = "ObsoleteVersion";
        /// <summary>
        /// Asks the user to update the mobile app, which is incompatible with the server.
        /// </summary>
        public static readonly string ObsoleteVersionDescription = "Версия мобильного приложения несовместима с текущей версией сервера. Обновите приложение!";

        public static readonly string NoDefaultTableName = "NoDefaultTableName";

        public static readonly string BoxNotFound = "BoxNotFound";
        public static readonly string BoxNotFoundDescription = "Упаковка не найдена в текущем документе!";

        public static readonly string NomenclatureTypeMismatch = "NomenclatureTypeMismatch";
        public static readonly string NomenclatureTypeMismatchDescription = "Вид товара не соответствует типу документа!";

        /// <summary>
        /// Two messages: the box is already wholly processed, or a whole box is refused because a
        /// single mark from it was already accepted.
        /// </summary>
        public static readonly string BoxIsProcessed = "BoxIsProcessed";
        public static readonly string BoxIsProcessedDescription = "Упаковка уже обработана целиком!";
        public static readonly string BoxSerialNumberIsReadDescription = "Невозможно принять упаковку целиком, т. к. уже была принята штучная марка из этой упаковки.";

        public static readonly string BarcodeRequired = "BarcodeRequired";
        /// <summary>
        /// Entry is refused when the nomenclature, characteristic and package have no barcode,
        /// since lines without barcodes cannot be exported.
        /// </summary>
        public static readonly string BarcodeRequiredDescription = "Для выбранных номенклатуры, характеристики и упаковки отсутствует штрихкод товара. Ввод запрещён, т. к. выгрузка строк без штрихкодов невозможна.";

        public static readonly string DocumentUserValidationError = "DocumentUserValidationError";

        public static readonly string ComConnectionIsPaused = "ComConnectionIsPaused";

        public static readonly string AuthorizationFailed = "AuthorizationFailed";
        /// <summary>
        /// Remote connection to the dispatcher requires a password.
        /// </summary>
        public static readonly string AuthorizationFailedDescription = "Доступ запрещён. Для удалённого подключения к диспетчеру необходимо использовать пароль.";

        /// <summary>
        /// No message is paired with this code here.
        /// </summary>
        public static readonly string StartDocumentError = "StartDocumentError";
    }
}
