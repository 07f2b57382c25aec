/*
 * Holds byte offsets into a native structure, each a multiple of IntPtr.Size so one set serves
 * both process widths; a name's number is its 32-bit offset, e.g. lpBlob_56 = 14 × 4.
 */
using System;

namespace BraroLin.Terminal.Hardware.Bluetooth
{
    internal static class WqsOffset
    {
        public const Int32 NsBth_16 = 16;
       
        public static readonly int dwSize_0 = 0;  // dword
        public static readonly int lpszServiceInstanceName_4 = IntPtr.Size; // ptr
        public static readonly int dwNameSpace_20 = 5 * IntPtr.Size; // dword
        public static readonly int lpcsaBuffer_48 = 12 * IntPtr.Size; // ptr
        public static readonly int dwOutputFlags_52 = 13 * IntPtr.Size; // dword
        public static readonly int lpBlob_56 = 14 * IntPtr.Size; // ptr
        /// <summary>
        /// 15 × IntPtr.Size gives 60 bytes in a 32-bit process and 120 in a 64-bit one.
        /// </summary>
        public static readonly int StructLength_60 = 15 * IntPtr.Size;
    }
}
