using System.Linq;
using BraroLin.Barcode;
using Xunit;

namespace BraroLin.Terminal.Tests
{
    public class GS1Tests
    {
        private const char GS = '\u001d';

        [Fact]
        public void Parse_FixedAndVariableAIs_GivesHriAndGsForms()
        {
            // AI 01 (14 digits) and AI 17 (6 digits) are fixed length and need no separator;
            // variable AI 10 needs GS before 17; 21 is last and needs none.
            string barcode = "0104600000000017" + "10ABC123" + GS + "17250101" + "21XYZ";
            GS1 gs1 = GS1.Parse(barcode);

            Assert.Equal("(01)04600000000017(10)ABC123(17)250101(21)XYZ", gs1.ToString());
            // The GS form reproduces the input: a separator follows only a variable-length value
            // that has another element after it.
            Assert.Equal(barcode, gs1.ToString(GS1Mode.GS));
            Assert.Equal("ABC123", gs1["10"]);
            Assert.Equal("250101", gs1[AI.All["17"]]);
        }

        [Fact]
        public void Parse_AlternateSeparator_OnlyWhenAllowed()
        {
            // With the alternate separator allowed, '%' ends AI 10's value just as GS would.
            string barcode = "10LOT1%0104600000000017";

            Assert.Equal("(10)LOT1(01)04600000000017", GS1.Parse(barcode, true).ToString());
            // Без разрешения '%' — часть значения AI 10, и оно длиннее 20 символов.
            GS1 gs1;
            Assert.False(GS1.TryParse(barcode, out gs1));
        }

        [Fact]
        public void Parse_DecimalAI_KeepsDecimalPosition()
        {
            // The last digit of 310n and 392n gives the decimal places: 3103 with 001250 reads as
            // 1.250, and 3922 with 1999 reads as 19.99.
            GS1 gs1 = GS1.Parse("3103001250" + "3922" + "1999");

            GS1.Element[] elements = gs1.ToArray();
            Assert.Equal("3103", elements[0].AICode);
            Assert.Equal("001250", elements[0].Value);
            Assert.Equal(3, elements[0].DecimalPosition);
            Assert.Equal(2, elements[1].DecimalPosition);
            Assert.Equal("(3103)001250(3922)1999", gs1.ToString());
        }

        [Fact]
        public void Parse_Hri_GivesGsFormWithSeparatorAfterVariableAI()
        {
            GS1 gs1 = GS1.Parse("(21)SN42(01)04600000000017");

            // HRI input has no separators; the GS form adds one after variable AI 21 because 01
            // follows it.
            Assert.Equal("21SN42" + GS + "0104600000000017", gs1.ToString(GS1Mode.GS));
        }

        [Theory]
        [InlineData("01046000")]                        // AI 01 короче 14 цифр
        [InlineData("0104600000000017" + "3103")]       // AI 3103 без значения
        [InlineData("ABCDEF")]                          // нет ни одного AI
        [InlineData("(01)0460000000001")]               // HRI: AI 01 короче 14 цифр
        [InlineData("(10ABC")]                          // HRI: нет закрывающей скобки
        public void TryParse_MalformedString_Refused(string barcode)
        {
            GS1 gs1;
            Assert.False(GS1.TryParse(barcode, out gs1));
            // A failed TryParse leaves null, and Parse throws ArgumentException for the same
            // input.
            Assert.Null(gs1);
            Assert.Throws<System.ArgumentException>(() => GS1.Parse(barcode));
        }

        [Fact]
        public void Parse_FixedAIValueWithSeparator_Refused()
        {
            GS1 gs1;
            // A fixed-length value cannot be cut short by a separator: AI 01 still needs 14
            // digits.
            Assert.False(GS1.TryParse("01046000" + GS + "00000017", out gs1));
        }

        [Fact]
        public void RemovedElement_LeavesTheTextAlreadyShown()
        {
            GS1 gs1 = GS1.Parse("0104600000000017" + "10LOT" + GS + "21SN");
            Assert.Equal("(01)04600000000017(10)LOT(21)SN", gs1.ToString());

            // Setting null removes the element; both forms are rebuilt without it, and 21 is now
            // last, so no separator follows it.
            gs1["10"] = null;
            Assert.Equal("(01)04600000000017(21)SN", gs1.ToString());
            Assert.Equal("0104600000000017" + "21SN", gs1.ToString(GS1Mode.GS));

            gs1[AI.All["21"]] = null;
            Assert.Equal("(01)04600000000017", gs1.ToString());
        }

        [Fact]
        public void UnknownElement_IsFollowedBySeparatorInGsForm()
        {
            // XYZ is no known AI; it is kept as an unknown element, and the GS after it must be
            // written so that 10 is found again.
            string barcode = "0104600000000017" + "XYZ" + GS + "10LOT";

            Assert.Equal(barcode, GS1.Parse(barcode).ToString(GS1Mode.GS));
        }
    }
}
