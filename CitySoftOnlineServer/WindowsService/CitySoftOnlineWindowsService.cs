/*
 * Runs the server as a Windows service. DoStart builds the settings, the external processor
 * connection, the local database, the in-memory model, the terminal web service with its discovery
 * server, the recurrent operations and the dispatcher web service in a fixed order, and later
 * steps use objects made by earlier ones. DoStop tears them down roughly in reverse, mostly
 * logging failures so later steps still run, and it saves and backs up the model only when startup
 * finished. A failed OnStart writes the exception to a file in the data folder, and a successful
 * start deletes that file.
 */
using log4net;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.TeldeLin.Server.OneEsInterop.Factory;
using BraroLin.IxbeNiaOnline.Server.RecurrentOperations;
using BraroLin.IxbeNiaOnline.Server.WebService.Discovery;
using BraroLin.IxbeNiaOnline.Server.WebService.Dispatcher;
using BraroLin.IxbeNiaOnline.Server.WebService.Mobile;
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Text;

namespace BraroLin.IxbeNiaOnline.Server.WindowsService
{
    internal partial class CitySoftOnlineWindowsService : ServiceBase
    {
        private ILog _log;
        private Settings _settings;
        private IExternalProcessor _processor;
        /// <summary>
        /// The same data context is handed to the model and to the backup operation, so DoStop
        /// disposes it only after the final save and backup.
        /// </summary>
        private OnlineDataContext _db;
        private OnlineModel _model;
        private CitySoftOnlineService _mobileServiceInstance;
        private ServiceHost _mobileServiceHost;
        private DiscoveryServer _mobileDiscoveryServer;
        private DispatcherService _dispatcherServiceInstance;
        private DispatcherServiceHost _dispatcherServiceHost;
        private RecurrentOperationManager _recurrentOperationManager;
        private BackupDatabaseOperation _backupDatabaseOperation;
        /// <summary>
        /// Kept in a field, not just registered with the manager, because the dispatcher host
        /// receives this exact instance.
        /// </summary>
        private SynchronizeDataOperation _synchronizeDataOperation;
        /// <summary>
        /// Becomes true only after every DoStart step has succeeded, and DoStop reads it to decide
        /// whether to save and back up the model. After a partial start the model may be
        /// incomplete, so that step is skipped.
        /// </summary>
        private bool _isStarted;

        public CitySoftOnlineWindowsService()
        {
            InitializeComponent();

            _log = Program.GetLogger(this.GetType());
        }

        public void DoStart()
        {
            _log.Debug("Запуск сервера...");

            _settings = new Settings();
            _log.DebugFormat("Версия: {0}", _settings.VersionDisplay);
            _settings.Reload();

            _log.Debug("Подключение к 1C...");
            _processor = ExternalProcessorFactory.Create(_settings.OneEsObjectProgId,
                _settings.OneEsObjectIsApp, _settings.OneEsConnectionString,
                _settings.OneEsExternalProcessorPath, _settings.OneEsIs64, _settings.OneEsAppVersionMajor, _settings.OneEsAppVersion);
            System.Transactions.Transaction.Current = null; // Mono: канал клиента моста к 1С (ProxyClient) оставляет в потоке окружающую транзакцию

            _log.InfoFormat("Конфигурация: {0}", _settings.OneEsConfigurationName);
            // ToList runs the processor query once, so the list can be logged and then stored
            // without calling the processor a second time.
            var documentTypeNames = _processor.GetDocumentTypes(null)
                .Select(x => new DocumentTypeName(x))
                .ToList();
            _log.Debug("Поддерживаемые типы документов:");
            foreach (var item in documentTypeNames)
            {
                _log.Debug("    " + item.ToString());
            }
            // The document types are stored before the model and the services are built, and each
            // of those receives this settings object.
            _settings.SetDocumentTypeNames(documentTypeNames);

            _log.DebugFormat("Открытие локальной базы данных {0}...", _settings.LocalDatabasePath);
            _db = new OnlineDataContext(_settings.LocalDatabasePath);

            _log.Debug("Чтение данных модели...");
            _model = new OnlineModel(_processor, _db, _settings);
            // Initialize needs the key returned by EnterWriteLock. The using block releases the
            // lock even if initialization throws.
            using (var lockKey = _model.EnterWriteLock())
            {
                _model.Initialize(lockKey);
            }

            _log.Debug("Запуск веб-сервиса терминалов...");
            _mobileServiceInstance = new CitySoftOnlineService(_model, _settings);
            _mobileServiceHost = new ServiceHost(_mobileServiceInstance);
            _mobileServiceHost.Open();
            System.Transactions.Transaction.Current = null; // Mono: ServiceHost.Open оставляет в потоке окружающую транзакцию

            _log.Debug("Веб-сервис терминалов запущен. Список адресов:");
            foreach (ServiceEndpoint item in _mobileServiceHost.Description.Endpoints)
            {
                _log.Debug(item.Address.Uri);
            }

            // Despite its name, this holds only the port of the first base address, for example
            // 8080 for a base address on port 8080. First throws if the host has no base address
            // configured.
            var mobileBaseAddress = _mobileServiceHost.BaseAddresses.First().Port;
            _log.DebugFormat("Запуск службы обнаружения на порту {0}...", mobileBaseAddress);
            _mobileDiscoveryServer = new DiscoveryServer(mobileBaseAddress, _settings);
            _mobileDiscoveryServer.Start();

            _log.Debug("Запуск периодических операций...");
            _recurrentOperationManager = new RecurrentOperationManager();
            _synchronizeDataOperation = new SynchronizeDataOperation(_model, _settings);
            _recurrentOperationManager.AddOperation(_synchronizeDataOperation);
            _recurrentOperationManager.AddOperation(new FlushLogOperation());
            _backupDatabaseOperation = new BackupDatabaseOperation(_model, _db, _settings);
            _recurrentOperationManager.AddOperation(_backupDatabaseOperation);
            // SaveDataOperation is registered only when a save delay is configured. Otherwise no
            // periodic save is scheduled here.
            if (Consts.SaveDataDelay != null)
            {
                _recurrentOperationManager.AddOperation(new SaveDataOperation(_model));
            }
            _recurrentOperationManager.AddOperation(new SynchronizeBarcodesOperation(_model, _settings));
            _recurrentOperationManager.AddOperation(new SynchronizePicturesOperation(_model, _settings));

            _log.Debug("Запуск веб-сервиса диспетчера...");
            // Built after the recurrent operations because it takes both the manager and the
            // synchronization operation instance.
            _dispatcherServiceHost = new DispatcherServiceHost(_model, _processor, 
                _recurrentOperationManager, _synchronizeDataOperation);
            // The certificate must be set before Open. It is found by thumbprint in the local
            // machine's personal store, and no matching certificate fails this step and so fails
            // startup.
            _dispatcherServiceHost.Credentials.ServiceCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, 
                System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, 
                _settings.CertificateThumbprint);
            _dispatcherServiceHost.Open();

            _log.Debug("Веб-сервис диспетчера запущен. Список адресов:");
            foreach (ServiceEndpoint item in _dispatcherServiceHost.Description.Endpoints)
            {
                _log.Debug(item.Address.Uri);
            }

            // Runs only after every earlier step succeeded, so a stale error file disappears on
            // the first good start.
            RemoveLastStartupError();

            _isStarted = true;
            _log.Debug("Сервер запущен.");
        }

        public void DoStop()
        {
            _log.Debug("Остановка сервера...");

            // Each component below is shut down in its own try block so that one failure does not
            // stop the rest. Its field is nulled even when shutdown throws.
            if (_mobileDiscoveryServer != null)
            {
                _log.Debug("Остановка службы обнаружения...");
                try
                {
                    _mobileDiscoveryServer.Dispose();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка остановки службы обнаружения", exc);
                }
                _mobileDiscoveryServer = null;
            }

            // The recurrent operations are disposed before the final sync and backup below.
            if (_recurrentOperationManager != null)
            {
                _log.Debug("Остановка периодических операций...");
                try
                {
                    _recurrentOperationManager.Dispose();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка остановки периодических операций", exc);
                }
                _recurrentOperationManager = null;
            }

            if (_mobileServiceHost != null)
            {
                _log.Debug("Остановка веб-сервиса терминалов...");
                try
                {
                    _mobileServiceHost.Close();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия ServiceHost терминалов", exc);
                }
                _mobileServiceHost = null;
            }
            if (_mobileServiceInstance != null)
            {
                try
                {
                    _mobileServiceInstance.Dispose();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия экземпляра службы терминалов", exc);
                }
                _mobileServiceInstance = null;
            }

            if (_dispatcherServiceHost != null)
            {
                _log.Debug("Остановка веб-сервиса диспетчера...");
                try
                {
                    _dispatcherServiceHost.Close();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия ServiceHost диспетчера", exc);
                }
                _dispatcherServiceHost = null;
            }
            if (_dispatcherServiceInstance != null)
            {
                try
                {
                    _dispatcherServiceInstance.Dispose();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия экземпляра службы диспетчера", exc);
                }
                _dispatcherServiceInstance = null;
            }

            // Skipped when startup did not complete. _model is nulled only if the save succeeds.
            if (_model != null && _isStarted)
            {
                try
                {
                    // сохранить данные
                    _log.Debug("Сохранение всех данных - создание бэкапа");
                    // SyncData and BackupDatabase run under one write lock with the same key, so
                    // the backup captures the state that was just synchronized.
                    using (var lockKey = _model.EnterWriteLock())
                    {
                        _model.SyncData(lockKey);
                        _backupDatabaseOperation.BackupDatabase(lockKey);
                    }
                    _model = null;
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка при создании бэкапа", exc);
                }
            }

            // Closed after the backup, which used this data context through the backup operation.
            if (_db != null)
            {
                _log.DebugFormat("Закрытие локальной базы данных {0}...", _settings.LocalDatabasePath);
                try
                {
                    _db.Dispose();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия базы данных", exc);
                }
                _db = null;
            }

            if (_processor != null)
            {
                _log.Debug("Закрытие внешней обработки и подключения к 1C...");
                try
                {
                    _processor.Disconnect();
                }
                catch (Exception exc)
                {
                    _log.Error("Ошибка закрытия внешней обработки", exc);
                }
                _processor.Dispose();
                _processor = null;
            }

            if (_settings != null)
            {
                _settings = null;
            }
            _isStarted = false;
            _log.Debug("Сервер остановлен.");
        }

        /// <summary>
        /// The exception is logged, written to the error file and then rethrown, so the service
        /// start is reported as failed.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                DoStart();
            }
            catch (Exception exc)
            {
                _log.Fatal("Ошибка запуска службы.", exc);
                WriteLastStartupError(exc);
                throw;
            }
        }

        protected override void OnStop()
        {
            DoStop();
        }

        /// <summary>
        /// Returns without writing when settings were never created or have no data folder, for
        /// example when the failure happened before the Settings object existed. The file is
        /// overwritten, not appended, so it holds only the latest failure.
        /// </summary>
        internal void WriteLastStartupError(Exception exception)
        {
            if (string.IsNullOrEmpty(_settings?.DataFolder))
            {
                _log.Debug("Папка данных сервера не определена");
                return;
            }

            // The file name comes from the LastStartupError app setting and is combined with the
            // data folder. Write errors are only logged, so the original startup exception still
            // propagates from OnStart.
            var fileName = ConfigurationManager.AppSettings["LastStartupError"];
            var path = Path.Combine(_settings.DataFolder, fileName);
            try
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                {
                    writer.WriteLine("Версия: " + _settings.VersionDisplay);
                    writer.WriteLine($"Дата: {DateTime.Now}");
                    writer.WriteLine("Ошибка: " + exception.ToString());
                }
            }
            catch (Exception exc)
            {
                _log.Error("Ошибка при записи файла " + fileName, exc);
            }
        }

        /// <summary>
        /// Reads _settings without a null check because it is called only at the end of DoStart,
        /// after settings exist. A failed delete is logged and does not fail startup.
        /// </summary>
        private void RemoveLastStartupError()
        {
            var fileName = ConfigurationManager.AppSettings["LastStartupError"];
            var path = Path.Combine(_settings.DataFolder, fileName);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exc)
            {
                _log.Error("Ошибка при удалении файла " + fileName, exc);
            }
        }
    }
}
