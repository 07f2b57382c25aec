using System;
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware.CipherLab
{
    /// <summary>
    /// Тип шифрования конфигурации радиомодуля Summit (CF10G) терминалов CipherLab.
    /// </summary>
    internal enum WEPTYPE : int
    {
        /// <summary>
        /// The numeric values are passed to the native module as they are, so they must not be
        /// renumbered.
        /// </summary>
        WEP_OFF = 0,
        WEP_ON = 1,
        WEP_AUTO = 2,
        WPA_PSK = 3,
        WPA_TKIP = 4,
        WPA2_PSK = 5,
        WPA2_AES = 6,
    }

    /// <summary>
    /// Зашифрованное поле конфигурации.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CRYPT
    {
        /// <summary>
        /// The layout is 120 bytes of data followed by two ints. The order and size must match the
        /// native structure.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
        public byte[] buffer;
        public int size;
        public int offset;
    }

    /// <summary>
    /// Конфигурация (профиль) подключения радиомодуля.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDCConfig
    {
        /// <summary>
        /// Field order and array sizes define the native layout that AddConfig and GetAllConfigs
        /// read and write. Reordering or resizing a field shifts every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.CONFIG_NAME_SZ)]
        public byte[] configName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.SSID_SZ)]
        public byte[] SSID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.CLIENT_NAME_SZ)]
        public byte[] clientName;
        public int txPower;
        public int authType;
        public int eapType;
        public int powerSave;
        public WEPTYPE wepType;
        public int bitRate;
        public int radioMode;
        public CRYPT userName;
        public CRYPT userPwd;
        public CRYPT PSK;
        public CRYPT WEPKeys;
    }

    /// <summary>
    /// Общие настройки радиомодуля.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDCGlobalConfig
    {
        /// <summary>
        /// All fields are 4-byte ints in native order. Only certPath has a fixed-size array.
        /// </summary>
        public int fragThreshold;
        public int RTSThreshold;
        public int RxDiversity;
        public int TxDiversity;
        public int roamTrigger;
        public int roamDelta;
        public int roamPeriod;
        public int preambleType;
        public int g_shortslot;
        public int BTcoexist;
        public int pingPayload;
        public int pingTimeout;
        public int pingDelay;
        public int radioState;
        public int displayPasswords;
        public int adminOverride;
        public int txMax;
        public int authTimeout;
        public int trayIcon;
        public int aggScanTimer;
        public int fipsMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.MAX_CERT_PATH)]
        public byte[] certPath;
    }

    /// <summary>
    /// Текущее состояние радиомодуля.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CF10G_STATUS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.CONFIG_NAME_SZ)]
        public byte[] configName;
        /// <summary>
        /// MAC addresses are 6 raw bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] client_MAC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] AP_MAC;
        /// <summary>
        /// IPv4 addresses are packed into an int.
        /// </summary>
        public int client_IP;
        public int AP_IP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.CLIENT_NAME_SZ)]
        public byte[] clientName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.CLIENT_NAME_SZ)]
        public byte[] APName;
        public int cardState;
        public int channel;
        public int rssi;
        public int bitRate;
        public int txPower;
    }

    /// <summary>
    /// Найденная при поиске сеть (точка доступа).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BSSIDINFO
    {
        /// <summary>
        /// The 6-byte BSSID comes before the fixed-size SSID. Unused entries come back zeroed,
        /// which the caller uses to skip them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] bssid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SystemAPI9300.SSID_SZ)]
        public byte[] ssid;
        public int channel;
        public int rssi;
        public int securityMask;
    }
}
