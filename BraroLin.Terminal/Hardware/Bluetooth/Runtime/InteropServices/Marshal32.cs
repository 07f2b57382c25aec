/*
 * Reads and writes pointer-sized values, in native memory or in byte arrays, choosing 8 or 4 bytes
 * from IntPtr.Size at run time instead of calling Marshal.ReadIntPtr or Marshal.WriteIntPtr.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware.Bluetooth.Runtime.InteropServices
{
    /// <summary>
    /// Способ решения проблемы, когда .NET CF, работающий в Windows XP x64
    /// (32 bit .NET CF), при выполнении методов Marshal.ReadIntPtr и
    /// Marshal.WriteIntPtr получает 8 байт.
    /// </summary>
    static class Marshal32
    {
        /// <summary>
        /// Returns null for a zero pointer; otherwise copies exactly len bytes and decodes them as
        /// ASCII, so embedded zero bytes stay in the string instead of ending it.
        /// </summary>
        public static string PtrToStringAnsi(IntPtr ptr, int len)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }

            byte[] buf = new byte[len];
            Marshal.Copy(ptr, buf, 0, len);
            return Encoding.ASCII.GetString(buf, 0, len);
        }

        /// <summary>
        /// index is a byte offset from ptr; when IntPtr.Size is 4, an offset of 8 reads the third
        /// 32-bit slot.
        /// </summary>
        public static IntPtr ReadIntPtr(IntPtr ptr, int index)
        {
            IntPtr res;
            if (IntPtr.Size == 8)
            {
                long val = Marshal.ReadInt64(ptr, index);
                res = new IntPtr(val);
            }
            else
            {
                int val = Marshal.ReadInt32(ptr, index);
                res = new IntPtr(val);
            }
            return res;
        }

        /// <summary>
        /// Bytes are taken in the machine's byte order through BitConverter, so buf needs 4 or 8
        /// bytes available from index.
        /// </summary>
        public static IntPtr ReadIntPtr(byte[] buf, int index)
        {
            IntPtr res;
            if (IntPtr.Size == 8)
            {
                long val = BitConverter.ToInt64(buf, index);
                res = new IntPtr(val);
            }
            else
            {
                int val = BitConverter.ToInt32(buf, index);
                res = new IntPtr(val);
            }
            return res;
        }

        public static void WriteIntPtr(IntPtr ptr, int index, IntPtr value)
        {
            if (IntPtr.Size == 8)
            {
                Marshal.WriteInt64(ptr, index, value.ToInt64());
            }
            else
            {
                Marshal.WriteInt32(ptr, index, value.ToInt32());
            }
        }

        /// <summary>
        /// Writes 4 or 8 bytes at index in machine order; on 64-bit little-endian hardware a value
        /// of 1 fills eight bytes with 1 followed by seven zeros.
        /// </summary>
        public static void WriteIntPtr(byte[] buf, int index, IntPtr value)
        {
            byte[] bytes;
            if (IntPtr.Size == 8)
            {
                long val = value.ToInt64();
                bytes = BitConverter.GetBytes(val);
            }
            else
            {
                int val = value.ToInt32();
                bytes = BitConverter.GetBytes(val);
            }
            bytes.CopyTo(buf, index);
        }
    }
}
