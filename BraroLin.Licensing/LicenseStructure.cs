namespace BraroLin.Licensing {
    /// <summary>
    /// Содержит смещения полей лицензии.
    /// </summary>
    /// <remarks>Смещения могут различаться в разных версиях лицензий.</remarks>
    internal static class LicenseStructure {
        /// <summary>Смещение кодирования длины открытого ключа внутри лицензии.</summary>
        internal static readonly int signKeySizeOffset = 2;
        /// <summary>Смещение кодирования длины хэша FCValue внутри лицензии.</summary>
        internal static readonly int terminalInfoHashSizeOffset = 4;
        /// <summary>Смещение алгоритма шифрования подписи (EncryptionAlgorithmType, байт).</summary>
        internal static readonly int encryptionAlgorithmOffset = 0;
        /// <summary>Смещение алгоритма хэширования (HashAlgorithmType, байт).</summary>
        internal static readonly int hashAlgorithmOffset = 1;
        /// <summary>Смещение хэша FCValue (за ним — подпись всего, что до неё).</summary>
        internal static readonly int terminalInfoHashOffset = 6;
    }
}
