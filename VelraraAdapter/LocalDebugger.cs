/*
 * Wraps a log4net logger named BraroLin.Barcode behind two static methods that format a message
 * with string.Format and write it at Debug or Warn level. The logger and both level flags are
 * fetched on the first call and cached, so a level change made after that call is not picked up.
 * Any exception is swallowed, including one from a bad format string.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Core;

namespace BraroLin.Barcode
{
    internal static class LocalLog
    {
        private static ILog objLog;
        private static bool bolDebugEnabled;
        private static bool bolWarnEnabled;

        private static void InitLog()
        {
            if (objLog == null)
            {
                objLog = LogManager.GetLogger("BraroLin.Barcode");
                bolDebugEnabled = objLog.IsDebugEnabled;
                bolWarnEnabled = objLog.IsWarnEnabled;
            }
        }
        public static void Debug(string line, params Object[] args)
        {
            try
            {
                InitLog();
                if (bolDebugEnabled)
                {
                    objLog.Debug(string.Format(line, args));
                }
            }
            catch { }
        }
        public static void Warn(string line, params Object[] args)
        {
            // В общем случае, запись логов БД может сломаться в случае проблем с подключением.
            // Это не должно приводить к ошибкам в работе басткода.
            try
            {
                InitLog();
                if (bolWarnEnabled)
                {
                    objLog.Warn(string.Format(line, args));
                }
            }
            catch { }
        }
    }
}
