using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using BraroLin.Common.WebP;
using Xunit;

namespace BraroLin.Common.Tests
{
    public class WebPEncoderTests
    {
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb)]
        [InlineData(PixelFormat.Format32bppArgb)]
        public void EncodesBitmapToWebP(PixelFormat format)
        {
            using (var bitmap = new Bitmap(16, 8, format))
            {
                bitmap.SetPixel(3, 4, Color.Red);
                var data = WebPEncoder.Encode(bitmap, 80);

                // WebP is a RIFF container: "RIFF" at offset 0, a 4-byte size at 4, "WEBP" at 8.
                // Both pixel formats must encode.
                Assert.Equal("RIFF", Encoding.ASCII.GetString(data, 0, 4));
                Assert.Equal("WEBP", Encoding.ASCII.GetString(data, 8, 4));
            }
        }
    }
}
