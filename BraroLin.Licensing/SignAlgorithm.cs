/*
 * Base for signature checkers. It records which encryption algorithm a subclass uses and routes
 * the public Verify and KeyLength members to protected virtual hooks, which subclasses such as
 * RsaSign override.
 */
namespace BraroLin.Licensing
{
    /// <summary>Абстрактный объект подписи</summary>
    internal abstract class SignAlgorithm
    {
        /// <summary>Алгоритм шифрования подписи</summary>
        protected EncryptionAlgorithmType encryptionAlgorithm;

        /// <summary>Алгоритм шифрования подписи</summary>
        internal EncryptionAlgorithmType EncryptionAlgorithm { get { return encryptionAlgorithm; } }
        /// <summary>Длина ключа подписи</summary>
        internal ushort KeyLength { get { return GetKeyLength(); } }

        protected SignAlgorithm(EncryptionAlgorithmType encryptionAlgorithm)
        {
            this.encryptionAlgorithm = encryptionAlgorithm;
        }

        /// <summary>Возвращает длину ключа</summary>
        protected virtual ushort GetKeyLength()
        {
            // Default for subclasses without an override; KeyLength calls this on every read, so
            // overrides recompute the value each time rather than caching it.
            return (ushort)0;
        }

        /// <summary>Проверяет подпись данных</summary>
        public bool Verify(byte[] data, byte[] sign, HashAlgorithmType signHashType)
        {
            return VerifyInternal(data, sign, signHashType);
        }
        /// <summary>Проверяет подпись данных</summary>
        protected virtual bool VerifyInternal(byte[] originalData, byte[] sign, HashAlgorithmType signHashType)
        {
            // Without an override every signature is rejected.
            return false;
        }
    }
}
