using System;
using log4net;
using BraroLin.IxbeNiaOnline.Server.Model;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Операция, синхронизирующая данные со сторонними системами
    /// </summary>
    class SynchronizeDataOperation : IRecurrentOperation
    {
        /// <summary>Лог</summary>
        ILog _log;

        /// <summary>Модель данных</summary>
        OnlineModel _model;

        /// <summary>Настройки приложения</summary>
        Settings _settings;

        /// <summary>Дата и время запуска сервера</summary>
        DateTime _startDate;

        /// <summary>
        /// Синхронизация приостановлена
        /// </summary>
        public bool IsPaused { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SynchronizeDataOperation(OnlineModel model, Settings settings)
        {
            _log = Program.GetLogger(GetType());
            _model = model;
            _settings = settings;
            // Unlike the barcode and picture operations, the first data sync waits one
            // SynchronizeDataInterval after this time.
            _startDate = DateTime.Now;
        }

        /// <summary>
        /// Вычисляет время следующего запуска операции
        /// </summary>
        public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
        {
            // While paused, DateTime.MaxValue is returned before any addition, so the operation is
            // never due and the sum cannot overflow. Clearing IsPaused makes it due again on the
            // next call.
            if (IsPaused)
                return DateTime.MaxValue;
            // Время первого запуска определяется временем запуска сервера;
            // последующие запуски делаются с заданным интервалом
            return (lastSuccessfulRunTime ?? _startDate) + _settings.SynchronizeDataInterval;
        }

        /// <summary>
        /// Выполняет операцию
        /// </summary>
        public void Run()
        {
            // Called with null.
            _model.SynchronizeData(null);
        }
    }
}
