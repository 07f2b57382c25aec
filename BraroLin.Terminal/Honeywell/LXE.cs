/*
 * Runs a hardware barcode scanner through native calls in LXEImports, exposed as one shared reader
 * instance. Initialize writes scanner settings to the registry, resets the scanner once if any
 * setting changed, hooks the scan-done window messages and turns keyboard wedge output off. Each
 * setting changed through SetConfigValue is journaled under a backup registry key, so Terminate
 * can put back original values the user has not since edited. Each scan arrives as a window
 * message, loses its AIM symbology prefix and is passed to BarcodeProcessor. ScanPalImports
 * declares native calls, structures and enums for UnitApi.dll and BCDCore.dll, which the LXE class
 * never calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using BraroLin.Terminal.Hardware;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.Honeywell
{
    /// <summary>
    /// Singleton reader: the constructor is private and the only instance is _instance, built in
    /// the static constructor and returned by Instance.
    /// </summary>
    internal sealed class LXE : ReaderBase
    {
        /// <summary>
        /// Keys are compared exactly against Util.GetOemInfo(); any other OEM string gives
        /// TerminalModel.Unknown in TestIfTerminalIsSupported.
        /// </summary>
        private static readonly Dictionary<string, TerminalModel> _knownModelsOem;
        /// <summary>
        /// Maps each supported symbology to its subkey name under LXEImports.Consts.ConfigKey.
        /// UPC_A, UPC_E, EAN13 and EAN8 all map to "UPC/EAN", so enabling or disabling one of them
        /// switches all four. A symbology missing here makes IsSymbologyEnabled and EnableSymbology
        /// throw NotSupportedException.
        /// </summary>
        private static readonly Dictionary<Symbology, string> _symbologiesHoneywell;
        /// <summary>
        /// Keys are either three-character AIM prefixes that include the modifier, such as "]C1",
        /// or two-character prefixes that match any modifier. OnScanDoneMessage tries the
        /// three-character key first.
        /// </summary>
        private static readonly Dictionary<string, Symbology> _aimIdToSymbolody;
        /// <summary>
        /// Subkey names under ConfigKey that receive a strip-ID value of 0 in Initialize.
        /// </summary>
        private static readonly string[] _aimIdNames;
        private static readonly LXE _instance;
        /// <summary>
        /// Initialize switches this to Mute when the registry sound-mode value is 0 or missing;
        /// otherwise it keeps this default.
        /// </summary>
        private GoodReadSoundMode _soundMode = GoodReadSoundMode.StandardTerminalSound;
        private log4net.ILog _log;
        /// <summary>
        /// Set by TestIfTerminalIsSupported and null until that method has run.
        /// </summary>
        private string _serialNumber;
        private TerminalModel _model;
        private bool _initialized;
        /// <summary>
        /// Holds the pending reset thread. The thread sets it back to null itself when it finishes,
        /// which is how ResetScanner knows another reset may start.
        /// </summary>
        private Thread _resetScannerThread;
        private LXESymbologies _symbologies;
        /// <summary>
        /// Records whether wedge key output was on before Initialize turned it off, so that
        /// Terminate turns it back on only in that case.
        /// </summary>
        private bool _wedgeWasEnabled;

        /// <summary>
        /// Registry layout of the backup journal: BackupKeyName holds Count, and each entry i is
        /// the subkey "i" with Key, Value, Original and Current values.
        /// </summary>
        private static class Consts
        {
            internal static readonly string BackupKeyNameRel = "Software\\BraroLin\\Barcode\\LXE";
            /// <summary>
            /// The absolute form is needed by Registry.GetValue and SetValue. The relative form is
            /// needed by Registry.LocalMachine.DeleteSubKeyTree, which takes a path under the hive.
            /// </summary>
            internal static readonly string BackupKeyName = "HKEY_LOCAL_MACHINE\\" + BackupKeyNameRel;
            internal static readonly string BackupValueKey = "Key";
            internal static readonly string BackupValueName = "Value";
            internal static readonly string BackupCount = "Count";
            internal static readonly string BackupValueOriginal = "Original";
            internal static readonly string BackupValueCurrent = "Current";
            /// <summary>
            /// Wait before the background thread calls LXEScannerReset.
            /// </summary>
            internal static readonly TimeSpan ResetDelay = TimeSpan.FromMilliseconds(200);
        }

        static LXE()
        {
            // The instance is created before the dictionaries below are filled; the private
            // constructor does not read them.
            _instance = new LXE();

            _knownModelsOem = new Dictionary<string, TerminalModel>();
            _knownModelsOem.Add("LXE_MX7T", TerminalModel.HoneywellMX7Tecton);
            _knownModelsOem.Add("LXE MX7TWM", TerminalModel.HoneywellMX7TectonWM);

            _symbologiesHoneywell = new Dictionary<Symbology, string>();
            _symbologiesHoneywell.Add(Symbology.Codabar, "Codabar");
            _symbologiesHoneywell.Add(Symbology.Code39, "Code39");
            _symbologiesHoneywell.Add(Symbology.Interleaved25, "Interlv2of5");
            _symbologiesHoneywell.Add(Symbology.Code93, "Code93");
            _symbologiesHoneywell.Add(Symbology.Standard25, "Straight2of5");
            _symbologiesHoneywell.Add(Symbology.Code11, "Code11");
            _symbologiesHoneywell.Add(Symbology.Code128, "Code128");
            _symbologiesHoneywell.Add(Symbology.EAN128, "GS1128");
            _symbologiesHoneywell.Add(Symbology.Telepen, "Telepen");
            // The four UPC/EAN symbologies share one subkey, so they can only be toggled together.
            _symbologiesHoneywell.Add(Symbology.UPC_A, "UPC/EAN");
            _symbologiesHoneywell.Add(Symbology.UPC_E, "UPC/EAN");
            _symbologiesHoneywell.Add(Symbology.EAN13, "UPC/EAN");
            _symbologiesHoneywell.Add(Symbology.EAN8, "UPC/EAN");
            _symbologiesHoneywell.Add(Symbology.MSI, "MSI");
            _symbologiesHoneywell.Add(Symbology.Plessey, "Plessey");
            _symbologiesHoneywell.Add(Symbology.RSS14, "GS1");
            _symbologiesHoneywell.Add(Symbology.RSSLimited, "GS1 Databar Limited");
            _symbologiesHoneywell.Add(Symbology.RSSExpanded, "GS1 Databar Expended");

            _aimIdToSymbolody = new Dictionary<string, Symbology>();
            // A two-character key such as "]A" also matches "]A0", "]A4" and any other modifier,
            // because the lookup falls back to the first two characters.
            _aimIdToSymbolody.Add("]A", Symbology.Code39);
            _aimIdToSymbolody.Add("]C1", Symbology.EAN128);
            _aimIdToSymbolody.Add("]C0", Symbology.Code128);
            _aimIdToSymbolody.Add("]E", Symbology.EAN13);
            _aimIdToSymbolody.Add("]F", Symbology.Codabar);
            _aimIdToSymbolody.Add("]G", Symbology.Code93);
            _aimIdToSymbolody.Add("]H", Symbology.Code11);
            _aimIdToSymbolody.Add("]I", Symbology.Interleaved25);
            _aimIdToSymbolody.Add("]M", Symbology.MSI);
            _aimIdToSymbolody.Add("]S0", Symbology.Standard25);
            _aimIdToSymbolody.Add("]e", Symbology.RSS14);
            _aimIdToSymbolody.Add("]P", Symbology.Plessey);
            _aimIdToSymbolody.Add("]Q", Symbology.QR);
            _aimIdToSymbolody.Add("]d", Symbology.DataMatrix);

            // "All" is included as well as the individual subkeys, so the strip-ID setting is also
            // written on the "All" subkey.
            _aimIdNames = new string[] {
                "All" ,
                "Codabar",
                "Code11",
                "Code128",
                "Code39",
                "Code93",
                "EAN128",
                "Interlv2of5",
                "MSI",
                "Plessey",
                "UPC/EAN"
            };
        }

        private LXE()
        {
            // The logger is named after the runtime type; the reset thread logs its failures here.
            this._log = log4net.LogManager.GetLogger(this.GetType());
            this._symbologies = new LXESymbologies(this);
        }

        internal static LXE Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Calls after a successful first call return at once. Every registry setting is written
        /// first, and a single synchronous reset covers all of them. Only then are the message
        /// hooks registered, and only after that is the window handed to the scanner, so no
        /// scan-done message can arrive before a handler exists. If any CheckError throws,
        /// _initialized stays false and the next call runs again.
        /// </summary>
        public override void Initialize(ReaderType readerType)
        {
            if (_initialized)
                return;

            bool needReset = false;

            // Passes needBackup as false, so this value is not journaled and Terminate does not
            // restore it.
            SetConfigValue(LXEImports.Consts.ConfigKey, LXEImports.Consts.AlternateMessageValueName, 1, ref needReset, false);
            SetConfigValue(LXEImports.Consts.ConfigKey, LXEImports.Consts.SymIDValueName, 2, ref needReset);

            // Builds a subkey path such as ConfigKey + "\Code39" for each name in _aimIdNames.
            foreach (string aimIdName in _aimIdNames)
                SetConfigValue(LXEImports.Consts.ConfigKey + "\\" + aimIdName, LXEImports.Consts.StripIDValueName, 0, ref needReset);

            // Unlike ResetScanner, this reset runs on the calling thread and its failure
            // propagates as an exception.
            if (needReset)
                CheckError("LXEScannerReset", LXEImports.LXEScannerReset());

            Subclassing.InitializeSubclass();

            // Both message IDs go to the same handler, which checks uMsg against the same two IDs.
            Subclassing.RegisterHook(LXEImports.Consts.WM_LXE_SCANDONE, OnScanDoneMessage);
            Subclassing.RegisterHook(LXEImports.Consts.WM_LXE_SCANDONE_ALT, OnScanDoneMessage);

            CheckError("LXEScannerSetWindow", LXEImports.LXEScannerSetWindow(Subclassing.WindowHandle));

            // Enabling is only attempted when the scanner reports itself disabled.
            if (!LXEImports.LXEScannerIsEnabled())
                CheckError("LXEScannerEnable", LXEImports.LXEScannerEnable());

            // Reads the wedge state before switching it off, so that Terminate knows what to
            // restore.
            _wedgeWasEnabled = LXEImports.LXEScannerKeyStatus();
            if (_wedgeWasEnabled)
                CheckError("LXEScannerKeysOff", LXEImports.LXEScannerKeysOff());

            // Registry.GetValue returns the default 0 when the value is missing and null when the
            // key is missing; the ?? operator covers the null case. The (int?) cast throws if the
            // stored value is not a DWORD.
            var soundMode = (int?)Registry.GetValue(LXEImports.Consts.ConfigKey, LXEImports.Consts.SoundModeValueName, 0) ?? 0;
            if (soundMode == 0)
                _soundMode = GoodReadSoundMode.Mute;

            _initialized = true;
        }

        /// <summary>
        /// Shorthand that always journals the old value for restore on Terminate.
        /// </summary>
        private void SetConfigValue(string key, string valueName, int value, ref bool needReset)
        {
            SetConfigValue(key, valueName, value, ref needReset, true);
        }

        /// <summary>
        /// Writes the value only when it is missing or different, and then sets needReset to true.
        /// It never sets needReset to false, so a caller can chain several calls and reset once.
        /// Example: old 1, new 2 writes 2, journals Original 1 and Current 2, and sets needReset.
        /// Old 2, new 2 does nothing.
        /// </summary>
        private void SetConfigValue(string key, string valueName, int value, ref bool needReset, bool needBackup)
        {
            object oldValue = Registry.GetValue(key, valueName, null);
            // The (int) cast throws InvalidCastException if the existing value is not an int.
            if (oldValue == null || (int)oldValue != value)
            {
                Registry.SetValue(key, valueName, value);
                needReset = true;
                // Only a value that existed before is journaled; a value created from nothing has
                // no original for Terminate to put back.
                if (needBackup && oldValue != null)
                {
                    //Сохранить старое значение для возможности восстановления при закрытии библиотеки
                    int existingCount = (int?)Registry.GetValue(Consts.BackupKeyName, Consts.BackupCount, null) ?? 0;
                    // Searches for an entry with the same key and value name. A repeated change to
                    // one setting reuses that entry, so Original keeps the value from before the
                    // first change.
                    int curIndex = -1;
                    bool found = false;
                    for (int i = 0; i < existingCount; i++)
                    {
                        string backedUpKeyName = (string)Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueKey, null);
                        string backedUpValueName = (string)Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueName, null);
                        if (backedUpKeyName == key && backedUpValueName == valueName)
                        {
                            found = true;
                            curIndex = i;
                            break;
                        }
                    }
                    // A new entry goes at index Count. Count is written after the entry's fields,
                    // so a reader that trusts Count never sees a half-written entry.
                    if (!found)
                    {
                        curIndex = existingCount;
                        existingCount++;
                        Registry.SetValue(Consts.BackupKeyName + "\\" + curIndex, Consts.BackupValueKey, key);
                        Registry.SetValue(Consts.BackupKeyName + "\\" + curIndex, Consts.BackupValueName, valueName);
                        Registry.SetValue(Consts.BackupKeyName + "\\" + curIndex, Consts.BackupValueOriginal, (int)oldValue);
                        Registry.SetValue(Consts.BackupKeyName, Consts.BackupCount, existingCount);
                    }
                    // Current is updated on every change, including changes to a reused entry,
                    // because Terminate compares the live value with it.
                    Registry.SetValue(Consts.BackupKeyName + "\\" + curIndex, Consts.BackupValueCurrent, value);
                }
            }
        }

        /// <summary>
        /// The subclass is removed first so that no scan-done message is handled during shutdown. A
        /// pending reset is joined before the journal is read, so the restore does not overlap that
        /// reset.
        /// </summary>
        public override void Terminate()
        {
            if (!_initialized)
                return;

            Subclassing.TerminateSubclass();

            if (_wedgeWasEnabled)
                CheckError("LXEScannerKeysOn", LXEImports.LXEScannerKeysOn());

            if (_resetScannerThread != null)
                _resetScannerThread.Join();

            // Replays the journal in index order. Every entry's subkey is deleted whether or not
            // its value was restored.
            int count = (int?)Registry.GetValue(Consts.BackupKeyName, Consts.BackupCount, null) ?? 0;
            for (int i = 0; i < count; i++)
            {
                string backedUpKeyName = (string)Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueKey, null);
                string backedUpValueName = (string)Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueName, null);
                object original = Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueOriginal, null);
                object current = Registry.GetValue(Consts.BackupKeyName + "\\" + i, Consts.BackupValueCurrent, null);
                //Спец.проверка - менять значение только если пользователь его не менял вручную с последнего запуска приложения (не забывать обновлять BackupValueCurrent)
                if (!String.IsNullOrEmpty(backedUpKeyName) && !String.IsNullOrEmpty(backedUpValueName) && original != null && current != null)
                {
                    // Restores only if the live value still equals Current. Example: Original 1,
                    // written 2, so Current is 2. If the user has since set 3, the value stays 3;
                    // if it is still 2, it goes back to 1.
                    object cur = Registry.GetValue(backedUpKeyName, backedUpValueName, null);
                    if (cur != null && (int)cur == (int)current)
                        Registry.SetValue(backedUpKeyName, backedUpValueName, original);
                }
                //удаляем ветку
                Registry.LocalMachine.DeleteSubKeyTree(Consts.BackupKeyNameRel + "\\" + i);
            }
            // Count goes back to 0 even for entries that were skipped, so the next Initialize
            // starts a fresh journal.
            Registry.SetValue(Consts.BackupKeyName, Consts.BackupCount, 0);

            // Resets only when the journal had entries, then waits for that reset so that
            // Terminate returns after the scanner has reloaded its settings.
            if (count > 0)
            {
                ResetScanner();
                _resetScannerThread.Join();
            }

            _initialized = false;
        }

        /// <summary>
        /// Returns false before any native call when LXEApi.dll is missing, and also when any step
        /// below throws. As a side effect it sets _serialNumber and _model.
        /// </summary>
        public override bool TestIfTerminalIsSupported()
        {
            if (!File.Exists("\\Windows\\LXEApi.dll"))
                return false;

            try
            {
                var scannerType = LXEImports.LXEHasIntScanner();
                // Only two internal scanner types are accepted; any other value returned by
                // LXEHasIntScanner means the terminal is unsupported.
                if (scannerType != LXEInternalScannerType.Honeywell && scannerType != LXEInternalScannerType.Symbol)
                    return false;

                var serialNumberBuffer = new byte[LXEImports.Consts.VersionStringSize];
                CheckError("LXEVersionSerial", LXEImports.LXEVersionSerial(serialNumberBuffer));

                // An empty serial number counts as unsupported, even though LXEVersionSerial
                // succeeded.
                _serialNumber = Util.GetStringFromBytes(serialNumberBuffer);
                if (String.IsNullOrEmpty(_serialNumber))
                    return false;

                string oemInfo = Util.GetOemInfo();
                // On a miss, TryGetValue has already set _model to its default, and the next line
                // sets it to Unknown explicitly.
                if (!_knownModelsOem.TryGetValue(oemInfo, out _model))
                    _model = TerminalModel.Unknown;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public override TerminalManufacturer Manufacturer
        {
            get
            {
                return TerminalManufacturer.Honeywell;
            }
        }

        public override TerminalModel Model
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Config and any option not listed return false.
        /// </summary>
        public override bool Supports(ReaderOptions Option)
        {
            switch (Option)
            {
                case ReaderOptions.SerialNumber:
                case ReaderOptions.Vibrate:
                case ReaderOptions.Symbologies:
                case ReaderOptions.Led:
                case ReaderOptions.Backlight:
                    return true;
                case ReaderOptions.Config:
                default:
                    return false;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
        }

        /// <summary>
        /// Example: 500 ms calls LXESetVibration(500). TotalMilliseconds is truncated to an int, so
        /// zero, negative or sub-millisecond intervals such as 0.9 ms become 0 and switch vibration
        /// off through LXEPowerVib(false).
        /// </summary>
        public override void Vibrate(TimeSpan interval)
        {
            int msInterval = (int)interval.TotalMilliseconds;
            if (msInterval > 0)
                CheckError("LXESetVibration", LXEImports.LXESetVibration(msInterval));
            else
                CheckError("LXEPowerVib", LXEImports.LXEPowerVib(false));
        }

        public override ISymbologies Symbologies
        {
            get
            {
                return this._symbologies;
            }
        }

        /// <summary>
        /// Enables or disables trigger input through the native calls; Initialize has already
        /// enabled the scanner itself.
        /// </summary>
        public override void EnableTrigger(bool enable)
        {
            if (enable)
                CheckError("LXEScannerInputEnable", LXEImports.LXEScannerInputEnable());
            else
                CheckError("LXEScannerInputDisable", LXEImports.LXEScannerInputDisable());
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                return _soundMode;
            }
            // The registry value is 1 only for StandardTerminalSound. Mute and
            // InternalWinBarcodeLibSound both write 0, which silences the terminal sound; for the
            // second, the library plays its own sound. The change is journaled like any other
            // setting, and the scanner is reset only if the stored value actually changed.
            set
            {
                _soundMode = value;

                BarcodeReader.PlayInternalGoodReadSound = _soundMode == GoodReadSoundMode.InternalWinBarcodeLibSound;

                int newValue = value == GoodReadSoundMode.StandardTerminalSound ? 1 : 0;
                bool needReset = false;
                SetConfigValue(LXEImports.Consts.ConfigKey, LXEImports.Consts.SoundModeValueName, newValue, ref needReset);
                if (needReset)
                    ResetScanner();
            }
        }

        /// <summary>
        /// Starts at most one reset thread at a time, and calls made while one is pending are
        /// dropped. Because that thread waits ResetDelay before resetting, settings written during
        /// the wait are already in the registry when LXEScannerReset runs. Failures are logged
        /// instead of thrown, since nothing on the background thread would catch them.
        /// </summary>
        private void ResetScanner()
        {
            if (_resetScannerThread == null)
            {
                _resetScannerThread = new Thread(
                    () =>
                        {
                            try
                            {
                                Thread.Sleep((int)Consts.ResetDelay.TotalMilliseconds);
                                CheckError("LXEScannerReset", LXEImports.LXEScannerReset());
                            }
                            catch (Exception ex)
                            {
                                _log.Error("ResetScanner", ex);
                            }
                            finally
                            {
                                // Cleared in finally, so a later settings change can start a new
                                // reset even after a failed one.
                                _resetScannerThread = null;
                            }
                        }
                        );
                _resetScannerThread.Start();
            }
        }

        public override void SetLed(bool isOn)
        {
            // Drives the notification LED directly through Led rather than through the scanner
            // API.
            Led.NLedSetDevice(LXEImports.Consts.LED_GREEN, isOn);
        }

        public override void SetBacklight(bool isOn)
        {
            CheckError("LXESetBacklightOn", LXEImports.LXESetBacklightOn(isOn));
        }

        /// <summary>
        /// Calls LXEBootCold directly, without CheckError.
        /// </summary>
        internal void DoHardReset()
        {
            LXEImports.LXEBootCold();
        }

        /// <summary>
        /// Always returns IntPtr.Zero. Messages that arrive while the reader is not initialized are
        /// ignored. bufferSize goes in as the buffer's capacity, and on return it is the byte count
        /// used to build the string.
        /// </summary>
        private IntPtr OnScanDoneMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
        {
            if (uMsg == LXEImports.Consts.WM_LXE_SCANDONE || uMsg == LXEImports.Consts.WM_LXE_SCANDONE_ALT)
            {
                if (_initialized)
                {
                    int bufferSize = 4096;
                    byte[] buffer = new byte[bufferSize];
                    if (LXEImports.LXEScannerGetData(buffer, ref bufferSize))
                    {
                        string value = Util.GetStringFromBytes(buffer, bufferSize);
                        Symbology symbology = Symbology.Unknown;
                        // The value must be longer than three characters and start with ']'.
                        // Example: "]C1012345" matches "]C1", giving EAN128 and "012345". "]A0ABC"
                        // misses "]A0" but matches "]A", giving Code39 and "ABC". "]C2XYZ" matches
                        // neither, so it stays whole with Unknown.
                        if (value.Length > 3 && value.StartsWith("]"))
                        {
                            string aimId = value.Substring(0, 3);
                            // Three characters are removed even on a two-character match, because
                            // an AIM prefix is ']', a letter and one modifier character.
                            if (_aimIdToSymbolody.TryGetValue(aimId, out symbology) || _aimIdToSymbolody.TryGetValue(aimId.Substring(0, 2), out symbology))
                                value = value.Substring(3);
                            else
                                symbology = Symbology.Unknown;
                        }
                        BarcodeReader.BarcodeProcessor.BeginProcessBarcode(value, symbology);
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Reads the last Win32 error before anything else can change it. Example message: function
        /// name, code 5 and, if 5 is defined in LXELastError, its enum name in parentheses. A
        /// failure is thrown as a plain Exception.
        /// </summary>
        private void CheckError(string functionName, bool result)
        {
            int lastError = Marshal.GetLastWin32Error();
            if (!result)
            {
                string lastErrorName = string.Empty;
                if (Enum.IsDefined(typeof(LXELastError), lastError))
                    lastErrorName = String.Format(" ({0})", (LXELastError)lastError);
                string message = String.Format("Функция {0} вернула ошибку {1}{2}.", functionName, lastError, lastErrorName);

                throw new Exception(message);
            }
        }

        internal bool IsSymbologySupported(Symbology symbology)
        {
            return _symbologiesHoneywell.ContainsKey(symbology);
        }

        /// <summary>
        /// A missing value or key reads as 0, which means disabled. All four UPC/EAN symbologies
        /// read the same value.
        /// </summary>
        internal bool IsSymbologyEnabled(Symbology symbology)
        {
            string honeywellSym;
            if (!_symbologiesHoneywell.TryGetValue(symbology, out honeywellSym))
                throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");
            int enabled = (int?)Registry.GetValue(LXEImports.Consts.ConfigKey + "\\" + honeywellSym, LXEImports.Consts.SymbologyEnabledValueName, 0) ?? 0;
            return enabled != 0;
        }

        /// <summary>
        /// Journaled like other settings, and the scanner is reset in the background only if the
        /// stored value changed.
        /// </summary>
        internal void EnableSymbology(Symbology symbology, bool enabled)
        {
            string honeywellSym;
            if (!_symbologiesHoneywell.TryGetValue(symbology, out honeywellSym))
                throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");
            bool needReset = false;
            SetConfigValue(LXEImports.Consts.ConfigKey + "\\" + honeywellSym, LXEImports.Consts.SymbologyEnabledValueName, enabled ? 1 : 0, ref needReset);
            if (needReset)
                ResetScanner();
        }
    }

    /// <summary>
    /// Native entry points in UnitApi.dll and BCDCore.dll, together with the enums and structures
    /// their signatures use.
    /// </summary>
    internal static class ScanPalImports
    {
        [DllImport("UnitApi.dll")]
        internal static extern bool GetDeviceId(
            StringBuilder szPresetID,
            int cdPresetID,
            StringBuilder szPlatformID,
            int cbPlatformID);

        [DllImport("UnitApi.dll")]
        internal static extern bool GetModelName(StringBuilder name);

        [DllImport("UnitApi.dll")]
        internal static extern bool ScanLEDTurnOn(LedColor led, LedStatus status);

        [DllImport("UnitApi.dll")]
        internal static extern bool BacklightTurnOn(bool enable);

        [DllImport("UnitApi.dll")]
        internal static extern bool GetScannerType(out ScannerType type);

        /// <summary>
        /// BCDCore.dll entry points that control the decoder.
        /// </summary>
        [DllImport("BCDCore.dll")]
        internal static extern IntPtr BcdOpen();
        [DllImport("BCDCore.dll")]
        internal static extern void BcdClose();
        [DllImport("BCDCore.dll")]
        internal static extern void BcdEnable(bool bEnable);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetHWND(IntPtr hWnd);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetResultType(ResultType type);
        [DllImport("BCDCore.dll")]
        internal static extern IntPtr BcdGetResult();
        [DllImport("BCDCore.dll")]
        internal static extern void BcdTriggerEnable(bool bTrigger);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdEnableBarcode(int nBarType, bool bEnable);
        [DllImport("BCDCore.dll")]
        internal static extern bool BcdIsBarcodeEnabled(int nBarType);
        /// <summary>
        /// EntryPoint binds this method to the export's own spelling, which differs from the C#
        /// name.
        /// </summary>
        [DllImport("BCDCore.dll", EntryPoint = "BcdEanbleAutoScan")]
        internal static extern void BcdEnableAutoScan(bool bAutoScan);

        //IS4725
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetContinuousMode(bool enabled); //New in 4725.12.23
        [DllImport("BCDCore.dll")]
        internal static extern bool BcdGetContinuousMode(); //New in 4725.12.23
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetTrigTimeout(int dwMiliseconds); //New in 4725.12.23

        [DllImport("BCDCore.dll")]
        internal static extern void BcdEnableBeep(bool bBeep);
        /// <summary>
        /// Two overloads of each config call: one marshals BCD_CONFIG, the other passes a raw byte
        /// buffer the caller must size to the native structure.
        /// </summary>
        [DllImport("BCDCore.dll")]
        internal static extern void BcdGetConfig(ref BCD_CONFIG config);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdGetConfig([In, Out] byte[] config);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetConfig(ref BCD_CONFIG config);
        [DllImport("BCDCore.dll")]
        internal static extern void BcdSetConfig([In] byte[] config);

        internal static class Consts
        {
            internal const int MAX_PATH = 260;

            /// <summary>
            /// WM_USER (1024) is the Windows base for private window messages; WM_SCANNED is offset
            /// from it.
            /// </summary>
            private static readonly int WM_USER = 1024;
            //External Trigger Received (Data Scanned) message
            internal static readonly int WM_SCANNED = WM_USER + 30583; //Такое значение указано в хелпе
        }

        /// <summary>
        /// BAR_TYPE_ERROR and BAR_UNKNOWN share the value 0, so converting 0 to a string gives only
        /// one of the two names.
        /// </summary>
        internal enum BAR_TYPE_1D : int
        {
            /** Отсутствует тип */
            BAR_TYPE_ERROR = 0,
            /** Возвращен неизвестный тип */
            BAR_UNKNOWN = 0,
            /** Штриход UPC_A */
            UPC_A = 1,
            /** Штриход UPC_E */
            UPC_E = 2,
            /** Штриход UPC_E1 */
            UPC_E1 = 3,
            /** Штриход EAN_8 */
            EAN_8 = 4,
            /** Штриход EAN_13 */
            EAN_13 = 5,
            /** Штриход BOOKLAND_EAN */
            BOOKLAND_EAN = 6,

            /** Штриход CODE_128 */
            CODE_128 = 7,
            /** Штриход EAN_128 */
            EAN_128 = 8,
            /** Штриход ISBT_128 */
            ISBT_128 = 9,
            /** Штриход CODE_39 */
            CODE_39 = 10,
            /** Штриход TRIOPTIC_CODE_39 */
            TRIOPTIC_CODE_39 = 11,
            /** Штриход CODE_93 */
            CODE_93 = 12,
            /** Штриход CODE_11 */
            CODE_11 = 13,

            /** Штриход INTERLEAVED_2_OF_5 */
            INTERLEAVED_2_OF_5 = 14,
            /** Штриход DISCRETE_2_OF_5 */
            DISCRETE_2_OF_5 = 15,
            /** Штриход CODABAR */
            CODABAR = 16,
            /** Штриход MSI */
            MSI = 17,

            /** Штриход GS1_DATABAR_14 */
            GS1_DATABAR_14 = 18,
            /** Штриход GS1_DATABAR_LIMITED */
            GS1_DATABAR_LIMITED = 19,
            /** Штриход GS1_DATABAR_EXPANDED */
            GS1_DATABAR_EXPANDED = 20,

            /** Штриход UCC_COUPON */
            UCC_COUPON = 21,
            /** Штриход CHINESE_2_OF_5 */
            CHINESE_2_OF_5 = 22,
            /** Все записанные в читаемые штрихкоды */
            BAR_ALL = 23,
            /** Штрихкод CODE_32 */
            CODE_32 = 24,

        }	/* Типы поддерживаемых штрихкодов */

        /// <summary>
        /// Values are implicit from 0: IS4813_UPC_A is 1, IS4813_CODE_128 is 8 and IS4813_BAR_ALL
        /// is 24. Inserting a member shifts every later value.
        /// </summary>
        internal enum BAR_TYPE_1D_4813 : int
        {
            IS4813_BAR_UNKNOWN = 0,
            IS4813_UPC_A,
            IS4813_UPC_E,
            IS4813_EAN_8,
            IS4813_EAN_13,
            IS4813_CODE_39,
            IS4813_CODE_93,
            IS4813_CODE_ITF_2OF5,
            IS4813_CODE_128,

            IS4813_CODABAR,
            IS4813_MSI_PLESSEY,
            IS4813_UK_PLESSEY,
            IS4813_CODE_11,
            IS4813_MATRIX_2OF5,
            IS4813_STANDARD_2OF5,
            IS4813_AIRLINE_2OF5_13_DIGIT,
            IS4813_AIRLINE_2OF5_15_DIGIT,
            IS4813_HONGKONG_2OF5,
            IS4813_NEC_2OF5,
            IS4813_TELEPEN,
            IS4813_TRIOPTIC,

            IS4813_GS1_DATABAR_14,
            IS4813_GS1_DATABAR_LIMITED,
            IS4813_GS1_DATABAR_EXPANDED,
            IS4813_BAR_ALL,

        } /* Типы поддерживаемых штрихкодов */

        /// <summary>
        /// Values are implicit from 0, so BAR_NUM_SYMBOLOGIES equals the count of members before
        /// it, 50. Adding a member anywhere but just before it changes the later values.
        /// </summary>
        internal enum BAR_TYPE_2D : int
        {
            BAR_SYM_AZTEC,
            BAR_SYM_CODABAR,
            BAR_SYM_CODE11,
            BAR_SYM_CODE128,
            BAR_SYM_CODE39,
            BAR_SYM_CODE49,
            BAR_SYM_CODE93,
            BAR_SYM_COMPOSITE,
            BAR_SYM_DATAMATRIX,
            BAR_SYM_EAN8,
            BAR_SYM_EAN13,
            BAR_SYM_INT25,
            BAR_SYM_MAXICODE,
            BAR_SYM_MICROPDF,
            BAR_SYM_OCR,
            BAR_SYM_PDF417,
            BAR_SYM_POSTNET,
            BAR_SYM_QR,
            BAR_SYM_RSS,
            BAR_SYM_UPCA,
            BAR_SYM_UPCE0,
            BAR_SYM_BPO,
            BAR_SYM_CANPOST,
            BAR_SYM_AUSPOST,
            BAR_SYM_IATA25,
            BAR_SYM_CODABLOCK,
            BAR_SYM_JAPOST,
            BAR_SYM_PLANET,
            BAR_SYM_DUTCHPOST,
            BAR_SYM_MSI,
            BAR_SYM_TLCODE39,
            BAR_SYM_TRIOPTIC,
            BAR_SYM_CODE32,
            BAR_SYM_MATRIX25,
            BAR_SYM_PLESSEY,
            BAR_SYM_CHINAPOST,
            BAR_SYM_KOREAPOST,
            BAR_SYM_TELEPEN,
            BAR_SYM_CODE16K,
            BAR_SYM_POSICODE,
            BAR_SYM_GS1_128,
            BAR_SYM_USPS4CB,
            BAR_SYM_IDTAG,
            BAR_SYM_ISBT,
            BAR_SYM_STRT25,
            BAR_SYM_COUPONCODE,
            BAR_SYM_LABEL,
            BAR_SYM_HANXIN,
            BAR_SYM_GRIDMATRIX,
            BAR_SYM_UPCE1,
            BAR_NUM_SYMBOLOGIES	/* Do not move! MUST BE THE LAST ITEM */
        }	/* Типы поддерживаемых штрихкодов */

        /// <summary>
        /// Pack = 1 removes padding between the byte and int fields. With CharSet.Unicode, each
        /// ByValTStr field is 260 UTF-16 characters stored inline. Field order and types must match
        /// the native layout byte for byte; only the auto-scan, trigger-timeout and beep fields are
        /// public.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        internal struct BCD_CONFIG
        {
            private int config_scannerenable;          /*BOOL*/
            public int config_bautoscan;          /*BOOL*/
            public int config_dwtriggertimeout;      /*DWORD*/
            private int config_dwautoscantriggertime;    /*DWORD*/
            private byte config_btresulttype;        /*BYTE*/
            private byte config_btTerminator;        /*BYTE*/
            private byte config_btscankey;           /*BYTE*/
            private int config_bprefix;            /*BOOL*/
            private int config_bpostfix;           /*BOOL*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            private string config_szprefix;     /*TCHAR[MAX_PATH]*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            private string config_szpostfix;    /*TCHAR[MAX_PATH]*/
            public int config_bbeep;              /*BOOL*/
            private int config_bvibrator;          /*BOOL*/
            private int config_bLED;               /*BOOL*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            private string config_szscansuccessfile; /*TCHAR[MAX_PATH]*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            private string config_szscanfailfile;    /*TCHAR[MAX_PATH]*/
            private int config_dwvibsuccesstime;     /*DWORD*/
            private int config_dwvibfailtime;      /*DWORD*/
            /// <summary>
            /// Stored as an int holding a BAR_TYPE_1D value.
            /// </summary>
            private int config_BTcurbartype;           /*BAR_TYPE_1D*/
            private byte config_btcurindex;           /*BYTE*/
            private int config_bBarID;             /*BOOL*/
            private byte config_btLinearSecurityLevel;   /*BAR_TYPE_1D : BYTE*/
            private int config_bBidirectional;     /*BOOL*/
            private int config_bCenterWindow;      /*BOOL*/

            private byte config_btDecodeMode;        /*DecodeMode: 1D Laser, 2D Imager,Combo*/
            private int config_dwDelayDecoding;    /*Delay decoding timeout*/
            private int config_dwMaxExposure;      /*DWORD*/
            private int config_dwMaxGain;          /*DWORD*/
            private int config_dwTargetWhite;      /*DWORD,  target White Value in options for settings;*/
            private int config_dwTargetWhiteWindow;/*DWORD,  target White Value in options for settings;*/

            private int config_nScanImageMode;     /*SCANIMAGE_MODE*/
            private int config_bImageAimer;        /*BOOL*/
            private int config_bImageIllumination; /*BOOL*/
            private int config_bStitchingEnable;   /*BOOL*/
            private int config_bAllowNonProportional;  /*BOOL*/
            private int config_dwStitchingLevel;      /*DWORD*/

            private int config_dwRoundingUncertaintyLevel;
            private int config_Reserve01; /*DWORD*/
            private int config_Reserve02; /*DWORD*/
            private int config_Reserve03; /*DWORD*/
            private int config_Reserve04; /*DWORD*/
        }

        /// <summary>
        /// ERR_BSCANNER_NOERROR is an alias of ERROR_NO_ERROR, which is 0.
        /// </summary>
        internal enum ERROR_BSCANNER : int
        {
            ERROR_NO_ERROR = 0,
            ERROR_NO_READ = 1,
            ERROR_UNKNOWN_TYPE = 2,
            ERROR_WRONG_DATA = 3,
            ERROR_NO_SCAN_DATA = 4,
            ERROR_SCAN_TIMEOUT = 5,
            ERR_BSCANNER_NOERROR = ERROR_NO_ERROR,
        }

        /// <summary>
        /// The byte base type makes each value marshal as a single byte to ScanLEDTurnOn; the
        /// values are Red 0, Blue 1 and Green 2.
        /// </summary>
        internal enum LedColor : byte
        {
            Red,
            Blue,
            Green,
        }

        internal enum LedStatus : byte
        {
            Off,
            On,
            Blink
        }

        /// <summary>
        /// Passed to BcdSetResultType.
        /// </summary>
        internal enum ResultType : int
        {
            UserMsg = 0,
            KbdMsg = 1,
            CopyPaste = 2,
            Event = 3,
            Callback = 4,
        }

        /// <summary>
        /// Sequential layout with fixed-size inline strings. szScanValue holds 260 characters and
        /// szScanMaxValue holds 3900, so field sizes must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SCAN_RESULT
        {
            /// <summary>
            /// The scanned value in text string format
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szScanValue;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            private string szScanType;

            private char tcCodeID;

            /// <summary>
            /// The scanned barcode type
            /// </summary>
            public int barType;

            /// <summary>
            /// The symbol letter value
            /// </summary>
            private char tcSymLetter;

            /// <summary>
            /// The symbol modifier value
            /// </summary>
            private char tcSymModifier;

            /// <summary>
            /// The length of scan data
            /// </summary>
            public ushort unScanLength;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3900)]
            public string szScanMaxValue;

            private int dwDecodeTime;
            private int dwResultReserve02;
        }

        /// <summary>
        /// Values are explicit and have gaps. SCANNER_TYPE_UNKNOWN is -1, separate from
        /// SCANNER_TYPE_NONE at 0.
        /// </summary>
        internal enum ScannerType : int
        {
            SCANNER_TYPE_UNKNOWN = -1,
            SCANNER_TYPE_NONE = 0,
            SCANNER_TYPE_IT4000 = 5,
            SCANNER_TYPE_IT4100 = 6,
            SCANNER_TYPE_IT4300 = 7,
            SCANNER_TYPE_IT5100 = 8,
            SCANNER_TYPE_IT5300 = 9,
            SCANNER_TYPE_IS4813 = 14,
            SCANNER_TYPE_SE955 = 20
        }
    }
}
