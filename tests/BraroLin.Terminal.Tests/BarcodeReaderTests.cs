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
            // Проверка подписи сборки: у нашей неподписанной сборки токен пуст, сравнение с токеном изготовителя отказывает.
            Assert.Throws<IndexOutOfRangeException>(() => BarcodeReader.InitializeReader());
            Assert.ThrowsAny<Exception>(() => BarcodeReader.CurrentReader);
        }
    }
}
