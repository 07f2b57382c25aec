/*
 * Runs periodic operations from one one-shot System.Threading.Timer. AddOperation and
 * RunImmediately register work and call ChangeTimer, which takes the earliest next run time (or
 * the current time when operations are queued to run immediately), clamps the delay between
 * MinDelay and MaxDelay and arms the timer. OnTimer picks the due operations under the lock, runs
 * them one after another outside it through RunOperation, then rearms the timer. The operation
 * list, the immediate queue and the running flags are guarded by locking on the manager instance.
 * OperationContext keeps the last run time and failure flag, so a failed operation is retried
 * after FailedRetryTimeout instead of following its own schedule.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Менеджер периодических операций
    /// </summary>
    class RecurrentOperationManager : IDisposable
    {
        /// <summary>Лог</summary>
        ILog _log;

        /// <summary>Таймер</summary>
        Timer _timer;

        /// <summary>Признак выполняющихся операций</summary>
        bool _isRunning;

        /// <summary>Список операций</summary>
        List<OperationContext> _operations = new List<OperationContext>();

        /// <summary>Список операций, которые нужно выполнить немедленно</summary>
        List<IRecurrentOperation> _operationsToRunImmediately = new List<IRecurrentOperation>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public RecurrentOperationManager()
        {
            _log = Program.GetLogger(GetType());
        }

        /// <summary>
        /// Добавляет периодическую операцию
        /// </summary>
        public void AddOperation(IRecurrentOperation operation)
        {
            lock (this)
            {
                _operations.Add(new OperationContext { Manager = this, Operation = operation });
            }
            // Called outside the lock because ChangeTimer takes the lock itself and computes a new
            // delay that includes the added operation.
            ChangeTimer();
        }

        #region Выполнение операций

        /// <summary>
        /// Выполняет периодическую операцию
        /// </summary>
        void OnTimer(object state)
        {
            List<IRecurrentOperation> operationsToRun;
            try
            {
                lock (this)
                {
                    // A tick that finds a pass already in progress returns without selecting
                    // anything.
                    if (_isRunning)
                        return;
                    _isRunning = true;
                    // Queued operations are copied so they run whatever their schedule, and the
                    // queue itself is only emptied by RunOperation after each run.
                    operationsToRun = _operationsToRunImmediately.ToList();
                    DateTime now = DateTime.Now;
                    foreach (OperationContext ctx in _operations)
                    {
                        try
                        {
                            // Example: a next run time of 10:05 with now at 10:06 adds the
                            // operation. The Contains check keeps an operation that is both queued
                            // and due from being run twice in one pass.
                            if (!ctx.IsRunning && !operationsToRun.Contains(ctx.Operation) && ctx.GetNextRunTime() < now)
                                operationsToRun.Add(ctx.Operation);
                        }
                        catch (Exception ex)
                        {
                            // A failing schedule calculation skips only that operation; the others
                            // are still checked.
                            _log.Error("Ошибка при определении времени следующего запуска", ex);
                        }
                    }
                }
                // Operations run sequentially and outside the lock, so AddOperation and
                // RunImmediately are not blocked by a long Run.
                foreach (IRecurrentOperation operation in operationsToRun)
                    RunOperation(operation);
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка при обработке списка периодических операций", ex);
            }
            finally
            {
                lock (this)
                {
                    _isRunning = false;
                    // The timer period is infinite, so without this call no further tick would
                    // happen.
                    ChangeTimer();
                }
            }
        }

        /// <summary>
        /// Выполняет указанную операцию
        /// </summary>
        void RunOperation(IRecurrentOperation operation)
        {
            bool failed = false;

            OperationContext context;
            lock (this)
            {
                // Operations are matched by reference; if none is registered, nothing runs.
                context = _operations.FirstOrDefault(x => (x.Operation) == operation);
                if (context == null)
                    return;
                // Setting IsRunning under the lock keeps the same operation from running twice at
                // once.
                if (context.IsRunning)
                    return;
                context.IsRunning = true;
            }

            try
            {
                operation.Run();
            }
            catch (Exception ex)
            {
                failed = true;
                _log.Error("Ошибка при выполнении периодической операции", ex);
            }
            finally
            {
                lock (this)
                {
                    // The run time is stored even on failure; with Failed set, GetNextRunTime
                    // returns LastRunTime plus FailedRetryTimeout.
                    context.LastRunTime = DateTime.Now;
                    context.Failed = failed;
                    context.IsRunning = false;
                    // Clears a pending immediate request once the operation has run, whether it
                    // succeeded or not.
                    _operationsToRunImmediately.Remove(operation);
                }
            }
        }

        #endregion

        #region Работа с таймером

        /// <summary>
        /// Пересчитывает интервал таймера
        /// </summary>
        void ChangeTimer()
        {
            DateTime? runTime = null;

            DateTime now = DateTime.Now;
            lock (this)
            {
                // A non-empty queue makes the delay zero, which the clamp below raises to
                // MinDelay.
                if (_operationsToRunImmediately.Any())
                    // Есть операции, которые нужно выполнить немедленно
                    runTime = now;
                else
                {
                    // Ищем время, к которому запланировано ближайшее выполнение операции
                    foreach (OperationContext ctx in _operations)
                    {
                        DateTime operationRunTime;
                        try
                        {
                            operationRunTime = ctx.GetNextRunTime();
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Ошибка при определении времени следующего запуска", ex);
                            // An operation whose schedule cannot be computed is looked at again
                            // after FailedRetryTimeout.
                            operationRunTime = now + Consts.RecurrentOperations.FailedRetryTimeout;
                        }
                        // Keeps the earliest time: contexts due at 10:10 and 10:03 give 10:03.
                        if (runTime == null || operationRunTime < runTime)
                            runTime = operationRunTime;
                    }
                }

                // Only reached with no registered operations; the timer is disposed and
                // AddOperation creates a new one later.
                if (runTime == null)
                {
                    // Нет операций, которые нужно выполнить
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
                else
                {
                    // Запуск или изменение таймера
                    TimeSpan delay = runTime.Value - DateTime.Now;
                    // Example: a run time already in the past gives a negative delay, raised to
                    // MinDelay; a far-off one, such as DateTime.MaxValue, is cut to MaxDelay, so
                    // the timer wakes and recomputes at least that often.
                    if (delay < Consts.RecurrentOperations.MinDelay)
                        delay = Consts.RecurrentOperations.MinDelay;
                    else if (delay > Consts.RecurrentOperations.MaxDelay)
                        delay = Consts.RecurrentOperations.MaxDelay;
                    // The state argument is this manager; OnTimer does not read it.
                    if (_timer == null)
                        _timer = new Timer(OnTimer, this, delay, Consts.InfiniteTimeSpan);
                    else
                        _timer.Change(delay, Consts.InfiniteTimeSpan);
                }
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Вызывается при завершении работы объекта
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // After clearing, a tick still in progress calls ChangeTimer, finds no operations
                // and leaves no timer running.
                _operations.Clear();
                _operationsToRunImmediately.Clear();
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        #endregion

        #region Управление

        /// <summary>
        /// Возвращает признак выполнения операции
        /// </summary>
        public bool IsRunning<T>()
        {
            lock (this)
            {
                // Returns the flag of the first registered operation of type T, or false when
                // there is none.
                OperationContext context = _operations.FirstOrDefault(x => x.Operation is T);
                return context == null ? false : context.IsRunning;
            }
        }

        /// <summary>
        /// Запускает указанную операцию немедленно
        /// </summary>
        public void RunImmediately<T>() where T : class
        {
            lock (this)
            {
                OperationContext context = _operations.FirstOrDefault(x => x.Operation is T);
                // Requests for an unregistered or currently running operation are ignored, and
                // repeated requests are queued once.
                if (context != null && !context.IsRunning)
                {
                    if (!_operationsToRunImmediately.Contains(context.Operation))
                        _operationsToRunImmediately.Add(context.Operation);
                    ChangeTimer();
                }
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Возвращает дату и время очередного запуска для операций, которые нужно выполнять один раз в день
        /// </summary>
        /// <param name="lastSuccessfulRunTime">Дата и время предыдущего успешного запуска</param>
        /// <param name="plannedTimeOfDay">Время, которое выделено для выполнения операции</param>
        public static DateTime? GetOncePerDayRunTime(DateTime? lastSuccessfulRunTime, TimeSpan plannedTimeOfDay)
        {
            // Without a previous successful run no daily time can be computed, and null is
            // returned.
            if (lastSuccessfulRunTime == null)
                return null;
            // Example with plannedTimeOfDay 03:00: a last run at 02:00 gives 03:00 the same day, a
            // last run at 04:00 gives 03:00 the next day.
            DateTime runTime = lastSuccessfulRunTime.Value.Date + plannedTimeOfDay;
            if (lastSuccessfulRunTime.Value.TimeOfDay >= plannedTimeOfDay)
                runTime = runTime.AddDays(1);
            return runTime;
        }

        #endregion

        #region OperationContext

        /// <summary>
        /// Состояние операции
        /// </summary>
        class OperationContext
        {
            /// <summary>Менеджер</summary>
            public RecurrentOperationManager Manager;

            /// <summary>Операция</summary>
            public IRecurrentOperation Operation;

            /// <summary>Дата и время последнего запуска операции</summary>
            public DateTime? LastRunTime;

            /// <summary>Была ли ошибка во время последнего запуска операции</summary>
            public bool Failed;

            /// <summary>Признак, выполняется ли операция в данный момент</summary>
            public volatile bool IsRunning;

            /// <summary>
            /// Вычисляет время следующего запуска операции
            /// </summary>
            public DateTime GetNextRunTime()
            {
                // Only a failed run with a recorded time uses the retry timeout; otherwise the
                // operation gets its last run time, null before the first run.
                if (Failed && LastRunTime != null)
                    return LastRunTime.Value + Consts.RecurrentOperations.FailedRetryTimeout;
                else
                    return Operation.GetNextRunTime(LastRunTime);
            }
        }

        #endregion
    }
}
