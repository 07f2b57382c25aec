using System;
using System.Reflection;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
    /// <summary>
    /// Операция, сбрасывающая на диск буферы файловых журналов log4net
    /// </summary>
    class FlushLogOperation : IRecurrentOperation
    {
        /// <summary>Дата и время запуска сервера</summary>
        DateTime _startDate = DateTime.Now;

        /// <summary>
        /// Вычисляет время следующего запуска операции
        /// </summary>
        public DateTime GetNextRunTime(DateTime? lastSuccessfulRunTime)
        {
            // Runs every LogFlushInterval after the last success, starting from construction.
            return (lastSuccessfulRunTime ?? _startDate) + Consts.LogFlushInterval;
        }

        /// <summary>
        /// Выполняет операцию
        /// </summary>
        public void Run()
        {
            var appenders = log4net.LogManager.GetRepository().GetAppenders();
            foreach (var appender in appenders)
            {
                if (appender is log4net.Appender.FileAppender)
                {
                    var fileAppender = (log4net.Appender.FileAppender)appender;
                    // FileAppender keeps its stream in the non-public field m_stream, so this
                    // relies on log4net's internal names. Appenders without an open stream or
                    // writer are skipped.
                    var fileStream = typeof(log4net.Appender.FileAppender).GetField("m_stream", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField).GetValue(fileAppender);
                    if (fileStream == null || fileAppender.Writer == null)
                        continue;
                    try
                    {
                        // The stream's lock is held while flushing so the flush follows the
                        // appender's locking model, and it is released in finally even if the
                        // flush throws.
                        fileStream.GetType().GetMethod("AcquireLock").Invoke(fileStream, new object[] { });
                        fileAppender.Writer.Flush();
                    }
                    finally
                    {
                        fileStream.GetType().GetMethod("ReleaseLock").Invoke(fileStream, new object[] { });
                    }
                }
            }
        }
    }
}
