/*
 * Exposes native WebP encoding through P/Invoke. The static constructor runs before any member
 * here is used and preloads libwebp.dll from an x64 or x86 folder beside the assembly, so the
 * later DllImport lookups by bare name find that already loaded module. Each encoder returns the
 * output byte count and sets output to a native buffer, which the caller releases with WebPFree.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace BraroLin.Common.WebP
{
    internal static class LibWebPNative
    {
        private const string NativeLibraryName = "libwebp.dll";

        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        static LibWebPNative()
        {
            var myPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            var arch = IntPtr.Size == 8 ? "x64" : "x86";
            LoadLibrary(Path.Combine(Path.Combine(myPath, arch), NativeLibraryName));
        }

        [DllImport(NativeLibraryName)]
        internal static extern int WebPEncodeBGRA(
            IntPtr bgra, int width, int height, int stride,
            float quality_factor, ref IntPtr output);

        [DllImport(NativeLibraryName)]
        internal static extern int WebPEncodeBGR(
            IntPtr bgr, int width, int height, int stride,
            float quality_factor, ref IntPtr output);

        [DllImport(NativeLibraryName)]
        internal static extern void WebPFree(IntPtr ptr);
    }
}
