using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BraroLin.Licensing;
using Xunit;

namespace BraroLin.Licensing.Tests
{
    public class LicenseVerifierTests
    {
        // Лицензия: RSA (1), SHA1 (2), длина ключа 1024, длина хэша 20, SHA1 серийного номера, подпись 128 байт.
        private static byte[] MakeLicense(string serialNumber)
        {
            byte[] hash;
            using (SHA1 sha1 = SHA1.Create())
                hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(serialNumber));
            // Layout: byte 0 algorithm, byte 1 hash type, bytes 2–3 key length, bytes 4–5 hash
            // length, then the 20-byte hash and 128 signature bytes: 6 + 20 + 128 = 154.
            // BitConverter uses the machine byte order.
            byte[] license = new byte[6 + hash.Length + 128];
            license[0] = 1;
            license[1] = 2;
            BitConverter.GetBytes((ushort)1024).CopyTo(license, 2);
            BitConverter.GetBytes((ushort)hash.Length).CopyTo(license, 4);
            hash.CopyTo(license, 6);
            // The signature bytes are just their own offsets, so no key verifies them.
            for (int i = 6 + hash.Length; i < license.Length; i++)
                license[i] = (byte)i;
            return license;
        }

        [Fact]
        public void CheckLicence_WithoutMakersKey_RefusesLicenceOfThisDevice()
        {
            Assert.False(LicenseVerifier.CheckLicence(MakeLicense("SN0001"), "SN0001"));
        }

        [Fact]
        public void CheckLicence_TruncatedOrMissing_RefusedWithoutError()
        {
            // Four bytes end inside the header, before the hash length. This case and null must
            // both give false, not an exception.
            Assert.False(LicenseVerifier.CheckLicence(new byte[] { 1, 2, 0, 4 }, "SN0001"));
            Assert.False(LicenseVerifier.CheckLicence(null, "SN0001"));
        }

        [Fact]
        public void IsValidLicense_FindsFileBySerialNumberAndRefusesIt()
        {
            // The license file is <serial>.lic beside the licensing assembly, and its path is
            // returned even when the file is missing, as SN0004 shows.
            string folder = Path.GetDirectoryName(typeof(LicenseVerifier).Assembly.Location);
            string expected = Path.Combine(folder, "SN0003.lic");
            File.WriteAllBytes(expected, MakeLicense("SN0003"));
            try
            {
                string fileName;
                Assert.False(LicenseVerifier.IsValidLicense("SN0003", out fileName));
                Assert.Equal(expected, fileName);
                Assert.False(LicenseVerifier.IsValidLicense("SN0004", out fileName));
                Assert.Equal(Path.Combine(folder, "SN0004.lic"), fileName);
            }
            finally
            {
                File.Delete(expected);
            }
        }
    }
}
