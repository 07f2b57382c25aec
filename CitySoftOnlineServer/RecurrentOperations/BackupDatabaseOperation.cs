using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Операция, создающая резервную копию локальной базы данных раз в день (в <see cref="Settings.BackupTime"/>) и при остановке сервера
    /// </summary>
    class BackupDatabaseOperation : IRecurrentOperation
    {
        /// <summary>Лог</summary>
        ILog _log;

        /// <summary>Модель данных</summary>
        OnlineModel _model;

        /// <summary>Контекст БД</summary>
        OnlineDataContext _db;

        /// <summary>Настройки приложения</summary>
        Settings _settings;

        /// <summary>Дата и время запуска сервера</summary>
        DateTime _startDate;

        /// <summary>
        /// Конструктор
        /// </summary>
        public BackupDatabaseOperation(OnlineModel model, OnlineDataContext db, Settings settings)
        {
            _log = Program.GetLogger(GetType());
            _model = model;
            _db = db;
            _settings = settings;
            _startDate = DateTime.Now;
        }

        /// <summary>
        /// Вычисляет время следующего запуска операции
        /// </summary>
        public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
        {
            // Before the first success, the schedule counts from server start. A start at 10:00
            // with BackupTime 03:00 runs next day at 03:00; a start at 02:00 runs at 03:00 the
            // same day. Value is never null here because the argument is never null.
            return RecurrentOperationManager.GetOncePerDayRunTime(lastSuccessfulRunTime ?? _startDate, _settings.BackupTime).Value;
        }

        /// <summary>
        /// Выполняет операцию
        /// </summary>
        public void Run()
        {
            // SyncData runs first under the same write lock, so the backup follows it with no
            // writes from other lock holders in between.
            using (var writer = _model.EnterWriteLock())
            {
                _model.SyncData(writer);
                BackupDatabase(writer);
            }
        }

        /// <summary>
        /// Копирует базу данных в папку Backup папки данных сервера.
        /// </summary>
        /// <param name="writer">Блокировка записи.</param>
        /// <returns>Путь к резервной копии.</returns>
        public string BackupDatabase(UpgradeableReadLock writer)
        {
            var folder = Path.Combine(_settings.DataFolder, "Backup");
            Directory.CreateDirectory(folder);
            // Milliseconds in the name keep backups taken within one second apart.
            var path = Path.Combine(folder, string.Format("{0}_{1:yyyyMMdd_HHmmss_fff}.db",
                Path.GetFileNameWithoutExtension(_settings.LocalDatabasePath), DateTime.Now));

            // VACUUM INTO пишет согласованную копию базы через уже открытое соединение
            _db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "vacuum into @path", new SQLiteParameter("@path", path));
            _log.InfoFormat("Создана резервная копия базы данных {0}", path);
            return path;
        }
    }
}
