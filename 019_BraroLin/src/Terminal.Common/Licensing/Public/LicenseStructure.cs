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
    }
}
