/*
 * Declares the native entry points of 9300CE_SYS.dll that the program calls for radio and WiFi
 * power, stored network configurations, WEP keys, pre-shared keys and BSSID scans. Every call
 * returns an Int32 status from the native side. Results come back through ref parameters and
 * through arrays the caller allocates. An array marshalled as LPArray passes only a pointer to its
 * first element, so the callee cannot resize it and it must be sized before the call.
 */
using System;
using System.Runtime.InteropServices;


namespace BraroLin.Terminal.Hardware.CipherLab
{
    /// <summary>
    /// Has no instance state; it only groups constants and static extern methods.
    /// </summary>
    class SystemAPI9300
    {
        /// <summary>
        /// Buffer lengths in bytes for the named text fields. A Byte[] passed as a name to the
        /// calls below is raw bytes, so its length and text encoding are up to the caller.
        /// </summary>
        internal const int CONFIG_NAME_SZ = 33;
        internal const int SSID_SZ = 33;
        internal const int CLIENT_NAME_SZ = 17;
        internal const int MAX_CERT_PATH = 65;

        #region DllImports

        [DllImport("9300CE_SYS.dll", EntryPoint = "RadioDisable")]
        internal extern static Int32 RadioDisable();
        [DllImport("9300CE_SYS.dll", EntryPoint = "RadioEnable")]
        internal extern static Int32 RadioEnable();
        [DllImport("9300CE_SYS.dll", EntryPoint = "SetWiFiPower")]
        internal extern static Int32 SetWiFiPower(Boolean onOff);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetWiFiPower")]
        internal extern static Int32 GetWiFiPower([In, Out] ref Boolean onOff);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetGlobalSettings")]
        internal extern static Int32 GetGlobalSettings([In, Out] ref SDCGlobalConfig gcfg);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetCurrentStatus")]
        internal extern static Int32 GetCurrentStatus([In, Out] ref CF10G_STATUS status);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetCurrentConfig")]
        internal extern static Int32 GetCurrentConfig([In, Out] ref Int32 num, [In, Out, MarshalAs(UnmanagedType.LPArray)] Byte[] name);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetConfig")]
        internal extern static Int32 GetConfig([In, MarshalAs(UnmanagedType.LPArray)] Byte[] Name, [In, Out] ref SDCConfig cfg);
        [DllImport("9300CE_SYS.dll", EntryPoint = "ModifyConfig")]
        internal extern static Int32 ModifyConfig([In, MarshalAs(UnmanagedType.LPArray)] Byte[] Name, [In] ref SDCConfig cfg);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetNumConfigs")]
        internal extern static Int32 GetNumConfigs([In, Out] ref Int32 num);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetAllConfigs")]
        internal extern static Int32 GetAllConfigs([In, Out, MarshalAs(UnmanagedType.LPArray)] SDCConfig[] cfg, [In, Out] ref Int32 pNum);
        [DllImport("9300CE_SYS.dll", EntryPoint = "ActivateConfig")]
        internal extern static Int32 ActivateConfig([In, MarshalAs(UnmanagedType.LPArray)] Byte[] pName);
        [DllImport("9300CE_SYS.dll", EntryPoint = "AddConfig")]
        internal extern static Int32 AddConfig([In] ref SDCConfig cfg);
        [DllImport("9300CE_SYS.dll", EntryPoint = "DeleteConfig")]
        internal extern static Int32 DeleteConfig([In, MarshalAs(UnmanagedType.LPArray)] Byte[] pName);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetMultipleWEPKeys")]
        internal extern static int GetMultipleWEPKeys([In] ref SDCConfig cfg,
           [In, Out] ref int txKey, [In, Out, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] ref KeyLength key1Length, [In, Out] Byte[] key1,
            [In, Out, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] ref KeyLength key2Length, [In, Out] Byte[] key2,
            [In, Out, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] ref KeyLength key3Length, [In, Out] Byte[] key3,
            [In, Out, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] ref KeyLength key4Length, [In, Out] Byte[] key4);
        [DllImport("9300CE_SYS.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SetMultipleWEPKeys")]
        internal extern static int SetMultipleWEPKeys([In, Out] ref SDCConfig cfg, int txKey,
           [In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] KeyLength key1Length, [In, Out] Byte[] key1,
            [In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] KeyLength key2Length, [In, Out] Byte[] key2,
            [In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] KeyLength key3Length, [In, Out] Byte[] key3,
            [In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] KeyLength key4Length, [In, Out] Byte[] key4);
        [DllImport("9300CE_SYS.dll", EntryPoint = "GetPSK")]
        internal extern static int GetPSK([In] ref SDCConfig cfg, [In, Out] Byte[] psk);
        [DllImport("9300CE_SYS.dll", EntryPoint = "SetPSK")]
        internal extern static int SetPSK([In, Out] ref SDCConfig cfg, [In] Byte[] psk);
        [DllImport("9300CE_SYS.dll", EntryPoint = "ScanWiFiBSSID")]
        internal extern static int ScanWiFiBSSID();
        [DllImport("9300CE_SYS.dll", CharSet = CharSet.Auto, EntryPoint = "GetWiFiBSSIDListNet")]
        internal extern static int GetWiFiBSSIDListNet([In, Out, MarshalAs(UnmanagedType.LPArray)]BSSIDINFO[] bssid, Int32 num);

        #endregion DllImports
    }
}
