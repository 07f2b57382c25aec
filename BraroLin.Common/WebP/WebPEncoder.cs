/*
 * Turns a GDI+ Bitmap into WebP bytes. Encode locks the pixels read-only: as 24-bit when the
 * source already is, and otherwise converted to 32-bit ARGB. It passes them, with the locked
 * stride, to the matching native encoder, then copies the native buffer into a managed array and
 * frees it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BraroLin.Common.WebP
{
    public static class WebPEncoder
    {
        public static byte[] Encode(Bitmap image, float quality)
        {
            BitmapData imageData;
            if (image.PixelFormat == PixelFormat.Format24bppRgb)
            {
                imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            }
            else
            {
                // convert image data to 32-bit no matter what the source is
                imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            }

            var ptr = IntPtr.Zero;
            int size;

            try
            {
                // This test must match the one used when locking: Format24bppRgb lies in memory as
                // B,G,R and Format32bppArgb as B,G,R,A.
                size = image.PixelFormat == PixelFormat.Format24bppRgb
                           ? LibWebPNative.WebPEncodeBGR(imageData.Scan0, image.Width, image.Height, imageData.Stride, quality, ref ptr)
                           : LibWebPNative.WebPEncodeBGRA(imageData.Scan0, image.Width, image.Height, imageData.Stride, quality, ref ptr);
            }
            finally
            {
                image.UnlockBits(imageData);
            }

            // A zero size or a null buffer means the native encode failed.
            if (size <= 0 || ptr == IntPtr.Zero)
                throw new Exception("WebPEncodeBGRA failed");

            var data = new byte[size];
            Marshal.Copy(ptr, data, 0, size);
            LibWebPNative.WebPFree(ptr);
            return data;
        }

    }
}
