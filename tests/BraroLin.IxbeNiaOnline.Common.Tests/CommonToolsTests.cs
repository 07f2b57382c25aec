using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.Tools;
using Xunit;

namespace BraroLin.IxbeNiaOnline.Common.Tests
{
    public class CommonToolsTests
    {
        [Fact]
        public void PasswordHashIsReproducibleOnlyWithSameSaltAndPassword()
        {
            // The out overload makes a new salt and reports the algorithm. The second overload
            // must give the same hash from those stored values, and a different hash for another
            // password or salt.
            var hash = PasswordTools.GetPasswordHash("секрет", out var alg, out var salt);

            Assert.Equal(hash, PasswordTools.GetPasswordHash("секрет", alg, salt));
            Assert.NotEqual(hash, PasswordTools.GetPasswordHash("секрет1", alg, salt));
            Assert.NotEqual(hash, PasswordTools.GetPasswordHash("секрет", alg, PasswordTools.CreateSalt()));
        }

        [Fact]
        public void EnumDescriptionsAndAlcoholFlagComeFromAttributes()
        {
            // Descriptions and the alcohol flag come from attributes on the DocumentType members,
            // so changing an attribute's text breaks GetEnumByDescription.
            Assert.Equal("Приёмка алкоголя", DocumentType.AlcoholAcceptance.Description());
            Assert.Equal(DocumentType.Inventory, EnumTools.GetEnumByDescription<DocumentType>("Инвентаризация"));
            Assert.True(DocumentType.AlcoholInventory.IsAlcohol());
            Assert.False(DocumentType.Inventory.IsAlcohol());
        }
    }
}
