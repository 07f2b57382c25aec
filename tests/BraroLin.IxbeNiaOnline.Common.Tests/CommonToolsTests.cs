using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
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
            var hash = PasswordTools.GetPasswordHash("секрет", out var alg, out var salt);

            Assert.Equal(hash, PasswordTools.GetPasswordHash("секрет", alg, salt));
            Assert.NotEqual(hash, PasswordTools.GetPasswordHash("секрет1", alg, salt));
            Assert.NotEqual(hash, PasswordTools.GetPasswordHash("секрет", alg, PasswordTools.CreateSalt()));
        }

        [Fact]
        public void NewPasswordHashIsStretchedAndStoredSha256HashStillVerifies()
        {
            var hash = PasswordTools.GetPasswordHash("секрет", out var alg, out var salt);
            var saltBytes = Convert.FromBase64String(salt);
            var passwordBytes = Encoding.UTF8.GetBytes("секрет");

            using (var pbkdf2 = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 10000, HashAlgorithmName.SHA256))
                Assert.Equal(Convert.ToBase64String(pbkdf2.GetBytes(32)), hash);
            // хэш, сохранённый прежде: SHA256(соль + пароль + соль)
            var stored = SHA256.Create().ComputeHash(saltBytes.Concat(passwordBytes).Concat(saltBytes).ToArray());
            Assert.Equal(Convert.ToBase64String(stored), PasswordTools.GetPasswordHash("секрет", "SHA256", salt));
        }

        [Fact]
        public void EnumDescriptionsAndAlcoholFlagComeFromAttributes()
        {
            Assert.Equal("Приёмка алкоголя", DocumentType.AlcoholAcceptance.Description());
            Assert.Equal(DocumentType.Inventory, EnumTools.GetEnumByDescription<DocumentType>("Инвентаризация"));
            Assert.True(DocumentType.AlcoholInventory.IsAlcohol());
            Assert.False(DocumentType.Inventory.IsAlcohol());
        }
    }
}
