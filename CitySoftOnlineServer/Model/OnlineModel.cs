namespace BraroLin.IxbeNiaOnline.Server.Model
{
    using Entities;
	using Exceptions;
	using Printing;
	using Providers;
	using BraroLin.IxbeNiaOnline.Common;
	using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
	using BraroLin.IxbeNiaOnline.Common.Tools;
	using BraroLin.IxbeNiaOnline.Common.WebService;
	using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
	using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
    using BraroLin.TeldeLin.Server.OneEsInterop;
    using BraroLin.IxbeNiaOnline.Server.Utilities;
    using NomenclatureGroup = BraroLin.IxbeNiaOnline.Server.Model.Entities.NomenclatureGroup;
    using Consts = BraroLin.IxbeNiaOnline.Server.Consts;
    using System;
	using System.Collections.Generic;
    using System.Data.Entity;
    using System.Drawing;
    using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;

    /// <summary>
    /// Управляет данными, которые загружены из 1С. При создании экземпляра необходимо сразу вызвать метод <see cref="Initialize"/>
    /// чтобы модель была наполнена.
    /// </summary>
    [System.Diagnostics.Contracts.ContractVerification(true)]
    internal partial class OnlineModel
	{
        /// <summary>
        /// Журнал текущего класса.
        /// </summary>
		private log4net.ILog _log;

        /// <summary>
        /// Обработчик внешних вызовов 1С.
        /// </summary>
        private IExternalProcessor _processor;

        /// <summary>
        /// Соединение с БД.
        /// </summary>
        private DataAccess.OnlineDataContext _db;

        /// <summary>
        /// Настройки приложения.
        /// </summary>
        private Settings _settings;

		/// <summary>
		/// Блокировка для доступа к данным модели.
		/// </summary>
		private ReaderWriterLockSlim _lock;

        /// <summary>
        /// Представление пользователей.
        /// </summary>
        private UserProvider _users;

        /// <summary>
        /// Сессии пользователей.
        /// </summary>
        private Dictionary<Guid, Session> _sessions;

        /// <summary>
        /// Представление групп номенклатуры.
        /// </summary>
        private NomenclatureGroupProvider _nomenclatureGroups;

        /// <summary>
        /// Представление номенклатуры.
        /// </summary>
        private NomenclatureProvider _nomenclatures;

        /// <summary>
        /// Представление картинок номенклатуры.
        /// </summary>
        private PictureProvider _nomenclaturePictures;

        /// <summary>
        /// Представление характеристик номенклатуры.
        /// </summary>
        private CharacteristicProvider _characteristics;

        /// <summary>
        /// Представление упаковок номенклатуры.
        /// </summary>
        private PackageProvider _packages;

        /// <summary>
        /// Представление штрихкодов номенклатуры.
        /// </summary>
        private BarcodeProvider _barcodes;

        /// <summary>
        /// Представление организаций.
        /// </summary>
        private CompanyProvider _companies;

        /// <summary>
        /// Представление организаций ЕГАИС.
        /// </summary>
        private EgaisCompanyProvider _egaisCompanies;

        /// <summary>
        /// Представление компаний.
        /// </summary>
        private PartnerProvider _partners;

        /// <summary>
        /// Представление групп контрагентов.
        /// </summary>
        private ContractorGroupProvider _contractorGroups;

        /// <summary>
        /// Представление контрагентов.
        /// </summary>
        private ContractorProvider _contractors;

        /// <summary>
        /// Представление соглашений.
        /// </summary>
        private ContractProvider _contracts;

        /// <summary>
        /// Представление торговых точек.
        /// </summary>
        private ShopProvider _shops;

        /// <summary>
        /// Представление складов.
        /// </summary>
        private StorageProvider _storages;

        /// <summary>
        /// Представление типов цен.
        /// </summary>
        private PriceKindProvider _priceKinds;

        /// <summary>
        /// Представление масок весовых штрихкодов AKA шаблонов.
        /// </summary>
        private WeightMaskProvider _weightMasks;

        /// <summary>
        /// Представление весовых кодов номенклатуры.
        /// </summary>
        private WeightCodeProvider _weightCodes;

        /// <summary>
        /// Незавершённые документы. При старте сервера загружаются все незавершённые в базе данных.
        /// </summary>
        private Dictionary<Guid, Document> _documentsInWork;

        /// <summary>
        /// Операции, по которым можно проверить запрашиваемые из сетки операции на уникальность (не было ли уже этой операции).
        /// </summary>
        private Dictionary<Guid, DocumentLineOperation> _operations;

        /// <summary>
        /// Шаблоны печати.
        /// </summary>
        private TemplateRegistry _templates;

        /// <summary>
        /// Конструирует <see cref="OnlineModel"/>.
        /// </summary>
        /// <param name="processor">Объект, через который ведётся работа с 1С.</param>
        /// <param name="db">Подключение к базе данных.</param>
        /// <param name="settings">Настройки приложения.</param>
        public OnlineModel(IExternalProcessor processor, DataAccess.OnlineDataContext db, Settings settings)
		{
            _processor = processor;
            _db = db;
            _settings = settings;

            _log = Program.GetLogger(GetType());

            // No recursion is allowed: a thread that already holds the lock cannot enter it again.
            // For this reason methods take the held lock object as a parameter instead of locking
            // themselves.
            _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

            // All comparisons of goods names, serial numbers, box numbers and attribute names
            // ignore case under the current culture. Changing one of these changes how scanned
            // values are matched.
            NomenclatureComparer =
                StringComparer.CurrentCultureIgnoreCase;
            SerialNumberComparer =
                StringComparer.CurrentCultureIgnoreCase;
            TextSearchComparison =
                StringComparison.CurrentCultureIgnoreCase;
            BoxNumberComparer =
                StringComparer.CurrentCultureIgnoreCase;
            ExtraInfoNameComparer =
                StringComparer.CurrentCultureIgnoreCase;

            // Providers are built after the providers they take as arguments. Nomenclature needs
            // groups and packages, barcodes need nomenclature, characteristics and packages,
            // contractors need groups and partners, contracts need companies and contractors, and
            // storages need companies and shops.
            _users = new UserProvider(_processor, _db, this);
            _packages = new PackageProvider(_processor);
            _nomenclatureGroups = new NomenclatureGroupProvider(_processor);
            _nomenclatures = new NomenclatureProvider(_processor, _settings, _nomenclatureGroups, _packages);
            _nomenclaturePictures = new PictureProvider(_processor, _settings, _nomenclatures);
            _characteristics = new CharacteristicProvider(_processor);
            _barcodes = new BarcodeProvider(_processor, _nomenclatures, _characteristics, _packages);
            _companies = new CompanyProvider(_processor);
            _egaisCompanies = new EgaisCompanyProvider(_processor);
            _partners = new PartnerProvider(_processor);
            _contractorGroups = new ContractorGroupProvider(_processor);
            _contractors = new ContractorProvider(_processor, _contractorGroups, _partners);
            _contracts = new ContractProvider(_processor, _companies, _contractors);
            _shops = new ShopProvider(_processor);
            _storages = new StorageProvider(_processor, _companies, _shops);
            _priceKinds = new PriceKindProvider(_processor);
            _weightMasks = new WeightMaskProvider(_processor, _db, this);
            _weightCodes = new WeightCodeProvider(_processor);

            // Lets the model end the user's session before the user provider removes that user.
            _users.BeforeUserRemove += OnBeforeUserRemove;

            _templates = new TemplateRegistry();
        }

        /// <summary>
        /// Размер миниатюры.
        /// </summary>
        public Size SmallPictureSize
        {
            get;
            set;
        }

        /// <summary>
        /// Сравнитель наименований номенклатуры.
        /// </summary>
        public StringComparer NomenclatureComparer
        {
            // These comparers are set only in the constructor and stay fixed for the model's
            // lifetime.
            get;
            private set;
        }

        /// <summary>
        /// Сравнитель серийных номеров.
        /// </summary>
        public StringComparer SerialNumberComparer
        {
            get;
            private set;
        }

        /// <summary>
        /// Параметры поиска по тексту.
        /// </summary>
        public StringComparison TextSearchComparison
        {
            get;
            private set;
        }

        /// <summary>
        /// Сравнитель номеров упаковок.
        /// </summary>
        public StringComparer BoxNumberComparer
        {
            get;
            private set;
        }

        /// <summary>
        /// Сравниватель атрибутов.
        /// </summary>
        public StringComparer ExtraInfoNameComparer
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Устанавливает исключительную блокировку для записи.
        /// </summary>
        /// <returns>Блокировка.</returns>
        public WriteLock EnterWriteLock()
		{
			// The lock is entered before the wrapper is created, and the wrapper holds it. Callers
			// scope it with using, as SynchronizeData does.
			this._lock.EnterWriteLock();
            return new WriteLock(this._lock);
		}
		
        /// <summary>
        /// Устанавливает блокировку для записи, в которую можно перейти из блокировки чтения.
        /// </summary>
        /// <returns>Блокировка.</returns>
		public UpgradeableReadLock EnterUpgradeableReadLock()
		{
			// Only one thread at a time can hold the upgradeable lock, while plain readers keep
			// going. FindOrCreateLine upgrades it to write only when it has to add a line.
			this._lock.EnterUpgradeableReadLock();
            return new UpgradeableReadLock(this._lock);
		}

        /// <summary>
        /// Устанавливает блокировку чтения.
        /// </summary>
        /// <returns>Блокировка.</returns>
		public ReadLock EnterReadLock()
		{
			this._lock.EnterReadLock();
            return new ReadLock(this._lock);
		}

        /// <summary>
        /// Проверяет установлен ли пароль от ТСД в данный момент.
        /// </summary>
        /// <param name="reader">Объект блокировки чтения, получаемый через <see cref="EnterReadLock"/>.</param>
        /// <returns><see langword="true"/>, если пароль установлен, иначе — <see langword="false"/>.</returns>
        public bool IsDispatcherPasswordSet(ReadLock reader)
        {
            // The password counts as set only when the hash, the algorithm and the salt are all
            // stored and non-empty.
            string hash, alg, salt;
            return GetDispatcherPassword(reader, out hash, out alg, out salt);
        }

        /// <summary>
        /// Запрашивает необходимость вводить пароль для входа в систему.
        /// </summary>
        /// <param name="reader">Объект блокировки чтения, получаемый через <see cref="EnterReadLock"/>.</param>
        /// <returns>Если <see langword="true"/>, то требуется пароль, иначе, нет. Если пароль не установлен, то возвращается <see langword="false"/>.</returns>
        public bool IsDispatcherPasswordRequired(ReadLock reader)
        {
            // SingleOrDefault throws if more than one row with a non-empty value has this key. A
            // missing or empty setting means no password is required.
            var requirePasswordSetting = _db.Settings.SingleOrDefault(
                s => s.Key == BraroLin.IxbeNiaOnline.Common.Consts.PasswordHash.RequirePasswordColumnName 
                && !string.IsNullOrEmpty(s.Value));
            if (requirePasswordSetting == null)
            {
                return false;
            }
            // Reload re-reads the row, so a value changed in the database outside this context is
            // seen instead of the cached entity.
            _db.Entry(requirePasswordSetting).Reload();

            // Convert.ToBoolean accepts only true or false text, in any case; any other stored
            // text throws FormatException.
            return Convert.ToBoolean(requirePasswordSetting.Value);
        }

        /// <summary>
        /// Подтверждает пароль администратора.
        /// </summary>
        /// <param name="reader">Объект блокировки чтения, получаемый через <see cref="EnterReadLock"/>.</param>
        /// <param name="password">Пароль администратора.</param>
        /// <returns><see langword="true"/>, если пароль подтверждён, иначе — <see langword="false"/>.</returns>
        public bool ValidateDispatcherPassword(ReadLock reader, string password)
        {
            string passwordHash, passwordHashAlg, passwordSalt;
            // With no stored password, validation fails rather than accepting any input.
            if (!GetDispatcherPassword(reader, out passwordHash, out passwordHashAlg, out passwordSalt))
            {
                return false;
            }

            // The given password is hashed with the stored algorithm and salt, and the result is
            // compared with the stored hash ignoring case.
            return string.Equals(
                PasswordTools.GetPasswordHash(password, passwordHashAlg, passwordSalt),
                passwordHash,
                StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Синхронизирует данные с хранилищем в рамках блокировки записи.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        public void SyncData(UpgradeableReadLock writer)
        {
            // With delayed saving on, pending changes are written now, before a long operation.
            // Without a delay SaveData has already written each change, so nothing is done here.
            if (Consts.SaveDataDelay != null)
            {
                _db.SaveAllInTransaction(writer);
            }
        }

        /// <summary>
        /// Немедленно синхронизирует данные с хранилищем в рамках блокировки записи, если не задана задержка сохранения <see cref="Consts.SaveDataDelay"/>.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <returns><see langword="true"/>, если данные сохранены.</returns>
        public bool SaveData(UpgradeableReadLock writer)
        {
            bool saved = false;
            // Without a configured delay every change is written at once. With a delay this does
            // nothing and returns false, and the changes wait for SyncData.
            if (Consts.SaveDataDelay == null)
            {
                saved = _db.SaveAllInTransaction(writer);
            }
            return saved;
        }

        /// <summary>
        /// Инициализирует модель. Необходимо сразу вызвать после создания экземпляра.
        /// </summary>
        public void Initialize(WriteLock writer)
        {
            // Weight masks are initialized before the reference data load, which then synchronizes
            // them again under the same writer.
            _weightMasks.Initialize(writer);

            SynchronizeData(writer);

            // Users are initialized only after the reference data has been loaded.
            _users.Initialize(writer);

            // Every stored document is loaded, finished or archived ones too, and all of them go
            // into _documentsInWork.
            var documents = _db.Documents.ToList();
            var unfinishedDocumentsToLock = new List<Document>();
            foreach (var doc in documents)
            {
                LoadDocumentFromDatabase(doc);
                // After a restart, only documents that are in work or on hold and have a 1C
                // reference get their 1C lock set again.
                if (doc.IsInWorkOrOnHold)
                {
                    if (!string.IsNullOrEmpty(doc.Reference))
                    {
                        // A failed lock is only logged and startup continues. The document stays
                        // loaded without a 1C lock.
                        try
                        {
                            _processor.LockDocument(
                                doc.TypeName,
                                doc.Reference,
                                doc.Version);
                            unfinishedDocumentsToLock.Add(doc);
                            _log.DebugFormat("Установлена блокировка незавершённого документа {0}", doc);
                        }
                        catch (Exception error)
                        {
                            _log.Error(string.Format("Ошибка блокировки незавершённого документа {0}", doc), error);
                        }
                    }
                }
            }
            // ToDictionary throws on a repeated key, so a duplicate document id stops
            // initialization.
            _documentsInWork = documents.ToDictionary(x => x.Id);

            // Operation ids from all documents make up the duplicate check used by AddOperation. A
            // repeated operation id throws here.
            _operations = documents
                .SelectMany(doc => doc.Lines)
                .SelectMany(line => line.Operations)
                .ToDictionary(x => x.Id);

            // The Include calls load each session's user and current document in the same query.
            var sessions = _db.Sessions
                .Include(session => session.User)
                .Include(session => session.CurrentDocument)
                .ToList();
            _sessions = sessions.ToDictionary(x => x.Id);

            _users.Synchronize(writer);

            _templates.Initialize(_settings.PrintingTemplatesFolder);
		}

        /// <summary>
        /// Загружает справочные данные с сервера 1С в оперативную память, полностью перезаписывая существующие данные, если есть.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        public void SynchronizeData(WriteLock writer = null)
		{
            _log.Info("Начата синхронизация справочников...");

            _packages.Synchronize();

            // Иерархия групп должна быть загружена целиком
            _nomenclatureGroups.Synchronize();
            // Ссылается на упаковки и группы
            _nomenclatures.Synchronize();
            // Ссылается на номенклатуру
            _characteristics.Synchronize();

            _companies.Synchronize();
            _egaisCompanies.Synchronize();
            if (_settings.OneEsUsePartners)
            {
                _partners.Synchronize();
            }
            if (_settings.OneEsUseContractorGroups)
            {
                // Иерархия групп должна быть загружена целиком
                _contractorGroups.Synchronize();
            }
            // Ссылается на группы и компании
            _contractors.Synchronize();
            if (_settings.OneEsUseShops)
            {
                _shops.Synchronize();
            }
            _storages.Synchronize();
            if (_settings.OneEsUseContracts)
            {
                // Ссылается на организации и контрагентов
                _contracts.Synchronize();
            }
            _priceKinds.Synchronize();
            _weightCodes.Synchronize();
            // The caller's write lock is reused. Entering it again on the same thread would throw
            // because recursion is off.
            if (writer != null)
            {
                _weightMasks.Synchronize(writer);
            }
            else 
            {
                // Without a caller lock, only the weight mask step runs under the write lock; the
                // provider loads above run without the model lock.
                using (writer = EnterWriteLock())
                {
                    _weightMasks.Synchronize(writer);
                }
            }

            // сборщик мусора очищает кэши и индексы объектов по Id
            // иначе при недостаточном количестве памяти приходится
            // перебирать все объекты в кэше для обновления несинхронизированных полей
            GC.Collect();

            _log.Info("Справочники синхронизированы.");
        }

        /// <summary>
        /// Загружает штрихкоды с сервера 1С в оперативную память, полностью перезаписывая существующие данные, если есть.
        /// </summary>
        public void SynchronizeBarcodes()
        {
            _log.Info("Начата синхронизация штрихкодов...");
            // Barcodes load separately from SynchronizeData. The provider resolves them through
            // nomenclature, characteristics and packages, so those must be loaded first.
            _barcodes.Synchronize();
            GC.Collect();
            _log.Info("Штрихкоды загружены.");
        }

        /// <summary>
        /// Загружает изображения номенклатуры с сервера 1С в оперативную память, полностью перезаписывая существующие данные, если есть.
        /// </summary>
        public void SynchronizePictures()
        {
            _log.Info("Начата синхронизация изображений номенклатуры...");
            // Pictures load separately from SynchronizeData and are looked up through
            // nomenclature, which must already be loaded.
            _nomenclaturePictures.Synchronize();
            GC.Collect();
            _log.Info("Изображения номенклатуры загружены.");
        }

        /// <summary>
        /// Получает пользователей, доступных для входа в систему.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        public List<User> GetUsers(WriteLock writer)
        {
            // Users are synchronized again on every call, so the list follows current 1C data.
            // This is why the write lock is needed.
            _users.Synchronize(writer);
            return _users.GetAll(writer);
        }

        /// <summary>
        /// Получает пользователя по имени.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="login">Имя пользователя.</param>
        /// <param name="throwIfNotFound">Если <see lang="true"/>, выбрасывает исключение <see cref="KeyNotFoundException"/> в случае, если пользователь не найден, иначе — <see lang="null"/>.</param>
        public User GetUser(WriteLock writer, string login, bool throwIfNotFound = true)
        {
            return _users.Get(writer, login, throwIfNotFound, true);
        }

        /// <summary>
        /// Входит в систему и создаёт новую сессию с указанным идентификатором устройства, как если бы он был создан в 1С интеграции.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
		/// <param name="deviceId">Идентификатор устройства. Рекомендуется передавать человеко-читаемый идентификатор устройства.</param>
		/// <param name="login">Имя пользователя для входа.</param>
		/// <param name="password">Пароль пользователя.</param>        
        /// <param name="demoMode">Если <see langword="true"/>, то запускает сессию в демо-режиме.</param>
        /// <returns>Сессия, в случае успеха. В противном случае — <see lang="null"/>.</returns>
        public Session AuthorizeUser(WriteLock writer, string deviceId, string login, string password, bool demoMode)
        {
            // A missing user, a disabled one, one without a password and a wrong password all
            // return the same null, so the caller cannot tell which check failed.
            var user = GetUser(writer, login, false);
            if (user == null)
            {
                return null;
            }

            if (!user.Enabled
                || !user.IsPasswordSet
                || !user.ValidatePassword(password))
            {
                return null;
            }

            // A session for the same user on the same device is reused instead of being replaced.
            var session = _sessions.Values.FirstOrDefault(x => x.User == user && x.DeviceId == deviceId);

            // Every other session of this user, and every session on this device, is dropped.
            // After login a user has one session and a device serves one user.
            var userSessions = _sessions.Values
                .Where(x => x.User == user || x.DeviceId == deviceId)
                .Where(x => x != session)
                .ToList();
            if (userSessions.Any())
            {
                // With delayed saving, pending changes are written before the sessions are
                // removed.
                SyncData(writer);
                foreach (var s in userSessions)
                {
                    _db.Sessions.Remove(s);
                    _sessions.Remove(s.Id);
                }
            }

            // A new session picks up the document the user already has in work, so logging in
            // again resumes it.
            if (session == null)
            {
                session = new Session()
                {
                    Id = Guid.NewGuid(),
                    User = user,
                    DeviceId = deviceId,
                    DateStarted = DateTime.Now,
                };

                _db.Sessions.Add(session);
                _sessions.Add(session.Id, session);

                session.CurrentDocument = GetUnfinishedDocument(writer, user);
            }

            // Allowed modes are reloaded from 1C on every login, reused sessions included. Types
            // the user can neither create nor modify are left out.
            session.AvailableModes = _processor.GetDocumentTypes(user.Login)
                .Select(x => new DocumentTypeName(x))
                .Where(x => x.CanCreate || x.CanModify)
                .Select(x => x.DocumentType)
                .Distinct()
                .ToArray();
            // Demo mode follows this login, even when the session is reused.
            session.DemoMode = demoMode;

            SaveData(writer);

            return session;
        }

        /// <summary>
        /// Получает сессию пользователя.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="sessionId">Сессия.</param>
        public Session GetSession(ReadLock reader, Guid sessionId)
        {
            Session session;
            // An unknown id returns null instead of throwing.
            if (!_sessions.TryGetValue(sessionId, out session))
            {
                session = null;
            }
            return session;
        }

        /// <summary>
        /// Получает любую сессию пользователя.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="user">Пользователь.</param>
        public Session GetSession(ReadLock reader, User user)
        {
            // Returns the first match. AuthorizeUser removes a user's other sessions at login.
            return _sessions.Values.FirstOrDefault(x => x.User == user);
        }

        /// <summary>
        /// Получает список документов из 1С.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="type">Тип документа.</param>
        /// <param name="beginDate">Дата с которой получать данные.</param>
        /// <param name="endDate">Дата по которую получать данные включительно.</param>
        /// <param name="textToSearchByDocumentNumber">Текст для поиска по номеру документа.</param>
        /// <param name="textToSearchByCargoSenderNameOrCode">Текст для поиска за грузоотправителем (Код, Наименование, ПолноеНаименование)</param>
        /// <param name="typeName">Имя 1С типа документа.</param>
        /// <param name="user">Пользователь получающий документы.</param>
        /// <returns>Документы соответствующие заданным условиям.</returns>
        public List<Document> GetDocuments(ReadLock reader, DocumentType type, DateTime beginDate, DateTime endDate, string textToSearchByDocumentNumber, string textToSearchByCargoSenderNameOrCode, string typeName, User user)
        {
            // Arbitrary scanning documents exist only on this server. They come from memory,
            // filtered by creator, and the dates and search texts are ignored.
            if (type == DocumentType.ArbitraryScanning)
            {
                return _documentsInWork.Values
                    .Where(x => x.DocumentType == type && x.CreateLogin == user.Login)
                    .ToList();
            }

            // A null type name falls back to the configured default for this document type.
            if (typeName == null)
            {
                typeName = _settings.GetDefaultTypeName(type);
            }

            var docs = _processor.GetDocuments(typeName, beginDate, endDate)
                .Select(x => new Document(x, type, _settings)
                {
                    CargoSender = _egaisCompanies[x.CargoSender]
                })
                .ToList();

            // Substring match on the number, with the case rule from TextSearchComparison.
            if (!string.IsNullOrEmpty(textToSearchByDocumentNumber))
            {
                docs = docs
                    .Where(x => x.Number.IndexOf(textToSearchByDocumentNumber, TextSearchComparison) >= 0)
                    .ToList();
            }

            if (!string.IsNullOrEmpty(textToSearchByCargoSenderNameOrCode))
            {
                // Documents without a cargo sender never match a sender search. Name, FullName and
                // Code must be non-null on every sender.
                docs = docs
                    .Where(
                        d => d.CargoSender != null && (d.CargoSender.Name.IndexOf(textToSearchByCargoSenderNameOrCode, TextSearchComparison) >= 0
                        || d.CargoSender.FullName.IndexOf(textToSearchByCargoSenderNameOrCode, TextSearchComparison) >= 0
                        || d.CargoSender.Code.IndexOf(textToSearchByCargoSenderNameOrCode, TextSearchComparison) >= 0)
                    )
                    .ToList();
            }

            // документы в работе заменяются на загруженные ранее
            // чтобы гарантировать согласованность операций Start/Finish
            // при нескольких одновременных вызовах этого метода
            for (int i = 0; i < docs.Count; i++)
            {
                Document doc;
                if (_documentsInWork.TryGetValue(docs[i].Id, out doc))
                {
                    docs[i] = doc;
                }
            }

            // Archive status is checked after the replacement above, so the in-memory status
            // counts. Documents archived on this server drop out of the list.
            docs = docs.Where(x => x.ArchiveStatus == DocumentArchiveStatus.Available).ToList();

            return docs;
        }

        /// <summary>
        /// Получает доступные имена типов документов для указанного типа и пользователя.
        /// </summary>
        /// <param name="user">Пользователь.</param>
        /// <param name="type">Тип документов.</param>
        public DocumentTypeName[] GetDocumentTypeNames(User user, DocumentType type)
        {
            // Asks 1C on every call; nothing is cached.
            return _processor.GetDocumentTypes(user.Login)
                .Select(x => new DocumentTypeName(x))
                .Where(x => x.DocumentType == type)
                .ToArray();
        }

        /// <summary>
        /// Получает имя типа документа по типу и имени с учётом параметров конфигурации из БД.
        /// </summary>
        /// <param name="type">Тип документа.</param>
        /// <param name="typeName">Имя 1С типа документа.</param>
        public DocumentTypeName GetDocumentTypeName(DocumentType type, string typeName)
        {
            return _settings.GetDocumentTypeName(type, typeName);
        }

        /// <summary>
        /// Получает документ, который находится в работе у текущего пользователя.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="user">Пользователь.</param>
        public Document GetUnfinishedDocument(ReadLock reader, User user)
        {
			// Returns the first document the user is attached to, in dictionary order.
			foreach (var doc in _documentsInWork.Values)
			{
				if (doc.HasUserInWork(user))
				{
					return doc;
				}
			}

            return null;
        }

        /// <summary>
        /// Открывает документ, подготавливая его к работе.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="documentId">Идентификатор документа.</param>
        /// <param name="version">Версия документа.</param>
        /// <param name="date">Дата документа. Используется для поиска документа в 1С, если он ещё не в работе.</param>
        /// <param name="type">Тип документа.</param>
        /// <param name="typeName">Имя 1С типа документа.</param>
        /// <param name="session">Сессия пользователя, которая начинает работу над документом.</param>
        /// <param name="fillMode">Режим начального заполнения табличной части документа (пустой или планом).</param>
        /// <param name="tableName">Имя 1С ресурса табличной части, для которой следует загрузить данные.</param>
        /// <returns>Документ, в случае успеха. В противном случае — <see lang="null" />.</returns>
        /// <remarks>Получает с сервера 1С детали документа, вызывает блокировку на сервере 1С и устанавливает признак пользователя для текущей сессии. Если документ не находится в работе, то вызывает блокировку на сервере 1С.</remarks>
        public Document StartDocument(WriteLock writer, Guid documentId, string version, DateTime date, DocumentType type, string typeName, Session session, DocumentFillMode fillMode, string tableName)
        {
            // These flags record what this call changed: the 1C lock, the fill mode and the table
            // name. The catch block undoes only those.
            Document doc = null;
            bool locked = false;
            bool fillModeSet = false;
            bool tableNameSet = false;
            try
            {
                if (!_documentsInWork.TryGetValue(documentId, out doc))
                {
                    doc = null;
                }

                bool isUpperLevelDoc = false;
                // The document is not in work yet, so it is looked up in 1C for its whole day. The
                // time part of the date is dropped, and the range runs to the next midnight.
                if (doc == null)
                {
                    doc = _processor.GetDocuments(typeName, date.Date, date.Date.AddDays(1))
                        .Select(x => new Document(x, type, _settings))
                        .Where(x => x.Id == documentId)
                        .FirstOrDefault();
                    // Only a document fetched from 1C gets its lines read below. A document
                    // already in work keeps its stored lines.
                    isUpperLevelDoc = true;

                    if (doc == null)
                    {
                        throw new NoDocumentException();
                    }
                }

                // The default table depends on whether the document has a 1C reference.
                if (tableName == null)
                {
                    var hasReference = !string.IsNullOrEmpty(doc.Reference);
                    tableName = _settings.GetDefaultTableName(doc, hasReference);
                }

                // Archived documents cannot be started; UnarchiveDocument has to run first.
                if (doc.ArchiveStatus == DocumentArchiveStatus.Archived)
                {
                    throw new DocumentIsArchivedException(doc);
                }
                
                // The first user to start the document fixes its fill mode, and later users must
                // ask for the same one.
                if (doc.FillMode == null)
                {
                    doc.FillMode = fillMode;
                    fillModeSet = true;
                }
                else if (doc.FillMode != fillMode)
                {
                    throw new FillModeConflictException();
                }

                // The table name is fixed the same way, by the first user to start the document.
                if (doc.TableName == null)
                {
                    doc.TableName = tableName;
                    tableNameSet = true;
                }
                else if (doc.TableName != tableName)
                {
                    throw new TableNameConflictException(doc);
                }

                // 1C is locked only when no user holds the document yet; a document in work or on
                // hold already has the lock. Documents without a reference are never locked.
                if (!doc.IsInWorkOrOnHold
                    && !string.IsNullOrEmpty(doc.Reference))
                {
                    try
                    {
                        _processor.LockDocument(
                            doc.TypeName,
                            doc.Reference,
                            doc.Version);
                        locked = true;
                        _log.DebugFormat("Установлена блокировка документа {0}", doc);
                    }
                    catch (OneEsException error)
                    {
                        // Only 1C errors are caught and wrapped here. locked stays false, so the
                        // catch block below does not try to unlock.
                        _log.Error(string.Format("Ошибка блокировки документа {0}", doc), error);
                        throw new LockObjectException(error.OriginalMessage, error);
                    }
                }

                if (isUpperLevelDoc)
                {
                    List<DocumentRow> lines;

                    try
                    {
                        lines = _processor.GetDocumentLines(
                            doc.DocumentType.ToString(),
                            doc.TypeName,
                            tableName,
                            doc.Reference);
                    }
                    catch (OneEsException error)
                    {
                        _log.Error(string.Format("Ошибка чтения строк документа {0}", doc), error);
                        throw new StartDocumentException(error.OriginalMessage, error);
                    }

                    var documentLines = new List<DocumentLine>();

                    // Collects each distinct compound box number from the plan excise marks, split
                    // into parts from outermost to innermost.
                    var boxNumbers = lines
                        .Where(line => line.ExcisePlanList != null && line.ExcisePlanList.ExciseStamp != null)
                        .SelectMany(line => line.ExcisePlanList.ExciseStamp)
                        .Where(mark => !string.IsNullOrEmpty(mark.BoxNumbers))
                        .Select(mark => mark.BoxNumbers)
                        .Distinct()
                        .Select(boxNumber => SplitBoxNumbers(boxNumber))
                        .ToArray();

                    // Keyed by each single box number part. A number seen again reuses the first
                    // box created for it, together with that box's parent.
                    var fullBoxNumberToDocBox = new Dictionary<string, DocumentBox>();

                    foreach (var bn in boxNumbers)
                    {
                        // Parts are walked from outer to inner, so each box is created under the
                        // previous one. For example, A|B|C gives A with no parent, B under A and C
                        // under B.
                        DocumentBox parentBox = null;
                        foreach (var nb in bn)
                        {
                            DocumentBox nestedBox;
                            if (!fullBoxNumberToDocBox.TryGetValue(nb, out nestedBox))
                            {
                                nestedBox = new DocumentBox(nb, parentBox);
                                fullBoxNumberToDocBox[nb] = nestedBox;
                            }

                            parentBox = nestedBox;
                        }
                    }

                    foreach (var line in lines)
                    {
                        var docLine = new DocumentLine(line, fullBoxNumberToDocBox);
                        docLine.Nomenclature = _nomenclatures[line.NomenclatureRef];
                        docLine.Characteristic = _characteristics[line.CharacteristicRef];
                        // A row without a package uses the nomenclature's base unit.
                        docLine.Package = _packages[line.PackageRef] ?? docLine.Nomenclature.Unit;

                        // In plan mode without a separate fact column, the planned quantity is
                        // taken as collected. A nonzero fact value there stops the start.
                        if (fillMode == DocumentFillMode.Plan)
                        {
                            if (!_settings.GetDocumentTypeSettings(doc.DocumentType).ConfigurationProperties.HasFactQtyColumn)
                            {
                                if (docLine.QuantityFact == decimal.Zero)
                                {
                                    docLine.QuantityFact = docLine.Quantity;
                                }
                                else
                                {
                                    throw new Exception("QuantityFact не равен 0 по строке документа, невозможно запустить коррекцию документа!");
                                }
                            }

                            // Fact excise marks become operations, placed in their innermost box
                            // when the mark has a box number.
                            if (line.ExciseFactList != null && line.ExciseFactList.ExciseStamp != null)
                            {
                                foreach (var mark in line.ExciseFactList.ExciseStamp)
                                {
                                    var bns = SplitBoxNumbers(mark.BoxNumbers);
                                    // The last part is the innermost box.
                                    var lastBoxNumber = bns != null ? bns.Last() : null;
                                    // The indexer throws if that box never appeared in the plan
                                    // marks, because boxes are built only from plan marks.
                                    var box = !string.IsNullOrEmpty(lastBoxNumber) 
                                        ? fullBoxNumberToDocBox[lastBoxNumber]
                                        : null;

                                    var op = new DocumentLineOperation(mark, docLine.Nomenclature.Unit, box);
                                    docLine.Operations.Add(op);
                                }
                            }
                        }
                        else if (fillMode == DocumentFillMode.Empty)
                        {
                            // In empty mode with a fact column, the fact starts at zero. Without a
                            // fact column, any nonzero fact stops the start.
                            if (_settings.GetDocumentTypeSettings(doc.DocumentType).ConfigurationProperties.HasFactQtyColumn)
                            {
                                docLine.QuantityFact = 0;
                            }
                            else if (docLine.QuantityFact != decimal.Zero)
                            {
                                throw new Exception("QuantityFact не равен 0 по строке документа, невозможно запустить ввод документа!");
                            }
                        }

                        // Each plan mark in a box adds one unit to that box's line. For example,
                        // three marks whose box number ends in C give a box line for C with
                        // quantity 3.
                        if (line.ExcisePlanList != null && line.ExcisePlanList.ExciseStamp != null)
                        {
                            foreach (var mark in line.ExcisePlanList.ExciseStamp)
                            {
                                var bns = SplitBoxNumbers(mark.BoxNumbers);
                                var lastBoxNumber = bns != null ? bns.Last() : null;

                                if (!string.IsNullOrEmpty(lastBoxNumber))
                                {
                                    var box = fullBoxNumberToDocBox[lastBoxNumber];
                                    var boxLine = docLine.BoxLines.FirstOrDefault(x => x.Box == box);
                                    if (boxLine == null)
                                    {
                                        boxLine = new DocumentBoxLine(box);
                                        docLine.BoxLines.Add(boxLine);
                                    }
                                    boxLine.Quantity++;
                                }
                            }
                        }

                        documentLines.Add(docLine);
                    }

                    // объединяет строки с одинаковыми номенклатурой и характеристикой
                    var resultLines = documentLines
                        .GroupBy(line => new { line.Nomenclature, line.Characteristic })
                        .Select((lines, index) => new DocumentLine(
                            lines,
                            index + 1)) // line number is one based
                        .ToList();

                    // Each box's line list is rebuilt from the merged lines, so it points at the
                    // line objects stored in the document.
                    foreach (var b in fullBoxNumberToDocBox.Values)
                    {
                        b.BoxLines = resultLines
                            .SelectMany(line => line.BoxLines)
                            .Where(boxLine => boxLine.Box == b)
                            .ToList();
                    }
                    doc.Boxes = fullBoxNumberToDocBox.Values.ToList();

                    // Any lines the object already had are replaced with the merged set.
                    doc.Lines.Clear();
                    foreach (var line in resultLines)
                    {
                        doc.Lines.Add(line);
                    }

                    _log.DebugFormat(
                        "Из 1C получен документ {0}, строк: {1}, серийников: {2}", 
                        doc, doc.Lines.Count, doc.Lines.SelectMany(line => line.SerialNumbers).Count());

                    // Add throws if the id is already in work. Registration happens only after all
                    // lines are built.
                    _documentsInWork.Add(doc.Id, doc);
                    _db.Documents.Add(doc);
                }

                // A returning user is taken off hold; a new user is attached along with this
                // session's device.
                var user = doc.DocumentUsers.FirstOrDefault(x => x.User == session.User);
                if (user != null)
                {
                    user.OnHold = false;
                }
                else
                {
                    user = new DocumentUser()
                    {
                        Document = doc,
                        User = session.User,
                        DateStarted = DateTime.Now,
                        DeviceId = session.DeviceId,
                    };

                    doc.DocumentUsers.Add(user);
                }

                session.CurrentDocument = doc;
                SaveData(writer);
            }
            catch
            {
                // Only what this call set is undone. A failed unlock is logged, so the original
                // error still propagates.
                if (locked && doc != null)
                {
                    try
                    {
                        _processor.UnlockDocument(doc.TypeName, doc.Reference);
                        _log.DebugFormat("При запуске документа {0} возникла ошибка, блокировка снята", doc);
                    }
                    catch (Exception error)
                    {
                        _log.Error(string.Format("Ошибка разблокировки документа {0}", doc), error);
                    }
                }

                if (fillModeSet && doc != null)
                {
                    doc.FillMode = null;
                }

                if (tableNameSet && doc != null)
                {
                    doc.TableName = null;
                }

                // A bare throw keeps the original stack trace.
                throw;
            }

            return doc;
        }

        /// <summary>
        /// Завершает обработку документа
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="document">Завершаемый документ.</param>
        /// <param name="session">Сессия пользователя который завершает документ.</param>
        /// <param name="finishType">Тип завершения.</param>
        /// <param name="otherUsers">Список пользователей, которые продолжают обработку документа.</param>
        /// <remarks>Освобождает блокировку на сервере 1С и записывает данные на сервере 1С.</remarks>
        public void FinishDocument(WriteLock writer, Document document, Session session, FinishType finishType, out List<DocumentUser> otherUsers)
        {
            // операция может быть длительной
            SyncData(writer);

            var user = session.User;
            // If other users are still attached, this is a partial finish: there is no unlock, no
            // 1C deletion, no archiving and no removal below.
            otherUsers = document.GetOtherUsers(user);
            var partial = otherUsers.Any();

            var documentUser = document.DocumentUsers.FirstOrDefault(x => x.User == user);
            // A user who is not attached finishes nothing, but otherUsers is still returned.
            if (documentUser == null)
            {
                return;
            }

            // Anything other than a normal finish skips the write to 1C.
            if (finishType != FinishType.Normal)
            {
                _log.DebugFormat("Документ {0} {1}завершён без записи в 1C (отложен или отменён)", document, partial ? "частично " : string.Empty);
            }
            else if (!_settings.GetDocumentTypeSettings(document.DocumentType).ConfigurationProperties.WriteCompleted)
            {
                _log.DebugFormat("Документ {0} {1}завершён и не требует записи в 1C", document, partial ? "частично " : string.Empty);
            }
            else
            {
                // Operations of users who keep working are left out. Only this user's operations
                // and operations without a user are written.
                var otherUsersById = otherUsers.ToDictionary(x => x.Id);
                int lineNumber = 1;
                var packLines = new List<DocumentRow>();

                // Lines with nothing collected are not written.
                foreach (var line in document.Lines.Where(line => line.QuantityFact != 0))
                {
                    // Quantity backed by operations, in base units. For example, two operations of
                    // a 6-unit package give 12.
                    var packagedQty = line.Operations.Sum(x => x.Quantity * x.Package.CoefficientInBaseUnits);
                    // Fact quantity not backed by any operation, such as a fact set from the plan
                    // at start.
                    var referencelessQty = line.QuantityFact - packagedQty;
                    var myOps = 
                        line.Operations.Where(x => !x.DocumentUserId.HasValue || !otherUsersById.ContainsKey(x.DocumentUserId.Value))
                        .ToList();
                    var opsByPackage = myOps
                        .GroupBy(op => op.PackageId)
                        .Select(x => new { 
                            PackageId = x.Key, 
                            Package = x.First().Package,
                            Operations = x.ToList(),
                            Quantity = x.Sum(y => y.Quantity ),
                        })
                        .ToList();
                    if (referencelessQty > 0)
                    {
                        opsByPackage.Add(new
                        {
                            PackageId = line.PackageId,
                            Package = line.Package,
                            Operations = new List<DocumentLineOperation>(),
                            Quantity = referencelessQty,
                        });
                    }
                    opsByPackage.Clear();
                    // One row per line is written in the line's own package. Its fact is the
                    // unbacked quantity plus this user's operations in base units: for example, 4
                    // plus two 6-unit operations gives 16.
                    opsByPackage.Add(new
                    {
                        PackageId = line.PackageId,
                        Package = line.Package,
                        Operations = myOps,
                        Quantity = referencelessQty + myOps.Sum(x => x.Quantity * x.Package.CoefficientInBaseUnits),
                    });

                    foreach (var pack in opsByPackage)
                    {
                        // The plan is converted from base units to the line's package. For
                        // example, 24 base units in a 6-unit package give 4.
                        var packLine = new DocumentRow()
                        {
                            LineNumber = lineNumber++, // line number is 1-based
                            Quantity = line.Quantity / line.Package.CoefficientInBaseUnits,
                            QuantityFact = pack.Quantity,
                            // предусмотрительно выгружаемся через Id (guid), если не задан импортный RefKey
                            NomenclatureRef = GetReference(line.Nomenclature, line.NomenclatureId),
                            CharacteristicRef = GetReference(line.Characteristic, line.CharacteristicId),
                            PackageRef = GetReference(pack.Package, pack.PackageId),
                            ExciseFactList = new ExciseList()
                            {
                                ExciseStamp = pack.Operations
                                .Where(op => op.HasSerialNumber)
                                .Select(op => op.ToExciseStamp())
                                .ToArray(),
                            },
                        };

                        // Rows with no positive fact are dropped.
                        if (packLine.QuantityFact > 0)
                        {
                            packLines.Add(packLine);
                        }
                    }
                }

                var tableName = document.TableName 
                    /* для обратной совместимости с клиентами, которые не поддерживают несколько табличных частей в начале работы */
                    ?? _settings.GetDefaultTableName(document, hasReference: true);

                // All rows are written in one call. If it throws, nothing below runs: there is no
                // unlock, the user is not detached and the session keeps the document.
                _processor.WriteDocumentLines(
                    document.DocumentType.ToString(),
                    document.TypeName,
                    tableName,
                    document.Reference,
                    packLines.ToArray());
                _log.DebugFormat(
                    "Документ {0} записан в 1C, собрано всего: {1} в {2} строках", 
                    document, packLines.Sum(x => x.QuantityFact), packLines.Count);
            }

            // A pause keeps the 1C lock so work can resume, and a partial finish keeps it for the
            // remaining users. An unlock failure is only logged.
            if (finishType != FinishType.Pause && !string.IsNullOrEmpty(document.Reference)
                && !partial)
            {
                try
                {
                    _processor.UnlockDocument(document.TypeName, document.Reference);
                    _log.DebugFormat("Снята блокировка документа {0}", document);
                }
                catch (Exception error)
                {
                    _log.Error(string.Format("Ошибка разблокировки документа {0}", document), error);
                }
            }

            // Если данный пользователь является создателем документа и отменяет его, то документ удаляется из 1С
            // Если это удаление завершилось успехом, то и документ из сервера также удаляется
            if (finishType == FinishType.Cancel && !string.IsNullOrEmpty(document.Reference)
                && document.CreateDocumentUserId == documentUser.Id
                && !partial)
            {
                _log.DebugFormat("Документ {0} отменяется его автором...", document);

                // This is true when any operation has no user or belongs to another document user.
                // Only when there are none is the 1C document deleted.
                var isDeletable = document
                    .Lines
                    .SelectMany(line => line.Operations)
                    .Any(operation => 
                    operation.DocumentUserId == null 
                    || operation.DocumentUserId != documentUser.Id);
                if (!isDeletable)
                {
                    _log.DebugFormat("В документе {0} нет операций других пользователей, выполняется удаление его из 1С...", document);
                    DeleteOneEsDocument(document);
                }
                else
                {
                    _log.Debug($"В документе {document} есть данные других пользователей, из 1С он удалён не будет.");
                }
            }

            // Archiving happens only on a normal, non-partial finish when the type settings ask
            // for it.
            var archiveFinished = _settings.GetDocumentTypeSettings(document.DocumentType).ConfigurationProperties.ArchiveFinished;
            if (finishType == FinishType.Normal && archiveFinished && !partial)
            {
                document.ArchiveStatus = DocumentArchiveStatus.Archived;
            }

            if (finishType == FinishType.Cancel)
            {
                // A cancel takes back this user's operations and lowers the line fact by their
                // base-unit quantity. For example, an operation of 2 in a 6-unit package lowers
                // the fact by 12.
                foreach (var line in document.Lines)
                {
                    var removedOps = line.Operations.Where(x => x.DocumentUserId == documentUser.Id).ToList();
                    foreach (var op in removedOps)
                    {
                        line.QuantityFact -= op.Quantity * op.Package.CoefficientInBaseUnits;
                        line.Operations.Remove(op);
                        _operations.Remove(op.Id);
                    }
                    _db.DocumentLineOperations.RemoveRange(removedOps);
                }
            }

            // A paused user stays attached but on hold. AddOperation refuses that user until
            // StartDocument clears the hold.
            if (finishType == FinishType.Pause)
            {
                documentUser.OnHold = true;
            }
            else
            {
                document.DocumentUsers.Remove(documentUser);
                _db.DocumentUsers.Remove(documentUser);
            }

            // Local data is removed unless KeepCompleted is set. Even with it, a cancelled
            // document with nothing collected is removed. Paused and partial finishes never remove
            // data.
            var keepCompleted = _settings.GetDocumentTypeSettings(document.DocumentType).ConfigurationProperties.KeepCompleted;
            var hasCompletedLines = document.Lines.Any(line => line.QuantityFact > decimal.Zero);
            if (finishType != FinishType.Pause
                && !partial
                && (!keepCompleted || (finishType == FinishType.Cancel && !hasCompletedLines)))
            {
                // серийные номера редко вводят, чтобы не удерживать их в памяти (каждый отдельной записью)
                // а при SaveData они загружаться целиком
                _db.DocumentLineSerialNumbers.RemoveRange(document.Lines.SelectMany(line => line.SerialNumbers));
                _documentsInWork.Remove(document.Id);
                _db.Documents.Remove(document);
                // Operation ids leave the duplicate map together with the document.
                foreach (var op in document.Lines.SelectMany(line => line.Operations).ToList())
                {
                    _operations.Remove(op.Id);
                }
                _log.DebugFormat("Удалены данные документа {0}", document);
            }

            session.CurrentDocument = null;
            SaveData(writer);
        }

        /// <summary>
        /// Получает строку документа по заданным параметрам.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="nomenclature">Номенклатура.</param>
        /// <param name="characteristic">Характеристика.</param>
        /// <param name="package">Упаковка.</param>
        /// <returns>Строка документа.</returns>
        /// <remarks>Если в <paramref name="doc"/> существует подходящая строка, то возвращает, иначе создаёт её.</remarks>
        public DocumentLine FindOrCreateLine(UpgradeableReadLock writer, Document doc, Nomenclature nomenclature, Characteristic characteristic, Package package)
        {
            // Lines are matched on nomenclature, characteristic and base unit only.
            // SingleOrDefault throws if two such lines exist.
            var line = doc.Lines.SingleOrDefault(x => x.Nomenclature == nomenclature && x.Characteristic == characteristic && x.Package == nomenclature.Unit);
            if (line == null)
            {
                // A new line may be added only when overdelivery is allowed, and alcohol documents
                // also refuse non-alcohol goods.
                if (!doc.AllowOverdelivery)
                {
                    throw new LineNotFoundException("Строка не найдена в документе!");
                }
            
                if (doc.DocumentType.IsAlcohol() && !nomenclature.IsAlcohol)
                {
                    throw new NomenclatureTypeMismatchException();
                }

                // The lock is upgraded to write only when a line must really be added. The lookup
                // above runs under the upgradeable read lock.
                writer.EnterWriteLock();
                // The new line number is the highest existing number plus one, or 1 for a document
                // with no lines.
                line = new DocumentLine()
                {
                    LineNumber = doc.Lines.Select(x => x.LineNumber).DefaultIfEmpty(0).Max() + 1,
                    Nomenclature = nomenclature,
                    Characteristic = characteristic,
                    Package = nomenclature.Unit,
                };

                doc.Lines.Add(line);

                SaveData(writer);
            }
            return line;
        }

        /// <summary>
        /// Ищет штрихкод среди тех, которые загружены из 1С.
        /// </summary>
        /// <param name="barcodeText">Текст штрихкода для поиска.</param>
        /// <returns>Список штрихкодов, найденных в 1С.</returns>
        public List<Barcode> FindBarcodes(string barcodeText)
        {
            return _barcodes[barcodeText];
        }

        /// <summary>
        /// Возвращает строку с указанным идентификатором из указанного документа.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="lineId">Идентификатор строки.</param>
        /// <exception cref="System.Exception">Строка с заданным идентификатором не найдена в указанном документе.</exception>
        public DocumentLine GetLine(ReadLock reader, Document doc, Guid lineId)
        {
            var line = doc.Lines.FirstOrDefault(x => x.Id == lineId);
            if (line == null)
            {
                throw new Exception(string.Format(
                    "В документе {0} не найдена строка с Id={1}.", doc, lineId));
            }
            return line;
        }
        
        /// <summary>
        /// Собирает данные штрихкода в текущей строке документа.
        /// </summary>
        public void AddOperation(WriteLock writer, Document doc, DocumentLine line, decimal qty, Package package, string serialNumber, Guid operationId, Session session, bool readByBox, DocumentBox box)
        {
            // A repeated operation id is ignored. A client can resend after a lost reply without
            // the quantity being counted twice.
            if (_operations.ContainsKey(operationId))
            {
                _log.DebugFormat("Повторная запись количества (код операции {0})", operationId);
                return;
            }

            var user = doc.DocumentUsers.FirstOrDefault(x => x.User == session.User);
            // Only attached users who are not on hold may record; a null user is passed to the
            // exception as is.
            if (user == null || user.OnHold)
            {
                throw new DocumentUserException(user);
            }

            // The demo limit goes by position in the line list. With MaxLines of N, lines at index
            // N and above are refused.
            if (session.DemoMode && doc.Lines.IndexOf(line) >= Consts.DemoMode.MaxLines)
            {
                var firstPlural = Util.MakePlural(Consts.DemoMode.MaxLines, "первую", "первые");
                var linePlural = Util.MakePlural(Consts.DemoMode.MaxLines, "строку", "строки", "строк");
                throw new DemoLimitException(
                    $"В демо-режиме разрешён сбор данных только в {firstPlural} {Consts.DemoMode.MaxLines} {linePlural} документа!");
            }
            
            // Arbitrary scanning accepts only goods that have a barcode for this package, bound to
            // this characteristic or to none.
            if (doc.DocumentType == DocumentType.ArbitraryScanning
                && GetAnyBarcode(writer, line.Nomenclature, line.Characteristic, package) == null)
            {
                throw new BarcodeRequiredException(line.Nomenclature, line.Characteristic, package);
            }

            if (!string.IsNullOrEmpty(serialNumber))
            {
                // A serial number stands for exactly one unit.
                if (qty != decimal.One)
                {
                    throw new InvalidQtyException("При вводе серийного номера количество должно равняться 1.");
                }

                // A serial number may occur only once per document, across all lines, under
                // SerialNumberComparer.
                if (GetOperation(writer, doc, serialNumber) != null)
                {
                    throw new DuplicateSerialNumberException(serialNumber);
                }

                if (doc.DocumentType.IsAlcohol())
                {
                    // An old-format mark must resolve through 1C to the line's nomenclature.
                    if (serialNumber.IsOldExciseMark())
                    {
                        var expectedNomenclature = GetExciseMarkNomenclature(serialNumber);
                        if (expectedNomenclature != line.Nomenclature)
                        {
                            throw new ExciseMarkException(FaultCodes.ExciseMarkNomenclatureMismatchDescription);
                        }

                        var planSerialNumber = GetSerialNumber(writer, line, serialNumber);
                        // Marks that are not in the plan list are counted against the remaining
                        // plan capacity.
                        if (!doc.AllowOverdelivery && doc.HasPlanSerialNumberList
                            /* пропускаем проверки для акцизных марок вне последовательности, которые нельзя ни в прежних версиях 1С, ни сейчас проверить заранее */
                            && planSerialNumber == null)
                        {
                            int currentSnCount = line.SerialNumbers.Count();
                            var remainingSnCount = line.Quantity - currentSnCount;

                            var currentOpCountWithSn = line.Operations.Count(op => GetSerialNumber(writer, line, op.SerialNumber) != null);

                            // For example, a plan of 10 with 6 plan serials leaves 4 slots. A fact
                            // of 7 with 3 operations on plan serials gives 7 minus 3 = 4, which is
                            // at least 4, so the mark is refused.
                            if (line.QuantityFact - currentOpCountWithSn >= remainingSnCount)
                            {
                                throw new ExciseMarkException(FaultCodes.PartyMarkExcessDescription);
                            }
                        }
                    }
                    else if (serialNumber.IsNewExciseMark())
                    {
                        // With a strict plan list, a new-format mark must be on this line.
                        // Otherwise 1C must map it to the line's nomenclature.
                        if (!doc.AllowOverdelivery && doc.HasPlanSerialNumberList)
                        {
                            if (GetSerialNumber(writer, line, serialNumber) == null)
                            {
                                throw new ExciseMarkException(FaultCodes.UnknownExciseMarkDescription);
                            }
                        }
                        else
                        {
                            var expectedNomenclature = GetExciseMarkNomenclature(serialNumber);
                            if (expectedNomenclature != line.Nomenclature)
                            {
                                throw new ExciseMarkException(FaultCodes.ExciseMarkNomenclatureMismatchDescription);
                            }
                        }
                    }
                    else
                    {
                        // Alcohol documents accept only the old or new excise mark formats.
                        throw new ExciseMarkException(FaultCodes.InvalidExciseMarkDescription);
                    }
                }
            }

            // The fact is kept in base units. For example, a fact of 5 plus 2 of a 6-unit package
            // gives 17.
            var quantityFact = line.QuantityFact + qty * package.CoefficientInBaseUnits;
            // A negative qty undoes collection, but the total may not drop below zero.
            if (quantityFact < 0)
            {
                throw new InvalidQtyException(string.Format("Собранное количество ({0}) меньше нуля!", quantityFact));
            }
            if (!doc.AllowOverdelivery && quantityFact > line.Quantity)
            {
                throw new InvalidQtyException(string.Format("Собранное количество ({0}) превышает плановое ({1})!", quantityFact, line.Quantity));
            }

            // A user may take back no more than this user's own quantity collected on the line.
            if (qty < 0)
            {
                var myQty = line.Operations
                    .Where(x => x.DocumentUserId == user.Id)
                    .Sum(x => x.Quantity * x.Package.CoefficientInBaseUnits);
                if (myQty + qty < 0)
                {
                    if (myQty == 0)
                    {
                        throw new InvalidQtyException("Нет товара для отмены по данной строке в текущей сессии.");
                    }
                    else
                    {
                        throw new InvalidQtyException(string.Format(
                            "Максимально допустимое количество для отмены в данной строке — {0}!", myQty));
                    }
                }
            }

            line.QuantityFact = quantityFact;

            var op = new DocumentLineOperation()
            {
                Id = operationId,
                Line = line,
                Quantity = qty,
                Time = DateTime.Now,
                UserLogin = session.UserLogin,
                PackageId = package.Id,
                Package = package,
                DocumentUserId = user.Id,
                SerialNumber = serialNumber,
                ReadByBox = readByBox,
                Box = box,
            };

            line.Operations.Add(op);

            SaveData(writer);
            // The id is registered last. From here on, a resend with the same id is ignored.
            _operations.Add(op.Id, op);
        }

        /// <summary>
        /// Ищет номенклатуру по подстроке имени, коду, артикулу или штрихкоду.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="group">Группа номенклатуры, в которой производить поиск. Если — <see lang="null" />, то производит поиск во всех группах.</param>
        /// <param name="text">Текст для поиска.</param>
        public List<NomenclatureSearchItem> FindNomenclature(ReadLock reader, NomenclatureGroup group, string text)
        {
            var comparison = TextSearchComparison;

            // A group includes all its descendant groups; a null group means all goods.
            var nomenclatures = _nomenclatures.FindAll(
                x => group == null || (x.Group != null && x.Group.IsDescendant(group)));
            
            var groupNomenclatureIds = nomenclatures.ToDictionary(x => x.Id);

            // Barcode substring search. A null or empty text matches every barcode of the selected
            // goods.
            var allBarcodes = _barcodes.FindAll(
                b => b.BarcodeText.IndexOf(text ?? string.Empty, comparison) >= 0 
                && groupNomenclatureIds.ContainsKey(b.Nomenclature.Id));
            var barcodeByNomenclature = allBarcodes
                .GroupBy(x => x.Nomenclature.Id)
                .ToDictionary(x => x.Key, x => x.ToList());
            
            var noText = string.IsNullOrEmpty(text);

            // Empty text matches every item in scope by name as well.
            var byNames = nomenclatures.FindAll(
                x => noText || 
                      x.Name.IndexOf(text, comparison) >= 0 || x.Code.IndexOf(text, comparison) >= 0
					  || x.VendorCode.IndexOf(text, comparison) >= 0);

            var nomenclatureIds = byNames.ToDictionary(x => x.Id);

            // Union drops goods found both by name and by barcode. An item counts as found by
            // barcode only when exactly one barcode matched and the name search missed it. With no
            // barcode match, the item's single barcode, if it has one, is shown.
            return byNames
                .Union(allBarcodes.Select(x => x.Nomenclature))
                .Select(x => new { Nomenclature = x, Barcodes = barcodeByNomenclature.ContainsKey(x.Id) ? barcodeByNomenclature[x.Id] : null })
                .Select(x => new NomenclatureSearchItem
                {
                    Nomenclature = x.Nomenclature,
					Barcode = x.Barcodes?.FirstOrDefault() ?? GetSingleBarcode(reader, x.Nomenclature),
                    IsFoundByBarcode = x.Barcodes?.Count() == 1 && !nomenclatureIds.ContainsKey(x.Nomenclature.Id),
                })
                .ToList();
        }

        /// <summary>
        /// Получает характеристики номенклатуры.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="nomenclatureId">Идентификатор номенклатуры для получения характеристик.</param>
        /// <returns>Список характеристик. Если номенклатура не использует характеристики, возвращает пустой список.</returns>
        public List<Characteristic> GetCharacteristics(ReadLock reader, Guid nomenclatureId)
        {
            var nomenclature = _nomenclatures[nomenclatureId];
            var characteristics = new List<Characteristic>();
            // Goods without characteristics get an empty list, never null.
            if (nomenclature.UseCharacteristics)
            {
                characteristics = _characteristics.LoadForNomenclature(nomenclature);
            }
            return characteristics;
        }

        /// <summary>
        /// Получает единицы измерений (упаковки) номенклатуры.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="nomenclatureId">Идентификатор номенклатуры для получения упаковок.</param>
        public List<Package> GetPackages(ReadLock reader, Guid nomenclatureId)
        {
            var nomenclature = _nomenclatures[nomenclatureId];
            var packages = _packages.LoadForNomenclature(nomenclature);
            // The base unit is always in the list, placed first when it had to be added.
            if (!packages.Contains(nomenclature.Unit))
            {
                packages.Insert(0, nomenclature.Unit);
            }
            return packages;
        }

        /// <summary>
        /// Получает номенклатуру.
        /// </summary>
        /// <param name="nomenclatureId">Идентификатор номенклатуры.</param>
        public Nomenclature GetNomenclature(Guid nomenclatureId)
        {
            return _nomenclatures[nomenclatureId];
        }

        /// <summary>
        /// Получает товары, которые являются непосредственными членами указанной группы.
        /// </summary>
        /// <param name="group">Группа, из которой получаются товары.</param>
        public List<Nomenclature> GetNomenclature(NomenclatureGroup group)
        {
            // Only direct members of the group; goods in subgroups are not included.
            return _nomenclatures.FindAll(x => x.Group == group);
        }

        /// <summary>
        /// Получает группу номенклатуры.
        /// </summary>
        /// <param name="groupId">Идентификатор группы.</param>
        public NomenclatureGroup GetNomenclatureGroup(Guid groupId)
        {
            return _nomenclatureGroups[groupId];
        }

        /// <summary>
        /// Получает группы, которые являются непосредственными членами указанной родительской группы.
        /// </summary>
        /// <param name="parent">Родительская группа, члены которой извлекаются; если — <see lang="null" />, то возвращает корневые группы.</param>
        public List<NomenclatureGroup> GetNomenclatureGroups(NomenclatureGroup parent)
        {
            return _nomenclatureGroups.FindAll(x => x.Parent == parent);
        }

        /// <summary>
        /// Получает характеристику.
        /// </summary>
        /// <param name="characteristicId">Идентификатор характеристики.</param>
        public Characteristic GetCharacteristic(Guid characteristicId)
        {
            return _characteristics[characteristicId];
        }

        /// <summary>
        /// Получает упаковку.
        /// </summary>
        /// <param name="packageId">Идентификатор упаковки.</param>
        public Package GetPackage(Guid packageId)
        {
            return _packages[packageId];
        }

        /// <summary>
        /// Получает единственный штрихкод номенклатуры.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="nomenclature">Номенклатура.</param>
        /// <returns>Штрихкод номенклатуры, если он один. В противном случае — <see langword="null" />.</returns>
        public Barcode GetSingleBarcode(ReadLock reader, Nomenclature nomenclature)
        {
            var barcodes = _barcodes.FindAll(nomenclature, null);
            // Zero barcodes or several give null, so no barcode is guessed.
            if (barcodes.Count != 1)
            {
                return null;
            }
            return barcodes.Single();
        }

        /// <summary>
        /// Получает любой штрихкод номенклатуры с указанными характеристикой <paramref name="characteristic"/> и упаковкой <paramref name="package"/> или штрихкод без характеристики, но с указанной упаковкой.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="nomenclature">Номенклатура, штрихкоды которой отбираются.</param>
        /// <param name="characteristic">Характеристика, штрихкоды которой отбираются. Может быть <see langword="null" />.</param>
        /// <param name="package">Упаковка, штрихкоды которой отбираются.</param>
        /// <returns>Найденный штрихкод, если такой штрихкод отсутствует — <see langword="null" />.</returns>
        public Barcode GetAnyBarcode(ReadLock reader, Nomenclature nomenclature, Characteristic characteristic, Package package)
        {
            // Barcodes bound to this characteristic or to none, with exactly this package.
            var barcodes = _barcodes.FindAll(
                nomenclature,
                x => (x.Characteristic == characteristic || x.Characteristic == null) && x.Package == package);
            // A characteristic-specific barcode wins over a general one.
            return barcodes.FirstOrDefault(x => x.Characteristic != null)
                ?? barcodes.FirstOrDefault();
        }

        /// <summary>
        /// Связывает штрихкод с номенклатурой, характеристикой и упаковкой. Если связь уже существует, то возвращает её без записи.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="nomenclature">Номенклатура.</param>
        /// <param name="characteristic">Характеристика. Может быть <see langword="null" />.</param>
        /// <param name="package">Упаковка.</param>
        /// <returns>Добавленный штрихкод.</returns>
        public Barcode AddBarcode(WriteLock writer, string barcode, Nomenclature nomenclature, Characteristic characteristic, Package package)
        {
            _log.Debug($"Добавляется штрихкод {barcode} к номенклатуре {nomenclature}, характеристика {characteristic}, упаковка {package}");

            // An existing binding is returned without calling 1C.
            var result = _barcodes[barcode]
                .FirstOrDefault(
                x => x.Nomenclature == nomenclature
                && x.Characteristic == characteristic
                && x.Package == package);
            if (result != null)
            {
                return result;
            }

            _processor.AddBarcode(barcode, nomenclature.Reference, characteristic?.Reference, package.Reference);

            // The binding is re-read from the provider after 1C adds it. Single throws if it is
            // not found there or is found twice.
            return _barcodes[barcode].Single(
                x => x.Nomenclature == nomenclature
                && x.Characteristic == characteristic
                && x.Package == package);
        }

        /// <summary>
        /// Получает строки документа с такими плановым и фактическим количеством, что они не равны между собой.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="document">Документ для получения строк.</param>
        /// <param name="offset">Начальная позиция в списке.</param>
        /// <param name="limit">Лимит количества объектов в списке.</param>
        /// <param name="totalDiscrepancyLineCount">Количество строк всего (без лимита).</param>
        /// <returns>Список строк документа.</returns>
        public List<DocumentLine> GetDiscrepancyLines(ReadLock reader, Document document, int offset, int limit, out int totalDiscrepancyLineCount)
        {
            // A fixed full ordering by name and then by ids, so paging with offset and limit gives
            // the same pages between calls. Lines without nomenclature sort as an empty name.
            var lines = document
                .Lines
                .OrderBy(x => x.Nomenclature != null ? x.Nomenclature.Name : string.Empty, NomenclatureComparer)
                .ThenBy(x => x.Nomenclature != null ? x.Nomenclature.Id : Guid.Empty)
                .ThenBy(x => x.Characteristic != null ? x.Characteristic.Name : string.Empty)
                .ThenBy(x => x.Package != null ? x.Package.Name : string.Empty)
                .ThenBy(x => x.Id)
                .Where(x => x.Quantity != x.QuantityFact)
                .ToList();
            // The total is counted before paging.
            totalDiscrepancyLineCount = lines.Count;
            return lines
                .Skip(offset)
                .Take(limit)
                .ToList();
        }

        /// <summary>
        /// Получает ссылку 1С на объект или, если объект не задан, строковое представление его идентификатора.
        /// </summary>
        /// <param name="obj">Объект со ссылкой 1С.</param>
        /// <param name="objectId">Идентификатор объекта.</param>
        private static string GetReference(ReferencedObject obj, Guid? objectId)
        {
            // The 1C reference comes first, then the Guid as text, then null when there is
            // neither.
            if (obj != null)
            {
                return obj.Reference;
            }
            if (objectId.HasValue)
            {
                return objectId.Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Обработчик события перед удалением пользователя.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnBeforeUserRemove(object sender, BeforeUserRemoveEventArgs e)
        {
            var session = _sessions.Values.FirstOrDefault(x => x.User == e.User);
            if (session != null)
            {
                // Passes false, so the session is ended without saving here.
                FinishSession(e.Writer, session, false);
            }
        }

        /// <summary>
        /// Завершает сессию пользователя и сохраняет изменения.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="session">Завершаемая сессия пользователя.</param>
        public void FinishSession(WriteLock writer, Session session)
        {
            FinishSession(writer, session, true);
        }

        /// <summary>
        /// Получает следующую строку заданного документа или <see langword="null" />, если строка не найдена.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ, в котором производится поиск строки.</param>
        /// <param name="currentLine">Текущая строка в <paramref name="doc"/>, к которой необходимо получить следующую строку; если — <see langword="null" />, то поиск начинается с начала (или конца) документа.</param>
        /// <param name="direction">Направление поиска следующей строки от <paramref name="currentLine"/>.</param>
        /// <param name="filter">Фильтр поиска строк.</param>
        /// <returns>Следующая строка, в случае успеха. В противном случае — <see langword="null" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Строка <paramref name="currentLine"/> не найдена в <paramref name="doc"/>.</exception>
        public DocumentLine GetNextLine(ReadLock reader, Document doc, DocumentLine currentLine, NextLineDirection direction, NextLineFilter filter)
        {
            IEnumerable<DocumentLine> lines;
            // Lines are ordered by line number, not by their list order.
            var orderedList = doc.Lines.OrderBy(x => x.LineNumber).ToList();
            if (currentLine != null)
            {
                var currentIndex = orderedList.IndexOf(currentLine);
                if (currentIndex < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        "currentLine",
                        string.Format("Строка с Id={0} не содержится в документе {1}.", currentLine.Id, doc));
                }
                if (direction == NextLineDirection.Forward)
                {
                    // Forward takes the lines after the current one; Back takes the lines before
                    // it, reversed below so the nearest comes first.
                    lines = orderedList.Skip(currentIndex + 1);
                }
                else
                {
                    lines = orderedList.Take(currentIndex);
                }
            }
            else
            {
                // Without a current line, the whole document is used: from the start going
                // forward, from the end going back.
                lines = orderedList;
            }

            if (direction == NextLineDirection.Back)
            {
                lines = lines.Reverse();
            }

            if (filter == NextLineFilter.Uncompleted)
            {
                lines = lines.Where(x => x.QuantityFact < x.Quantity);
            }
            else if (filter == NextLineFilter.Discrepancies)
            {
                lines = lines.Where(x => x.QuantityFact != x.Quantity);
            }

            return lines.FirstOrDefault();
        }

        /// <summary>
        /// Получает состояние документа.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        public DocumentState GetDocumentState(ReadLock reader, Document doc)
        {
            var state = DocumentState.None;
            // Documents created on the device have no plan, so they never get discrepancy flags.
            if (!doc.CreatedOnDevice)
            {
                if (doc.Lines.Any(line => line.QuantityFact < line.Quantity))
                {
                    state |= DocumentState.HasLinesWithQuantityBelowExpected;
                }

                if (doc.Lines.Any(line => line.QuantityFact > line.Quantity))
                {
                    state |= DocumentState.HasLinesWithQuantityAboveExpected;
                }
            }

            return state;
        }

        /// <summary>
        /// Получает список организаций.
        /// </summary>
        public List<Company> GetCompanies()
        {
            return _companies.GetAll();
        }

        /// <summary>
        /// Получает список компаний.
        /// </summary>
        public List<Partner> GetPartners()
        {
            return _partners.GetAll();
        }

        /// <summary>
        /// Ищет компании по подстроке кода, или названию.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="text">Текст для поиска.</param>
        public List<Partner> FindPartners(ReadLock reader, string text)
        {
            var comparison = TextSearchComparison;
            var noText = string.IsNullOrEmpty(text);
            return _partners.FindAll(x =>
                noText ||
                x.Name.IndexOf(text, comparison) >= 0 ||
                x.Code.IndexOf(text, comparison) >= 0
            );
        }

        /// <summary>
        /// Получает список групп контрагентов.
        /// </summary>
        /// <param name="parent">Группа, из которой получать группы, иначе — <see langword="null" />, если необходимо получить корневые группы.</param>
        public List<ContractorGroup> GetContractorGroups(ContractorGroup parent)
        {
            return _contractorGroups.FindAll(x => x.Parent == parent);
        }

        /// <summary>
        /// Получает список контрагентов по заданным параметрам поиска.
        /// </summary>
        /// <param name="parent">Группа, из которой получать контрагентов, иначе — <see langword="null" />, если необходимо получить контрагентов вне групп.</param>
        /// <param name="partner">Компания.</param>
        public List<Contractor> GetContractors(ContractorGroup parent, Partner partner)
        {
            // A null parent returns contractors without a group, not all contractors.
            return _contractors.FindAll(x =>
                (x.Group == parent) &&
                (partner == null || x.Partner == partner)
            );
        }

        /// <summary>
        /// Получает список соглашений, доступных для организации и контрагента.
        /// </summary>
        /// <param name="company">Организация, для которой получать соглашения.</param>
        /// <param name="contractor">Контрагент, для которого получать соглашения.</param>
        public List<Contract> GetContracts(Company company, Contractor contractor)
        {
            return _contracts.FindAll(x =>
                x.Company == company &&
                x.Contractor == contractor
            );
        }

        /// <summary>
        /// Получает список торговых точек.
        /// </summary>
        public List<Shop> GetShops()
        {
            return _shops.GetAll();
        }

        /// <summary>
        /// Получает список складов, доступных в указанных организации и торговой точке.
        /// </summary>
        /// <param name="company">Организация.</param>
        /// <param name="shop">Торговая точка.</param>
        public List<Storage> GetStorages(Company company, Shop shop)
        {
            // Each filter applies only when its setting is on: storages bound to companies, or
            // shops in use.
            return _storages.FindAll(storage => 
                (!_settings.OneEsStorageIsBoundToCompany || storage.Company == company)
                && (!_settings.OneEsUseShops || storage.Shop == shop));
        }

        /// <summary>
        /// Получает организацию.
        /// </summary>
        /// <param name="companyId">Идентификатор организации.</param>
        public Company GetCompany(Guid companyId)
        {
            return _companies[companyId];
        }

        /// <summary>
        /// Получает группу контрагентов.
        /// </summary>
        /// <param name="groupId">Идентификатор группы контрагентов.</param>
        public ContractorGroup GetContractorGroup(Guid groupId)
        {
            return _contractorGroups[groupId];
        }

        /// <summary>
        /// Получает контрагента.
        /// </summary>
        /// <param name="contractorId">Идентификатор контрагента.</param>
        public Contractor GetContractor(Guid contractorId)
        {
            return _contractors[contractorId];
        }

        /// <summary>
        /// Ищет контрагентов по группе контрагентов и подстроке наименования, кода или ИНН.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="group">Группа контрагентов, в которой искать. Если <see langword="null" />, то поиск по всем группам контрагентов.</param>
        /// <param name="partner">Компания.</param>
        /// <param name="text">Текст для поиска.</param>
        public List<Contractor> FindContractors(ReadLock reader, ContractorGroup group, Partner partner, string text)
        {
            var comparison = TextSearchComparison;
            bool noText = string.IsNullOrEmpty(text);

            // A null group searches all groups; otherwise descendant groups are included. Name,
            // Code and INN must be non-null.
            return _contractors.FindAll(x =>
                (noText || 
                    x.Name.IndexOf(text, comparison) >= 0 ||
                    x.Code.IndexOf(text, comparison) >= 0 ||
                    x.INN.IndexOf(text, comparison) >= 0) &&
                (group == null || (x.Group != null && x.Group.IsDescendant(group))) &&
                (partner == null || x.Partner == partner)
            );
        }

        /// <summary>
        /// Получает компанию.
        /// </summary>
        /// <param name="partnerId">Идентификатор компании.</param>
        public Partner GetPartner(Guid partnerId)
        {
            return _partners[partnerId];
        }

        /// <summary>
        /// Получает соглашение.
        /// </summary>
        /// <param name="contractId">Идентификатор соглашения.</param>
        public Contract GetContract(Guid contractId)
        {
            return _contracts[contractId];
        }

        /// <summary>
        /// Получает торговую точку.
        /// </summary>
        /// <param name="shopId">Идентификатор торговой точки.</param>
        public Shop GetShop(Guid shopId)
        {
            return _shops[shopId];
        }

        /// <summary>
        /// Получает склад.
        /// </summary>
        /// <param name="storageId">Идентификатор склада.</param>
        public Storage GetStorage(Guid storageId)
        {
            return _storages[storageId];
        }

        /// <summary>
        /// Создаёт документ на основании заголовка и открывает его в одной транзакции.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="header">Загруженный заголовок документа в 1С.</param>
        /// <param name="session">Сессия пользователя.</param>
        /// <returns>Созданный в 1С и открытый на сервере документ.</returns>
        public Document CreateAndStartDocument(WriteLock writer, DocumentHeader header, Session session)
        {
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            Document doc;

            // Acceptance and barcode collection headers first create the document in 1C; a virtual
            // header creates it only on this server.
            if (header is AcceptanceDocumentHeader)
            {
                var funcArgument = ((AcceptanceDocumentHeader)header).ToOneEsHeader();
                var typeNameObject = _processor.WriteDocIncome(funcArgument);
                doc = new Document(typeNameObject, header.DocumentType, _settings, session);
                _log.DebugFormat("Создан документ {0}", doc);
            }
            else if (header is BarcodeCollectionDocumentHeader)
            {
                var barcodeCollectionHeader = (BarcodeCollectionDocumentHeader)header;
                var funcArgument = barcodeCollectionHeader.TypeName.TypeName;
                var typeNameObject = _processor.WriteNewDocument(funcArgument);
                doc = new Document(typeNameObject, header.DocumentType, _settings, session, barcodeCollectionHeader.TableName);
                _log.DebugFormat("Создан документ {0}", doc);
            }
            else if (header is VirtualDocumentHeader)
            {
                var virtualHeader = (VirtualDocumentHeader)header;
                doc = new Document(virtualHeader, _settings, session);
                _log.DebugFormat("Создан документ {0}", doc);
            }
            else
            {
                throw new Exception(string.Format(
                    "Создание типа документов {0} ({1}) не поддерживается.",
                    header.DocumentType, header.GetType().Name));
            }

            var locked = false;
            // A document with a 1C reference is locked at once, and the lock is released if
            // registering it here fails.
            if (!string.IsNullOrEmpty(doc.Reference))
            {
                try
                {
                    _processor.LockDocument(
                        doc.TypeName,
                        doc.Reference,
                        doc.Version);
                    locked = true;
                    _log.DebugFormat("Установлена блокировка документа {0}", doc);
                }
                catch (OneEsException error)
                {
                    _log.Error(string.Format("Ошибка блокировки созданного документа {0}", doc), error);
                    throw new LockObjectException(error.OriginalMessage, error);
                }
            }

            try
            {
                _documentsInWork.Add(doc.Id, doc);

                _db.Documents.Add(doc);

                var docUser = new DocumentUser()
                {
                    Document = doc,
                    User = session.User,
                    DateStarted = DateTime.Now,
                    DeviceId = session.DeviceId,
                };

                doc.DocumentUsers.Add(docUser);
                // The creator is recorded, because only the creator's own cancel deletes the
                // document from 1C.
                doc.CreateDocumentUserId = docUser.Id;

                session.CurrentDocument = doc;

                SaveData(writer);
            }
            catch
            {
                if (locked)
                {
                    try
                    {
                        _processor.UnlockDocument(doc.TypeName, doc.Reference);
                        _log.DebugFormat("При создании документа {0} возникла ошибка, блокировка снята", doc);
                    }
                    catch (Exception error)
                    {
                        _log.Error(string.Format("Ошибка разблокировки документа {0}", doc), error);
                    }
                }

                throw;
            }

            return doc;
        }

        /// <summary>
        /// Включает или отключает доступ для входа в систему пользователю.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="enabled">Если <see langword="true"/>, то включает доступ, иначе — отключает.</param>
        public void UpdateUser(WriteLock writer, User user, bool enabled)
        {
            user.Enabled = enabled;
            SaveData(writer);
        }

        /// <summary>
        /// Задаёт новый пароль для входа в систему.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="password">Новый пароль.</param>
        public void SetUserPassword(WriteLock writer, User user, string password)
        {
            user.SetPassword(password);
            SaveData(writer);
        }
        
        /// <summary>
        /// Получает список документов, которые в <see cref="_documentsInWork"/> на сервере.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        public List<Document> GetDocumentsInWork(ReadLock reader)
        {
            return _documentsInWork.Values.ToList();
        }

        /// <summary>
        /// Получает список сессий пользователей.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        public List<Session> GetSessions(ReadLock reader)
        {
            return _sessions.Values.ToList();
        }

        /// <summary>
        /// Получает документ из <see cref="_documentsInWork"/>.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="documentId">Идентификатор документа.</param>
        public Document GetDocument(ReadLock reader, Guid documentId)
        {
            Document result;
            if (!_documentsInWork.TryGetValue(documentId, out result))
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Получает список всех обработанных строк документа.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="document">Документ.</param>
        public List<DocumentLine> GetLines(ReadLock reader, Document document)
        {
            return document.Lines.ToList();
        }

        /// <summary>
        /// Получает экземпляр обработанного серийного номера.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="line">Строка документа.</param>
        /// <param name="serialNumber">Серийный номер.</param>
        /// <returns>Экземпляр серийного номера в случае успеха. В противном случае — <see langword="null" />.</returns>
        public DocumentLineSerialNumber GetSerialNumber(ReadLock reader, DocumentLine line, string serialNumber)
        {
            return line
                .SerialNumbers
                .Where(x => SerialNumberComparer.Compare(x.SerialNumber, serialNumber) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Получает строку документа, содержащую указанный серийный номер в <see cref="DocumentLine.SerialNumbers"/>.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="serialNumber">Серийный номер.</param>
        public DocumentLine GetLineBySerialNumber(ReadLock reader, Document doc, string serialNumber)
        {
            return doc.Lines
                .Where(x => GetSerialNumber(reader, x, serialNumber) != null)
                .FirstOrDefault();
        }

        /// <summary>
        /// Получает операцию в документе по серийному номеру.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="serialNumber">Серийный номер.</param>
        /// <returns>Операция.</returns>
        public DocumentLineOperation GetOperation(ReadLock reader, Document doc, string serialNumber)
        {
            return doc.Lines
                .SelectMany(line => line.Operations)
                .Where(op => SerialNumberComparer.Compare(op.SerialNumber, serialNumber) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Удаляет обработанный документ.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="document">Удаляемый документ.</param>
        /// <remarks>Нельзя удалить документ, который находится в работе.</remarks>
        public void DeleteDocument(WriteLock writer, Document document)
        {
            // A document with users attached or on hold cannot be deleted.
            if (document.IsInWorkOrOnHold)
            {
                throw new DocumentInUseException(document);
            }

            _log.InfoFormat("Удаляется документ {0}...", document);

            DeleteDocumentData(writer, document);
            _documentsInWork.Remove(document.Id);
            _db.Documents.Remove(document);

            SaveData(writer);
        }

        /// <summary>
        /// Возвращает архивный документ в список доступных, при необходимости очищая собранные по нему данные.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="document">Документ.</param>
        /// <param name="clear">Очищать ли собранные по документу данные.</param>
        public void UnarchiveDocument(WriteLock writer, Document document, bool clear)
        {
            // Only an archived document changes. Otherwise nothing happens, and the clear flag is
            // ignored too.
            if (document.ArchiveStatus == DocumentArchiveStatus.Archived)
            {
                _log.InfoFormat("Документ {0} переводится в список доступных...", document);

                document.ArchiveStatus = DocumentArchiveStatus.Available;
                if (clear)
                {
                    _log.InfoFormat("Очистка собранных данных по документу {0}...", document);
                    DeleteDocumentData(writer, document);
                }
                SaveData(writer);
            }
        }

        /// <summary>
        /// Возвращает описания доступных шаблонов печати.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="printerType">Тип принтера, для которого отбираются доступные шаблоны.</param>
        public TemplateDescriptionBase[] GetPrintingTemplates(ReadLock reader, PrinterType printerType)
        {
            return _templates
                .GetAll()
                .Where(x => x.PrinterType == printerType)
                .ToArray();
        }

        /// <summary>
        /// Возвращает список доступных типов цен.
        /// </summary>
        public List<PriceKind> GetPriceKinds()
        {
            return _priceKinds.GetAll();
        }

        /// <summary>
        /// Возвращает описания шаблонов печати по заданному идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор шаблона.</param>
        public TemplateDescriptionBase GetPrintingTemplate(string id)
        {
            return _templates[id];
        }

        /// <summary>
        /// Возвращает тип цен по заданному идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор типа цен.</param>
        public PriceKind GetPriceKind(Guid id)
        {
            return _priceKinds[id];
        }

        /// <summary>
        /// Возвращает цену номенклатуры для заданного типа цен и характеристики.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="nomenclature">Номенклатура.</param>
        /// <param name="characteristic">Характеристика. Может быть <see langword="null" />.</param>
        /// <param name="priceKind">Тип цен.</param>
        /// <param name="price">Цена.</param>
        public void GetNomenclaturePrice(ReadLock reader, Nomenclature nomenclature, Characteristic characteristic, PriceKind priceKind, out decimal price)
        {
            price = decimal.Zero;

            var priceItem = _processor.GetNomenclaturePrice(null, priceKind.Reference, nomenclature.Reference, characteristic?.Reference);
            // If there is no price for the characteristic, the price without a characteristic is
            // tried next.
            if (priceItem == null && characteristic != null)
            {
                _log.Debug("Номенклатура использует учёт по характеристикам; характеристика задана; цена для такого сочетания не найдена. Пробуем найти без характеристики.");
                priceItem = _processor.GetNomenclaturePrice(null, priceKind.Reference, nomenclature.Reference, null);
            }

            if (priceItem == null)
            {
                throw new PriceNotSetException(nomenclature, characteristic, priceKind);
            }

            _log.Info($"Цена номенклатуры {nomenclature.Code} (\"{nomenclature.Name}\"), характеристика {characteristic?.Name ?? "не задана"} = {priceItem.Price}");
            price = priceItem.Price;
        }

        /// <summary>
        /// Отрисовывает заданный шаблон для печати.
        /// </summary>
        /// <param name="description">Описание шаблона для печати.</param>
        /// <param name="fields">Значения полей отрисовки.</param>
        /// <returns>Шаблон для печати в бинарном формате.</returns>
        public byte[] RenderPrintingTemplate(TemplateDescriptionBase description, Dictionary<string, object> fields)
        {
            // The template is created outside the try, so errors from creating it are not wrapped
            // in TemplateRenderException.
            var template = description.CreateTemplate(fields);
            try
            {
                var reses = template.RenderTemplate(true);
                _log.DebugFormat(
                    "Отрисован шаблон {0}:\r\n{1}", template.Description.Id, template.DebugText);
                return reses;
            }
            catch (Exception e)
            {
                throw new TemplateRenderException(description, e);
            }
        }

        /// <summary>
        /// Возвращает номенклатуру, определённую по заданной акцизной марке.
        /// </summary>
        /// <param name="mark">Акцизная марка.</param>
        /// <returns><see cref="Nomenclature" />, если объект <see cref="Nomenclature" /> найден, иначе <see langword="null" />.</returns>
        /// <exception cref="ExciseMarkException">Заданная акцизная марка не определена.</exception>
        public Nomenclature GetExciseMarkNomenclature(string mark)
        {
            string reference = null;
            try
            {
                // A 1C error becomes ExciseMarkException. An empty reference means the mark is
                // unknown, and null is returned.
                reference = _processor.GetExciseMarkNomenclature(mark)?.Reference;
            }
            catch (OneEsException err)
            {
                throw new ExciseMarkException(err.Message, err);
            }
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            return _nomenclatures[reference];
        }

        /// <summary>
        /// Возвращает данные о картинке товара номенклатуры в заданном размере.
        /// </summary>
        /// <param name="nomenclature">Номенклатура.</param>
        /// <param name="size">Размер картинки: полный или миниатюра.</param>
        /// <returns>Данные картинки.</returns>
        public byte[] GetNomenclaturePicture(Nomenclature nomenclature, PictureSize size)
        {
            return _nomenclaturePictures.Get(nomenclature, size);
        }

        /// <summary>
        /// Возвращает упаковку по номеру (она же штрихкод).
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="barcode">Номер упаковки.</param>
        /// <returns>Упаковка.</returns>
        public DocumentBox GetBox(ReadLock reader, Document doc, string barcode)
        {
            return doc.Boxes
                .Where(box => BoxNumberComparer.Compare(box.BoxNumber, barcode) == 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// Возвращает упаковку по идентификатору.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="boxId">Идентификатор упаковки.</param>
        /// <returns>Упаковка.</returns>
        public DocumentBox GetBox(ReadLock reader, Document doc, Guid boxId)
        {
            return doc.Boxes
                .Where(box => box.Id == boxId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Проверяет возможность обработки упаковки.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="box">Упаковка.</param>
        public void CheckBoxForProcessing(ReadLock reader, DocumentBox box)
        {
            // A box can be processed only once, and not at all if any serial number inside it was
            // already scanned on its own.
            var childrenBoxes = box.GetAllDescendantBoxes();

            var isProcessed = childrenBoxes.Any(x => x.IsProcessed);
            if (isProcessed)
            {
                throw new BoxIsProcessedException(FaultCodes.BoxIsProcessedDescription);
            }

            // Serial numbers physically inside this box tree that already have an operation in the
            // document.
            var boxHasProcessedSerialNumbers = childrenBoxes
                .SelectMany(cb => cb.BoxLines)
                .Select(bl => bl.Line)
                .Distinct()
                .SelectMany(line => line.SerialNumbers)
                .Where(sn => childrenBoxes.Contains(sn.Box))
                .Where(sn => GetOperation(reader, box.Document, sn.SerialNumber) != null)
                .ToList();
            var isSerialNumberProcessed = boxHasProcessedSerialNumbers.Any();
            if (isSerialNumberProcessed)
            {
                throw new BoxIsProcessedException(FaultCodes.BoxSerialNumberIsReadDescription);
            }
        }

        /// <summary>
        /// Принимает упаковку и все вложенные в неё упаковки.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="session">Текущая сессия.</param>
        /// <param name="doc">Документ.</param>
        /// <param name="box">Упаковка.</param>
        public void ProcessBox(WriteLock writer, Session session, Document doc, DocumentBox box)
        {
            CheckBoxForProcessing(writer, box);

            var boxes = box.GetAllDescendantBoxes();

            foreach (var boxItem in boxes)
            {
                // Each box is checked just before its operations are added. A later box can
                // therefore fail after earlier ones were already processed and saved.
                if (!doc.AllowOverdelivery)
                {
                    foreach (var boxLine in boxItem.BoxLines)
                    {
                        // The box line quantity is added straight to the line fact, which is kept
                        // in base units.
                        var newLineQuantityFact = boxLine.Line.QuantityFact + boxLine.Quantity;
                        if (newLineQuantityFact > boxLine.Line.Quantity)
                        {
                            var expectedQuantityExcessed = newLineQuantityFact - boxLine.Line.Quantity;
                            var unitName = boxLine.Line.Nomenclature.Unit.Name;
                            var nomenclatureName = boxLine.Line.Nomenclature.Name;
                            throw new InvalidQtyException(string.Format(
                                "Невозможно принять упаковку {0}, так как при этом возникнет превышение (на {1} {2}) по строке с товаром «{3}»!",
                                boxItem.BoxNumber, expectedQuantityExcessed, unitName, nomenclatureName));
                        }
                    }
                }
               
                // извлекаем только серийные номера, которые физически присутствуют в упаковке
                var sns = boxItem
                    .BoxLines
                    .SelectMany(line => line.Line.SerialNumbers)
                    .Where(sn => sn.Box == boxItem)
                    .ToList();
                // Serial numbers go one by one through AddOperation, so every serial and excise
                // check applies.
                foreach (var sn in sns)
                {
                    AddOperation(
                        writer,
                        doc,
                        sn.Line,
                        decimal.One,
                        sn.Line.Nomenclature.Unit,
                        sn.SerialNumber,
                        Guid.NewGuid(),
                        session,
                        true,
                        boxItem);
                }

                // остальное количество товара в упаковке добавляется без серийных номеров
                // с учётом уже добавленных серийников, т.к. в exciseStamp указано только количество
                // иначе будет превышение собранного количества в случае записи на сервер
                foreach (var boxLine in boxItem.BoxLines)
                {
                    var sc = sns.Count(sn => sn.Line == boxLine.Line);
                    // For example, 12 items in a box with 5 serials added above leaves 7 to add
                    // without serials.
                    var missingPackageQuantity = boxLine.Quantity - sc;

                    if (missingPackageQuantity > decimal.Zero)
                    {
                        AddOperation(
                            writer,
                            doc,
                            boxLine.Line,
                            missingPackageQuantity,
                            boxLine.Line.Nomenclature.Unit,
                            null,
                            Guid.NewGuid(),
                            session,
                            true,
                            boxItem);
                    }
                }

                // The box is marked processed after its operations and saved box by box.
                boxItem.IsProcessed = true;
                SaveData(writer);
            }
        }
        
        /// <summary>
        /// Получает список уникальных атрибутов, которые есть у номенклатуры на основании свойств, хранящихся в 1С.
        /// </summary>
        /// <param name="nomenclature">Номенклатура, которой соответствуют атрибуты.</param>
        public List<ExtraInfo> GetUniqueExtraInfo(Nomenclature nomenclature)
        {
            var cls = _processor.GetExtraInfo(nomenclature.Reference);

            // One attribute per name; the first one wins, and names are compared ignoring case.
            return cls
                .Select(x => new ExtraInfo(x))
                .GroupBy(x => x.Name, ExtraInfoNameComparer)
                .Select(x => x.First())
                .ToList();
        }

        /// <summary>
        /// Очищает собранные данные по документу.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="document">Очищаемый документ.</param>
        private void DeleteDocumentData(WriteLock writer, Document document)
        {
            // операция может быть длительной
            SyncData(writer);

            foreach (var line in document.Lines)
            {
                // ToList copies the operations before they are removed from the context and the
                // duplicate map.
                foreach (var op in line.Operations.ToList())
                {
                    _operations.Remove(op.Id);
                    _db.DocumentLineOperations.Remove(op);
                }
                line.Operations.Clear();
                line.QuantityFact = decimal.Zero;
            }
        }
        
        /// <summary>
        /// Завершает сессию <paramref name="session"/> и отключает её пользователя от документов в работе.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <param name="session">Завершаемая сессия.</param>
        /// <param name="commitDb">Синхронизовать <see cref="_db"/> при завершении сессии.</param>
        private void FinishSession(WriteLock writer, Session session, bool commitDb)
        {
            _log.DebugFormat(
                "Отключается сессия пользователя {0} с терминала {1}",
                session.UserLogin, session.DeviceId);

            // операция может быть длительной
            SyncData(writer);

            // The user is detached from every document in work, not only the current one. 1C locks
            // are not released here.
            _sessions.Remove(session.Id);
            _db.Sessions.Remove(session);

            foreach (var d in _documentsInWork.Values)
            {
                var du = d
                    .DocumentUsers
                    .Where(x => x.User == session.User)
                    .FirstOrDefault();
                if (du != null)
                {
                    _log.DebugFormat("Пользователь {0} отключается от документа {1}", du.UserLogin, d);
                    d.DocumentUsers.Remove(du);
                    _db.DocumentUsers.Remove(du);
                }
            }

            if (commitDb)
            {
                SaveData(writer);
            }
        }

        /// <summary>
        /// Удаляет документ 1С.
        /// </summary>
        /// <param name="document">Документ.</param>
        private void DeleteOneEsDocument(Document document)
        {
            // Arbitrary scanning documents have nothing in 1C to delete, and any other unknown
            // type throws.
            switch (document.DocumentType)
            {
                case DocumentType.ArrivalFromSupplier:
                    _processor.DeleteDocIncome(document.Reference);
                    _log.InfoFormat("Удалён документ {0}", document);
                    break;
                case DocumentType.Generic:
                    _processor.DeleteDocument(document.TypeName, document.Reference);
                    _log.InfoFormat("Удалён документ {0}", document);
                    break;
                case DocumentType.ArbitraryScanning:
                    break;

                default:
                    throw new Exception(string.Format(
                        "Удаление типа документов {0} ({1}) не поддерживается.",
                        document.DocumentType, document.TypeName));
            }
        }

        /// <summary>
        /// Загружает документ из БД.
        /// </summary>
        /// <param name="doc">Загружаемый документ.</param>
        private void LoadDocumentFromDatabase(Document doc)
        {
            // Child rows are loaded with separate queries per document and per line.
            doc.DocumentUsers = _db.DocumentUsers
                .Where(x => x.DocumentId == doc.Id)
                .ToList();
            doc.Boxes = _db.DocumentBoxes
                .Where(x => x.DocumentId == doc.Id)
                .ToList();
            var lines = _db.DocumentLines
                .Where(x => x.DocumentId == doc.Id)
                .ToList();
            doc.Lines.Clear();
            foreach (var line in lines)
            {
                line.Operations = _db.DocumentLineOperations
                    .Where(x => x.LineId == line.Id)
                    .ToList();
                line.SerialNumbers = _db.DocumentLineSerialNumbers
                    .Where(x => x.LineId == line.Id)
                    .ToList();
                line.BoxLines = _db.DocumentBoxLines
                    .Where(x => x.LineId == line.Id)
                    .ToList();
                line.Nomenclature = _nomenclatures.Get(line.NomenclatureId, false, false);
                line.Characteristic = _characteristics.Get(line.CharacteristicId, false, false);                
                line.Package = _packages.Get(line.PackageId, false, false);
                doc.Lines.Add(line);
            }

            // Box lines are rebuilt from the lines' own box lines, so each box sees the same
            // objects its lines hold.
            foreach (var box in doc.Boxes)
            {
                box.BoxLines = doc
                    .Lines
                    .SelectMany(line => line.BoxLines)
                    .Where(boxLine => boxLine.Box == box)
                    .ToList();
            }
            foreach (var op in doc.Lines.SelectMany(line => line.Operations))
            {
                // Operation packages are resolved after all lines are loaded.
                op.Package = _packages.Get(op.PackageId, false, false);
            }
        }

        /// <summary>
        /// Получает данные авторизации диспетчера.
        /// </summary>
        /// <param name="reader">Блокировка чтения.</param>
        /// <param name="passwordHash">Хэш пароля.</param>
        /// <param name="passwordHashAlg">Алгоритм хэширования пароля.</param>
        /// <param name="passwordSalt">Соль пароля.</param>
        private bool GetDispatcherPassword(ReadLock reader, out string passwordHash, out string passwordHashAlg,
            out string passwordSalt)
        {
            // The outputs start as null, so a false return leaves no partial values behind.
            passwordSalt = passwordHashAlg = passwordHash = null;
            var passwordHashSetting = _db.Settings.SingleOrDefault(
                s => s.Key == BraroLin.IxbeNiaOnline.Common.Consts.PasswordHash.PasswordHashColumnName && !string.IsNullOrEmpty(s.Value));
            var passwordHashAlgSetting = _db.Settings.SingleOrDefault(
                s => s.Key == BraroLin.IxbeNiaOnline.Common.Consts.PasswordHash.PasswordHashAlgColumnName && !string.IsNullOrEmpty(s.Value));
            var passwordSaltSetting = _db.Settings.SingleOrDefault(
                s => s.Key == BraroLin.IxbeNiaOnline.Common.Consts.PasswordHash.PasswordSaltColumnName && !string.IsNullOrEmpty(s.Value));
            // All three settings must exist with non-empty values.
            if (passwordHashSetting == null || passwordHashAlgSetting == null || passwordSaltSetting == null)
            {
                return false;
            }

            // Each row is reloaded so values changed outside this context are seen.
            _db.Entry(passwordHashSetting).Reload();
            _db.Entry(passwordHashAlgSetting).Reload();
            _db.Entry(passwordSaltSetting).Reload();
            passwordHash = passwordHashSetting.Value;
            passwordHashAlg = passwordHashAlgSetting.Value;
            passwordSalt = passwordSaltSetting.Value;

            return !string.IsNullOrEmpty(passwordHash) && !string.IsNullOrEmpty(passwordHashAlg) &&
                !string.IsNullOrEmpty(passwordSalt);
        }

        /// <summary>
        /// Разбивает составной номер упаковки на отдельные номера, как они нумеруются в каждой вложенной друг в друга упаковке,
        /// начиная с самой внешней.
        /// </summary>
        /// <param name="boxNumbers">Составной номер упаковки.</param>
        /// <returns>Номера упаковок.</returns>
        [System.Diagnostics.Contracts.Pure]
        internal static string[] SplitBoxNumbers(string boxNumbers)
        {
            // Null or empty input gives null, not an empty array, so callers check for null before
            // calling Last().
            if (string.IsNullOrEmpty(boxNumbers))
            {
                return null;
            }
            // For example, A|B|C gives A, B, C, outermost first.
            return boxNumbers.Split('|');
        }

        /// <summary>
        /// Объединяет номера упаковок, чтобы сформировать сложный номер.
        /// </summary>
        /// <param name="innerBox">Упаковка, номер которой является самым внутренним.</param>
        /// <returns>Составной номер упаковки.</returns>
        [System.Diagnostics.Contracts.Pure]
        internal static string JoinBoxNumbers(DocumentBox innerBox)
        {
            if (innerBox == null)
            {
                return null;
            }

            var sb = new StringBuilder(256);
            // Walks from the inner box outward and inserts at the front, so the result reads
            // outermost first. For example, C under B under A gives A|B|C, the reverse of
            // SplitBoxNumbers.
            for (var box = innerBox; box != null; box = box.ParentBox)
            {
                if (sb.Length > 0)
                {
                    sb.Insert(0, '|');
                }
                sb.Insert(0, box.BoxNumber);
            }
            return sb.ToString();
        }
    }
}
