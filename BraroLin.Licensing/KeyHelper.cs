/*
 * Reads key text from the Key resource table, using a resource name built from a fixed prefix, the
 * algorithm name, the key size and a caller-supplied suffix.
 */
using System.Resources;
using System.Security.Cryptography;

namespace BraroLin.Licensing
{
    static class KeyHelper
    {
        private static readonly string keyDefinitionBase = "KeyDefinition";
        private static readonly string rsaAlgorithmName = "RSA";
        private static readonly string dsaAlgorithmName = "DSA";

        /// <summary>
        /// The name is joined without separators: RSA with size 1024 and KeyParam "Public" gives
        /// "KeyDefinitionRSA1024Public". Unknown and any value other than RSA or DSA throw
        /// ArgumentException.
        /// </summary>
        private static string GetKeyName(EncryptionAlgorithmType encodingAlgorithm,  ushort size, string KeyParam)
        {
            string name = keyDefinitionBase;
            switch (encodingAlgorithm)
            {
                case EncryptionAlgorithmType.Unknown:
                    throw new System.ArgumentException("Неверное значение типа алгоритма");
                case EncryptionAlgorithmType.RSA:
                    name += rsaAlgorithmName;
                    break;
                case EncryptionAlgorithmType.DSA:
                    name += dsaAlgorithmName;
                    break;
                default: throw new System.ArgumentException("Неверное значение типа алгоритма");
            }
            
            name += size.ToString();

            name += KeyParam;
            return name;
        }

        internal static string GetKey(EncryptionAlgorithmType encodingAlgorithm, ushort size, string KeyParam)
        {
            // ResourceManager.GetString returns null when no resource has the built name, so
            // callers get null rather than an exception for an unlisted size or suffix.
            return Key.ResourceManager.GetString(GetKeyName(encodingAlgorithm, size, KeyParam));
        }

    }
}
