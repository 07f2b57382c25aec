namespace BraroLin.Terminal.Hardware {
    /// <summary>
    /// Тип защиты беспроводной сети.
    /// </summary>
    public enum SecurityType {
        /// <summary>
        /// Unknown is -1 so it can never be confused with a real protection type.
        /// </summary>
        Unknown = -1,
        None = 0,
        WEP = 1,
        WPA_PSK = 2,
        WPA2_PSK = 3
    }

    /// <summary>
    /// Длина ключа WEP.
    /// </summary>
    public enum KeyLength {
        /// <summary>
        /// These values are marshaled as ints into the native WEP key calls, so they must not
        /// change.
        /// </summary>
        None = 0,
        Key40Bit = 1,
        Key128Bit = 2
    }

    /// <summary>
    /// Способ аутентификации в беспроводной сети.
    /// </summary>
    public enum Authentication {
        Open = 0,
        Shared = 1,
        Network = 2
    }

    /// <summary>
    /// Профиль (конфигурация) подключения к беспроводной сети.
    /// </summary>
    public interface IWLANProfile {
        string SSID { get; set; }
        string[] WEPKey { get; }
        int WEPTxKey { get; }
        string PSK { get; set; }
        SecurityType SecurityType { get; set; }
        KeyLength KeyLength { get; }
        Authentication Authentication { get; set; }
        void SetWepKeys(string[] keys, KeyLength keyLength, int txKey);
    }

    /// <summary>
    /// Управление WiFi терминала.
    /// </summary>
    public interface IWLANManager {
        /// <summary>
        /// Включено ли питание WiFi.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Профили подключения.
        /// </summary>
        IWLANProfile[] Profiles { get; }

        /// <summary>
        /// Активный профиль.
        /// </summary>
        IWLANProfile ActiveProfile { get; }

        /// <summary>
        /// Добавляет профиль для сети с указанным SSID.
        /// </summary>
        IWLANProfile AddProfile(string ssid);

        /// <summary>
        /// Implementations may require a profile from the same manager; the CipherLab one casts and
        /// throws otherwise.
        /// </summary>
        void DeleteProfile(IWLANProfile profile);

        void ActivateProfile(IWLANProfile profile);

        /// <summary>
        /// Ищет доступные сети.
        /// </summary>
        WLANAvailableNet[] GetAvailableNetworks();
    }
}
