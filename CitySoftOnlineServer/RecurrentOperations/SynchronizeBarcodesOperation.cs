using System;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Операция, синхронизирующая штриховые коды со сторонними системами
    /// </summary>
    class SynchronizeBarcodesOperation : IRecurrentOperation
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
        /// Конструктор
        /// </summary>
        public SynchronizeBarcodesOperation(OnlineModel model, Settings settings)
        {
            _log = Program.GetLogger(GetType());
            _model = model;
            _settings = settings;
            // With no earlier successful run, GetNextRunTime returns this time with no interval
            // added. The first barcode sync is therefore due as soon as the scheduler checks, and
            // later runs use SynchronizeDataInterval.
            _startDate = DateTime.Now;
        }

        /// <summary>
        /// Вычисляет время следующего запуска операции
        /// </summary>
        public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
        {
            // Время первого запуска определяется временем запуска сервера;
            // последующие запуски делаются с заданным интервалом
            if (lastSuccessfulRunTime == null)
                return _startDate;
            else
                return lastSuccessfulRunTime.Value + _settings.SynchronizeDataInterval;
        }

        /// <summary>
        /// Выполняет операцию
        /// </summary>
        public void Run()
        {
            // Scheduling here depends only on the last successful run time passed in.
            _model.SynchronizeBarcodes();
        }
    }
}
