/*
 * Thin static wrapper around a log4net logger named BraroLin.Barcode. The logger and its debug and
 * warn flags are fetched on the first Debug or Warn call and then cached, so later changes to the
 * logger's level go unseen. Both methods build the text with string.Format and swallow every
 * exception, including format errors, so logging never throws to callers.
 */
using log4net;

namespace BraroLin.Barcode
{
    internal static class LocalLog
    {
        static ILog objLog;

        static void InitLog()
        {
            if (objLog == null)
            {
                objLog = log4net.LogManager.GetLogger("BraroLin.Barcode");
                bolDebugEnabled = objLog.IsDebugEnabled;
                bolWarnEnabled = objLog.IsWarnEnabled;
            }
        }

        static bool bolDebugEnabled;
        public static void Debug(string line, params object[] args)
        {
            try
            {
                InitLog();
                if (bolDebugEnabled)
                {
                    objLog.Debug(string.Format(line, args));
                }
            }
            catch
            {
                // Ignore all exceptions here
            }
        }

        static bool bolWarnEnabled;
        public static void Warn(string line, params object[] args)
        {
            try
            {
                InitLog();
                if (bolWarnEnabled)
                {
                    objLog.Warn(string.Format(line, args));
                }
            }
            catch
            {
                // Ignore all exceptions here
            }
        }
    }
}
