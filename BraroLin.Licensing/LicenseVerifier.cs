using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace BraroLin.Licensing {
    /// <summary>
    /// Проверяет лицензию терминала: хэш серийного номера (FCValue) и подпись производителя.
    /// </summary>
    /// <remarks>
    /// Лицензия: алгоритм подписи (байт), алгоритм хэширования (байт), длина ключа (ushort),
    /// длина хэша FCValue (ushort), хэш FCValue, подпись всех предшествующих байт (см. LicenseStructure).
    /// </remarks>
    public static class LicenseVerifier {
        /// <summary>Расширение файла лицензии.</summary>
        private const string LicenseFileExtension = ".lic";

        /// <summary>
        /// Ищет файл лицензии терминала с указанным серийным номером (рядом с библиотекой) и проверяет его.
        /// </summary>
        /// <param name="serialNumber">Серийный номер терминала.</param>
        /// <param name="fileName">Путь к файлу лицензии этого терминала.</param>
        /// <returns>true, если файл есть и лицензия действительна.</returns>
        public static bool IsValidLicense(string serialNumber, out string fileName) {
            if (string.IsNullOrEmpty(serialNumber))
                throw new ArgumentException("Не указан серийный номер терминала.", "serialNumber");
            // The folder is the one holding this assembly's module, not the current working
            // directory.
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // The serial number becomes the file name as is: serial ABC is looked up as ABC.lic in
            // that folder.
            fileName = Path.Combine(folder, serialNumber + LicenseFileExtension);
            if (!File.Exists(fileName)) {
                LocalLog.Debug("Файл лицензии {0} не найден.", fileName);
                return false;
            }
            byte[] license = File.ReadAllBytes(fileName);
            return CheckLicence(license, serialNumber);
        }

        /// <summary>
        /// Проверяет лицензию терминала.
        /// </summary>
        /// <param name="license">Содержимое файла лицензии.</param>
        /// <param name="deviceId">Серийный номер терминала.</param>
        /// <returns>true, если лицензия выдана этому терминалу и подписана ключом производителя.</returns>
        public static bool CheckLicence(byte[] license, string deviceId) {
            // Null input returns false here, while IsValidLicense throws on an empty serial
            // number.
            if (license == null || deviceId == null)
                return false;
            int dataOffset = LicenseStructure.terminalInfoHashOffset;
            // The header is 6 bytes: encryption type at 0, hash type at 1, key size at 2–3, hash
            // size at 4–5. Shorter input is rejected before the ushort reads could go past the
            // array.
            if (license.Length < dataOffset) {
                LocalLog.Warn("Лицензия терминала {0} повреждена: длина {1} байт.", deviceId, license.Length);
                return false;
            }
            EncryptionAlgorithmType encryption = (EncryptionAlgorithmType)license[LicenseStructure.encryptionAlgorithmOffset];
            HashAlgorithmType hashType = (HashAlgorithmType)license[LicenseStructure.hashAlgorithmOffset];
            // BitConverter reads in the machine's byte order.
            ushort keySize = BitConverter.ToUInt16(license, LicenseStructure.signKeySizeOffset);
            int hashSize = BitConverter.ToUInt16(license, LicenseStructure.terminalInfoHashSizeOffset);
            // Example: a 32-byte SHA256 hash gives a signOffset of 38, and the signature runs from
            // byte 38 to the end. The check below requires at least one signature byte.
            int signOffset = dataOffset + hashSize;
            // The hash type is validated here because GetHashAlgorithm throws on Unknown or
            // undefined values. The encryption type is checked later, in the switch.
            if (license.Length <= signOffset || !Enum.IsDefined(typeof(HashAlgorithmType), hashType) || hashType == HashAlgorithmType.Unknown) {
                LocalLog.Warn("Лицензия терминала {0} повреждена.", deviceId);
                return false;
            }

            // FCValue: хэш серийного номера терминала.
            byte[] terminalInfoHash;
            using (System.Security.Cryptography.HashAlgorithm hash = Misc.GetHashAlgorithm(hashType)) {
                // The stored hash is of the UTF-8 bytes of the serial number, so issued licenses
                // must be hashed the same way.
                terminalInfoHash = hash.ComputeHash(Encoding.UTF8.GetBytes(deviceId));
            }
            // This also rejects a header whose declared size differs from the algorithm's output,
            // for example 32 declared while MD5 yields 16.
            if (terminalInfoHash.Length != hashSize) {
                LocalLog.Warn("Лицензия выдана не терминалу {0}.", deviceId);
                return false;
            }
            for (int i = 0; i < hashSize; i++) {
                if (terminalInfoHash[i] != license[dataOffset + i]) {
                    LocalLog.Warn("Лицензия выдана не терминалу {0}.", deviceId);
                    return false;
                }
            }

            // The signed data is everything before the signature, header and hash included, so the
            // algorithm bytes and sizes are covered by it too.
            byte[] data = new byte[signOffset];
            Array.Copy(license, 0, data, 0, signOffset);
            byte[] sign = new byte[license.Length - signOffset];
            Array.Copy(license, signOffset, sign, 0, sign.Length);
            try {
                SignAlgorithm algorithm;
                // Only RSA is handled, so a defined DSA value is still rejected.
                switch (encryption) {
                    case EncryptionAlgorithmType.RSA:
                        algorithm = new RsaSign(keySize);
                        break;
                    default:
                        LocalLog.Warn("Алгоритм подписи {0} лицензии терминала {1} не поддерживается.", encryption, deviceId);
                        return false;
                }
                // Any exception from creating or running the algorithm is logged and turned into
                // false.
                bool valid = algorithm.Verify(data, sign, hashType);
                if (!valid)
                    LocalLog.Warn("Подпись лицензии терминала {0} неверна.", deviceId);
                return valid;
            }
            catch (Exception ex) {
                // Нет открытого ключа производителя указанной длины (Key.resx).
                LocalLog.Warn("Лицензию терминала {0} нельзя проверить: {1}", deviceId, ex.Message);
                return false;
            }
        }
    }
}
