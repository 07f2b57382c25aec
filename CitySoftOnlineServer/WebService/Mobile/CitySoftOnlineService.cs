/*
 * Serves the mobile terminal's SOAP operations from one shared WCF instance that handles calls
 * concurrently. Nearly every operation follows the same path: it takes a lock from OnlineModel,
 * checks the session id through GetSession, hands the work to the model and turns the resulting
 * entities into DTOs with DtoConverter. The lock kind follows the work: read locks for lookups,
 * upgradeable read locks where a document line may be created, and write locks for changes.
 * Operations on a document need the session to have a current document, and FinishSession refuses
 * to close a session while one is open. GetObjectChange is a long wait on a watch that is kept in
 * a shared list so that CancelObjectChangeWatch and Dispose can end it early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using log4net;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.Attributes;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.Licensing;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Exceptions;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling;
using BraroLin.IxbeNiaOnline.Server.WebService.Mobile.Watches;
using Consts = BraroLin.IxbeNiaOnline.Server.Consts;
using NomenclatureGroup = BraroLin.IxbeNiaOnline.Server.Model.Entities.NomenclatureGroup;
using DescriptionAttribute = BraroLin.IxbeNiaOnline.Common.Attributes.DescriptionAttribute;
using BraroLin.IxbeNiaOnline.Server.Utilities;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile
{
    #region Mobile Service

    /// <summary>
    ///     SOAP server (or WCF service)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [UnhandledErrorFaultInfo(FaultCode = "ServerError", FaultReason = "Серверная ошибка.")]
    internal class CitySoftOnlineService : IIxbeNiaOnlineService, IDisposable
    {
        /// <summary>
        /// Entity store behind every operation; all session, document and catalog reads and writes
        /// go through it under one of its locks.
        /// </summary>
        private readonly OnlineModel _model;
        /// <summary>
        /// Logger obtained through Program.GetLogger for this concrete type; messages are written
        /// in Russian, as the terminal operators see them.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Server configuration read by several operations: document limits, default fill modes and
        /// the switches for partners, contracts, shops and missing characteristics.
        /// </summary>
        private readonly Settings _settings;
        
        /// <summary>
        /// Watches currently blocked inside GetObjectChange; the list itself is the lock object for
        /// every access, because the service instance is shared by concurrent calls.
        /// </summary>
        private readonly List<Watch> _watches = new List<Watch>();

        /// <summary>
        /// Stores the shared model and settings; no lock is taken and no model call is made here.
        /// </summary>
        public CitySoftOnlineService(OnlineModel model, Settings settings)
        {
            _model = model;
            _settings = settings;
            _log = Program.GetLogger(GetType());
        }

        /// <summary>
        /// Cancels every pending watch, so that calls blocked in GetObjectChange wake up and return
        /// null, and then empties the list. Those calls later remove their watch from the emptied
        /// list, and List.Remove just returns false for an item that is not there.
        /// </summary>
        public void Dispose()
        {
            lock (_watches)
            {
                foreach (var watch in _watches)
                    watch.Cancel();
                _watches.Clear();
            }
        }

        /// <summary>
        /// Does nothing; the terminal can call it to check that the service answers without
        /// touching the model or a session.
        /// </summary>
        public void Noop()
        {
        }

        [ErrorHandling.ErrorHandling]
        public ServerInfoResult GetServerInfo()
        {
            // Needs no session or model lock: it only reports the machine's DNS host name and the
            // configured infobase configuration name.
            return new ServerInfoResult
            {
                HostName = System.Net.Dns.GetHostName(),
                InfoBaseType = _settings.OneEsConfigurationName,
            };
        }

        [ErrorHandling.ErrorHandling]
        public TimeSettings GetTimeSettings()
        {
            // The structure is filled by the Win32 time zone call through a ref parameter, so it
            // has to exist before the call.
            var timeZone = new TimeZoneInformation();
            // The call throws only when the result is TimeZoneId.Invalid and a nonzero last Win32
            // error is also reported. An Invalid result with error code 0 falls through, and the
            // structure's fields are sent as they stand.
            if (Win32.GetTimeZoneInformation(ref timeZone) == TimeZoneId.Invalid
                && Marshal.GetLastWin32Error() != 0)
                    throw new Win32Exception(Marshal.GetLastWin32Error());

            // Sends the server's local time together with the raw bias values and both transition
            // dates, converted by DtoConverter, so that the terminal can match its clock and time
            // zone to the server.
            var ret = new TimeSettings 
            {
                CurrentTime = DateTime.Now,
                StandardName = timeZone.StandardName,
                DaylightName = timeZone.DaylightName,
                Bias = timeZone.Bias,
                StandardBias = timeZone.StandardBias,
                DaylightBias = timeZone.DaylightBias,
                DaylightTransition = DtoConverter.ToTimeTransitionDate(timeZone.DaylightDate),
                StandardTransition = DtoConverter.ToTimeTransitionDate(timeZone.StandardDate)
            };
            return ret;
        }

        [ErrorHandling.ErrorHandling]
        public UserDto[] GetUsers()
        {
            // Takes a write lock even though it only reads users; this excludes concurrent readers
            // and writers for the duration of the query.
            using (var locker = _model.EnterWriteLock())
            {
                // Lists only users who are enabled and have a password set, since only those can
                // pass Authorize.
                return _model.GetUsers(locker)
                    .Where(x => x.Enabled && x.IsPasswordSet)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public SessionDto Authorize(string deviceId, string login, string password, byte[] license, string version)
        {
            // A missing version string counts as obsolete. Version compares each number on its
            // own, so "2.10" is newer than "2.9". A string that Version cannot parse makes the
            // constructor throw instead of producing the ObsoleteVersion fault.
            if (version == null || new Version(version) < VersionConsts.MinimumMobileVersion)
                throw new FaultException(new FaultReason(FaultCodes.ObsoleteVersionDescription),
                    new FaultCode(FaultCodes.ObsoleteVersion));

            // The device is treated as a trial device unless a license is supplied and passes the
            // check for this device id.
            bool trial = true;
            try
            {
                // A license check that throws is logged as a warning and leaves trial set to true,
                // so a broken license never blocks the login itself.
                if (license != null && LicenseVerifier.CheckLicence(license, deviceId))
                    trial = false;
            }
            catch (Exception ex)
            {
                _log.Warn("Ошибка проверки лицензии устройства " + deviceId, ex);
            }
            // Authorization runs under a write lock because it goes through the model's session
            // state.
            using (var locker = _model.EnterWriteLock())
            {
                Session session = _model.AuthorizeUser(locker, deviceId, login, password, trial);
                // A failed login returns null instead of a fault, so the terminal must test for
                // null; the outcome, the login and the device are logged either way.
                var sessionDto = session != null ? DtoConverter.ToDto(session, _settings) : null;
                _log.InfoFormat("{0} пользователя {1} на терминале {2}",
                    session != null ? "Успешная авторизация" : "Ошибка авторизации", login, deviceId);
                return sessionDto;
            }
        }

        [ErrorHandling.ErrorHandling]
        public void FinishSession(Guid sessionId)
        {
            // Closing a session uses a write lock, since the model removes or changes the session.
            using (var locker = _model.EnterWriteLock())
            {
                // An unknown or already closed session is not an error here: the call returns
                // silently, so repeating it is harmless.
                Session session = GetSession(locker, sessionId, throwIfNotFound: false);
                if (session == null) return;

                // A session that still has a document open cannot be closed; the terminal has to
                // call FinishDocument first.
                if (session.CurrentDocument != null)
                    throw new FaultException(new FaultReason(FaultCodes.UnfinishedDocumentDescription),
                        new FaultCode(FaultCodes.UnfinishedDocument));

                _model.FinishSession(locker, session);
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentsResult GetDocuments(Guid sessionId, DocumentType type, DateTime dateFrom, DateTime dateTo,
            string textToSearchByDocumentNumber, string textToSearchByCargoSenderNameOrCode, DocumentTypeNameDto typeName)
        {
            // A read lock is enough because the search only reads documents; GetSession rejects an
            // unknown session before any searching starts.
            using (var locker = _model.EnterReadLock())
            {
                Session session = GetSession(locker, sessionId);

                _log.DebugFormat("Запрос списка документов {0} в диапазоне \"{1} — {2}\" по тексту {3}", type, dateFrom,
                    dateTo, textToSearchByDocumentNumber);

                // Passes the optional type name on as null when none was selected, and passes the
                // session's user so the model can filter by user.
                List<Document> documents = _model.GetDocuments(locker, type, dateFrom, dateTo,
                    textToSearchByDocumentNumber, textToSearchByCargoSenderNameOrCode, typeName?.TypeName, session.User);
                
                // Keeps only the newest MaxDocCount documents by date. For example, with 250
                // matches and MaxDocCount 100, TopDocuments holds the 100 newest while
                // TotalDocumentCount below still reports 250. A count of zero or less makes Take
                // return an empty array.
                var topDocumentDtos = documents
                    .OrderByDescending(d => d.Date)
                    .Take(_settings.MaxDocCount)
                    .Select(x => DtoConverter.ToDto(x, _settings))
                    .ToArray();

                // Logs how many documents matched against how many go to the terminal, which shows
                // when the MaxDocCount cut applied.
                _log.DebugFormat(
                    string.Format("Получено документов: {0}. Будет передано на ТСД: {1}", documents.Count, topDocumentDtos.Length));

                // Builds one indented line per sent document, using each DTO's string form and its
                // Id, and writes them as a single debug entry.
                string log = String.Join("\r\n",
                    topDocumentDtos.Select(d => string.Format("    {0}; Id={1}", d, d.Id)));
                _log.Debug(log);
                
                // The total comes from the list before the cut, so the terminal can tell that more
                // documents match than it received.
                return new DocumentsResult
                {
                    TotalDocumentCount = documents.Count,
                    TopDocuments = topDocumentDtos,
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentTypeNameDto[] GetDocumentTypeNames(Guid sessionId, DocumentType type) {
            // Checks the session first, because the type names depend on that session's user.
            using (var locker = _model.EnterReadLock())
            {
                Session session = GetSession(locker, sessionId);

                return _model.GetDocumentTypeNames(session.User, type)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentDto StartDocument(Guid sessionId, DocumentDto documentDto, 
            DocumentFillMode? fillModeArg, string tableName)
        {
            // Fill mode is resolved inside the write lock but before the session is checked, so a
            // configuration error is reported even for an invalid session.
            using (var locker = _model.EnterWriteLock())
            {
                DocumentFillMode fillMode;
                // When the terminal sends no fill mode, the document type's settings decide. A
                // type marked AskForFillMode must always get an explicit mode, and otherwise the
                // configured default is used; if neither applies, the call fails.
                if (fillModeArg == null)
                {
                    var documentTypeSettings = _settings.GetDocumentTypeSettings(documentDto.DocumentType);
                    if (documentTypeSettings.ConfigurationProperties.AskForFillMode)
                        throw new Exception("Для документа " + documentDto.DocumentType +
                                            " нужно передавать тип заполнения (DocumentFillMode).");
                    DocumentFillMode? defFillMode = _settings.GetDefaultFillMode(documentDto.DocumentType);
                    if (defFillMode == null)
                        throw new Exception("Для документа " + documentDto.DocumentType +
                                            " не определён тип заполнения по умолчанию (DefaultFillMode).");
                    fillMode = defFillMode.Value;
                }
                else
                {
                    fillMode = fillModeArg.Value;
                }
                
                Session session = GetSession(locker, sessionId);

                // The model receives the id, version and date the terminal sent, with the resolved
                // fill mode and the optional table name, and returns the document it works on for
                // this session.
                Document document = _model.StartDocument(locker, documentDto.Id, documentDto.Version, documentDto.Date,
                    documentDto.DocumentType, documentDto.TypeName, session, fillMode, tableName);

                _log.InfoFormat("Пользователь {0} приступил к работе над документом {1}, режим заполнения: {2}.",
                    session.UserLogin, document, fillMode);

                // Returns the document as the model holds it after starting, which may differ from
                // the DTO the terminal sent.
                return DtoConverter.ToDto(document, _settings);
            }
        }

        [ErrorHandling.ErrorHandling]
        public FinishResult FinishDocument(Guid sessionId, DocumentDto document, FinishType? finishTypeOptional)
        {
            using (var locker = _model.EnterWriteLock())
            {
                // Finishing changes the document and its users, so the whole step runs under a
                // write lock.
                Session session = GetSession(locker, sessionId);
                Document modelDocument = session.CurrentDocument;
                // With no current document the call logs a warning and returns null instead of a
                // fault, so a repeated finish request does not fail.
                if (modelDocument == null)
                {
                    _log.WarnFormat("В сессии пользователя {0} нет текущего документа, который можно было бы завершить.",
                        session.UserLogin);
                    return null;
                }

                // A missing finish type becomes the enum's zero value through GetValueOrDefault.
                FinishType finishType = finishTypeOptional.GetValueOrDefault();
                // The readable name is used only for the log: it is the enum value's
                // DescriptionAttribute text when present, or else the plain enum name.
                string finishTypeName = EnumTools.GetValueAttribute<DescriptionAttribute>(finishType)?.Description ??
                                        finishType.ToString();

                List<DocumentUser> otherUsers;
                // The model reports through an out list the other users still linked to the
                // document; it is sent back so the terminal can show them.
                _model.FinishDocument(locker, modelDocument, session, finishType, out otherUsers);
                _log.InfoFormat("Пользователь {0} выбрал действие {1} для документа {2}.", session.UserLogin,
                    finishTypeName, modelDocument);

                return new FinishResult
                {
                    OtherUsers = otherUsers.Select(x => DtoConverter.ToDto(x)).ToArray(),
                };
            }
        }

        
        [ErrorHandling.ErrorHandling]
        public BarcodesOrSingleLine GetBarcodesOrLine(Guid sessionId, string barcodeText)
        {
            var ret = new BarcodesOrSingleLine();
            // An upgradeable read lock lets the lookup run alongside readers while still allowing
            // FindOrCreateLine to create a line when the barcode resolves to one.
            using (var upLocker = _model.EnterUpgradeableReadLock())
            {
                // A document must be open, since the matched goods are placed as a line of the
                // current document.
                Session session = GetSession(upLocker, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;

                // Candidates come from two sources: barcodes the model finds for the text, and
                // entries from parsing the text against weight masks, which can also carry a
                // quantity. Both go into BarcodeDetails whatever their number.
                List<Barcode> barcodes = _model.FindBarcodes(barcodeText);
                var foundBarcodes = barcodes.Select(b => new BarcodeAndQty { Barcode = DtoConverter.ToDto(b) }).ToList();
                var barcodesByWeighMasks = _model.ParseByWeightMasks(barcodeText);
                foundBarcodes.AddRange(barcodesByWeighMasks);
                ret.BarcodeDetails = foundBarcodes.ToArray();

                //Если сразу получилось найти строку (поиск по штрихкоду, плюс найден один штрихкод в кэше или получили количество из входящего штрихкода), 
                //то дополнительно отправляем текущую строку и всю информацию о строке
                if (foundBarcodes.Count == 1)
                {
                    // Exactly one candidate at this point, so Single cannot throw; with zero or
                    // several candidates Line, Qty and Packages stay unset and the terminal has to
                    // choose.
                    var barcodeAndQty = foundBarcodes.Single();
                    var barcodeDto = barcodeAndQty.Barcode;
                    Nomenclature nomenclature = _model.GetNomenclature(barcodeDto.Nomenclature.Id);
                    Characteristic characteristic = barcodeDto.Characteristic != null
                        ? _model.GetCharacteristic(barcodeDto.Characteristic.Id)
                        : null;
                    Package package = _model.GetPackage(barcodeDto.Package.Id);
                    // A line is created only when the goods are fully identified. If the
                    // nomenclature uses characteristics and the barcode names none, no line is
                    // made and the terminal must pick the characteristic itself.
                    if (!nomenclature.UseCharacteristics || characteristic != null)
                    {
                        // Finds the document's existing line for this nomenclature, characteristic
                        // and package, or creates one; this is the step that needs the upgradeable
                        // lock.
                        DocumentLine documentLine = _model.FindOrCreateLine(upLocker, document, nomenclature, characteristic,
                            package);

                        ret.Line = DtoConverter.ToDto(documentLine);
                        // Qty is whatever the candidate carried; for a weight-mask match it is the
                        // quantity read from the barcode, while a plain barcode candidate gets no
                        // Qty in this method.
                        ret.Qty = barcodeAndQty.Qty;

                        //отдаём все упаковки этого товара
                        List<Package> packages = _model.GetPackages(upLocker, nomenclature.Id);
                        // Deleted packages are left out so the terminal offers only packages that
                        // can still be used.
                        ret.Packages = packages
                            .Where(p => !p.IsDeleted)
                            .Select(p => DtoConverter.ToDto(p))
                            .ToArray();
                    }
                }
            }
            return ret;
        }




        [ErrorHandling.ErrorHandling]
        public WatchableObject GetObjectChange(Guid sessionId, WatchableObject obj, double maxWaitTime)
        {
            // The wait is clamped into a range: a negative request becomes zero, and one above
            // Consts.WebService.MaxWaitLimit is cut to that limit. For example, -5 gives an
            // immediate check and a very large value waits at most the limit.
            TimeSpan maxWait = TimeSpan.FromSeconds(Math.Max(maxWaitTime, 0));
            if (maxWait > Consts.WebService.MaxWaitLimit)
                maxWait = Consts.WebService.MaxWaitLimit;

            Watch watch;
            // The watch is built under a write lock, with the locker passed to its constructor, so
            // it starts from model state that no other writer is changing. The lock is released
            // before the long wait below.
            using (var locker = _model.EnterWriteLock())
            {
                Session session = GetSession(locker, sessionId);
                // The session is checked before obj, so an invalid session is reported ahead of a
                // null object.
                if (obj == null)
                    throw new ArgumentNullException(nameof(obj), @"Объект для отслеживания не может быть равен null.");
                // Only document lines and discrepancy line pages can be watched; any other
                // WatchableObject type is rejected with an ArgumentException.
                if (obj is DocumentLineDto)
                    watch = new DocumentLineWatch(_model, locker, session, (DocumentLineDto)obj);
                else if (obj is DiscrepancyLines)
                    watch = new DiscrepancyLinesWatch(_model, locker, session, (DiscrepancyLines)obj);
                else
                    throw new ArgumentException($"Объект типа {obj.GetType().Name} не может быть отслежен.", nameof(obj));
            }

            WatchableObject ret = null;
            // The using disposes the watch even if waiting or logging throws.
            using (watch)
            {
                _log.DebugFormat("Отслеживание изменения объекта Id={0} ({1})", obj.Id, obj.GetType().Name);
                // Registering the watch lets CancelObjectChangeWatch and Dispose find and cancel
                // it while this thread is blocked in Wait.
                lock (_watches) _watches.Add(watch);

                // Blocks this request thread for up to maxWait without holding any model lock, so
                // other terminals keep working meanwhile.
                watch.Wait(maxWait);

                _log.DebugFormat("Объект с Id={0} ({1}): {2}", obj.Id, obj.GetType().Name,
                    watch.Cancelled
                        ? "ожидание отменено"
                        : watch.Changed
                            ? "изменился"
                            : "изменений нет");
                // Removed under the same lock before returning, so cancel requests no longer see a
                // finished watch.
                lock (_watches) _watches.Remove(watch);

                // A changed object is returned only when the wait was not cancelled; a timeout and
                // a cancellation both give null.
                if (watch.Changed && !watch.Cancelled)
                    ret = watch.ChangedObject;
            }
            return ret;
        }

        
        [ErrorHandling.ErrorHandling]
        public void AddQtyToLine(Guid sessionId, DocumentLineDto lineDto, decimal qty, PackageDto packageDto, Guid operationId)
        {
            using (var locker = _model.EnterWriteLock())
            {
                // Adding quantity changes the document, so it runs under a write lock and needs a
                // current document.
                Session session = GetSession(locker, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                Package package = _model.GetPackage(packageDto.Id);
                // The line and package are resolved from their ids; the line is looked up within
                // the session's current document.
                DocumentLine line = _model.GetLine(locker, document, lineDto.Id);

                // A plain quantity operation: no serial number, no box, and the false flag. The
                // operation id from the terminal travels with it to the model.
                _model.AddOperation(locker, document, line, qty, package, null, operationId, session, false, null);
                _log.InfoFormat("Пользователь {0} добавил количество {1} для строки {{{2}}} в документе {3}", 
                    session.UserLogin, qty, line, document);
            }
        }

        
        [ErrorHandling.ErrorHandling]
        public DocumentLineDto AddSerialNumber(Guid sessionId, DocumentLineDto lineDto, string serialNumber, Guid operationId)
        {
            using (var locker = _model.EnterWriteLock())
            {
                // A serial number always adds to the current document, so one must be open.
                Session session = GetSession(locker, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                DocumentLine line;
                // When the terminal names a line, that line is used; otherwise the serial number
                // must identify a line of the document, or the UnknownExciseMark fault is raised.
                if (lineDto != null)
                    line = _model.GetLine(locker, document, lineDto.Id);
                else
                {
                    line = _model.GetLineBySerialNumber(locker, document, serialNumber);
                    if (line == null)
                        throw new FaultException(new FaultReason(FaultCodes.UnknownExciseMarkDescription), 
                            new FaultCode(FaultCodes.UnknownExciseMark));
                }

                // If the model already holds this serial number, its box goes with the operation;
                // an unknown serial number gives a null box through the null-conditional.
                DocumentBox box = _model.GetSerialNumber(locker, line, serialNumber)?.Box;
                // Each serial number adds exactly one unit, counted in the nomenclature's base
                // unit, whatever package the line uses.
                _model.AddOperation(locker, document, line, 1, line.Nomenclature.Unit, serialNumber, operationId, session, false, box);

                var ret = (line == null ? null : DtoConverter.ToDto(line));
                _log.InfoFormat("Пользователь {0} ввёл серийный номер {1} для строки {{{2}}} в документе {3}",
                    session.UserLogin, serialNumber, ret, document);
                return ret;
            }
        }
        
        [ErrorHandling.ErrorHandling]
        public GetSerialNumberNomenclatureResult GetSerialNumberNomenclature(Guid sessionId, string serialNumber)
        {
            using (var locker = _model.EnterReadLock())
            {
                // The session is required but an open document is not; without one the result is
                // simply null.
                Session session = GetSession(locker, sessionId);
                GetSerialNumberNomenclatureResult ret = null;
                if (session.CurrentDocument != null)
                {
                    // First tries the current document: a line that already holds this serial
                    // number gives its nomenclature, characteristic and package.
                    DocumentLine line = _model.GetLineBySerialNumber(locker, session.CurrentDocument, serialNumber);
                    if (line != null)
                        ret = new GetSerialNumberNomenclatureResult
                        {
                            Nomenclature = DtoConverter.ToDto(line.Nomenclature),
                            Characteristic = line.Characteristic == null ? null : DtoConverter.ToDto(line.Characteristic),
                            Package = DtoConverter.ToDto(line.Package),
                        };
                }

                // For alcohol document types only, an unmatched number is then looked up as an
                // excise mark. That result has no characteristic and uses the nomenclature's base
                // unit as package; if both lookups fail, null is returned.
                if (ret == null && session.CurrentDocument != null && session.CurrentDocument.DocumentType.IsAlcohol())
                {
                    Nomenclature nomenclature = _model.GetExciseMarkNomenclature(serialNumber);
                    if (nomenclature != null)
                        ret = new GetSerialNumberNomenclatureResult
                        {
                            Nomenclature = DtoConverter.ToDto(nomenclature),
                            Package = DtoConverter.ToDto(nomenclature.Unit),
                        };
                }
                return ret;
            }
        }

        
        [ErrorHandling.ErrorHandling]
        public void CancelObjectChangeWatch(Guid sessionId, WatchableObject obj)
        {
            Session session;
            // Only the session check is done under the model's read lock, which is released before
            // the watch list is touched.
            using (var locker = _model.EnterReadLock())
            {
                session = GetSession(locker, sessionId);
            }

            // A null object is accepted after the session check and simply cancels nothing.
            if (obj == null)
                return;

            List<Watch> oldWatches;
            lock (_watches)
            {
                // Matches watches by the same session object and the watched object's id, and
                // copies them while holding the list lock.
                oldWatches = _watches
                    .Where(x => x.Session == session && x.ObjectId == obj.Id)
                    .ToList();
            }
            // Cancels outside the list lock, so that woken GetObjectChange calls can take it to
            // remove their watch.
            foreach (var watch in oldWatches)
                watch.Cancel();
        }


        
        [ErrorHandling.ErrorHandling]
        public NomenclatureAndBarcode[] FindNomenclature(Guid sessionId, NomenclatureGroupDto parentDto, string text, bool withPreviewPicture)
        {
            // A read-only search; the session is only checked and not used afterwards.
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // With no group given, a null parent is passed to the model search.
                NomenclatureGroup parent = parentDto != null ? _model.GetNomenclatureGroup(parentDto.Id) : null;

                List<NomenclatureSearchItem> found = _model.FindNomenclature(reader, parent, text);

                // Results are ordered by name with the model's NomenclatureComparer.
                // withPreviewPicture and the model are passed to the converter so it can attach
                // pictures when asked.
                return found
                    .OrderBy(x => x.Nomenclature.Name, _model.NomenclatureComparer)
                    .Select(x => DtoConverter.ToDto(x, withPreviewPicture, _model))
                    .ToArray();
            }
        }

        
        [ErrorHandling.ErrorHandling]
        public LineInformation GetLine(Guid sessionId, NomenclatureDto nomenclatureDto, CharacteristicDto characteristicDto,
                                       PackageDto packageDto)
        {
            // An upgradeable read lock because FindOrCreateLine may add a line to the current
            // document.
            using (var upLocker = _model.EnterUpgradeableReadLock())
            {
                Session session = GetSession(upLocker, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                Nomenclature nomenclature = _model.GetNomenclature(nomenclatureDto.Id);
                // A missing characteristic DTO stands for no characteristic and is passed on as
                // null.
                Characteristic characteristic = (characteristicDto == null ? null : 
                    _model.GetCharacteristic(characteristicDto.Id));
                Package package = _model.GetPackage(packageDto.Id);
                // Fetching a line for a chosen item creates it when it is not yet in the document,
                // as in GetBarcodesOrLine.
                DocumentLine line = _model.FindOrCreateLine(upLocker, document, nomenclature, characteristic, package);
                // The barcode may be null when none exists for this combination; the DTO field is
                // then left null.
                Barcode barcode = _model.GetAnyBarcode(upLocker, nomenclature, characteristic, package);
                List<Package> packages = _model.GetPackages(upLocker, nomenclature.Id);

                return new LineInformation()
                {
                    Line = DtoConverter.ToDto(line),
                    Barcode = barcode != null ? DtoConverter.ToDto(barcode) : null,
                    Packages = packages.Where(p => !p.IsDeleted).Select(p => DtoConverter.ToDto(p)).ToArray(),
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public NomenclatureOptions GetNomenclatureOptions(Guid sessionId, NomenclatureDto nomenclatureDto)
        {
            using (var locker = _model.EnterReadLock())
            {
                // The session is checked but not used; the options depend only on the nomenclature
                // id.
                GetSession(locker, sessionId);

                var ret = new NomenclatureOptions();
                List<Characteristic> characteristics = _model.GetCharacteristics(locker, nomenclatureDto.Id);
                List<Package> packages = _model.GetPackages(locker, nomenclatureDto.Id);
                // A null list from the model leaves the matching array unset instead of sending an
                // empty one.
                if (characteristics != null)
                    ret.Characteristics = characteristics.Select(x => DtoConverter.ToDto(x)).ToArray();

                if (packages != null)
                    ret.Packages = packages.Where(x => !x.IsDeleted).Select(x => DtoConverter.ToDto(x)).ToArray();

                // Tells the terminal whether a line may be entered without choosing a
                // characteristic.
                ret.AllowNoCharacteristic = _settings.OneEsAllowNoCharacteristic;
                return ret;
            }
        }

        [ErrorHandling.ErrorHandling]
        public NomenclatureGroups GetNomenclatureGroupContent(Guid sessionId, NomenclatureGroupDto parentDto,
            bool withPreviewPicture)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // A null parent stands for the top level of the nomenclature tree.
                NomenclatureGroup parent = null;
                if (parentDto != null)
                    parent = _model.GetNomenclatureGroup(parentDto.Id);

                List<Nomenclature> nomenclatures = _model.GetNomenclature(parent);
                List<NomenclatureGroup> groups = _model.GetNomenclatureGroups(parent);
                
                // At the top level the special ExternalProcessor.LostReference group is hidden
                // from the terminal.
                if (parent == null)
                    groups = groups.Where(x => x.Id != ExternalProcessor.LostReference).ToList();

                // Both lists are sorted with the model's NomenclatureComparer. The LINQ chains run
                // inside ToArray while the read lock is still held, which matters because the
                // selector calls GetSingleBarcode with that lock.
                return new NomenclatureGroups()
                {
                    Groups = groups
                        .OrderBy(x => x.Name, _model.NomenclatureComparer)
                        .Select(x => DtoConverter.ToDto(x))
                        .ToArray(),
                    Nomenclatures = nomenclatures
                        .OrderBy(x => x.Name, _model.NomenclatureComparer)
                        .Select(x =>
                        {
                            // Looks up a single barcode per nomenclature to show beside it;
                            // IsFoundByBarcode stays false because the item came from browsing,
                            // not from a scan.
                            Barcode singleBarcode = _model.GetSingleBarcode(reader, x);
                            return new NomenclatureAndBarcode()
                            {
                                Nomenclature = DtoConverter.ToDto(x, withPreviewPicture, _model),
                                Barcode = singleBarcode == null ? null : DtoConverter.ToDto(singleBarcode),
                                IsFoundByBarcode = false,
                            };
                        })
                        .ToArray(),
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public byte[] GetNomenclaturePicture(Guid sessionId, NomenclatureDto nomenclatureDto, PictureSize size)
        {
            using (var locker = _model.EnterReadLock())
            {
                // Checks the session, then loads the picture in the requested size under the read
                // lock.
                GetSession(locker, sessionId);
                Nomenclature nomenclature = _model.GetNomenclature(nomenclatureDto.Id);

                return _model.GetNomenclaturePicture(nomenclature, size);
            }
        }

        [ErrorHandling.ErrorHandling]
        public DiscrepancyLines GetDiscrepancyLines(Guid sessionId, int offset, int limit)
        {
            using (var reader = _model.EnterReadLock())
            {
                // Needs a current document, since discrepancies are computed for that document
                // only.
                Session session = GetSession(reader, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                int totalCount;
                // Returns one page of lines from offset, at most limit long, plus the full
                // discrepancy count through the out parameter.
                List<DocumentLine> lines = _model.GetDiscrepancyLines(reader, document, offset, limit, out totalCount);
                // The document's last operation id is included so the page can later be passed to
                // GetObjectChange as a DiscrepancyLines watch.
                Guid? lastOperationId = document.GetLastOperationId();
                DocumentLineDto[] linesDto = lines.Select(x => DtoConverter.ToDto(x)).ToArray();

                // offset and limit are sent back unchanged so that a watched page keeps its
                // window.
                return new DiscrepancyLines()
                {
                    Lines = linesDto,
                    LastOperationId = lastOperationId,
                    Offset = offset,
                    Limit = limit,
                    TotalDiscrepancyLineCount = totalCount,
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public LineInformation GetNextLine(Guid sessionId, DocumentLineDto currentLineDto,
            Direction directionDto, FilterMode filterDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                Session session = GetSession(reader, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                // A null current line is passed to the model as is, so the model decides where the
                // walk starts.
                DocumentLine currentLine = null;
                if (currentLineDto != null)
                    currentLine = _model.GetLine(reader, document, currentLineDto.Id);
                // The wire enums for direction and filter are mapped to the model's own enums
                // before the search.
                NextLineDirection direction = EnumConverter.ToModel(directionDto);
                NextLineFilter filter = EnumConverter.ToModel(filterDto);
                DocumentLine line = _model.GetNextLine(reader, document, currentLine, direction, filter);
                // When no next line exists, the barcode and packages are skipped and every field
                // of the result is null.
                Barcode barcode = (line == null ? null : 
                    _model.GetAnyBarcode(reader, line.Nomenclature, line.Characteristic, line.Package));
                List<Package> packages = (line == null ? null : 
                    _model.GetPackages(reader, line.NomenclatureId));

                return new LineInformation()
                {
                    Line = (line == null ? null : DtoConverter.ToDto(line)),
                    Barcode = barcode != null ? DtoConverter.ToDto(barcode) : null,
                    Packages = packages?.Where(p => !p.IsDeleted).Select(p => DtoConverter.ToDto(p)).ToArray(),
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentState GetDocumentState(Guid sessionId)
        {
            using (var reader = _model.EnterReadLock())
            {
                // Needs an open document and returns the state object from the model without
                // converting it.
                Session session = GetSession(reader, sessionId, requiresDocument: true);
                Document document = session.CurrentDocument;
                return _model.GetDocumentState(reader, document);
            }
        }

        [ErrorHandling.ErrorHandling]
        public CompanyDto[] GetCompanies(Guid sessionId)
        {
            using (var reader = _model.EnterReadLock())
            {
                // Checks the session only; the companies do not depend on the user.
                GetSession(reader, sessionId);
                return _model.GetCompanies()
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public PartnersResult GetPartners(Guid sessionId)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // UsePartners comes from settings, and the partner list is filled only when it is
                // on, so a terminal can tell a disabled feature from an empty list.
                var result = new PartnersResult()
                {
                    UsePartners = _settings.OneEsUsePartners,
                };
                if (result.UsePartners)
                {
                    result.Partners = _model.GetPartners()
                        .Select(x => DtoConverter.ToDto(x))
                        .ToArray();
                }
                return result;
            }
        }

        /// <summary>
        /// Checks the session, then searches partners by text and sorts them with the model's name
        /// comparer.
        /// </summary>
        public PartnerDto[] FindPartners(Guid sessionId, string text)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                return _model.FindPartners(reader, text)
                    .OrderBy(x => x.Name, _model.NomenclatureComparer)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public ContractorGroupDto[] GetContractorGroups(Guid sessionId, ContractorGroupDto parent)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // A null group stands for the top level of the contractor tree.
                ContractorGroup parentReal = null;
                if (parent != null)
                {
                    parentReal = _model.GetContractorGroup(parent.Id);
                }
                return _model.GetContractorGroups(parentReal)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public ContractorDto[] GetContractors(Guid sessionId, ContractorGroupDto parent, PartnerDto partnerDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Either filter may be null; null group and null partner are passed on as they
                // are.
                ContractorGroup parentReal = null;
                if (parent != null)
                {
                    parentReal = _model.GetContractorGroup(parent.Id);
                }
                Partner partner = null;
                if (partnerDto != null)
                {
                    partner = _model.GetPartner(partnerDto.Id);
                }

                return _model.GetContractors(parentReal, partner)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public ContractorGroups GetContractorGroupContent(Guid sessionId, ContractorGroupDto parent, PartnerDto partnerDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                ContractorGroup parentReal = null;
                if (parent != null)
                {
                    parentReal = _model.GetContractorGroup(parent.Id);
                }
                Partner partner = null;
                if (partnerDto != null)
                {
                    partner = _model.GetPartner(partnerDto.Id);
                }

                // Contractors and subgroups of one level are fetched separately and each sorted by
                // name with NomenclatureComparer.
                List<Contractor> contractors = _model.GetContractors(parentReal, partner);
                List<ContractorGroup> groups = _model.GetContractorGroups(parentReal);
                
                return new ContractorGroups()
                {
                    Groups = groups
                        .OrderBy(x => x.Name, _model.NomenclatureComparer)
                        .Select(x => DtoConverter.ToDto(x))
                        .ToArray(),
                    Contractors = contractors
                        .OrderBy(x => x.Name, _model.NomenclatureComparer)
                        .Select(x => DtoConverter.ToDto(x))
                        .ToArray(),
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public ContractsResult GetContracts(Guid sessionId, CompanyDto companyDto, ContractorDto contractorDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // UseContracts is sent even when no contracts are looked up, so the terminal can
                // hide the contract field.
                var result = new ContractsResult()
                {
                    UseContracts = _settings.OneEsUseContracts,
                };

                if (result.UseContracts)
                {
                    Company company = null;
                    if (companyDto != null)
                    {
                        company = _model.GetCompany(companyDto.Id);
                    }
                    Contractor contractor = null;
                    if (contractorDto != null)
                    {
                        contractor = _model.GetContractor(contractorDto.Id);
                    }

                    // Contracts are listed only when both company and contractor are given; with
                    // one missing, Contracts stays unset while UseContracts may still be true.
                    if (company != null && contractor != null)
                        result.Contracts = _model.GetContracts(company, contractor)
                            .Select(x => DtoConverter.ToDto(x))
                            .ToArray();
                }
                return result;
            }
        }

        [ErrorHandling.ErrorHandling]
        public ShopsResult GetShops(Guid sessionId)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Shops are sent only when UseShops is on in settings; otherwise the list stays
                // unset.
                var result = new ShopsResult()
                {
                    UseShops = _settings.OneEsUseShops,
                };
                if (result.UseShops)
                {
                    result.Shops = _model.GetShops()
                        .Select(x => DtoConverter.ToDto(x))
                        .ToArray();
                }
                return result;
            }
        }

        [ErrorHandling.ErrorHandling]
        public StorageDto[] GetStorages(Guid sessionId, CompanyDto companyDto, ShopDto shopDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Company and shop filters are optional; a missing DTO becomes null for the model.
                Company company = null;
                Shop shop = null;
                if (companyDto != null)
                {
                    company = _model.GetCompany(companyDto.Id);
                }
                if (shopDto != null)
                {
                    shop = _model.GetShop(shopDto.Id);
                }
                return _model.GetStorages(company, shop)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentDto CreateAndStartDocument(Guid sessionId, DocumentHeaderDto headerDto)
        {
            // Creating a document changes the session, so it runs under a write lock.
            using (var locker = _model.EnterWriteLock())
            {
                Session session = GetSession(locker, sessionId);
                // Repeating the call is harmless: when a document of the same type is already
                // open, it is returned instead of a new one being made. A different type raises
                // the CurrentDocumentOfDifferentType fault.
                if (session.CurrentDocument != null)
                {
                    if (headerDto.DocumentType != session.CurrentDocument.DocumentType)
                    {
                        _log.DebugFormat(
                            "В текущей сессии документ другого типа ({0}), нежели переданный ТСД тип ({1}).",
                            session.CurrentDocument, headerDto.DocumentType);
                        throw new FaultException(new FaultReason(FaultCodes.CurrentDocumentOfDifferentTypeDescription),
                            new FaultCode(FaultCodes.CurrentDocumentOfDifferentType));
                    }

                    _log.DebugFormat("В текущей сессии уже есть документ {0}, возвращаем его", session.CurrentDocument);
                    return DtoConverter.ToDto(session.CurrentDocument, _settings);
                }

                // The header DTO is turned into an entity with the model, so referenced catalog
                // items are resolved from their ids.
                DocumentHeader documentHeader = DtoConverter.ToEntity(headerDto, _model);

                Document docuemnt = _model.CreateAndStartDocument(locker, documentHeader, session);

                return DtoConverter.ToDto(docuemnt, _settings);
            }
        }

        [ErrorHandling.ErrorHandling]
        public ContractorDto[] FindContractors(Guid sessionId, ContractorGroupDto parentDto,
            PartnerDto partnerDto, string text)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Group and partner filters are optional; a null DTO means no filter.
                ContractorGroup parent = parentDto != null ? _model.GetContractorGroup(parentDto.Id) : null;
                Partner partner = partnerDto != null ? _model.GetPartner(partnerDto.Id) : null;

                return _model.FindContractors(reader, parent, partner, text)
                    .OrderBy(x => x.Name, _model.NomenclatureComparer)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public PrintingTemplateDto[] GetPrintingTemplates(Guid sessionId, PrinterType printerType)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Templates are filtered by printer type in the model under the read lock.
                return _model.GetPrintingTemplates(reader, printerType)
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }
        
        [ErrorHandling.ErrorHandling]
        public PriceKindDto[] GetPriceKinds(Guid sessionId)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Checks the session, then lists all price kinds.
                return _model.GetPriceKinds()
                    .Select(x => DtoConverter.ToDto(x))
                    .ToArray();
            }
        }

        [ErrorHandling.ErrorHandling]
        public PriceTagResult GetPriceTagInfoByBarcode(Guid sessionId, string barcodeText, 
            PriceKindDto priceKindDto, PriceKindDto secondPriceKindDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                // Only the first barcode found for the text is used; when none is found, the
                // result is null.
                Barcode barcode = _model.FindBarcodes(barcodeText).FirstOrDefault();
                PriceKind priceKind = _model.GetPriceKind(priceKindDto.Id);
                // The second price kind is optional and is resolved only when given.
                PriceKind secondPriceKind = secondPriceKindDto == null ? null : _model.GetPriceKind(secondPriceKindDto.Id);

                decimal price;
                decimal? secondPrice = null;
                PriceTagResult ptr = null;
                if (barcode != null)
                {
                    // A missing price is tolerated only for goods that use characteristics when
                    // the barcode names none. Then the price is zero and SecondPrice stays null,
                    // whichever of the two calls threw; in any other case the exception leaves the
                    // method.
                    try
                    {
                        _model.GetNomenclaturePrice(reader, barcode.Nomenclature, barcode.Characteristic,
                            priceKind, out price);
                        if (secondPriceKind != null)
                        {
                            decimal secondPrice2;
                            _model.GetNomenclaturePrice(reader, barcode.Nomenclature, barcode.Characteristic,
                                secondPriceKind, out secondPrice2);
                            secondPrice = secondPrice2;
                        }
                    }
                    catch (PriceNotSetException) when (barcode.Nomenclature.UseCharacteristics &&
                                                       barcode.Characteristic == null)
                    {
                        // price must be definitely assigned before it is used in the result, since
                        // the out argument may not have been set when the exception came.
                        price = default(decimal);
                    }

                    ptr = new PriceTagResult
                    {
                        Barcode = DtoConverter.ToDto(barcode),
                        Nomenclature = DtoConverter.ToDto(barcode.Nomenclature),
                        Characteristic =
                            barcode.Characteristic == null ? null : DtoConverter.ToDto(barcode.Characteristic),
                        Package = DtoConverter.ToDto(barcode.Package),
                        Price = price,
                        SecondPrice = secondPrice
                    };
                }
                return ptr;
            }
        }

        [ErrorHandling.ErrorHandling]
        public PriceTagResult GetPriceTagInfo(Guid sessionId, NomenclatureDto nomenclatureDto,
            CharacteristicDto characteristicDto, 
            PackageDto packageDto, PriceKindDto priceKindDto, PriceKindDto secondPriceKindDto)
        {
            // Unlike the barcode variant, a missing price is not caught here, so it fails the
            // call.
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
                Nomenclature nomenclature = _model.GetNomenclature(nomenclatureDto.Id);
                Characteristic characteristic = (characteristicDto == null ? null : 
                    _model.GetCharacteristic(characteristicDto.Id));
                Package package = _model.GetPackage(packageDto.Id);
                PriceKind priceKind = _model.GetPriceKind(priceKindDto.Id);
                PriceKind secondPriceKind = (secondPriceKindDto == null ? null : 
                    _model.GetPriceKind(secondPriceKindDto.Id));

                decimal price;
                decimal? secondPrice = null;
                // The barcode is optional; the price tag can be built without one.
                Barcode barcode = _model.GetAnyBarcode(reader, nomenclature, characteristic, package);
                _model.GetNomenclaturePrice(reader, nomenclature, characteristic, priceKind, out price);
                if (secondPriceKind != null)
                {
                    decimal secondPrice2;
                    _model.GetNomenclaturePrice(reader, nomenclature, characteristic, secondPriceKind, out secondPrice2);
                    secondPrice = secondPrice2;
                }

                return new PriceTagResult
                {
                    Barcode = (barcode != null ? DtoConverter.ToDto(barcode) : null),
                    Nomenclature = DtoConverter.ToDto(nomenclature),
                    Characteristic = (characteristic != null ? DtoConverter.ToDto(characteristic) : null),
                    Package = DtoConverter.ToDto(package),
                    Price = price,
                    SecondPrice = secondPrice,
                };
            }
        }

        [ErrorHandling.ErrorHandling]
        public byte[] RenderPriceTagTemplate(Guid sessionId, PrintingTemplateDto descriptionDto, 
            PriceTagFieldsDto fieldsDto)
        {
            // Only the session check holds the read lock; it is released at the end of this block,
            // and the template, catalog lookups and rendering run without a lock held by this
            // method.
            using (var reader = _model.EnterReadLock())
            {
                GetSession(reader, sessionId);
            }
            TemplateDescriptionBase template = _model.GetPrintingTemplate(descriptionDto.Id);
            Nomenclature nomenclature = _model.GetNomenclature(fieldsDto.Nomenclature.Id);
            // Without a package in the fields the nomenclature's base unit is used, and its name
            // and coefficient go onto the tag.
            Package package = (fieldsDto.Package != null ? _model.GetPackage(fieldsDto.Package.Id) : nomenclature.Unit);
            Characteristic characteristic = (fieldsDto.Characteristic != null ? 
                _model.GetCharacteristic(fieldsDto.Characteristic.Id) : null);

            // The nomenclature's extra info entries are written first, then the fixed fields. A
            // fixed key therefore replaces an extra info entry of the same name; for example, an
            // extra info entry named "Price" ends up holding fieldsDto.Price.
            List<ExtraInfo> extraInfoList = _model.GetUniqueExtraInfo(nomenclature);
            var fields = new Dictionary<string, object>();
            foreach (ExtraInfo info in extraInfoList)
                fields[info.Name] = info.Value;
            // Missing barcode and characteristic become empty strings, so the template always
            // finds these keys.
            fields["Barcode"] = fieldsDto.Barcode?.BarcodeText ?? string.Empty;
            fields["NomenclatureName"] = nomenclature.Name;
            fields["CharacteristicName"] = characteristic?.Name ?? string.Empty;
            fields["PackageName"] = package.Name;
            fields["PackageCoefficient"] = package.CoefficientInBaseUnits;
            fields["UnitName"] = nomenclature.Unit.Name;
            fields["Price"] = fieldsDto.Price;
            fields["SecondPrice"] = fieldsDto.SecondPrice;
            // Every field sent to the renderer is logged at debug level under the template id.
            _log.Debug($"Формирование ценника {template.Id}. Поля:");
            foreach (var pair in fields)
                _log.Debug($"    {pair.Key} = {pair.Value}");

            return _model.RenderPrintingTemplate(template, fields);
        }

        [ErrorHandling.ErrorHandling]
        public BarcodeDto GetAnyBarcode(Guid sessionId, NomenclatureDto nomenclatureDto, 
            CharacteristicDto characteristicDto, PackageDto packageDto)
        {
            // Read-only lookup; returns null when no barcode exists for the combination.
            using (var locker = _model.EnterReadLock())
            {
                GetSession(locker, sessionId);
                Nomenclature nomenclature = _model.GetNomenclature(nomenclatureDto.Id);
                Characteristic characteristic = (characteristicDto == null ? null : 
                    _model.GetCharacteristic(characteristicDto.Id));
                Package package = _model.GetPackage(packageDto.Id);
                
                Barcode barcode =
                    _model.GetAnyBarcode(locker, nomenclature, characteristic, package);
                return (barcode != null ? DtoConverter.ToDto(barcode) : null);
            }
        }

        [ErrorHandling.ErrorHandling]
        public BarcodeDto AddBarcode(Guid sessionId, string barcode, NomenclatureDto nomenclatureDto, 
            CharacteristicDto characteristicDto, PackageDto packageDto)
        {
            // Adding a barcode changes the catalog, so it runs under a write lock; a null from the
            // model is passed on as a null DTO.
            using (var locker = _model.EnterWriteLock())
            {
                GetSession(locker, sessionId);
                Nomenclature nomenclature = _model.GetNomenclature(nomenclatureDto.Id);
                Characteristic characteristic = (characteristicDto == null ? null : 
                    _model.GetCharacteristic(characteristicDto.Id));
                Package package = _model.GetPackage(packageDto.Id);

                Barcode created = _model.AddBarcode(locker, barcode, nomenclature, characteristic, package);
                return (created != null ? DtoConverter.ToDto(created) : null);
            }
        }

        [ErrorHandling.ErrorHandling]
        public DocumentBoxDto GetBoxInfo(Guid sessionId, string barcode)
        {
            using (var locker = _model.EnterReadLock())
            {
                // Boxes are looked up by barcode within the current document only.
                Session session = GetSession(locker, sessionId, requiresDocument: true);
                DocumentBox box = _model.GetBox(locker, session.CurrentDocument, barcode);
                if (box != null)
                {
                    // A found box is first checked by the model; any exception from that check
                    // leaves the method, so no box is returned.
                    _model.CheckBoxForProcessing(locker, box);
                }
                return box != null ? DtoConverter.ToDto(box) : null;
            }
        }

        [ErrorHandling.ErrorHandling]
        public void ProcessBox(Guid sessionId, DocumentBoxDto boxDto)
        {
            using (var locker = _model.EnterWriteLock())
            {
                Session session = GetSession(locker, sessionId, requiresDocument: true);
                // The box is found by id within the current document, and an unknown id raises the
                // BoxNotFound fault before any change is made.
                DocumentBox box = _model.GetBox(locker, session.CurrentDocument, boxDto.Id);
                if (box == null)
                    throw new FaultException(new FaultReason(FaultCodes.BoxNotFoundDescription), 
                        new FaultCode(FaultCodes.BoxNotFound));

                _model.ProcessBox(locker, session, session.CurrentDocument, box);
            }
        }

        #region Helpers

        /// <summary>
        ///     Получает сессию по идентификатору, возбуждая исключение, если требования не выполняются.
        /// </summary>
        /// <param name="reader">Контроллер блокировки.</param>
        /// <param name="id">Идентификатор сессии.</param>
        /// <param name="throwIfNotFound">Возбудить исключение, если сессия не найдена?</param>
        /// <param name="requiresDocument">Возбудить исключение, если у сессии нет текущего документа?</param>
        /// <returns>Объект сессии.</returns>
        /// <exception cref="FaultException{T}">Бросается, когда не выполняются требования или сессия не найдена.</exception>
        private Session GetSession(ReadLock reader, Guid id, bool throwIfNotFound = true, bool requiresDocument = false)
        {
            // Every call site passes a read, upgradeable or write locker here, so the lookup
            // always runs under the lock its caller holds.
            Session session = _model.GetSession(reader, id);
            // A missing session raises InvalidSession only when throwIfNotFound is set; otherwise
            // null is returned and requiresDocument is not checked.
            if (session == null && throwIfNotFound)
                throw new FaultException(new FaultReason(FaultCodes.InvalidSessionDescription),
                    new FaultCode(FaultCodes.InvalidSession));
            // An existing session without a current document raises NoCurrentDocument only when
            // the caller requires a document.
            if (session != null && session.CurrentDocument == null && requiresDocument)
                throw new FaultException(new FaultReason(FaultCodes.NoCurrentDocumentDescription),
                    new FaultCode(FaultCodes.NoCurrentDocument));
            return session;
        }
        #endregion
    }
    #endregion
}
