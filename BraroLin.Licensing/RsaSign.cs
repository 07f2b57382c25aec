/*
 * Verifies signatures with an RSA public key chosen by key size. The constructor loads the Base64
 * exponent and modulus once into rsaKey. Each verification or key-length query then imports that
 * key into a fresh RSACryptoServiceProvider.
 */
using Convert = System.Convert;
using System.Security.Cryptography;
using System;

namespace BraroLin.Licensing
{
    /// <summary>Обёртка алгоритма подписи RSA и верификатора</summary>
    internal class RsaSign : SignAlgorithm
    {
        /// <summary>
        /// Holds only the public part of the key, the exponent and the modulus; it is assigned only
        /// in the constructor.
        /// </summary>
        private RSAParameters rsaKey;

        protected override ushort GetKeyLength()
        {
            // Reports KeySize in bits as measured from the imported modulus; Convert.ToUInt16
            // throws OverflowException for a size above 65535.
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
            rsaProvider.ImportParameters(rsaKey);
            return Convert.ToUInt16(rsaProvider.KeySize);
        }

        /// <summary>Конструктор объекта подписи</summary>
        public RsaSign(ushort keySize)
            : base(EncryptionAlgorithmType.RSA)
        {
            string encKeyBase64 = KeyHelper.GetKey(encryptionAlgorithm, keySize, "Exp");
            string modKeyBase64 = KeyHelper.GetKey(encryptionAlgorithm, keySize, "Mod");

            // Both the exponent entry and the modulus entry must exist for the requested size,
            // otherwise construction fails with ArgumentException.
            if (encKeyBase64 != null && modKeyBase64 != null)
            {
                rsaKey = new RSAParameters();

                rsaKey.Exponent = Convert.FromBase64String(encKeyBase64);
                rsaKey.Modulus = Convert.FromBase64String(modKeyBase64);
            }
            else
                throw new ArgumentException("Не найден ключ с указанным размером.");
        }

        protected override bool VerifyInternal(byte[] originalData, byte[] sign, HashAlgorithmType signHashType)
        {
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
            rsaProvider.ImportParameters(rsaKey);

            // VerifyData hashes originalData with the algorithm that Misc.GetHashAlgorithm maps
            // from signHashType and checks sign against that hash with PKCS#1 v1.5 padding; a
            // mismatch returns false.
            return rsaProvider.VerifyData(originalData, Misc.GetHashAlgorithm(signHashType), sign);
        }
    }
}
