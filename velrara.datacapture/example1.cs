using System;
using System.Collections.Generic;
using System.Windows.Forms;
using velrara.pdc;

namespace velrara.datacapture
{
    /// <summary>
    /// Base for the scanning engines. Subclasses supply the native scanner through
    /// initScannerObject, and behaviour splits between design mode and run time according to
    /// myDesignMode.
    /// </summary>
    public abstract class ScannerEngine : System.ComponentModel.Component
    {
        /************************** DEVELOPMENT ASSISTANT******************/
        //Assembly name to load
        private static bool ASSEMBLY_LOAD_FROM_FILE = true;
        /// <summary>
        /// Appended to PATH_32 or PATH_64 to form the full path of the configuration assembly.
        /// </summary>
        private static string VELRARA_PART_PATH = "\\Velrara\\Velrara Mobile Developer Assistant\\ScanConfig.dll";
        private static string PATH_32 = "C:\\Program Files";
        private static string PATH_64 = "C:\\Program Files (x86)";
        /// <summary>
        /// These are static, so one loaded assembly and type serve every engine instance in the
        /// process.
        /// </summary>
        private static System.Reflection.Assembly loadedAssembly = null;
        private static Type ObjType = null;
        /****************************************************************/
        /// <summary>
        /// Invalid Parameter id which will be returned on GetCurrentReaderType error
        /// </summary>
        protected static uint m_invalidParameterValue = System.UInt32.MaxValue;
        /// <summary>
        /// LaserEventHandler delegate type
        /// </summary>
        /// <param name="sender"></param>
        public delegate void LaserEventHandler(ScannerEngine sender);
        public enum LaserEventType
        {
            LaserStarted = 0,
            LaserStopped = 1,
            LaserTimeout = 2,
            LaserGoodRead = 3
        }

        private LaserEventHandler mGoodReadEvent;
        private LaserEventHandler mEngineStartedEvent;
        private LaserEventHandler mEngineStoppedEvent;
        private LaserEventHandler mEngineTimeoutEvent;

        protected velrara.pdc.DLScannerSetup scannerSetup;
        protected velrara.pdc.DLScanner scanner;
        protected velrara.pdc.DLScannerListener listener;
        private bool scannerEnabled;
        private bool applyDesignTimeCfg;
        private string configuration;
        /// <summary>
        /// This is the fallback timeout re-sent by the ScanTimeout setter when an out-of-range
        /// value is given.
        /// </summary>
        private uint scanTimeout = 5000u;

        /// <summary>
        /// Good read event is fired when a readable code is decoded
        /// </summary>
        public event LaserEventHandler GoodReadEvent
        {
            // Synchronized locks on the instance, so concurrent add/remove calls cannot lose a
            // handler in the Combine/Remove read-modify-write.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.mGoodReadEvent = (LaserEventHandler)Delegate.Combine(this.mGoodReadEvent, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.mGoodReadEvent = (LaserEventHandler)Delegate.Remove(this.mGoodReadEvent, value); }
        }

        /// <summary>
        /// Engine started event notifies that the scanner object has been initialized, the setup/configuration 
        /// procedures should be done after this event.
        /// </summary>
        public event LaserEventHandler EngineStartedEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.mEngineStartedEvent = (LaserEventHandler)Delegate.Combine(this.mEngineStartedEvent, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.mEngineStartedEvent = (LaserEventHandler)Delegate.Remove(this.mEngineStartedEvent, value); }
        }

        /// <summary>
        /// Engine stopped event notifies that the scanner object has been de-initialized.
        /// </summary>
        public event LaserEventHandler EngineStoppedEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.mEngineStoppedEvent = (LaserEventHandler)Delegate.Combine(this.mEngineStoppedEvent, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.mEngineStoppedEvent = (LaserEventHandler)Delegate.Remove(this.mEngineStoppedEvent, value); }
        }

        /// <summary>
        /// Engine timeout event has been fired when the provided scanning time has been expired without a good reading.
        /// </summary>
        public event LaserEventHandler EngineTimeoutEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.mEngineTimeoutEvent = (LaserEventHandler)Delegate.Combine(this.mEngineTimeoutEvent, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.mEngineTimeoutEvent = (LaserEventHandler)Delegate.Remove(this.mEngineTimeoutEvent, value); }
        }

        /// <summary>
        /// This function is called from native registration function. The scan event type is matched and related event passed, to the 
        /// upper layer of codes.
        /// </summary>
        /// <param name="scannerEvent"></param>
        /// <param name="sender"></param>
        public void scanner_notify(velrara.pdc.DLScannerEvent scannerEvent, velrara.pdc.DLScanner sender)
        {
            // Each notification is forwarded with this engine as the sender, not the DLScanner
            // passed in. Event kinds that are not listed are ignored.
            switch (scannerEvent)
            {
                case velrara.pdc.DLScannerEvent.SCANNER_EVENT_GOODREADS:
                    if (this.mGoodReadEvent != null) 
                        this.mGoodReadEvent(this);
                    break;
                case velrara.pdc.DLScannerEvent.SCANNER_EVENT_INIT:
                    if (this.mEngineStartedEvent != null) 
                        this.mEngineStartedEvent(this);
                    break;
                case velrara.pdc.DLScannerEvent.SCANNER_EVENT_TIMEOUT:
                    if (this.mEngineTimeoutEvent != null) 
                        this.mEngineTimeoutEvent(this);
                    break;
                case velrara.pdc.DLScannerEvent.SCANNER_EVENT_TERMINATED:
                    if (this.mEngineStoppedEvent != null) 
                        this.mEngineStoppedEvent(this);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This is the constructor to be used by a subclass
        /// </summary>
        public ScannerEngine()
        {
            // The designer never touches the native scanner. At run time the scanner, its setup
            // and its listener exist as soon as the object is built.
            if (myDesignMode)
                return;

            init();
        }
        /// <summary>
        /// This is the destructor.
        /// </summary>
        ~ScannerEngine()
        {
            if (myDesignMode)
                return;
        }

        /// <summary>
        /// Sets a generic parameter. Returns only true or false.
        /// </summary>
        /// <param name="ParameterIdentifier"></param>
        /// <param name="ParameterValue"></param>
        /// <returns></returns>
        public bool SetParameter(uint ParameterIdentifier, uint ParameterValue)
        {
            // Every exception maps to false. This includes the NullReferenceException raised in
            // design mode, where init never creates scannerSetup.
            bool result = false;

            try
            {
                this.scannerSetup.setParameter(ParameterIdentifier, ParameterValue);
                result = true;
            }
            catch (velrara.pdc.DLScannerSetupException)
            {
                result = false;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Sets a String parameter. Returns only true or false.
        /// </summary>
        /// <param name="ParameterIdentifier"></param>
        /// <param name="ParameterStringValue"></param>
        /// <returns></returns>
        public bool SetParameterString(uint ParameterIdentifier, string ParameterStringValue)
        {
            bool result = false;

            try
            {
                this.scannerSetup.setParameterString(ParameterIdentifier, ParameterStringValue);
                result = true;
            }
            catch (velrara.pdc.DLScannerSetupException)
            {
                result = false;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Gets a generic parameter. Returns only true or false.
        /// </summary>
        /// <param name="ParameterIdentifier"></param>
        /// <param name="ParameterValue"></param>
        /// <returns></returns>
        public bool GetParameter(uint ParameterIdentifier, ref uint ParameterValue)
        {
            bool result = false;

            try
            {
                ParameterValue = this.scannerSetup.getParameter(ParameterIdentifier);
                result = true;
            }
            catch (velrara.pdc.DLScannerSetupException)
            {
                result = false;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Gets a string parameter. Returns only true or false.
        /// </summary>
        /// <param name="ParameterIdentifier"></param>
        /// <param name="ParameterStringValue"></param>
        /// <returns></returns>
        public bool GetParameterString(uint ParameterIdentifier, ref string ParameterStringValue)
        {
            bool result = false;
            try
            {
                ParameterStringValue = this.scannerSetup.getParameterString(ParameterIdentifier);
                result = true;
            }
            catch (velrara.pdc.DLScannerSetupException)
            {
                result = false;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Retrieves the current active device reader type 
        /// </summary>
        /// <returns></returns>
        public ReaderTypeProductionID GetCurrentReaderType()
        {
            // The device's reader type is returned as is. No mapping to m_invalidParameterValue
            // happens here.
            return (velrara.pdc.ReaderTypeProductionID)scannerSetup.GetCurrentReaderType();
        }
        /// <summary>
        /// Enable or Disable Keyboard Emulation on the active scanning engine. Set parameter: 
        /// SCAN_PARAM_KEYBOARD_EMULATION (loadable by D500 code(action/parameter) 127/7)
        /// </summary>
        /// <param name="enable">True - enable it, False - disable it.</param>
        /// <returns></returns>
        public bool EnableKeyboarEmulation(bool enable)
        {
            bool result = false;

            // The device parameter takes 1 for enabled and 0 for disabled.
            uint param = enable ? 1u : 0u;
            result = this.SetParameter(velrara.pdc.SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION, param);
            return result;
        }
        /// <summary>
        /// Enable or Disable Keyboard Emulation on the active scanning engine. Set parameter: 
        /// SCAN_PARAM_KEYBOARD_EMULATION (loadable by D500 code(action/parameter) 127/7)
        /// </summary>
        /// <param name="enable">True - enable it, False - disable it.</param>
        /// <returns></returns>
        public bool EnableKeyboardEmulation(bool enable)
        {
            bool result = false;

            // Both public names end up setting SCAN_PARAM_KEYBOARD_EMULATION, and this one
            // forwards to the other.
            result = this.EnableKeyboarEmulation(enable);
            return result;
        }
        /// <summary>
        /// Set Postamble str, valid only if the reader selected is a Linear, an Imager or a Laser reader. 
        /// The parameter identifier in fact depends on the reader found.
        /// </summary>
        /// <returns></returns>
        public bool SetPostambleString(string Postamble)
        {
            velrara.pdc.ReaderTypeProductionID eReader;
            uint ParId = m_invalidParameterValue;
            bool result = false;

            eReader = this.scannerSetup.GetCurrentReaderType();

            if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_LINEAR_CCD)
                ParId = (uint)velrara.pdc.BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING;
            else if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_IMAGER)
                ParId = (uint)velrara.pdc.IMAGER_Parameters.IMAGER_PARAM_POSTAMBLE_STRING;
            else if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_LASER)
                ParId = (uint)velrara.pdc.BBCR_Parameters.BBCR_PARAM_POSTAMBLE_STRING;

            // Reader types other than linear CCD, imager and laser leave the sentinel id in place,
            // so false is returned without calling the device.
            if (ParId != m_invalidParameterValue)
                result = SetParameterString(ParId, Postamble);

            return result;
        }
        /// <summary>
        /// Set Preamble str, valid only if the reader selected is a Linear, an Imager or a Laser reader. 
        /// The parameter identifier in fact depends on the reader found.
        /// </summary>
        /// <returns></returns>
        public bool SetPreambleString(string Preamble)
        {
            velrara.pdc.ReaderTypeProductionID eReader;
            uint ParId = m_invalidParameterValue;
            bool result = false;

            eReader = this.scannerSetup.GetCurrentReaderType();

            if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_LINEAR_CCD)
                ParId = (uint)BCD_Parameters.BCD_PARAM_PREAMBLE_STRING;
            else if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_IMAGER)
                ParId = velrara.pdc.IMAGER_Parameters.IMAGER_PARAM_PREAMBLE_STRING;
            else if (eReader == velrara.pdc.ReaderTypeProductionID.READER_TYPE_LASER)
                ParId = velrara.pdc.BBCR_Parameters.BBCR_PARAM_PREAMBLE_STRING;


            // As with the postamble, any other reader type returns false without writing.
            if (ParId != m_invalidParameterValue)
                result = SetParameterString(ParId, Preamble);

            return result;
        }

        /// <summary>
        /// Gets the version of the Scanner
        /// </summary>
        public string About
        {
            // The version is appended with no separator. For example, a Laser instance yields
            // "Laser3.0.2".
            get { return this.GetType().Name + "3.0.2"; }
        }
        /// <summary>
        /// Enables or disables the scanner engine. When enabled, the scan always enabled and soft trigger
        /// parameters are set, when disabled they are cleared.
        /// The value of this property represents the actual state of the engine.
        /// </summary>
        public bool ScannerEnabled
        {
            get
            {
                // Calling init first makes the first read create the scanner. At run time the
                // device state is returned, not the stored field.
                this.init();
                if (myDesignMode)
                    return this.scannerEnabled;
                else
                    return this.scanner.isScanEnabled();
            }
            set
            {
                // The field is stored before init so that design mode keeps the value for the
                // designer.
                this.scannerEnabled = value;
                init();
                if (!myDesignMode)
                {
                    if (value)
                    {
                        // Both parameters are set before scanning is enabled. Their SetParameter
                        // results are not checked.
                        SetParameter(velrara.pdc.SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED, 1);
                        SetParameter(velrara.pdc.SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER, 1);
                        this.scanner.scanEnable();
                    }
                    else
                    {
                        SetParameter(velrara.pdc.SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED, 0);
                        SetParameter(velrara.pdc.SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER, 0);
                        this.scanner.scanDisable();
                    }
                }
            }
        }
        /// <summary>
        /// The function "pushes" the device soft trigger.
        /// </summary>
        public void PressTrigger()
        {
            // Ensures the scanner exists before the trigger press is sent.
            init();
            this.scanner.pressSoftTrigger();
        }
        /// <summary>
        /// This function "releases" the device soft trigger.
        /// </summary>
        public void ReleaseTrigger()
        {
            init();
            this.scanner.releaseSoftTrigger();
        }
        /// <summary>
        /// Initializes the scanner engine
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            // Calls the scanner directly without the lazy init, so it requires the scanner object
            // created at run-time construction.
            return this.scanner.init();
        }
        /// <summary>
        /// De-Initializes the scanner engine
        /// </summary>
        public void DeInit()
        {
            // Like Init, this relies on the scanner object already existing.
            this.scanner.deinit();
        }
        /// <summary>
        /// Gets/Sets the timeout for the scan, if not specified the default value is 5000. Only values
        /// from 500 to 10000 are taken. In case of error 0 is returned.
        /// </summary>
        public int ScanTimeout
        {
            get
            {
                this.init();
                if (myDesignMode)
                    return (int)this.scanTimeout;
                else
                {
                    try
                    {
                        // Returns 0 if the device read fails, and 0 is outside the 500..10000
                        // range the setter accepts.
                        return (int)this.scannerSetup.getParameter(SCAN_Parameters.SCAN_PARAM_TIMEOUT);
                    }
                    catch (DLScannerSetupException ex)
                    {
                        return 0;
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
            }
            set
            {
                this.init();
                // Values outside 500..10000 are ignored, but the stored timeout is still written
                // to the device below. For example, setting 20000 after the default leaves 5000
                // and writes 5000 again.
                if (value >= 500 && value <= 10000)
                    this.scanTimeout = (uint)value;

                if (!myDesignMode)
                    try
                    {
                        this.scannerSetup.setParameter(SCAN_Parameters.SCAN_PARAM_TIMEOUT, this.scanTimeout);
                    }
                    catch (DLScannerSetupException ex)
                    {
                    }
                    catch (Exception)
                    {
                    }
            }
        }
        /// <summary>
        /// Gets/Sets the behaviour expected at run time to apply configuration parameters set at design time or not.
        /// The dafault value is false.
        /// </summary>
        public bool ApplyDesignTimeConfiguration
        {
            get { return applyDesignTimeCfg; }
            set { applyDesignTimeCfg = value; }
        }
        /// <summary>
        /// Gets/Sets the configuration modified at design time. The internal string represenatation follows
        /// a simple xml schema representing an engine configuration.
        /// </summary>
        public string Configuration
        {
            get
            {
                // The value is computed once and cached. In design mode it comes from the
                // configuration assembly for this engine's scanner type; at run time it is ""
                // until a configuration is applied.
                if (this.configuration == null)
                {
                    if (myDesignMode) this.configuration = initConfiguration(this.getScannerType());
                    else this.configuration = "";
                }
                return this.configuration;
            }
            set
            {
                this.init();

                if (this.myDesignMode)
                    this.configuration = value;
                else
                {
                    // The flag is checked at the moment of assignment, so
                    // ApplyDesignTimeConfiguration must already be true when Configuration is set.
                    // Otherwise the value is dropped and the getter keeps returning "" at run
                    // time.
                    if (this.applyDesignTimeCfg)
                    {
                        MyApply mya = new MyApply(this.scannerSetup); //implementation of interface ApplyTo
                        CfgParser cnfP = new CfgParser();
                        // If the XML is malformed or a node has no value, the exception reaches
                        // the caller and configuration is not updated. Parameters handled before
                        // the failing node stay set on the device.
                        cnfP.Parse(value, mya);
                        this.configuration = value; //if code arrives here all parameters have been applied
                    }
                }
            }
        }
        /// <summary>
        /// Gets string data udnerlying in the readable code. To be used with textual codes
        /// </summary>
        public string BarcodeDataAsText
        {
            get
            {
                return this.scanner.BarcodeDataAsText;
            }
        }
        /// <summary>
        /// Gets raw data udnerlying in the readable code. To be used with binary codes (i.e. 2D codes)
        /// </summary>
        public byte[] BarcodeDataAsByteArray
        {
            get
            {
                return this.scanner.BarcodeDataAsByteArray;
            }
        }
        /// <summary>
        /// Gets the current decoded bar code identifier 
        /// </summary>
        public BARCODE_Identifier BarcodeTypeAsIdentifier
        {
            get
            {
                return this.scanner.BarcodeTypeAsIdentifier;
            }
        }
        /// <summary>
        /// Gets the current decoded bar code identifier as a char string
        /// </summary>
        public string BarcodeTypeAsAIMIdentifier
        {
            get
            {
                return this.scanner.BarcodeTypeAsAIMIdentifier;
            }
        }
        /// <summary>
        /// Gets the current decoded bar code identifier as a mnemonic description
        /// </summary>
        public string BarcodeTypeAsText
        {
            get
            {
                return this.scanner.BarcodeTypeAsText;
            }

        }
        /******************************PRIVATE HELPER METHODS*****************************/
        /// <summary>
        /// Abstract method to set a specific scanner object
        /// </summary>
        protected abstract void initScannerObject();
        /// <summary>
        /// Gets the array of parameters not to be used on the given scanner, thus hidden
        /// </summary>
        /// <returns></returns>
        protected abstract int[] getHiddenItems();
        /// <summary>
        /// Gets the type description of this scanner.
        /// </summary>
        /// <returns></returns>
        protected abstract string getScannerType();
        /// <summary>
        /// Initializer method for setting up the run-time environmet
        /// </summary>
        protected void init()
        {
            if (this.myDesignMode)
                return;

            // The scanner is created only once, on the first call that finds it null.
            // initScannerObject must assign this.scanner, because the listener is attached to it
            // on the next lines.
            if (scanner == null)
            {
                this.initScannerObject();
                this.scannerSetup = new velrara.pdc.DLScannerSetup();
                this.listener = new DLScannerListener(this.scanner_notify);
                this.scanner.Listeners += this.listener;
            }
        }
        /// <summary>
        /// Returns if in design or run mode.
        /// </summary>
        protected bool myDesignMode
        {
            get
            {
                // Any platform string that does not contain "WINCE" counts as design mode, so a
                // desktop run also takes the design-time paths. The value is recomputed on every
                // access.
                string platform = System.Environment.OSVersion.Platform.ToString().ToUpper();
                if (platform.IndexOf("WINCE") != -1) return false;
                return true;
            }
        }

        /**********************ASSEMBLY AND TYPE LOADING************************/
        private static bool loadAssemblyAndType()
        {
            // The assembly and type are cached in static fields shared by all engines. Once both
            // are found, later calls return true without loading again.
            if (loadedAssembly == null && ObjType == null)
            {
                if (ASSEMBLY_LOAD_FROM_FILE)
                {
                    try
                    {
                        // The "Program Files" path is tried first. If that load throws, the other
                        // path is tried, and an exception from the second attempt propagates.
                        loadedAssembly = System.Reflection.Assembly.LoadFrom(PATH_32 + VELRARA_PART_PATH);
                    }
                    catch (Exception e)
                    {
                        loadedAssembly = System.Reflection.Assembly.LoadFrom(PATH_64 + VELRARA_PART_PATH);
                    }
                }
                else               
                {
                    // The resource name must match the embedded file's manifest name exactly. If
                    // no such resource exists, the stream is null.
                    System.IO.Stream stream =
                        System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
                                "velrara.datacapture.ScanConfig.dll");
                    int size = (int)stream.Length;
                    byte[] ass = new byte[size];
                    stream.Read(ass, 0, size);
                    stream.Close();

                    Type assembly = Type.GetType("System.Reflection.Assembly");
                    System.Reflection.MethodInfo loadMethod =
                    assembly.GetMethod("Load", new Type[] { (new byte[0]).GetType() });
                    loadedAssembly = (System.Reflection.Assembly)loadMethod.Invoke(null, new object[] { ass });
                }

                if (loadedAssembly != null)
                {
                    ObjType = loadedAssembly.GetType("Mobile.ScanConfig");

                    if (ObjType != null)
                    {
                        return true;
                    }
                    else
                    {
                        // The assembly is cleared when the type is missing, so the next call
                        // attempts the whole load again.
                        loadedAssembly = null;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            else
                return true;
        }

        /// <summary>
        /// Load failures are shown in a message box and swallowed, and the result is "" when the
        /// type is unavailable. Exceptions thrown by the reflected init or GetConfigString calls
        /// are not caught here.
        /// </summary>
        private static string initConfiguration(string SCANNER_TYPE)
        {
            try
            {
                loadAssemblyAndType();
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception in loadAssemblyAndType : " + e.Message);
            }

            if (ObjType != null)
            {
                object setupObject = System.Activator.CreateInstance(ObjType);

                System.Reflection.MethodInfo load = ObjType.GetMethod("init");
                load.Invoke(setupObject, new object[2] { SCANNER_TYPE, null });

                return (String)ObjType.GetMethod("GetConfigString").Invoke(setupObject, null);
            }
            else
                return "";
        }

        /// <summary>
        /// Returns null, not "", when the configuration type cannot be loaded. The order is init,
        /// then SetConfigString, then ShowConfig, and the result is read back only after the editor
        /// closes.
        /// </summary>
        private static string showPropertyEditor(string initCfg, string SCANNER_TYPE)
        {
            loadAssemblyAndType();

            object setupObject;

            if (ObjType != null)
            {
                setupObject = System.Activator.CreateInstance(ObjType);

                System.Reflection.MethodInfo load = ObjType.GetMethod("init");
                load.Invoke(setupObject, new object[2] { SCANNER_TYPE, null });

                System.Reflection.MethodInfo setString = ObjType.GetMethod("SetConfigString");
                setString.Invoke(setupObject, new object[1] { initCfg });
            }
            else
                return null;

            ObjType.GetMethod("ShowConfig").Invoke(setupObject, null);
            string cfg = (String)ObjType.GetMethod("GetConfigString").Invoke(setupObject, null);

            return cfg;
        }

        /// <summary>
        /// Returns null when the configuration type is unavailable.
        /// </summary>
        private static string getCallingMethod(int backLevel)
        {
            string ret = "";

            loadAssemblyAndType();

            if (ObjType != null)
            {
                object setupObject = System.Activator.CreateInstance(ObjType);

                ret = (String)ObjType.GetMethod("UtilityGetCallingMethod").Invoke(setupObject, new object[1] { backLevel });
            }
            else
                return null;

            return ret;
        }

    }

    /// <summary>
    /// Represents a Scanning engine and related parameters/settings for a finger type Laser Scanner device.
    /// </summary>
    public class Laser : ScannerEngine
    {
        /***************PRIVATE/PROTECTED HELPER METHODS*************/
        protected override void initScannerObject()
        {
            // The design-mode check repeats the one in init, so a direct call still creates no
            // scanner in the designer.
            if (myDesignMode)
                return;

            this.scanner = new velrara.pdc.DLScanner();
        }

        /// <summary>
        /// Marks the scan timeout parameter as one this engine does not expose.
        /// </summary>
        protected override int[] getHiddenItems()
        {
            int[] items = new int[1];
            items[0] = (int)SCAN_Parameters.SCAN_PARAM_TIMEOUT;
            return items;
        }

        protected override string getScannerType()
        {
            return "SE1200";
        }
        /// <summary>
        /// Gets the current associated scanner object
        /// </summary>
        public DLScanner DLScanner
        {
            get
            {
                return this.scanner;
            }
        }
    }

    /// <summary>
    /// Walks a configuration XML tree and hands each enabled leaf parameter to an ApplyTo
    /// implementation.
    /// </summary>
    class CfgParser
    {
        public void Parse(string xmltext, ApplyTo applyTo)
        {
            // StartParsing runs before the XML is loaded, so a malformed string still produces a
            // StartParsing call with no matching FinishParsing.
            applyTo.StartParsing();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the text are not fetched.
            doc.XmlResolver = null;
            doc.InnerXml = xmltext;
            this.Parse(doc.DocumentElement, applyTo);

            applyTo.FinishParsing();
        }
        private void Parse(System.Xml.XmlNode node, ApplyTo applyTo)
        {
            // FOLDER and ROOT are containers and are walked recursively. Every other child,
            // including text and comment nodes, is treated as a parameter leaf.
            if (node.Name.Equals("FOLDER") || node.Name.Equals("ROOT"))
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    System.Xml.XmlNode child = node.ChildNodes[i];

                    this.Parse(child, applyTo);
                }
            }
            else
            {
                string isChecked = null; //default is to apply it            
                // Text and comment nodes have null Attributes, so this check makes them fall
                // through as unchecked-free leaves without an id.
                if (node.Attributes != null && node.Attributes.GetNamedItem("strChecked") != null)
                    isChecked = node.Attributes.GetNamedItem("strChecked").Value;

                // Only the exact text of bool.FalseString ("False") disables an item, because the
                // comparison is case-sensitive. "false" or "0" still applies it.
                bool checkIsTrue = true;
                //Only strChecked = false means the item should not be considered
                if (isChecked != null && bool.FalseString.Equals(isChecked))
                    checkIsTrue = false;

                if (checkIsTrue)
                {
                    string id = null;
                    if (node.Attributes != null && node.Attributes.GetNamedItem("strId") != null)
                        id = node.Attributes.GetNamedItem("strId").Value;

                    // A leaf with no strId, or an empty one, is skipped without error.
                    if (id != null && id.Length > 0)
                    {
                        string strValue = null;
                        if (node.Attributes.GetNamedItem("strValue") != null)
                            strValue = node.Attributes.GetNamedItem("strValue").Value;

                        string strValueNum = null;
                        if (node.Attributes.GetNamedItem("strValueNum") != null)
                            strValueNum = node.Attributes.GetNamedItem("strValueNum").Value;

                        // Only the exact value "STRING" selects a string parameter. A missing or
                        // different strParType means numeric, which then requires strValueNum.
                        bool typeString = false;
                        if (node.Attributes.GetNamedItem("strParType") != null)
                            typeString = node.Attributes.GetNamedItem("strParType").Value.Equals("STRING");

                        // This exception stops the whole parse, and FinishParsing is not called
                        // for this run.
                        if (((typeString == true) && (strValue == null)) || ((typeString == false) && (strValueNum == null)))
                            throw new Exception("Assertion: value cannot be null");

                        applyTo.SetParameter(id, strValue, strValueNum, typeString);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies each parsed parameter directly to the given setup object. Failures are swallowed per
    /// parameter, so one bad entry does not stop the others.
    /// </summary>
    class MyApply : ApplyTo
    {
        DLScannerSetup _scannerSetup = null;
        public MyApply(DLScannerSetup scannersetup)
        {
            _scannerSetup = scannersetup;
        }
        public void StartParsing()
        {
        }

        public void FinishParsing()
        {
        }

        public void SetParameter(string id, string strValue, string valueNum, bool typeIsString)
        {
            try
            {
                if (typeIsString)
                {
                    string dummy = "SetParameterStr id[" + id + "] value[" + strValue + "]";
                    // uint.Parse throws for non-numeric or out-of-range ids, such as "-1" or
                    // "4294967296". The catch below skips that one parameter, and parsing
                    // continues with the next node.
                    _scannerSetup.setParameterString(uint.Parse(id), strValue);
                }
                else
                {
                    string dummy = "SetParameter: id[" + id + "] valuenum[" + valueNum + "]";
                    _scannerSetup.setParameter(uint.Parse(id), uint.Parse(valueNum));
                }
            }
            catch (DLScannerSetupException ex)
            {
            }
            catch (Exception e)
            {
            }
        }
    }

    /// <summary>
    /// Represents a Scanning engine and related parameters/settings for a linear imager Scanner device.
    /// </summary>
    public class LinearCCD : ScannerEngine
    {
        /**************** PRIVATE/PROTECTED HELPER METHODS *************/
        protected override void initScannerObject()
        {
            // Like the laser engine, this creates the scanner only at run time.
            if (myDesignMode)
                return;

            this.scanner = new velrara.pdc.DLScanner();
        }

        protected override int[] getHiddenItems()
        {
            int[] items = new int[1];
            items[0] = (int)SCAN_Parameters.SCAN_PARAM_TIMEOUT;
            return items;
        }

        protected override string getScannerType()
        {
            return "SE2223";
        }
        /// <summary>
        /// Gets the current associated scanner object
        /// </summary>
        public DLScanner DLScanner
        {
            get
            {
                return this.scanner;
            }
        }

    }
}
