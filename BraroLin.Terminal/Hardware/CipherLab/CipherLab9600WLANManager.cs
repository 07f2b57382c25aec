using System;
using System.Collections.Generic;
using System.Text;
using BraroLin.Barcode;

namespace BraroLin.Terminal.Hardware.CipherLab
{
    /// <summary>
    /// Управление WiFi терминала CipherLab 9600 (радиомодуль Summit, 9600CE_SYS.dll).
    /// </summary>
    class CipherLab9600WLANManager : IWLANManager
    {
        private const int SDCERR_SUCCESS = 0;
        private const int MaxNetworks = 50;

        /// <summary>
        /// The only instance; the constructor is private, so every caller goes through Instance.
        /// </summary>
        private static readonly CipherLab9600WLANManager _instance = new CipherLab9600WLANManager();

        private CipherLab9600WLANManager()
        {
        }

        internal static CipherLab9600WLANManager Instance
        {
            get { return _instance; }
        }

        public bool Enabled
        {
            get
            {
                bool on = false;
                // Power state is read from the device on every get and never cached; a nonzero
                // status throws through CheckError.
                CheckError("GetWiFiPower", SystemAPI9600.GetWiFiPower(ref on));
                return on;
            }
            set
            {
                CheckError("SetWiFiPower", SystemAPI9600.SetWiFiPower(value));
            }
        }

        public IWLANProfile[] Profiles
        {
            get
            {
                int num = 0;
                // The count is read first so the buffer can be sized to it; with a count of 0 the
                // result is an empty array.
                CheckError("GetNumConfigs", SystemAPI9600.GetNumConfigs(ref num));
                SDCConfig[] configs = new SDCConfig[num];
                CheckError("GetAllConfigs", SystemAPI9600.GetAllConfigs(configs, ref num));
                List<IWLANProfile> res = new List<IWLANProfile>();
                // GetAllConfigs gets num by reference, so the loop is bounded by both num and the
                // buffer length and never indexes past the array.
                for (int i = 0; i < num && i < configs.Length; i++)
                {
                    res.Add(new CipherLab9600WLANConfig(Util.GetStringFromBytes(configs[i].configName)));
                }
                return res.ToArray();
            }
        }

        public IWLANProfile ActiveProfile
        {
            get
            {
                int num = 0;
                byte[] name = new byte[SystemAPI9600.CONFIG_NAME_SZ];
                // Only the name buffer is used; num is discarded. The buffer holds CONFIG_NAME_SZ
                // bytes, 32 characters plus a zero.
                CheckError("GetCurrentConfig", SystemAPI9600.GetCurrentConfig(ref num, name));
                return new CipherLab9600WLANConfig(Util.GetStringFromBytes(name));
            }
        }

        public IWLANProfile AddProfile(string ssid)
        {
            SDCConfig cfg = new SDCConfig();
            // The SSID is also used as the profile name. Each copy is cut to its buffer minus one
            // byte, so a 40-byte ANSI SSID is stored as 32 bytes plus a zero.
            cfg.configName = GetAnsi(ssid, SystemAPI9600.CONFIG_NAME_SZ);
            cfg.SSID = GetAnsi(ssid, SystemAPI9600.SSID_SZ);
            cfg.clientName = new byte[SystemAPI9600.CLIENT_NAME_SZ];
            CheckError("AddConfig", SystemAPI9600.AddConfig(ref cfg));
            return new CipherLab9600WLANConfig(ssid);
        }

        public void DeleteProfile(IWLANProfile profile)
        {
            // The cast requires a profile created by this manager; any other IWLANProfile
            // implementation throws InvalidCastException.
            CheckError("DeleteConfig", SystemAPI9600.DeleteConfig(GetAnsi(((CipherLab9600WLANConfig)profile).ProfileName)));
        }

        public void ActivateProfile(IWLANProfile profile)
        {
            CheckError("ActivateConfig", SystemAPI9600.ActivateConfig(GetAnsi(((CipherLab9600WLANConfig)profile).ProfileName)));
        }

        public WLANAvailableNet[] GetAvailableNetworks()
        {
            // The scan must run before the list is read. At most MaxNetworks (50) entries are
            // requested.
            CheckError("ScanWiFiBSSID", SystemAPI9600.ScanWiFiBSSID());
            BSSIDINFO[] list = new BSSIDINFO[MaxNetworks];
            CheckError("GetWiFiBSSIDListNet", SystemAPI9600.GetWiFiBSSIDListNet(list, list.Length));
            List<WLANAvailableNet> res = new List<WLANAvailableNet>();
            foreach (BSSIDINFO info in list)
            {
                // Entries whose SSID is empty or starts with a zero byte are skipped, which also
                // drops slots left unfilled by the call.
                if (info.ssid == null || info.ssid.Length == 0 || info.ssid[0] == 0)
                    continue;
                WLANAvailableNet net = new WLANAvailableNet();
                net.SSID = Util.GetStringFromBytes(info.ssid);
                // Any nonzero security bit counts as secured; the kind of security is not kept.
                net.Secured = info.securityMask != 0;
                net.SignalStrength = info.rssi;
                res.Add(net);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Строка в кодировке ANSI с завершающим нулём.
        /// </summary>
        internal static byte[] GetAnsi(string value)
        {
            // The size is the ANSI byte count plus one, so "abc" becomes 4 bytes with a zero last
            // byte.
            return GetAnsi(value, Encoding.Default.GetByteCount(value) + 1);
        }

        /// <summary>
        /// Строка в кодировке ANSI в буфере указанного размера (с завершающим нулём).
        /// </summary>
        internal static byte[] GetAnsi(string value, int size)
        {
            byte[] res = new byte[size];
            byte[] bytes = Encoding.Default.GetBytes(value ?? string.Empty);
            // The new array is all zeros, and at most size - 1 bytes are copied, so the last byte
            // is always zero. A null value gives all zeros. A size of 0 makes the count -1, and
            // Array.Copy throws.
            Array.Copy(bytes, res, Math.Min(bytes.Length, size - 1));
            return res;
        }

        internal static void CheckError(string functionName, int returnCode)
        {
            // Any status other than 0 is treated as failure. The message carries the function name
            // and the raw code.
            if (returnCode != SDCERR_SUCCESS)
            {
                throw new Exception(string.Format("Ошибка управления WiFi: функция {0} вернула код ошибки {1}.", functionName, returnCode));
            }
        }
    }
}
