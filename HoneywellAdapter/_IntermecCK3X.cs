/*
 * Adapts the Intermec DataCollection BarcodeReader to ReaderBase for CK3X and CK3R terminals. One
 * shared instance builds a static reader in Initialize, takes each read event and turns its
 * numeric symbology id into a Symbology for the static barcode processor. Enabling a symbology is
 * done by reflection. A name table gives the reader's member names, and one helper either reads or
 * writes the enable flag. The serial number and the model are read from device APIs, and the
 * serial number is cached.
 */
using System;
using System.Collections.Generic;
using BraroLin.Common.ActiveSync;
using BraroLin.Barcode.HoneywellAdapter;
using System.Text;

namespace BraroLin.Barcode.HoneywellAdapter
{
    using Intermec.DataCollection;

    internal class IntermecCk3X
        : ReaderBase
    {
        /// <summary>
        /// A Windows CE system call. The Model property uses it to read the OEM info string into a
        /// buffer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, StringBuilder sbParam, bool fWinIni);



        /// <summary>
        /// Keyed by the reader's SymbologyDetail values. Its values also decide which symbologies
        /// count as supported.
        /// </summary>
        private static readonly Dictionary<int, Symbology> SymbologiesMapping;
        /// <summary>
        /// Holds the exact member names used by reflection. They are field names on
        /// reader.symbology, or property suffixes after "Enable" for the EAN/UPC family. A
        /// symbology missing here reads as disabled, and writes to it are ignored.
        /// </summary>
        private static readonly Dictionary<Symbology, string> SymbologiesNameMapping;

        static IntermecCk3X()
        {
            SymbologiesMapping = new Dictionary<int, Symbology>();
            SymbologiesNameMapping = new Dictionary<Symbology, string>();
            SymbologiesMapping.Add(1, Symbology.Ean13);
            SymbologiesMapping.Add(2, Symbology.Ean8);
            SymbologiesMapping.Add(3, Symbology.UPCA);
            SymbologiesMapping.Add(4, Symbology.UPCE);
            SymbologiesMapping.Add(13, Symbology.Code39);
            SymbologiesMapping.Add(15, Symbology.Interleaved2of5);
            SymbologiesMapping.Add(16, Symbology.Code2of5);
            SymbologiesMapping.Add(19, Symbology.Codabar);
            SymbologiesMapping.Add(21, Symbology.MSI);
            SymbologiesMapping.Add(22, Symbology.Plessey);
            SymbologiesMapping.Add(23, Symbology.Code128);
            SymbologiesMapping.Add(25, Symbology.Code93);
            SymbologiesMapping.Add(26, Symbology.Code11);
            SymbologiesMapping.Add(27, Symbology.Telepen);
            SymbologiesMapping.Add(37, Symbology.RSS14);
            SymbologiesMapping.Add(38, Symbology.RSSLimited);
            SymbologiesMapping.Add(39, Symbology.RSSExpanded);
            SymbologiesMapping.Add(40, Symbology.Datamatrix);
            SymbologiesMapping.Add(41, Symbology.QR);
            SymbologiesMapping.Add(74, Symbology.Aztec);

            SymbologiesNameMapping.Add(Symbology.Ean13, "Ean13");
            SymbologiesNameMapping.Add(Symbology.Ean8, "Ean8");
            SymbologiesNameMapping.Add(Symbology.UPCA, "UPCA");
            SymbologiesNameMapping.Add(Symbology.UPCE, "UPCE");
            SymbologiesNameMapping.Add(Symbology.Code39, "Code39");
            SymbologiesNameMapping.Add(Symbology.Interleaved2of5, "Interleaved2Of5");
            SymbologiesNameMapping.Add(Symbology.Code2of5, "Code2Of5");
            SymbologiesNameMapping.Add(Symbology.Codabar, "Codabar");
            SymbologiesNameMapping.Add(Symbology.MSI, "Msi");
            SymbologiesNameMapping.Add(Symbology.Plessey, "Plessey");
            SymbologiesNameMapping.Add(Symbology.Code128, "Code128");
            SymbologiesNameMapping.Add(Symbology.Code93, "Code93");
            SymbologiesNameMapping.Add(Symbology.Code11, "Code11");
            SymbologiesNameMapping.Add(Symbology.Telepen, "Telepen");
            SymbologiesNameMapping.Add(Symbology.RSS14, "Rss14");
            SymbologiesNameMapping.Add(Symbology.RSSLimited, "RssLimited");
            SymbologiesNameMapping.Add(Symbology.RSSExpanded, "RssExpanded");
            SymbologiesNameMapping.Add(Symbology.Datamatrix, "Datamatrix");
            SymbologiesNameMapping.Add(Symbology.QR, "QrCode");
            SymbologiesNameMapping.Add(Symbology.Aztec, "Aztec");
        }

        private class Consts
        {
            internal static readonly int SPI_GETOEMINFO = 0x0102;
            internal static readonly int NLED_SETTINGS_INFO_ID = 2;
        }

        private static IntermecCk3X _instance;

        private static IBarcodeProcessor _barcodeProcessor;
        /// <summary>
        /// Static and shared. Initialize and Terminate use it to decide whether a reader is already
        /// open.
        /// </summary>
        private static BarcodeReader _reader;
        private readonly IntermecCk3XSymbologies _symbologies;
        private GoodReadSoundMode _sound;
        /// <summary>
        /// Static cache. An empty value counts as not loaded, so a failed query is tried again on
        /// the next read.
        /// </summary>
        private static string _serialNumber;

        /// <summary>
        /// Returns one shared instance. The processor argument replaces the stored one on every
        /// call.
        /// </summary>
        public static IntermecCk3X GetInstance(IBarcodeProcessor barcodeProcessor)
        {
            _barcodeProcessor = barcodeProcessor;
            if (_instance == null)
            {
                _instance = new IntermecCk3X();
            }
            return _instance;
        }

        private IntermecCk3X()
        {
            _symbologies = new IntermecCk3XSymbologies(this);
        }

        /// <summary>
        /// A second call while a reader is open does nothing. EnableTrigger is called last, because
        /// it dereferences _reader.
        /// </summary>
        public override void Initialize(ReaderType readerType)
        {
            if (_reader != null)
            {
                return;
            }
            _reader = new BarcodeReader();
            _reader.BarcodeRead += ReaderOnBarcodeRead;
            _reader.ThreadedRead(true);
            EnableTrigger(true);
        }

        /// <summary>
        /// Any detail id not in the table is sent on as Symbology.None.
        /// </summary>
        private void ReaderOnBarcodeRead(object sender, BarcodeReadEventArgs bre)
        {
            Symbology barsym = Symbology.None;
            if (SymbologiesMapping.ContainsKey(bre.SymbologyDetail))
            {
                barsym = SymbologiesMapping[bre.SymbologyDetail];
            }
            _barcodeProcessor.BeginProcessBarcode(bre.strDataBuffer, barsym);
        }

        /// <summary>
        /// Disables the trigger before unsubscribing and disposing. Setting _reader to null lets
        /// Initialize build a new reader later.
        /// </summary>
        public override void Terminate()
        {
            if (_reader == null)
            {
                return;
            }
            EnableTrigger(false);
            _reader.BarcodeRead -= ReaderOnBarcodeRead;
            _reader.Dispose();
            _reader = null;
        }

        /// <summary>
        /// Only the three listed options report as supported. Every other option returns false.
        /// </summary>
        public override bool Supports(ReaderOptions pOption)
        {
            ReaderOptions option = pOption;
            switch (option)
            {
                case ReaderOptions.USBFrIDConnection:
                case ReaderOptions.USBFrIWRITEDataConnection:
                case ReaderOptions.USBFrIDLIKEKeyboardEmulationAllMembers:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The query asks the SmartSystem API for the Identity UniqueID field. On success, the XML
        /// reply is cut down step by step to the text after the field's opening tag, up to the next
        /// "&lt;".
        /// </summary>
        public override string SerialNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_serialNumber))
                {
                    int iBufferSize = 1024;
                    var api = new Intermec.DeviceManagement.SmartSystem.ITCSSApi();
                    var sbBuffer = new StringBuilder(iBufferSize);
                    uint ret = api.Get(
"<Subsystem Name=\"SS_Client\">\r\n<Group Name=\"Identity\">\r\n<Field Name=\"UniqueID\"></Field>\r\n</Group></Subsystem>\r\n"
                     , sbBuffer,  ref iBufferSize, 0);
                    if (ret != Intermec.DeviceManagement.SmartSystem.ITCSSErrors.E_SS_SUCCESS)
                        _serialNumber = "";
                   else {
                    string qs = sbBuffer.ToString();
                    int pos = qs.IndexOf("UniqueID\">", 0, qs.Length, StringComparison.Ordinal);
                    qs = qs.Substring(pos, qs.Length - pos);
                    pos = qs.IndexOf(">", 0, qs.Length, StringComparison.Ordinal);
                    qs = qs.Substring(pos + 1, qs.Length - pos - 1);
                    pos = qs.IndexOf("<", 0, qs.Length, StringComparison.Ordinal);
                    // Drops the first four characters of the field text. For example, a field text
                    // of "ABCD1234" gives "1234".
                    _serialNumber = qs.Substring(4, pos - 4);
                        }
                }
                return _serialNumber;
            }
        }

        public override bool TestIfTerminalIsSupported()
        {
            return true;
        }

        public override TerminalManufacturer Manufacturer
        {
            get
            {
                return TerminalManufacturer.Honeywell;
            }
        }

        /// <summary>
        /// The OEM string is queried again on each read. CK3X is checked before CK3R, and the
        /// search ignores case. Any other string gives Undefined.
        /// </summary>
        public override TerminalModel Model
        {
            get
            {
                var sb = new StringBuilder(2048);
                SystemParametersInfo(Consts.SPI_GETOEMINFO, sb.Capacity, sb, false);
                string str = sb.ToString();

                if (0 <= str.IndexOf("CK3X", StringComparison.InvariantCultureIgnoreCase))
                {
                    return TerminalModel.CK3X;
                }
                if (0 <= str.IndexOf("CK3R", StringComparison.InvariantCultureIgnoreCase))
                {
                    return TerminalModel.CK3R;
                }
                return TerminalModel.Undefined;
            }
        }

        /// <summary>
        /// Needs an open reader, so it throws before Initialize or after Terminate.
        /// </summary>
        public override void EnableTrigger(bool bEnable)
        {
            _reader.ScannerEnable = bEnable;
        }

        public override GoodReadSoundMode GoodReadSound
        {
            get
            {
                return _sound;
            }
            set
            {
                _sound = value;
            }
        }

        public override ISymbologies Symbologies
        {
            get { return _symbologies; }
        }

        public override void SetLed(bool isOn)
        {
            BraroLin.Terminal.Hardware.Led.NLedSetDevice(3, isOn);
        }

        /// <summary>
        /// Starts from false, so a symbology with no name entry, or whose field is not found, reads
        /// as disabled.
        /// </summary>
        internal bool IsSymbologyEnabled(Symbology symbology)
        {
            bool enabled = false;
            ReadWriteSymbologyEnabling(false, symbology, ref enabled);
            return enabled;
        }

        internal void EnableSymbology(Symbology symbology, bool value)
        {
            ReadWriteSymbologyEnabling(true, symbology, ref value);
        }

        /// <summary>
        /// A single helper handles both directions. When write is true, value is applied; otherwise
        /// value receives the current state. For EAN-8, EAN-13, UPC-A and UPC-E, the property
        /// "Enable" plus the name is used on symbology.EanUPC, for example EnableEan13. For any
        /// other symbology, the field with that name is fetched from reader.symbology and its
        /// property "Enable" is used, for example Code39.Enable.
        /// </summary>
        private void ReadWriteSymbologyEnabling(bool write, Symbology pSymbology, ref bool value)
        {
            if (!SymbologiesNameMapping.ContainsKey(pSymbology))
            {
                value = false;
                return;
            }

            string sPropName = SymbologiesNameMapping[pSymbology];
            var sbAccessor = new StringBuilder("Enable");
            if (pSymbology == Symbology.Ean8 || pSymbology == Symbology.Ean13 
                || pSymbology == Symbology.UPCA
                || pSymbology == Symbology.UPCE)
            {
                sbAccessor.Append(sPropName);
                System.Reflection.PropertyInfo pf = _reader.symbology.EanUPC.GetType().GetProperty(sbAccessor.ToString());
                if (write)
                {
                    pf.SetValue(_reader.symbology.EanUPC, value, null);
                }
                else
                {
                    object ob = pf.GetValue(_reader.symbology.EanUPC, null);
                    value = (bool)ob;
                }
                return;
            }
            System.Reflection.FieldInfo fi = _reader.symbology.GetType().GetField(sPropName);
            // If the reader has no such field, value is left as it was passed in.
            if (fi == null)
            {
                return;
            }
            object obj = fi.GetValue(_reader.symbology);
            System.Reflection.PropertyInfo memInfo = obj.GetType().GetProperty(sbAccessor.ToString());
            if (write)
            {
                memInfo.SetValue(obj, value, null);
            }
            else
            {
                value = (bool)memInfo.GetValue(obj, null);
            }
        }

        /// <summary>
        /// Support comes from the detail-id table, so Datamatrix and Aztec count as supported here.
        /// </summary>
        internal bool SupportsSymbology(Symbology symbology)
        {
            return SymbologiesMapping.ContainsValue(symbology);
        }
    }
}
