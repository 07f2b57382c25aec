/*
 * Writes debug log lines when a method is entered or left. On the first call for a method, it
 * builds a format string from reflection data and caches it per MethodBase, with separate
 * dictionaries for entry and exit. Later calls reuse the cached string and pass the arguments or
 * the result to log.DebugFormat.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using log4net;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.Util
{
    internal static class MethodLog
    {
        private static readonly Dictionary<MethodBase, string> _methodEnterMessages =
            new Dictionary<MethodBase, string>();
        private static readonly Dictionary<MethodBase, string> _methodLeaveMessages =
            new Dictionary<MethodBase, string>();

        #region Public Methods

        /// <summary>
        /// args must hold one value for each parameter that is not out, in declaration order. For
        /// example, Foo(string name, int count) called with ("a", 3) builds "&gt;&gt;&gt; Foo(
        /// name="{0}", count={1} )" and logs "&gt;&gt;&gt; Foo( name="a", count=3 )".
        /// </summary>
        public static void LogEnter(ILog log, MethodBase method, object[] args)
        {
            var parameters = method.GetParameters();
            string message;
            if (!_methodEnterMessages.TryGetValue(method, out message))
            {
                var b = new StringBuilder();
                b.Append(">>> ");
                b.Append(method.Name);
                b.Append('(');
                if (parameters.Length > 0)
                {
                    b.Append(' ');
                    var argIndex = 0;
                    for (var i = 0; i < parameters.Length; ++i)
                    {
                        var param = parameters[i];
                        // Out parameters have no input value, so they are skipped and argIndex
                        // does not advance, keeping placeholders aligned with args.
                        if (param.IsOut)
                            continue;
                        if (argIndex != 0)
                            b.Append(", ");
                        if (!param.IsOut && param.ParameterType.IsByRef)
                            b.Append("ref ");
                        b.Append(param.Name);
                        b.Append("=");
                        var arg = args[argIndex];
                        // Quotes depend on the runtime type of the arguments in the first call,
                        // because the message is cached and reused for later calls.
                        if (arg is string)
                            b.Append('"');
                        b.Append('{');
                        b.Append(argIndex);
                        b.Append('}');
                        if (arg is string)
                            b.Append('"');
                        ++argIndex;
                    }
                    b.Append(' ');
                }
                b.Append(')');
                message = b.ToString();
                _methodEnterMessages[method] = message;
            }
            log.DebugFormat(message, args);
        }

        public static void LogLeave(ILog log, MethodBase method, object res)
        {
            var parameters = method.GetParameters();
            // The cast requires a MethodInfo; a ConstructorInfo passed here fails the cast.
            var methodInfo = (MethodInfo)method;
            string message;
            if (!_methodLeaveMessages.TryGetValue(method, out message))
            {
                var b = new StringBuilder();
                b.Append("<<< ");
                b.Append(method.Name);
                b.Append("()");
                if (methodInfo.ReturnType != null)
                {
                    if (methodInfo.ReturnType == typeof(string))
                        b.Append('"');
                    // The result is filled into the {0} placeholder by DebugFormat.
                    b.Append(" = {0}");
                    if (methodInfo.ReturnType == typeof(string))
                        b.Append('"');
                }
                message = b.ToString();
                _methodLeaveMessages[method] = message;
            }
            log.DebugFormat(message, res);
        }

        #endregion
    }
}
