/*
 * Holds the five-second period at which Program's timer flushes file log appenders.
 */
using System;
namespace BraroLin.TeldeLin.Server.OneEsInteropProxy
{
    internal static class Consts
    {
        internal static readonly TimeSpan LogFlushInterval = TimeSpan.FromSeconds(5);
    }
}
