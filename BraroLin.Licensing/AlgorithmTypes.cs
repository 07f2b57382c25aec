using System.Security.Cryptography;

namespace BraroLin.Licensing
{
    /// <summary>Алгоритм шифрования подписи лицензии</summary>
    internal enum EncryptionAlgorithmType : byte
    {
        /// <summary>
        /// These numbers are the byte at offset 0 of a license file, so renumbering would misread
        /// existing licenses. Only RSA is accepted by the verifier.
        /// </summary>
        Unknown = 0,
        RSA = 1,
        DSA = 2
    }

    /// <summary>Алгоритм хэширования подписываемых данных</summary>
    internal enum HashAlgorithmType : byte
    {
        /// <summary>
        /// This is the byte at offset 1 of a license. Its numbers must stay fixed for the same
        /// reason.
        /// </summary>
        Unknown = 0,
        MD5 = 1,
        SHA1 = 2,
        SHA256 = 3
    }

    internal static class Misc
    {
        /// <summary>Возвращает объект алгоритма хэширования</summary>
        internal static HashAlgorithm GetHashAlgorithm(HashAlgorithmType hashType)
        {
            // Unknown and any undefined byte throw ArgumentException, so callers validate the
            // value first. The caller owns and disposes the returned object.
            switch (hashType)
            {
                case HashAlgorithmType.MD5:
                    return new MD5CryptoServiceProvider();
                case HashAlgorithmType.SHA1:
                    return new SHA1CryptoServiceProvider();
                case HashAlgorithmType.SHA256:
                    return new SHA256Managed();
                default:
                    throw new System.ArgumentException("Неверное значение типа алгоритма хэширования");
            }
        }
    }
}
