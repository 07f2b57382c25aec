/*
 * Mirrors the native BLOB structure, a sequential size-and-pointer pair, and gives the byte
 * offsets of its two fields.
 */
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware.Bluetooth
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct BLOB
    {
        public int cbSize;
        public System.IntPtr pBlobData;

        internal BLOB(int size, System.IntPtr data)
        {
            cbSize = size;
            pBlobData = data;
        }
    }

    static class BlobOffsets
    {
        public static readonly int Offset_cbSize_0 = 0;
        /// <summary>
        /// The pointer follows the int size field, so its offset is IntPtr.Size.
        /// </summary>
        public static readonly int Offset_pBlobData_4 = System.IntPtr.Size;
      }
}
