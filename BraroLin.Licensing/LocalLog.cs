/*
 * Writes debug and warning messages through a log4net logger named "BraroLin.Licensing". Each call
 * fetches the logger on first use and caches its level flags, formats only when that level is on,
 * and drops any exception, so a bad format string never reaches the caller.
 */
using log4net;

namespace BraroLin.Licensing
{
    static class LocalLog
    {
        private static ILog objLog;
        private static bool bolDebugEnabled;
        private static bool bolWarnEnabled;

        private static void InitLog()
        {
            if (objLog == null)
            {
                objLog = LogManager.GetLogger("BraroLin.Licensing");
                bolDebugEnabled = objLog.IsDebugEnabled;
                bolWarnEnabled = objLog.IsWarnEnabled;
            }
        }

        public static void Debug(string line, params object[] args)
        {
            try
            {
                InitLog();
                if (bolDebugEnabled)
                    objLog.Debug(string.Format(line, args));
            }
            catch { }
        }


        public static void Warn(string line, params object[] args)
        {
            try
            {
                InitLog();
                if (bolWarnEnabled)
                    objLog.Warn(string.Format(line, args));
            }
            catch { }
        }
        
    }
}
