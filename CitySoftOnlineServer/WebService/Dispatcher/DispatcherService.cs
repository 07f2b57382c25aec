/*
 * Serves dispatcher requests over WCF against a model, an external processor and a data
 * synchronization operation that the host shares across calls. The constructor copies these shared
 * objects out of the hosting DispatcherServiceHost. Each data method enters a read or write lock
 * on the model, looks up entities by login or id, and either changes them or converts them to DTOs
 * through DtoConverter before the lock is released. Authorize sets the IsAuthorized flag exposed
 * through IAuthorizationContext. The pause and resume calls switch the synchronization operation
 * and the external processor off and on in mirrored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.IxbeNiaOnline.Server.RecurrentOperations;
using BraroLin.IxbeNiaOnline.Server.WebService.Authorization;
using BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Dispatcher
{
    /// <summary>
    /// PerCall gives every call its own instance, so the fields and IsAuthorized never carry over
    /// between calls. Calls may run concurrently, and the model locks serialize their access to the
    /// shared model.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [AuthorizationCheckBehavior]
    [UnhandledErrorFaultInfo(FaultCode = "ServerError", FaultReason = "Серверная ошибка.")]
    internal class DispatcherService : IDispatcherService, IDisposable, IAuthorizationContext
    {
        #region service infrastructure

        private OnlineModel _model;
        private IExternalProcessor _processor;
        private RecurrentOperationManager _recurrentOperationManager;
        private SynchronizeDataOperation _synchronizeDataOperation;

        public DispatcherService()
        {
            // The cast requires that the service runs under a DispatcherServiceHost, and
            // OperationContext.Current must be set, so an instance can only be built inside a WCF
            // operation.
            DispatcherServiceHost dispatcherServiceHost = (DispatcherServiceHost)OperationContext.Current.Host;
            _model = dispatcherServiceHost.Model;
            _processor = dispatcherServiceHost.ExternalProcessor;
            _recurrentOperationManager = dispatcherServiceHost.RecurrentOperationManager;
            _synchronizeDataOperation = dispatcherServiceHost.SynchronizeDataOperation;
        }

        #endregion

        #region IAuthorizationContext implementation

        /// <summary>
        /// Starts false on every new instance, and only Authorize sets it to true.
        /// </summary>
        public bool IsAuthorized { get; private set; }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Nothing is released here because the fields point to objects shared through the host,
        /// not owned by this instance.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region IDispatcherService implementation

        public void Authorize(string password)
        {
            // The address is the caller's IP as text, read from the incoming message's remote
            // endpoint property.
            var clientAddress = ((RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address;
            using (var reader = _model.EnterReadLock())
            {
                if ((clientAddress != "127.0.0.1" && clientAddress != "::1" && clientAddress != "localhost") || _model.IsDispatcherPasswordRequired(reader))
                {
                    // The unset-password case is tested first, so a caller gets a configuration
                    // message rather than a wrong-password message when no password exists on the
                    // server.
                    if (_model.IsDispatcherPasswordSet(reader) == false)
                    {
                        throw new FaultException(
                            new FaultReason("Удалённое подключение невозможно: на сервере не задан пароль для подключения диспетчера. " +
                                            "Используйте «Настройки сервера CITYSOFT Online» для задания пароля."),
                            new FaultCode(FaultCodes.AuthorizationFailed));
                    }
                    if (String.IsNullOrEmpty(password))
                    {
                        throw new FaultException(
                            new FaultReason("Укажите пароль диспетчера для подключения к серверу."),
                            new FaultCode(FaultCodes.AuthorizationFailed));
                    }
                    if (_model.ValidateDispatcherPassword(reader, password) == false)
                    {
                        throw new FaultException(
                            new FaultReason("Введен неверный пароль!"),
                            new FaultCode(FaultCodes.AuthorizationFailed));
                    }
                }
            }
            // Reached only when no fault was thrown above.
            IsAuthorized = true;
        }

        public void Noop()
        {
        }

        [ErrorHandling]
        public UserDto[] GetUsers()
        {
            using (var reader = _model.EnterWriteLock())
            {
                // Each user is paired with its current session, which GetSession can return as
                // null for users without one.
                var users = _model.GetUsers(reader);
                List<UserDto> usersDto = new List<UserDto>();
                foreach (var user in users)
                {
                    Session session = _model.GetSession(reader, user);
                    usersDto.Add(DtoConverter.ToDto(user, session));
                }
                return usersDto.ToArray();
            }
        }

        [ErrorHandling]
        public UserDto GetVirtualDocumentUser(string userLogin)
        {
            using (var writer = _model.EnterWriteLock())
            {
                User user;
                // An empty login means auto-selection: the only user who both has a session and
                // owns a virtual document is chosen.
                if (String.IsNullOrEmpty(userLogin))
                {
                    //find all users who have logged in and have virtual documents
                    List<User> targetUsers = _model.GetUsers(writer).Where(
                        x => _model.GetSession(writer, x) != null
                        && GetVirtualDocument(writer, x) != null).ToList();

                    if (!targetUsers.Any())
                    {
                        throw new FaultException("На сервере отсутствуют собранные данные режима «Сбор штрихкодов без документов».");
                    }

                    // If two terminals are logged in and both hold collected data, the count is 2
                    // and the caller must name a login explicitly.
                    if (targetUsers.Count > 1)
                    {
                        throw new FaultException("На сервере имеется более одного пользователя с режимом «Сбор штрихкодов без документов», " +
                            "автовыбор пользователя невозможен. Укажите в настройках подключаемого оборудования конкретный логин пользователя.");
                    }

                    user = targetUsers.Single();
                }
                else
                {
                    // With false, a missing login yields null, which the check below turns into a
                    // fault.
                    user = _model.GetUser(writer, userLogin, false);

                    if (user == null)
                    {
                        throw new FaultException("Пользователь \"" + userLogin + "\" не найден!");
                    }

                    if (_model.GetSession(writer, user) == null)
                    {
                        throw new FaultException("Пользователь \"" + user.Login + "\" не залогинен на терминале! " +
                            "Войдите на терминале со своим логином и паролем для получения возможности выгрузки данных.");
                    }
                }

                UserDto result = null;
                if (user != null)
                {
                    result = DtoConverter.ToDto(user, _model.GetSession(writer, user));
                }
                return result;
            }
        }

        [ErrorHandling]
        public void UpdateUser(UserDto userDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                // The user is found by login, and only the Enabled flag from the DTO is applied to
                // it.
                User user = _model.GetUser(writer, userDto.Login, true);
                _model.UpdateUser(writer, user, userDto.Enabled);
            }
        }

        [ErrorHandling]
        public void SetUserPassword(UserDto userDto, string password)
        {
            using (var writer = _model.EnterWriteLock())
            {
                User user = _model.GetUser(writer, userDto.Login, true);
                _model.SetUserPassword(writer, user, password);
            }
        }

        [ErrorHandling]
        public DocumentDto[] GetDocumentsInWork()
        {
            using (var reader = _model.EnterReadLock())
            {
                List<DocumentDto> documentsDto = new List<DocumentDto>();
                // Sessions are fetched once and passed to every document conversion, instead of
                // being fetched per document.
                var allSessions = _model.GetSessions(reader);
                foreach (var document in _model.GetDocumentsInWork(reader))
                {
                    documentsDto.Add(DtoConverter.ToDto(document, allSessions));
                }
                return documentsDto.ToArray();
            }
        }

        /// <summary>
        /// Возвращает виртуальный документ режима "Сбор данных" для указанного ползователя.
        /// </summary>
        /// <param name="userDto">Пользователь, для которого запрашивается документ режима "Сбор данных".</param>
        /// <returns>Документ или null, если у пользователя его нет.</returns>
        [ErrorHandling]
        public DocumentDto GetVirtualDocument(UserDto userDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                var user = _model.GetUser(writer, userDto.Login, false);
                if (user == null)
                {
                    throw new FaultException("Пользователь \"" + userDto.Login + "\" не найден!");
                }

                // Null when the user owns no virtual document, in which case the method returns
                // null.
                var virtualDoc = GetVirtualDocument(writer, user);
                DocumentDto result = null;
                if (virtualDoc != null)
                {
                    var allSessions = _model.GetSessions(writer);
                    result = virtualDoc == null ? null : DtoConverter.ToDto(virtualDoc, allSessions);
                }
                return result;
            }
        }

        [ErrorHandling]
        public DocumentLineDto[] GetDocumentLines(DocumentDto documentDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                // Only the Id of the incoming DTO is used; its other fields are ignored.
                var document = _model.GetDocument(reader, documentDto.Id);
                if (document == null)
                {
                    throw new Exception("Документ не найден");
                }
                return _model.GetLines(reader, document).Select(line => DtoConverter.ToDto(line)).ToArray();
            }
        }

        /// <summary>
        /// Плоский массив с паками, которые упакованы в документ
        /// </summary>
        /// <param name="documentDto"></param>
        /// <returns></returns>
        [ErrorHandling]
        public LineAndBarcode[] GetDocumentLinesWithBarcodes(DocumentDto documentDto)
        {
            using (var reader = _model.EnterReadLock())
            {
                var document = _model.GetDocument(reader, documentDto.Id);
                if (document == null)
                {
                    throw new FaultException("Документ не найден");
                }

                // Each stored line is split into one new line per package, with QuantityFact set
                // to the sum of that package's operation quantities. For example, operations (A,
                // 2), (A, 3), (B, 1) give two rows: A with 5 and B with 1. A line with no
                // operations gives no rows. The new lines are not stored in the model.
                var res = _model.GetLines(reader, document)
                    .SelectMany((DocumentLine line) =>
                    {
                        // отделяем каждую упаковку в свою строчку
                        return line.Operations.GroupBy((DocumentLineOperation op) => op.Package).Select((x) =>
                        {
                            return new DocumentLine()
                            {
                                Nomenclature = line.Nomenclature,
                                Characteristic = line.Characteristic,
                                Package = x.Key,
                                QuantityFact = x.Sum((y) => y.Quantity),
                            };
                        });
                    })
                    .Select((DocumentLine line) =>
                    {
                        // Looks up one barcode matching the nomenclature, characteristic and
                        // package. When none is found, the row's Barcode is null.
                        var barcode = _model.GetAnyBarcode(reader, line.Nomenclature, line.Characteristic, line.Package);
                        return new LineAndBarcode()
                        {
                            Line = DtoConverter.ToDto(line),
                            Barcode = barcode == null ? null : DtoConverter.ToDto(barcode)
                        };
                    });

                // ToArray runs the lazy query, including every barcode lookup, while the read lock
                // is still held. Returning res itself would run those lookups after the lock is
                // released.
                return res.ToArray();
            }
        }

        [ErrorHandling]
        public SynchronizationStatus SynchronizeNomenclature()
        {
            // The status reports the state from before the request, so AlreadyRunning means the
            // operation was running when this call arrived.
            bool isRunning = _recurrentOperationManager.IsRunning<SynchronizeDataOperation>();
            _recurrentOperationManager.RunImmediately<SynchronizeDataOperation>();
            return isRunning ? SynchronizationStatus.AlreadyRunning : SynchronizationStatus.Started;
        }

        [ErrorHandling]
        public void UnarchiveDocument(DocumentDto documentDto, bool clear)
        {
            using (var writer = _model.EnterWriteLock())
            {
                var document = _model.GetDocument(writer, documentDto.Id);
                if (document == null)
                {
                    throw new FaultException("Документ не найден");
                }
                _model.UnarchiveDocument(writer, document, clear);
            }
        }

        [ErrorHandling]
        public void DeleteDocument(DocumentDto documentDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                var document = _model.GetDocument(writer, documentDto.Id);
                if (document == null)
                {
                    throw new FaultException("Документ не найден");
                }
                _model.DeleteDocument(writer, document);
            }
        }

        [ErrorHandling]
        public void PauseComConnection()
        {
            // Synchronization is paused before the processor, and ResumeComConnection reverses the
            // order. This way synchronization is never active while the processor is paused.
            _synchronizeDataOperation.IsPaused = true;
            _processor.Pause();
        }

        [ErrorHandling]
        public void ResumeComConnection()
        {
            _processor.Resume();
            _synchronizeDataOperation.IsPaused = false;
        }

        #region helper methods

        private Document GetVirtualDocument(ReadLock reader, User user)
        {
            // Searches the collection document type over the full date range for this user only.
            // SingleOrDefault returns null when there is none and throws when the user has more
            // than one, so the model must hold at most one per user. Callers pass write locks
            // here, which the ReadLock parameter accepts.
            var document = _model.GetDocuments(reader, DocumentType.WeightAndBarcodeCollection, DateTime.MinValue, DateTime.MaxValue, null, null, null, user)
                .SingleOrDefault();
            return document;
        }

        #endregion

        [ErrorHandling]
        public WeightMaskDto[] GetWeightMasks()
        {
            using (var reader = _model.EnterReadLock())
            {
                // The masks are converted to an array before the read lock is released.
                return _model.GetWeightMasks(reader).Select(wm => DtoConverter.ToDto(wm)).ToArray();
            }
        }

        [ErrorHandling]
        public void AddWeightMask(WeightMaskDto weightMaskDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                // The entity is built from the DTO rather than loaded from the model, and Type is
                // cast directly from the DTO's numeric value.
                WeightMask weightMask = new WeightMask()
                {
                    Id = weightMaskDto.Id,
                    Name = weightMaskDto.Name,
                    Type = (WeightMaskType)weightMaskDto.Type,
                    MaskText = weightMaskDto.MaskText
                };
                _model.AddWeightMask(writer, weightMask);
            }
        }

        [ErrorHandling]
        public void UpdateWeightMask(WeightMaskDto weightMaskDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                WeightMask weightMask = new WeightMask()
                {
                    Id = weightMaskDto.Id,
                    Name = weightMaskDto.Name,
                    Type = (WeightMaskType)weightMaskDto.Type,
                    MaskText = weightMaskDto.MaskText
                };
                // The DTO fields are mapped the same way as in AddWeightMask, and the rebuilt
                // entity is passed to the model as it stands.
                _model.UpdateWeightMask(writer, weightMask);
            }
        }

        [ErrorHandling]
        public void DeleteWeightMask(WeightMaskDto weightMaskDto)
        {
            using (var writer = _model.EnterWriteLock())
            {
                // Only the DTO's Id is passed to the model.
                _model.DeleteWeightMask(writer, weightMaskDto.Id);
            }
        }

        #endregion
    }
}
