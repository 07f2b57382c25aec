using System;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Операция, сохраняющая данные на диск
    /// </summary>
    class SaveDataOperation : IRecurrentOperation
    {
        /// <summary>Лог</summary>
        ILog _log;

        /// <summary>Модель данных</summary>
        OnlineModel _model;

        /// <summary>Дата и время запуска сервера</summary>
        DateTime _startDate;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SaveDataOperation(OnlineModel model)
        {
            _log = Program.GetLogger(GetType());
            _model = model;
            // The first save is due one SaveDataDelay after this object is built, not immediately
            // at startup.
            _startDate = DateTime.Now;
        }

        /// <summary>
        /// Вычисляет время следующего запуска операции
        /// </summary>
        public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
        {
            // Время первого запуска определяется временем запуска сервера;
            // последующие запуски делаются с заданным интервалом
            return (lastSuccessfulRunTime ?? _startDate) + Consts.SaveDataDelay.Value;
        }

        /// <summary>
        /// Выполняет операцию
        /// </summary>
        public void Run()
        {
            // SaveData receives the write lock that is held here. The using block releases it even
            // if saving throws.
            using (WriteLock wl = _model.EnterWriteLock())
            {
                // "Data saved" is logged only when SaveData returns true. A false result passes
                // silently.
                if (_model.SaveData(wl))
                    _log.Info("Данные сохранены.");
            }
        }
    }
}
