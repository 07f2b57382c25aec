using System;
using System.Reflection;
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;

namespace BraroLin.TeldeLin.Server.OneEsInterop.Factory
{
    /// <summary>
    /// Создание интерфейса к 1С: в своём процессе, если разрядность 1С совпадает с разрядностью процесса,
    /// иначе через прокси OneEsInteropProxy
    /// </summary>
    public static class ExternalProcessorFactory
    {
        private const string ProxyAssemblyName = "OneEsInteropProxy";

        /// <summary>
        /// is64 is the bitness of the installed 1C. An in-process COM server can only be created in
        /// a process of the same bitness.
        /// </summary>
        public static IExternalProcessor Create(string progId, bool isApp, string connectionString, string externalProcessorPath, bool is64, string appVersionMajor, Version appVersion)
        {
            // Процесс прокси всегда 32-битная сторона (под Mono все процессы 64-битные)
            var processIs64 = Environment.Is64BitProcess && Assembly.GetEntryAssembly()?.GetName().Name != ProxyAssemblyName;
            if (is64 == processIs64)
                return new ExternalProcessor(progId, isApp, connectionString, externalProcessorPath, appVersionMajor, appVersion);
            // On a bitness mismatch, calls go through the separate OneEsInteropProxy process.
            return new ProxyClient(progId, isApp, connectionString, externalProcessorPath, appVersionMajor, appVersion);
        }
    }
}
