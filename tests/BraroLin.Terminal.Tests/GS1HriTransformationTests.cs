using BraroLin.Barcode;
using Xunit;

namespace BraroLin.Terminal.Tests
{
    public class GS1HriTransformationTests
    {
        private readonly GS1HriTransformation _transformation = new GS1HriTransformation();

        [Fact]
        public void Ean128WithAimPrefix_BecomesHri()
        {
            // "]C1" is the AIM symbology identifier for GS1-128; it is dropped and the rest is
            // parsed as GS1 elements.
            BarcodeData data = _transformation.TransformBarcode(
                new BarcodeData("]C10104600000000017" + "10LOT7", Symbology.EAN128));

            Assert.Equal("(01)04600000000017(10)LOT7", data.Barcode);
            Assert.Equal(Symbology.EAN128, data.Symbology);
        }

        [Fact]
        public void DataMatrixWithGroupSeparator_BecomesHri()
        {
            // DataMatrix data is treated as GS1 only when it has a group separator (0x1D); without
            // one it is returned as is.
            BarcodeData data = _transformation.TransformBarcode(
                new BarcodeData("0104600000000017" + "21abc\u001d" + "93xyz", Symbology.DataMatrix));

            Assert.Equal("(01)04600000000017(21)abc(93)xyz", data.Barcode);
        }

        [Fact]
        public void DataMatrixWithoutGroupSeparatorOrEan13_Unchanged()
        {
            BarcodeData dm = new BarcodeData("0104600000000017", Symbology.DataMatrix);
            BarcodeData ean = new BarcodeData("0104600000000017", Symbology.EAN13);

            // Unchanged input comes back as the same object, not a copy.
            Assert.Same(dm, _transformation.TransformBarcode(dm));
            Assert.Same(ean, _transformation.TransformBarcode(ean));
        }

        [Fact]
        public void Ean128NotGs1_Unchanged()
        {
            // The GS1-128 prefix is present but ABC is no valid element, so the input is returned
            // instead of throwing.
            BarcodeData data = new BarcodeData("]C1ABC", Symbology.EAN128);

            Assert.Same(data, _transformation.TransformBarcode(data));
        }
    }
}
