/*
 * Exposes one named WLAN profile of the CipherLab 9600 as an IWLANProfile by reading and writing
 * the native SDCConfig record through SystemAPI9600. Nothing is cached. Each getter fetches the
 * record by _configName, and each setter fetches it, changes fields and writes it back with
 * ModifyConfig, so every access is a native round trip. Every native return code is passed to
 * CipherLab9600WLANManager.CheckError. WEP keys travel as 32-byte buffers and are shown to callers
 * as hex strings.
 */
using System;
using BraroLin.Barcode;

namespace BraroLin.Terminal.Hardware.CipherLab
{
    class CipherLab9600WLANConfig : IWLANProfile
    {
        /// <summary>
        /// Size of each WEP key buffer passed to the native calls, and the minimum length of arrays
        /// built by GetWepKeyBytes.
        /// </summary>
        private const int Key128BitLength = 32;

        /// <summary>
        /// Only the profile name is stored here; no native call is made until a property is used.
        /// </summary>
        internal CipherLab9600WLANConfig(string configName)
        {
            _configName = configName;
        }

        public string SSID
        {
            get
            {
                return Util.GetStringFromBytes(GetConfig().SSID);
            }
            // The profile is renamed to the new SSID as well. SaveConfig still uses the old
            // _configName to find the record, and only afterwards is _configName switched to the
            // stored name, so later calls find the renamed profile. Swapping these steps would
            // look up a profile name that does not exist yet.
            set
            {
                SDCConfig cfg = GetConfig();
                cfg.SSID = CipherLab9600WLANManager.GetAnsi(value, 33);
                cfg.configName = CipherLab9600WLANManager.GetAnsi(value, 33);
                SaveConfig(cfg);
                _configName = Util.GetStringFromBytes(cfg.configName);
            }
        }

        internal string ProfileName
        {
            get { return Util.GetStringFromBytes(GetConfig().configName); }
        }

        public string[] WEPKey
        {
            get
            {
                int defaultKey = 0;
                KeyLength keyLength = KeyLength.None;
                // Always four entries, one per WEP slot, each formatted with the length the device
                // reports for that slot.
                string[] res = GetWepKeys(ref defaultKey, ref keyLength);
                return res;
            }
        }

        /// <summary>
        /// One-based index of the transmit key as reported by GetMultipleWEPKeys; SetWepKeys
        /// accepts 1 to 4.
        /// </summary>
        public int WEPTxKey
        {
            get { int defaultKey = 0; KeyLength keyLength = KeyLength.None; GetWepKeys(ref defaultKey, ref keyLength); return defaultKey; }
        }

        public string PSK
        {
            get {
                SDCConfig cfg = GetConfig();
                // The PSK is read into a 128-byte buffer and converted to a string by
                // Util.GetStringFromBytes.
                byte[] key = new byte[128];
                int ret = SystemAPI9600.GetPSK(ref cfg, key);
                CipherLab9600WLANManager.CheckError("GetPSK", ret);
                return Util.GetStringFromBytes(key);
            }
            set {
                SDCConfig cfg = GetConfig();
                // The record updated by SetPSK is then written back to the profile with
                // SaveConfig.
                int ret = SystemAPI9600.SetPSK(ref cfg, CipherLab9600WLANManager.GetAnsi(value));
                CipherLab9600WLANManager.CheckError("SetPSK", ret);
                SaveConfig(cfg);
            }
        }

        public SecurityType SecurityType
        {
            get 
            {
                SDCConfig cfg = GetConfig();
                switch (cfg.wepType)
                {
                    case WEPTYPE.WEP_OFF: return SecurityType.None;
                    case WEPTYPE.WEP_ON: return SecurityType.WEP;
                    case WEPTYPE.WPA_PSK: return SecurityType.WPA_PSK;
                    case WEPTYPE.WPA2_PSK: return SecurityType.WPA2_PSK;
                    // Any wepType outside the four mapped values reads as Unknown.
                    default: return SecurityType.Unknown;
                }
            }
            set 
            {
                SDCConfig cfg = GetConfig();
                switch(value)
                {
                    case SecurityType.None: cfg.wepType = WEPTYPE.WEP_OFF; break;
                    case SecurityType.WEP: cfg.wepType = WEPTYPE.WEP_ON; break;
                    case SecurityType.WPA_PSK: cfg.wepType = WEPTYPE.WPA_PSK; break;
                    case SecurityType.WPA2_PSK: cfg.wepType = WEPTYPE.WPA2_PSK; break;
                    // Unknown, or any other value, returns early, so nothing is saved and the
                    // profile is unchanged.
                    default: return;
                }
                SaveConfig(cfg);
            }
        }

        public KeyLength KeyLength
        {
            get 
            {
                int defaultKey = 0;
                KeyLength res = KeyLength.None;
                // Reports the length of the slot chosen as transmit key; stays None when the
                // device reports an index outside 1 to 4.
                GetWepKeys(ref defaultKey, ref res);
                return res;
            }
        }

        public Authentication Authentication
        {
            get
            {
                SDCConfig cfg = GetConfig();
                // The raw authType byte is cast straight to the enum, and the setter writes it
                // back the same way, with no range check.
                return (Authentication)cfg.authType;
            }
            set
            {
                SDCConfig cfg = GetConfig();
                cfg.authType = (byte)value;
                SaveConfig(cfg);
            }
        }

        public void SetWepKeys(string[] keys, KeyLength keyLength, int txKey)
        {
            if (keys == null) throw new ArgumentNullException("keys");
            // txKey is one-based, matching what GetMultipleWEPKeys reports.
            if (txKey < 1 || txKey > 4) throw new IndexOutOfRangeException("txKey должен быть в диапазоне от 1 до 4.");
            SDCConfig cfg = GetConfig();
            // Only the first four keys are used, and missing slots are sent as 32 zero bytes. For
            // example, an array with one key fills slot 1 from that string and slots 2 to 4 with
            // zeros.
            byte[] key0 = keys.Length > 0 ? GetWepKeyBytes(keys[0]) : new byte[Key128BitLength];
            byte[] key1 = keys.Length > 1 ? GetWepKeyBytes(keys[1]) : new byte[Key128BitLength];
            byte[] key2 = keys.Length > 2 ? GetWepKeyBytes(keys[2]) : new byte[Key128BitLength];
            byte[] key3 = keys.Length > 3 ? GetWepKeyBytes(keys[3]) : new byte[Key128BitLength];
            // The same keyLength is applied to all four slots.
            int ret = SystemAPI9600.SetMultipleWEPKeys(ref cfg, txKey, keyLength, key0, keyLength, key1, keyLength, key2, keyLength, key3);
            CipherLab9600WLANManager.CheckError("SetMultipleWEPKeys", ret);
            SaveConfig(cfg);
        }

        #region Private members

        private SDCConfig GetConfig()
        {
            SDCConfig cfg = new SDCConfig();
            int ret = SystemAPI9600.GetConfig(CipherLab9600WLANManager.GetAnsi(_configName), ref cfg);
            CipherLab9600WLANManager.CheckError("GetConfig", ret);
            return cfg;
        }

        private void SaveConfig(SDCConfig cfg)
        {
            int ret = SystemAPI9600.ModifyConfig(CipherLab9600WLANManager.GetAnsi(_configName), ref cfg);
            CipherLab9600WLANManager.CheckError("ModifyConfig", ret);
        }

        /// <summary>
        /// Both out values are reset first, so a value passed in by the caller is not returned when
        /// the device reports nothing for them.
        /// </summary>
        private string[] GetWepKeys(ref int txKey, ref KeyLength keyLength)
        {
            txKey = 0;
            keyLength = KeyLength.None;
            SDCConfig cfg = new SDCConfig();
            int ret = SystemAPI9600.GetConfig(CipherLab9600WLANManager.GetAnsi(_configName), ref cfg);
            CipherLab9600WLANManager.CheckError("GetConfig", ret);
            byte[] key0 = new byte[Key128BitLength];
            byte[] key1 = new byte[Key128BitLength];
            byte[] key2 = new byte[Key128BitLength];
            byte[] key3 = new byte[Key128BitLength];
            KeyLength klen0 = KeyLength.None;
            KeyLength klen1 = KeyLength.None;
            KeyLength klen2 = KeyLength.None;
            KeyLength klen3 = KeyLength.None;
            ret = SystemAPI9600.GetMultipleWEPKeys(ref cfg, ref txKey, ref klen0, key0, ref klen1, key1, ref klen2, key2, ref klen3, key3);
            CipherLab9600WLANManager.CheckError("GetMultipleWEPKeys", ret);
            // keyLength follows the slot picked as transmit key.
            if (txKey == 1) keyLength = klen0;
            else if (txKey == 2) keyLength = klen1;
            else if (txKey == 3) keyLength = klen2;
            else if (txKey == 4) keyLength = klen3;
            string[] keys = new string[4] { GetWepKeyHexCodes(key0, klen0), GetWepKeyHexCodes(key1, klen1), GetWepKeyHexCodes(key2, klen2), GetWepKeyHexCodes(key3, klen3) };
            return keys;
        }

        /// <summary>
        /// Formats the leading bytes of a key buffer as uppercase hex. 40-bit keys give 5 bytes (10
        /// characters), 128-bit keys give 13 bytes (26 characters), and any other length gives an
        /// empty string.
        /// </summary>
        private string GetWepKeyHexCodes(byte[] key, KeyLength keyLength)
        {
            int keyLen = 0;
            if (keyLength == KeyLength.Key40Bit) keyLen = 10;
            else if (keyLength == KeyLength.Key128Bit) keyLen = 26;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < keyLen / 2; i++)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "{0:X2}", key[i]);
            }
            return sb.ToString();
        }

        private byte[] GetWepKeyBytes(string hexString)
        {
            // Arrays are at least 32 bytes, and shorter keys are zero-padded. For example, a
            // 10-character hex string gives 5 parsed bytes followed by 27 zeros. An odd trailing
            // character is ignored, and a non-hex pair makes byte.Parse throw.
            int len = Math.Max(hexString.Length / 2, Key128BitLength);
            byte[] res = new byte[len];
            for (int i = 0; i < hexString.Length / 2; i++)
            {
                res[i] = byte.Parse(hexString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Name used to look up the profile in every native call; only the SSID setter changes it.
        /// </summary>
        string _configName;
    }
}
