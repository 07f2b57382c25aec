using System;
using BraroLin.Barcode;
using Xunit;

namespace BraroLin.Terminal.Tests
{
    public class BarcodeReaderTests
    {
        [Fact]
        public void InitializeReader_OnOurUnsignedBuild_FindsNoReader()
        {
            Assert.ThrowsAny<Exception>(() => BarcodeReader.InitializeReader());
            Assert.ThrowsAny<Exception>(() => BarcodeReader.CurrentReader);
        }
    }
}
