using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace velrara.pdc
{
    /// Definition of SCAN Parameters values to use with DLScannerSetup.getParameter and DLScannerSetup.setParameter.
    /// Each SCAN parameter has some variation on the values to be used.
    public class SCAN_Parameters
    {
        /// <summary>
        /// Scan Parameter Timeout to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_TIMEOUT = 0x4000001;
        /// <summary>
        /// Scan Parameter BeeperDuration to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_BEEPER_DURATION = 0x4000002;
        /// <summary>
        /// Scan Parameter Beeper Frequency to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_BEEPER_FREQUENCY = 0x4000003;
        /// <summary>
        /// Scan Parameter LED NumOfPulses to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_LED_NUM_OF_PULSES = 0x4000004;
        /// <summary>
        /// Scan Parameter LED PulseDuration to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_LED_PULSE_DURATION = 0x4000005;
        /// <summary>
        /// Scan Parameter ContinuousMode to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_CONTINUOUS_MODE = 0x4000006;
        /// <summary>
        /// Scan Parameter KeyboardEmulation to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_KEYBOARD_EMULATION = 0x4000007;
        /// <summary>
        /// Scan Parameter SoftTrigger to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_SOFT_TRIGGER = 0x4000008;
        /// <summary>
        /// Scan Parameter ScanAlwaysEnabled to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_SCAN_ALWAYS_ENABLED = 0x4000009;
        /// <summary>
        /// Scan Parameter Beeper Type to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_BEEPER_TYPE = 0x400000A;
        /// <summary>
        /// Scan Parameter Green spot duration to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_GREEN_SPOT_DURATION = 0x400000B;
        /// <summary>
        /// Scan Parameter LedKeyPad to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_LED_KEYPAD = 0x400000C;
        /// <summary>
        /// Scan Parameter RemoveNotPrintableChar to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_REMOVE_NOTPRINTABLE_CHAR = 0x400000D;
        /// <summary>
        /// Scan Parameter scan button to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_SCAN_BUTTON = 0x400000E;
        /// <summary>
        /// Scan Parameter Scan AIM mode to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_AIM_MODE = 0x400000F;
        /// <summary>
        /// Scan Parameter Scan AIM duration to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_AIM_DURATION = 0x4000010;
        /// <summary>
        /// Scan Parameter GoodReadSoundFile to use with DLScannerSetup.getParameter
        /// and DLScannerSetup.setParameter.
        /// </summary>
        public static	uint SCAN_PARAM_GOOD_READ_SOUND_FILE = 0x4000200;
        /// <summary>
        /// Scan Parameter SCAN_PARAM_DISABLE value 0
        /// </summary>
        public static	uint SCAN_PARAM_DISABLE = 0;
        /// <summary>
        /// Scan Parameter SCAN_PARAM_ENABLE value 1
        /// </summary>
        public static	uint SCAN_PARAM_ENABLE  = 1;
        /// <summary>
        /// Scan Parameter SCAN_PARAM_SCAN_DISABLE_AFTER_READ_REQUEST values 2
        /// </summary>
        public static	uint SCAN_PARAM_SCAN_DISABLE_AFTER_READ_REQUEST = 2;
        /// <summary>
        /// Scan Parameter SCAN_PARAM_KBD_EMUL_BY_CLIPBOARD values 2
        /// </summary>
        public static	uint SCAN_PARAM_KBD_EMUL_BY_CLIPBOARD = 2;
        /// <summary>
        /// Scan Parameters SCAN_PARAM_BEEPER_TYPE and SCAN_PARAM_BPR_TYPE values
        /// </summary>
        public static	uint SCAN_PARAM_BPR_DUAL_TONE = 0;
        /// <summary>
        /// Scan Parameters SCAN_PARAM_BEEPER_TYPE and SCAN_PARAM_BPR_TYPE values
        /// </summary>
        public static	uint SCAN_PARAM_BPR_MONO_TONE = 1;
    }


    /// <summary>
    /// Container class for barcode scanning operations
    /// </summary>
    public class DLScanner : System.IDisposable
    {
		#region Private constants
		/// <summary>
		/// Watch for label received messages
		/// </summary>
		internal const uint	WM_Label = 0x401;
		/// <summary>
		/// Watch for scan procedure start
		/// </summary>
		internal const uint	WM_StartScanning = 0x402;
		/// <summary>
		/// Watch for scan procedure stop
		/// </summary>
		internal const uint	WM_StopScanning = 0x403;
		/// <summary>
		/// Watch for scan procedure timeout
		/// </summary>
		internal const uint	WM_TimeOut = 0x404;
		#endregion

		/// <summary>
		/// Any exception thrown by a listener is swallowed here. This keeps a faulty handler from
		/// escaping into MonitorWindow.WndProc, which must still go on to call base.WndProc. A null
		/// Listeners means the event is simply dropped.
		/// </summary>
		protected void notifyListerners(DLScannerEvent	sdkEvent)
		{
			try 
			{
				if(Listeners != null) 
				{
					Listeners.Invoke(sdkEvent, this);
				}
			}
			catch {}
		}

        #region Native Code import
    	[DllImport("sedapi.DLL", EntryPoint="?W_Create@DLScannerCWrapper@@SAPAVDLScanner@@XZ")]
        private static extern int InternalCreateThisClass();
    	[DllImport("sedapi.DLL", EntryPoint="?W_Destroy@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void InternalDestroyThisClass( int pThis );
        [DllImport("sedapi.DLL", EntryPoint="?W_Init@DLScannerCWrapper@@SA_NPAVDLScanner@@@Z")]
        private static extern bool InternalInit(   int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_Deinit@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern bool InternalDeinit(   int pThis );

    	[DllImport("sedapi.DLL", EntryPoint="?W_RegisterLabelMessage@DLScannerCWrapper@@SAXPAVDLScanner@@PAUHWND__@@I@Z")]
        private static extern void InternalRegisterLabelMessage(  int pThis,
                                                                    IntPtr hWND,
                                                                    uint uMsg );


    	[DllImport("sedapi.DLL", EntryPoint="?W_RegisterStartScanningMessage@DLScannerCWrapper@@SAXPAVDLScanner@@PAUHWND__@@I@Z")]
        private static extern void InternalRegisterStartScanningMessage(  int pThis,
                                                                    IntPtr hWND,
                                                                    uint uMsg );

    	[DllImport("sedapi.DLL", EntryPoint="?W_RegisterStopScanningMessage@DLScannerCWrapper@@SAXPAVDLScanner@@PAUHWND__@@I@Z")]
        private static extern void InternalRegisterStopScanningMessage(  int pThis,
                                                                    IntPtr hWND,
                                                                    uint uMsg );

    	[DllImport("sedapi.DLL", EntryPoint="?W_RegisterTimeOutMessage@DLScannerCWrapper@@SAXPAVDLScanner@@PAUHWND__@@I@Z")]
        private static extern void InternalRegisterTimeOutMessage(  int pThis,
                                                                    IntPtr hWND,
                                                                    uint uMsg );
        #region Scan Control Routines
        [DllImport("sedapi.DLL", EntryPoint="?W_ScanEnable@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void InternalScanEnable(  int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_ScanDisable@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void InternalScanDisable(  int pThis );

	    [DllImport("sedapi.DLL", EntryPoint="?W_IsScanEnabled@DLScannerCWrapper@@SA_NPAVDLScanner@@@Z")]
        private static extern bool InternalIsScanEnabled(  int pThis);
		#endregion

		#region Barcode Retrieval Routines
        /// <summary>
        /// BufSize is passed in characters by every caller, never in bytes.
        /// </summary>
        [DllImport("sedapi.DLL", EntryPoint="?W_GetLabelText@DLScannerCWrapper@@SAIPAVDLScanner@@PAGI@Z")]
        private static extern uint InternalGetLabelText( int pThis,
                                                         [MarshalAs(UnmanagedType.LPArray, SizeConst=1024)] 
                                                          byte[] lpBuff,
                                                          uint BufSize );


	    [DllImport("sedapi.DLL", EntryPoint="?W_GetBarcodeAIMIdentifierTextLength@DLScannerCWrapper@@SAIPAVDLScanner@@@Z")]
        private static extern uint InternalGetBarcodeAIMIdentifierTextLength(  int pThis);

        
        [DllImport("sedapi.DLL", EntryPoint="?W_GetBarcodeAIMIdentifierText@DLScannerCWrapper@@SAIPAVDLScanner@@PAGI@Z")]
        private static extern uint InternalGetBarcodeAIMIdentifierText( int pThis,
                                                         [MarshalAs(UnmanagedType.LPArray, SizeConst=1024)] 
                                                          byte[] lpBuff,
                                                          uint BufSize );


	    [DllImport("sedapi.DLL", EntryPoint="?W_GetBarcodeTypeLength@DLScannerCWrapper@@SAIPAVDLScanner@@@Z")]
        private static extern uint InternalGetBarcodeTypeLength(  int pThis );


        [DllImport("sedapi.DLL", EntryPoint="?W_GetBarcodeType@DLScannerCWrapper@@SAIPAVDLScanner@@PAGI@Z")]
        private static extern uint InternalGetBarcodeType( int pThis,
                                                         [MarshalAs(UnmanagedType.LPArray, SizeConst=1024)] 
                                                          byte[] lpBuff,
                                                          uint BufSize );


        [DllImport("sedapi.DLL", EntryPoint="?W_GetIdentifier@DLScannerCWrapper@@SAHPAVDLScanner@@@Z")]
        private static extern BARCODE_Identifier InternalGetIdentifier(  int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetLabelTextLength@DLScannerCWrapper@@SAIPAVDLScanner@@@Z")]
        private static extern uint InternalGetLabelTextLength(  int pThis );

        
        [DllImport("sedapi.DLL", EntryPoint="?W_PressSoftTrigger@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void InternalPressSoftTrigger(  int pThis );

	    [DllImport("sedapi.DLL", EntryPoint="?W_ReleaseSoftTrigger@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void InternalReleaseSoftTrigger(  int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetBinaryData@DLScannerCWrapper@@SAIPAVDLScanner@@PAEI@Z")]
        	private static extern uint InternalGetBinaryData( int pThis,
                                                          byte[] lpBuff,
                                                          uint BufSize );

		[DllImport("sedapi.DLL", EntryPoint="?W_GetBinaryDataLength@DLScannerCWrapper@@SAIPAVDLScanner@@@Z")]
	       private static extern uint InternalGetBinaryDataLength(  int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetScanPressEventName@DLScannerCWrapper@@SAPBGPAVDLScanner@@@Z")]
        private static extern IntPtr InternalGetScanPressEventName(  int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetScanReleaseEventName@DLScannerCWrapper@@SAPBGPAVDLScanner@@@Z")]
        private static extern IntPtr InternalGetScanReleaseEventName( int pThis );

		#endregion

        #region Trigger Read Routine
        /// <summary>
        /// The native result is received as a uint and cast to DLReadResult by read().
        /// </summary>
        [DllImport("sedapi.DLL", EntryPoint="?W_Read@DLScannerCWrapper@@SA?AW4DLReadResult@DLScanner@@PAV3@@Z")]
        private static extern uint InternalRead(  int pThis );
        #endregion

        #region Monitor deregistration statements (for internal use only)
		/// <summary>
		/// This routine instructs the scanner to NOT send a WM_Label message to TheWindowHandle when a label is decoded
		/// </summary>
		[DllImport("sedapi.DLL", EntryPoint="?W_DeregisterLabelMessage@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void	DeregisterLabelMessage( int pThis );

		/// <summary>
		/// This routine instructs the scanner to NOT send a WM_StartScanning message to TheWindowHandle when scanning begins
		/// </summary>
		[DllImport("sedapi.DLL", EntryPoint="?W_DeregisterStartScanningMessage@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void	DeregisterStartScanningMessage( int pThis );

		/// <summary>
		/// This routine instructs the scanner to NOT send a WM_StopScanning message to TheWindowHandle when scanning ends
		/// </summary>
		[DllImport("sedapi.DLL", EntryPoint="?W_DeregisterStopScanningMessage@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void	DeregisterStopScanningMessage( int pThis );

		/// <summary>
		/// This routine instructs the scanner to NOT send a WM_TimeOut message if scanning times out
		/// </summary>
		[DllImport("sedapi.DLL", EntryPoint="?W_DeregisterTimeOutMessage@DLScannerCWrapper@@SAXPAVDLScanner@@@Z")]
        private static extern void	DeregisterTimeOutMessage( int pThis );
        #endregion
        #endregion

        #region ### CLASSES AND TYPES USED BY THE SCANNER CLASS ###

        /// <summary>
        /// This enumeration contains the different types of barcode read results. It is used by the DLScanner.read method
        /// </summary>
        public enum DLReadResult
        {
            /// <summary>
            /// The operation was successful, and a label has been decoded
            /// </summary>
            DLReadOK = 0,
            /// <summary>
            /// The operation has timed out without reading any barcode
            /// </summary>
            DLReadFailureForTimeOut = 1,
            /// <summary>
            /// The operation has not been completed because some errors have occurred (no trigger enabled)
            /// </summary>
            DLReadAbort = 2
        }

        /// <summary>
        /// Internal message window class for completing complex barcode operations.
        /// DO NOT USE THIS CLASS
        /// </summary>
        internal class MonitorWindow : MessageWindow
		{
            /// <summary>
            /// This back reference lets the window raise events on the scanner that owns it.
            /// </summary>
            private DLScanner containerClass;

            public MonitorWindow( DLScanner ContainerClass )
			{
                containerClass = ContainerClass;
            }

			/// <summary>
			/// This is the core of the class: here we catch the messages sent by the dll to our window 
			/// and notify the listeners of the container class accordingly
			/// </summary>
			/// <param name="m">Message received</param>
			protected override void WndProc(ref Message m)
			{
				// Only the four message ids registered in attachMonitor raise events. Every
				// message, handled or not, still reaches base.WndProc.
				switch (m.Msg) 
				{
				case	(int)WM_Label:
					// Fire the event
					containerClass.notifyListerners(DLScannerEvent.GoodRead);
					break;
				case	(int)WM_StartScanning:
					// Fire the event
					containerClass.notifyListerners(DLScannerEvent.ScanStarted);
					break;
				case	(int)WM_StopScanning:
					// Fire the event
					containerClass.notifyListerners(DLScannerEvent.ScanStopped);
					break;
				case	(int)WM_TimeOut:
					// Fire the event
					containerClass.notifyListerners(DLScannerEvent.TimeOut);
					break;
                } // switch
				base.WndProc(ref m);
			}
		} // Scanner.MonitorWindow class
        #endregion ### CLASSES AND TYPES USED BY THE SCANNER CLASS ###

        /// <summary>
        /// Zero means no native scanner object exists. Every public operation goes through init(),
        /// which creates the object lazily, and deinit() puts this back to zero.
        /// </summary>
        protected  int      m_thisPointer = 0;

        internal MonitorWindow monitorWindow;

		/// <summary>
		/// Listeners are invoked from MonitorWindow.WndProc, which runs on the thread that created
		/// the window, meaning the thread that constructed this object. Events arrive only while
		/// that thread pumps messages.
		/// </summary>
		public DLScannerListener Listeners;
        /// <summary>
        /// Constructor
        /// </summary>
        public DLScanner()
        {
            // The message window is created in the constructor so that its Hwnd already exists
            // when init() registers it with the native scanner. It is created even if init() is
            // never called.
            monitorWindow = new MonitorWindow(this);
	    }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DLScanner()
        {
            // The finalizer releases the native object when Dispose was never called. Dispose
            // suppresses this so the release happens only once.
            deinit();
        }

        /// <summary>
		/// Initialize internal pointer to the scanner object.
        /// It is not necessary to call this method for a basic barcode scanning,
        /// since it will be automatically invoked if not called before, but it may
        /// be useful in order to enable the System Trigger button for a basic
        /// barcode scanning without opening a Windows CE native scanning application
        /// (I.E. in a user designed application).
		/// </summary>
		/// <returns>
		/// Boolean result of the operation
		/// </returns>
        public bool init()
        {
            bool	res = false;

            // init() can be called any number of times. After the first success it only reports
            // true, without creating or registering anything again.
            if(m_thisPointer == 0)
            {
                m_thisPointer = InternalCreateThisClass();
            	if(m_thisPointer != 0)
                {
                    res = InternalInit(m_thisPointer);
                	if(res)
                    {
                        // Messages are registered only once InternalInit has succeeded, so the
                        // monitor is never attached to an object that failed to initialise.
                        attachMonitor();
                    }
                    else
                    {
                        // Zeroing the pointer after a failed init makes the next init() call try
                        // the whole create-and-init sequence again.
                        m_thisPointer = 0;
                    }
                }
            }
            else
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// This method prepares DLScanner class to associate with it a MonitorWindow object 
        /// that catches the different messages from the manager
        /// </summary>
        protected void attachMonitor()
        {
            // All four notifications go to the same hidden window. Their ids 0x401–0x404 are
            // WM_USER + 1..4, which is what MonitorWindow.WndProc switches on.
            InternalRegisterLabelMessage( m_thisPointer, monitorWindow.Hwnd, WM_Label );
            InternalRegisterStartScanningMessage(m_thisPointer, monitorWindow.Hwnd, WM_StartScanning );
            InternalRegisterStopScanningMessage(m_thisPointer, monitorWindow.Hwnd, WM_StopScanning );
            InternalRegisterTimeOutMessage(m_thisPointer, monitorWindow.Hwnd, WM_TimeOut );
        }

        /// <summary>
        /// This method detaches the monitor from the DLScanner class, which means that this object won't
        /// catch any message any more
        /// </summary>
        protected void detachMonitor()
        {
            // A MissingMethodException raised by the DLL's lack of an export is ignored. If one
            // call throws, the deregistrations after it in this block are skipped.
            try
            {
                DeregisterLabelMessage(m_thisPointer);
                DeregisterStartScanningMessage(m_thisPointer);
                DeregisterStopScanningMessage(m_thisPointer);
                DeregisterTimeOutMessage(m_thisPointer);
            }
            catch (MissingMethodException)
            {
            }
        }

		/// <summary>
        /// Frees allocated resources in DLScanner. 
        /// After deinit has been called, no further operation are possible on current instance.
		/// </summary>
		public void deinit()
        {
            // The zero check makes deinit() harmless to repeat. Dispose, the finalizer and
            // DLRFID.Close all reach it. A later public call will go through init() and create a
            // fresh native object.
            if (m_thisPointer != 0)
            {
                // Detach the MonitorWindow
                detachMonitor();

                // Messages are deregistered before the native object is deinitialised and
                // destroyed, so nothing is posted to the window on behalf of a freed object. The
                // pointer is zeroed last.
                InternalDeinit(m_thisPointer);
                InternalDestroyThisClass(m_thisPointer);
                m_thisPointer = 0;
            }
        }
		
		/// <summary>
		/// Enables basic barcode scanning. It doesn't directly begin a scanning cycle:
        /// after calling this method, pressing the System Trigger button (if any) 
        /// or executing a DLScan.read() will actually enable the CCD.
        /// In order to avoid Velrara native scanning application from monitoring the
        /// System Trigger button, it is recommended to set the value SCAN_ALWAYS_ENABLED
        /// to DISABLE using the DLScannerSetup class, or in the registry adding the Key
        /// [HKEY_LOCAL_MACHINE\\DRIVERS\\BuiltIn\\DL_Scan]
        /// "SCAN_ALWAYS_ENABLED"=dword:00000000
        /// in the registry. This will prevent the Velrara native application from
        /// monitoring the system trigger button. 
        /// (I.E. in a user designed application).
        /// Call scanDisable() after enabling the scanner.
        /// </summary>
		public void scanEnable()
        {
            // When init() fails, scanEnable does nothing and raises no error, unlike the trigger
            // and data methods, which throw NotReady.
            if (init())
            {
                InternalScanEnable(m_thisPointer);
            }
        }

		/// <summary>
		/// Disables basic barcode scanning. 
		/// </summary>
		public void scanDisable()
        {
            // As in scanEnable, a failed init() is silent here.
            if (init())
            {
                InternalScanDisable(m_thisPointer);
            }
        }

		/// <summary>
		/// Verifies whether Scan mode is currently enabled.
		/// </summary>
		/// <returns>
		/// Boolean result of the operation
		/// </returns>
		public bool isScanEnabled()
        {
            bool	isit = false;

            // A failed init() reports false, the same answer as a disabled scanner.
            if (init())
            {
                return InternalIsScanEnabled(m_thisPointer);
            }
            return isit;
        }

		/// <summary>
		/// Simulates a Scanner button press 
		/// </summary>
        public void pressSoftTrigger()
        {
            // Failing to initialise is reported as DLScannerException with NotReady, the pattern
            // used by every data and trigger call below.
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            InternalPressSoftTrigger(m_thisPointer);
        }


		/// <summary>
		/// Simulates a Scanner button release 
		/// </summary>
        public void releaseSoftTrigger()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            InternalReleaseSoftTrigger(m_thisPointer);
        }
        
        
	    /// <summary>
        /// This routine retrieves the read label, as read or filtered by DLScannerSetup.setFilter class.
        /// If no label has been read, it returns an empty string.
	    /// </summary>
	    /// <returns>
        /// Text read by the trigger
	    /// </returns>
        protected string getBarcodeDataAsText()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }

            uint	chrarraysize = 0;
            byte[] BufStr = null;
            // The native length is a count of UTF-16 characters, not bytes.
            chrarraysize = InternalGetLabelTextLength(m_thisPointer);

            uint	sizeof_wchar = 2;
            // The native function InternalGetLabelTextLength returns the number of
            // characters of the decoded data, while the strings are encoded in unicode:
            // each character is 2 bytes long, so the length is multiplied
            // by 2 in order to prepare the buffer for copying data

            chrarraysize *= sizeof_wchar; // Workaround if PocketPC changes wchar size

            // A zero length skips the text call entirely and returns "".
            if (chrarraysize > 0) 
            {
                BufStr = new byte[chrarraysize];
                // The size argument is given in characters, the unit the native call counts in.
                InternalGetLabelText(m_thisPointer, BufStr, chrarraysize/sizeof_wchar);
            }

            if (BufStr!=null)
            {
	    	    // Convert to a C# String with a different encoding
                return System.Text.Encoding.Unicode.GetString(BufStr, 0, (int)chrarraysize);
            }
            return "";
        }
        

        /// <summary>
        /// This routine retrieves the read label, as read or filtered by DLScannerSetup.setFilter class. 
        /// If no label has been read, null is returned.
        /// </summary>
        /// <returns>
        /// Array of bytes containing data read by the trigger
        /// </returns>
        protected byte[] getBarcodeDataAsBinaryArray()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }

            uint	numBytes = 0;
            byte[] BufStr = null;

            try
            {
                // The binary length is already in bytes, so it is not doubled. The result is null
                // when it is 0 or when either export is missing.
                numBytes = InternalGetBinaryDataLength(m_thisPointer);

                if (numBytes > 0) 
                {
                    BufStr = new byte[numBytes];
                    InternalGetBinaryData(m_thisPointer, BufStr, numBytes);
                }
            }
            catch (MissingMethodException)
            {
            }

            return BufStr;
        }

        /// <summary>
        /// This routine returns the current Barcode as an internal identifier code. It should be used when a level of barcode
        /// identification is needed which is different from the standard barcode types used in X3 like EAN-8, EAN-13, CODE-128, DATAMATRIX etc. If scanning configurations (modes)
	    /// are defined so that more than a single decoder is enabled, it allows to identify the exact decoder that has been used, regardless
	    /// of the scanning configuration and modes.
        /// </summary>
        /// <returns>
        /// The BARCODE_Identifier value of last barcode scanned.
        /// </returns>
        protected BARCODE_Identifier getBarcodeTypeAsIdentifier()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            return InternalGetIdentifier(m_thisPointer);
        }

        /// <summary>
        /// This routine retrieves the type of barcode and returns it as a readable text according to the current barcode settings.
        /// If no barcode has been read, it returns an empty string. Every time scanEnable() is executed this routine is reset.
        /// </summary>
        /// <returns>
        /// Text describing barcode read
        /// </returns>
        protected string getBarcodeTypeAsText()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }

            uint chrarraysize = 0;
            byte[] BufStr = null;
            // This first call passes no buffer and a size of 0, and its return value is taken as
            // the character count. Unlike the other text getters, there is no separate length
            // export for the barcode type.
            chrarraysize = InternalGetBarcodeType(m_thisPointer, null, chrarraysize);

            uint sizeof_wchar = 2;
            chrarraysize *= sizeof_wchar; // Workaround if PocketPC changes wchar size

            if (chrarraysize > 0) 
            {
                BufStr = new byte[chrarraysize];
                // The second call fills the buffer, with its size again given in characters, 2
                // bytes each.
                InternalGetBarcodeType(m_thisPointer, BufStr, chrarraysize/sizeof_wchar);
            }

            if (BufStr!=null)
            {
	    	    // Convert to a C# String with a different encoding
                return System.Text.Encoding.Unicode.GetString(BufStr, 0, (int)chrarraysize);
            }
            return "";
        }
        
        /// <summary>
        /// This routine retrieves the Symbology AIM Identifier information for last barcode decoded and returns it as a readable text. If no barcode has been read, it returns
	    /// an empty string. Every time scanEnable() is executed this routine is reset.
        /// </summary>
        /// <returns>
        /// Text describing barcode AIM Identifier
        /// </returns>
        protected string getBarcodeTypeAsAIMIdentifier()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }

            uint chrarraysize = 0;
            byte[] BufStr = null;
            // The AIM identifier length is in characters and is doubled below to size the byte
            // buffer, the same as in getBarcodeDataAsText.
            chrarraysize = InternalGetBarcodeAIMIdentifierTextLength(m_thisPointer);

            uint sizeof_wchar = 2;
            chrarraysize *= sizeof_wchar; // Workaround if PocketPC changes wchar size

            if (chrarraysize > 0) 
            {
                BufStr = new byte[chrarraysize];
                InternalGetBarcodeAIMIdentifierText(m_thisPointer, BufStr, chrarraysize/sizeof_wchar);
            }

            if (BufStr!=null)
            {
            	// Convert to a C# String with a different encoding
                return System.Text.Encoding.Unicode.GetString(BufStr, 0, (int)chrarraysize);
            }
            return "";
        }
        
        /// <summary>
        /// This property is used to retrieve the type of the barcode independently of the method used to trigger or the Manager,
        /// using the DLScan class method getBarcodeTypeAsText()
        /// </summary>
        public string BarcodeTypeAsText 
        {
            get { return getBarcodeTypeAsText(); }
        }
            
        /// <summary>
        /// This property is used to retrieve the internal type of the barcode independently of the method used to trigger or the Manager,
        /// using the DLScan class method getBarcodeTypeAsIdentifier()
        /// </summary>
        public BARCODE_Identifier BarcodeTypeAsIdentifier
        {
            get { return getBarcodeTypeAsIdentifier(); }
        }
            
        /// <summary>
        /// This property is used to retrieve the type of the barcode Symbology AIM Identifier independently of the method used to trigger or the Manager,
        /// using the DLScan class method getBarcodeTypeAsAIMIdentifier()
        /// </summary>
        public string BarcodeTypeAsAIMIdentifier
        {
            get { return getBarcodeTypeAsAIMIdentifier(); }
        }
            
        /// <summary>
        /// This property is used to retrieve the data of the barcode independently of the method used to trigger or the Manager,
        /// using the DLScan class method getBarcodeDataAsText()
        /// </summary>
        public string BarcodeDataAsText 
        {
            get { return getBarcodeDataAsText(); }
        }
                       
        /// <summary>
        /// This property is used to retrieve the data of the barcode independently of the method used to trigger or the Manager,
        /// using the DLScan class method getBarcodeDataAsBinaryArray()
        /// </summary>
        public byte[] BarcodeDataAsByteArray 
        {
            get { return getBarcodeDataAsBinaryArray(); }
        }

                
		/// <summary>
        /// This property retrieves the event name the system signals while trigger pressing.
        /// If no scan has been started an empty string is returned.
		/// </summary>
		/// <returns>
        /// The event name signalled by the system
		/// </returns>
        public string ScanPressEventName
        {
            get
            {
                if (!init())
                {
                    throw new DLScannerException(DLScannerStatus.NotReady);
                }
                string szVal = "";
                try
                {
                    // The returned pointer is only copied into a managed string and is not freed
                    // here. The property returns "" only when the export is missing.
                    IntPtr val = InternalGetScanPressEventName(m_thisPointer);
                    szVal = Marshal.PtrToStringUni(val);
                }
                catch (MissingMethodException)
                {
                }
                return szVal;
            }
        }
                    
		/// <summary>
        /// This property retrieves the event name the system signals while trigger releasing.
        /// If no scan has been started an empty string is returned.
		/// </summary>
		/// <returns>
        /// The event name signalled by the system
		/// </returns>
        public string ScanReleaseEventName
        {
            get
            {
                if (!init())
                {
                    throw new DLScannerException(DLScannerStatus.NotReady);
                }
                string szVal = "";
                try
                {
                    IntPtr val = InternalGetScanReleaseEventName(m_thisPointer);
                    szVal = Marshal.PtrToStringUni(val);
                }
                catch (MissingMethodException)
                {
                }
                return szVal;
            }
        }

		/// <summary>
        /// This routine disables the basic scanning trigger then executes a barcode trigger.
        /// It asks immediately the data of the good read when completes and calls the scanEnable() method.
        /// It guarantees that the pending triggers are disabled when it is called. 
        /// Returns the status of the execution.
		/// </summary>
		/// <returns>
        /// A DLReadResult value
		/// </returns>
        public DLReadResult read()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }

            // This is required since we may call this function
            // while the scanner is continuosly monitoring, and so
            // we don't want to receive WM_Label messages
            detachMonitor();

            DLReadResult locval = DLReadResult.DLReadAbort;
            // DLReadAbort stays the result when the read export is missing from sedapi.DLL, so
            // callers see an abort rather than an exception.
            try
            {
                // The native return is cast straight to DLReadResult. Only 0, 1 and 2 have names
                // in the enum, and any other value passes through unnamed.
                locval = (DLReadResult)InternalRead(m_thisPointer);
            }
            catch (MissingMethodException)
            {
            }

            // ... and this will reallow to receive WM_Label messages
            attachMonitor();

            return locval;
            
        }

        /// <summary>
        /// Implements IDisposable interface
        /// </summary>
        public void Dispose()
        {
            deinit();
            // deinit() has already released the native object, so the finalizer is no longer
            // needed.
            System.GC.SuppressFinalize(this);
        }

	} // Scanner class

    /// <summary>
    /// Container class for RFID scanning operations
    /// </summary>
    public class DLRFID : DLScanner
    {
        /// <summary>
        /// This enumeration contains the access modes for a Tag. It is used by the DLRFID.Open method.
        /// </summary>
        public enum RFIDAccess
        {
            /// <summary>
            /// Read access
            /// </summary>
            Read  = 1,
            /// <summary>
            /// Write access
            /// </summary>
            Write = 2,
            /// <summary>
            /// Read and write access
            /// </summary>
            ReadWrite = Read|Write


        };

        #region Native Code import
        [DllImport("sedapi.DLL", EntryPoint="?W_WriteBinaryData@DLScannerCWrapper@@SAHPAVDLScanner@@PAEI@Z")]
        private static extern bool InternalWriteBinaryData( int pThis,
                                                            byte[] pBuffer, int nBufferSize );

        [DllImport("sedapi.DLL", EntryPoint="?W_WriteText@DLScannerCWrapper@@SAHPAVDLScanner@@PAGI@Z")]
        private static extern bool InternalWriteText( int pThis,
                                                        string text, int nTextSize );

        [DllImport("sedapi.DLL", EntryPoint="?W_Seek@DLScannerCWrapper@@SAKPAVDLScanner@@K@Z")]
	    private static extern uint InternalSeek( int pThis, uint nAddress );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetSector@DLScannerCWrapper@@SAKPAVDLScanner@@K@Z")]
        private static extern uint GetSector( int pThis, uint nBlockNumber );

        [DllImport("sedapi.DLL", EntryPoint="?W_SetDefaultKeys@DLScannerCWrapper@@SAHPAVDLScanner@@@Z")]
        private static extern bool	SetDefaultKeys( int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_GetKeys@DLScannerCWrapper@@SAHPAVDLScanner@@KQAE1PAK@Z")]
        private static extern bool	GetKeys( int pThis, uint nSector, byte[] oKeyA, byte[] oKeyB, uint[] validKey );

        [DllImport("sedapi.DLL", EntryPoint="?W_SetKeys@DLScannerCWrapper@@SAHPAVDLScanner@@KQAE1K@Z")]
        private static extern bool	SetKeys( int pThis, uint nSector, byte[] oKeyA, byte[] oKeyB, uint validKey );
    
        [DllImport("sedapi.DLL", EntryPoint="?W_ReadTrailer@DLScannerCWrapper@@SAHPAVDLScanner@@KQAE1PAK222PAE@Z")]
        private static extern bool	ReadTrailer( int pThis, uint nSector, byte[] oKeyA, byte[] oKeyB, uint[] accessTrailer, uint [] accessData0, uint [] accessData1, uint [] accessData2, byte[] spare );

        [DllImport("sedapi.DLL", EntryPoint="?W_WriteTrailer@DLScannerCWrapper@@SAHPAVDLScanner@@KQAE1KKKKE@Z")]
        private static extern bool	WriteTrailer( int pThis, uint nSector, byte[] oKeyA, byte[] oKeyB,  uint accessTrailer, uint accessData0, uint accessData1, uint accessData2, byte spare );

        #endregion

        public DLRFID():base()
        {
        }
       
	    /// <summary>
	    /// This routine initializes the driver, prepares for a trigger, disables the operator scanner and 
		/// then writes an ASCII string on tag data buffer.
	    /// </summary>
	    /// <param name="text">
		/// ASCII string to write on tag data buffer.
	    /// </param>
	    /// <param name="tagaddress">
        /// Address of the first register to write on tag  
        /// (in byte => range from 0 (1st Byte) to 2047 (2048th byte))
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool Write(string text, uint tagaddress)
        {
            if (!init())
		    {
                throw new DLScannerException(DLScannerStatus.NotReady);
		    }
            // The write position goes through the native seek, unlike reads, which go through the
            // setup parameter in SeekR.
            SeekW(tagaddress);

		    bool res = false;
            try
            {
                // text.Length is a count of characters, and the string is marshalled by the
                // platform's default string rules. A null text throws NullReferenceException here,
                // after the seek has already been issued.
                res = InternalWriteText(m_thisPointer, text, text.Length);
            }
            catch (MissingMethodException)
            {
            }

			return res;
        }
        /// <summary>
	    /// This routine writes an ASCII string on tag data buffer using the last written address.
        /// This mode is not supported: use the Write and Seek methods
	    /// </summary>
	    /// <param name="text">
		/// ASCII string to write on tag data buffer.
	    /// </param>
	    /// <returns>
        /// Result of the operation
        /// </returns>
        public bool Write(string text)
        {
            DLScannerSetup cfg;
            cfg = new DLScannerSetup();
            // The start address is the one stored in the setup parameter
            // RF_PARAM_DATA_BUFFER_ADDRESS, the same parameter SeekR writes.
            uint rfaddress = cfg.getParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESS );
            return this.Write(text, rfaddress);
        }

        /// <summary>
	    /// This routine initializes the driver, prepares for a trigger, disables the operator scanner then
		/// writes an array of bytes on tag data buffer.
        /// </summary>
	    /// <param name="blob">
		/// Array of bytes to write on tag data buffer.
	    /// </param>
	    /// <param name="tagaddress">
        /// Address of the first register to write on tag  
        /// (in byte => range from 0 (1st Byte) to 2047 (2048th byte))
	    /// </param>
        /// <returns>
        /// Result of the operation
        /// </returns>
        public bool WriteBytes(byte[] blob, uint tagaddress)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            SeekW(tagaddress);
            bool res = false;
            try
            {
                // A null blob throws NullReferenceException here, after the seek has already been
                // issued.
                res = InternalWriteBinaryData(m_thisPointer, blob, blob.Length);
            }
            catch (MissingMethodException)
            {
            }

            return res;
        }

        /// <summary>
	    /// This routine writes an array of bytes on tag data buffer using the last written address.
        /// This mode is not supported: use the Write and Seek methods
	    /// </summary>
	    /// <param name="blob">
		/// Array of bytes to write on tag data buffer.
	    /// </param>
	    /// <returns>
        /// Result of the operation
        /// </returns>
        public bool WriteBytes(byte[] blob)
        {
            DLScannerSetup cfg;
            cfg = new DLScannerSetup();
            // The start address comes from the same setup parameter as Write(string).
            uint rfaddress = cfg.getParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESS );
            return this.WriteBytes(blob, rfaddress);
        }

        /// <summary>
        /// This routine initializes the driver, prepares for a tag data write and  
        /// positions the tag pointer to a specific address.
        /// </summary>
	    /// <param name="position">
        /// Address of the first register (in byte => range from 0 (1st Byte) to 2047 (2048th byte))  
        /// that will be the next written or read on the tag
	    /// </param>
        /// <returns>
        /// 0xFFFFFFFF when an error has occurred 
        /// 0 when the starting address has failed 
        /// something else indicates the address has been set
        /// </returns>
        protected uint SeekW(uint position)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            // 0xFFFFFFFF is the error value documented above, and it is also what comes back when
            // the seek export is missing.
            uint val = 0xFFFFFFFF;
            try
            {
                val = InternalSeek(m_thisPointer, position);
            }
            catch (MissingMethodException)
            {
            }
            return val;
        }
	    /// <summary>
        /// This routine initializes the driver and prepares it for a tag data read
	    /// from a specific address.
	    /// </summary>
	    /// <param name="position">
        /// the address of the first register to read on tag
	    /// (in byte => range from 0 (1st Byte) to 2047 (2048th byte))  
	    /// </param>
	    /// <returns>
        /// Status
	    /// </returns>
        protected uint SeekR(uint position)
        {
            // The read address is not sent to the native seek. Instead it is stored in the
            // RF_PARAM_DATA_BUFFER_ADDRESS setup parameter, which the next read() then uses. The
            // position is returned unchanged.
            DLScannerSetup cfg;
            cfg = new DLScannerSetup();
            cfg.setParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESS, position );
            return position;
        }

        /// <summary>
	    /// This routine initializes the driver and prepares it for a tag data read
	    /// from a specific address.
        /// DLRFID class use a trigger type of RF_PARAM_DATA_BUFFER with RF_PARAM_BYTEADDR
        /// and RF_PARAM_ASCII_FORMAT.
	    /// </summary>
	    /// <param name="length">
        /// Length in byte of data to read
        /// </param>
	    /// <returns>
        /// The length to read
	    /// </returns>
        protected uint LengthR(uint length)
        {
            DLScannerSetup         cfg;
            cfg = new DLScannerSetup();
            // These settings select a data-buffer read with byte addressing and ASCII format. The
            // buffer dimension then sets the length, and the length is returned unchanged.
            cfg.setParameter( RF_Parameters.RF_PARAM_READ_TYPE, RF_Parameters.RF_PARAM_DATA_BUFFER );
            cfg.setParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESSING_MODE, RF_Parameters.RF_PARAM_BYTEADDR );
            cfg.setParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_FORMAT, RF_Parameters.RF_PARAM_ASCII_FORMAT );

            cfg.setParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_DIMENSION, length );
            return length;
        }

        /// <summary>
	    /// This routine initializes the driver and executes a tag data read
	    /// from a specific address.
	    /// This mode is not supported: use the Read and Seek methods
	    /// </summary>
	    /// <param name="length">
        /// Length in byte of data to read
        /// </param>
	    /// <param name="tagaddress">
        /// the address of the first register to read on tag
	    /// (in byte => range from 0 (1st Byte) to 2047 (2048th byte))
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
	    public string Read(uint length, uint tagaddress)
        {
            // Address and length must both be stored in the setup before read() runs, because
            // read() takes no arguments and uses only the configured values.
            SeekR( tagaddress );
            LengthR( length );

            string res = "";

            // Any result other than DLReadOK, such as a timeout or an abort, gives "".
            if (read()==DLReadResult.DLReadOK)
            {
                res = BarcodeDataAsText;
            }
            return res;
        }

        /// <summary>
	    /// This routine initializes the driver and executes a tag data read
	    /// from the last address the tag data pointer reached.
	    /// This mode is not supported: use the Read, Seek and StartAddress methods
	    /// </summary>
	    /// <param name="length">
        /// Length in byte of data to read
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
	    public string Read(uint length)
        {
            DLScannerSetup         cfg;
            cfg = new DLScannerSetup();
            // Reading continues from the address last stored by SeekR or by another setup client.
            uint rfaddress = cfg.getParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESS );
            return this.Read(length, rfaddress);
        }

        /// <summary>
	    /// This routine initializes the driver, prepares for a trigger, disables the 
   		/// operator scanner and then executes a tag data read with a specific length
   		/// from a specific address. Data are returned as an array of bytes.
	    /// </summary>
	    /// <param name="length">
        /// Length in byte of data to read.
	    /// </param>
	    /// <param name="tagaddress">
        /// the address of the first register to read on tag
	    /// (in byte => range from 0 (1st Byte) to 2047 (2048th byte))
	    /// </param>
	    /// <returns>
        /// Array of bytes read or null if read has not been done
	    /// </returns>
	    public byte[] ReadBytes(uint length, uint tagaddress)
        {
            SeekR( tagaddress );
            LengthR( length );

            byte[] res = null;

            // Any result other than DLReadOK gives null rather than an empty array.
            if (read()==DLReadResult.DLReadOK)
            {
                res = BarcodeDataAsByteArray;
            }
            return res;
        }

        /// <summary>
	    /// This routine initializes the driver and executes a tag data read
	    /// from the last address the tag data pointer reached.
	    /// This mode is not supported: use the Read, Seek and StartAddress methods
	    /// </summary>
	    /// <param name="length">
        /// Length in byte of data to read
        /// </param>
	    /// <returns>
        /// Array of bytes read or null if read has not been done
        /// </returns>
        public byte[] ReadBytes(uint length)
        {
            DLScannerSetup         cfg;
            cfg = new DLScannerSetup();

            // The address is read from the setup parameter that SeekR writes.
            uint rfaddress = cfg.getParameter( RF_Parameters.RF_PARAM_DATA_BUFFER_ADDRESS );
            return this.ReadBytes(length, rfaddress);
        }

	    /// <summary>
        /// This receives the access mode when a trigger is performed.
	    /// </summary>
	    /// <param name="rw">
        /// Access mode of the tag 
        /// (e.g.RFIDAccess.Read)
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool Open(RFIDAccess rw)
        {
            // Because a failed init() throws, Open only ever returns true.
            bool res = init();

            if( res )
            {
                // Read sets the setup read address to 0, and Write issues a native seek to 0.
                // ReadWrite (3) does both, in that order.
                if((rw&RFIDAccess.Read) != 0)
                {
                    SeekR( 0 );
                }
                if((rw&RFIDAccess.Write) != 0)
                {
                    SeekW( 0 );
                }
            }
		    else
		    {
                throw new DLScannerException(DLScannerStatus.NotReady);
		    }
            return res;
    }

	    /// <summary>
        /// This receives the full access mode when a trigger is performed.
	    /// </summary>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool Open()
        {
            return Open(RFIDAccess.ReadWrite);
        }

	    /// <summary>
        /// This closes the port used for a trigger and frees all resources.
	    /// </summary>
	    public void Close()
        {
            // The native object is released, and any later call on this instance creates it again
            // through init().
            deinit();
        }

	    /// <summary>
	    /// This requests the type of tag found when read.
	    /// </summary>
        /// <returns>
        /// Text describing barcode read
        /// </returns>
        public string TagTypeAsText
        {
            get { return getBarcodeTypeAsText(); }
        }
	    /// <summary>
	    /// This requests the value found when read.
	    /// </summary>
     	/// <returns>
        /// Text read by the trigger
	    /// </returns>
        public string TagDataAsText
        {
            get { return getBarcodeDataAsText(); }
        }
	    /// <summary>
	    /// This requests the value found when read.
	    /// </summary>
	    /// <returns>
        /// Array of bytes containing data read by the trigger
        /// </returns>
        public byte[] TagDataAsByteArray
        {
            get { return getBarcodeDataAsBinaryArray(); }
        }
	    /// <summary>
	    /// This routine fills up the zones of the cards Keys A and B with the keys of  
 	    /// factory production (FF FF FF FF FF FF)
	    /// </summary>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool SetDefaultKeys()
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                res = SetDefaultKeys(m_thisPointer);
            }
            catch (MissingMethodException)
            {
            }
            return res;
        }

	    /// <summary>
        /// This routine determines the sector to which a specified block
	    /// belongs.
	    /// </summary>
        /// <param name="nBlockNumber">
	    /// Block number belonging to the sector to be determined.
	    /// </param>
	    /// <returns>
	    /// The sector number the block specified in the argument nBlockNumber belongs to
	    /// </returns>
        public uint GetSector(uint nBlockNumber)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            // 0xFFFFFFFF is returned when the export is missing. A failed init() throws instead.
            uint	val = 0xFFFFFFFF;
            try
            {
                val = GetSector(m_thisPointer, nBlockNumber);
            }
            catch (MissingMethodException)
            {
            }
            return val;
        }

	    /// <summary>
        /// This routine assigns the access keys specified in the function's argument 
	    /// to the card Key A and B related to a given sector number.
        /// </summary>
	    /// <param name="nSector">
        /// the sector number the passed keys are referred to
	    /// </param>
	    /// <param name="oKeyA">
        /// the new access Key A to be set in the card
	    /// </param>
	    /// <param name="oKeyB">
        /// the new access Key B to be set in the card
	    /// </param>
	    /// <param name="validKey">
        /// DL_VALID_KEY_A if oKeyA is a valid key
		///DL_VALID_KEY_B if oKeyB is a valid key
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool SetKeys(uint nSector, byte[] oKeyA, byte[] oKeyB, uint validKey)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                // The key arrays are passed straight through without length checks here, so their
                // sizes are the caller's responsibility.
                res = SetKeys(m_thisPointer, nSector, oKeyA, oKeyB, validKey);
            }
            catch (MissingMethodException)
            {
            }
            return res;
        }

	    /// <summary>
        /// This routine retrieves the Card's Keys A and B of a given sector.
	    /// </summary>
	    /// <param name="nSector">
        /// the sector number the passed keys are referred to
	    /// </param> 
	    /// <param name="oKeyA">
        /// the access Key A read in the card
	    /// </param> 
	    /// <param name="oKeyB">
        /// the access Key B read in the card
	    /// </param> 
	    /// <param name="validKey">
        /// DL_VALID_KEY_A if oKeyA is a valid key
		/// DL_VALID_KEY_B if oKeyB is a valid key
	    /// </param> 
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool GetKeys(uint nSector, byte[] oKeyA, byte[] oKeyB, uint[] validKey)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                // The key arrays and the one-element validKey array are passed by reference to the
                // native call. The caller reads the results from them after a true return.
                res = GetKeys(m_thisPointer, nSector, oKeyA, oKeyB, validKey);
            }
            catch (MissingMethodException)
            {
            }
            return res;
        }

	    /// <summary>
        /// This routine modifies the content of the Card system sector for each sector. 
		/// Before this instruction is executed, the content of the sector has to be read.
	    /// </summary>
        /// <param name="nSector">
        /// sector of exam
	    /// </param>
	    /// <param name="oKeyA">
	    /// value of the first check (DLKeyA)
	    /// </param>
	    /// <param name="oKeyB">
	    /// value of the second check (DLKeyB)
	    /// </param>
	    /// <param name="accessTrailer">
	    /// Data read from sector with the format defined by the card.
	    /// </param>
	    /// <param name="accessData0">
	    /// Data read from Block 0.
	    /// </param>
	    /// <param name="accessData1">
	    /// Data read from Block 1.
	    /// </param>
	    /// <param name="accessData2">
	    /// Data read from Block 2.
	    /// (in MFS it doesn't exist - don't care)
	    /// </param>
	    /// <param name="spare">
	    /// Byte access for MFS.
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool WriteTrailer( uint nSector, byte[] oKeyA, byte[] oKeyB, uint accessTrailer, uint accessData0, uint accessData1, uint accessData2, byte spare )
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                // The trailer values are passed by value in the same order ReadTrailer returns
                // them, so a read-modify-write can reuse element 0 of each array.
                res = WriteTrailer(m_thisPointer, nSector, oKeyA, oKeyB, accessTrailer, accessData0, accessData1, accessData2, spare);
            }
            catch (MissingMethodException)
            {
            }
            return res;
        }

	    /// <summary>
        /// This routine reads the content of the Card system sector for each sector.
	    /// </summary>
        /// <param name="nSector">
        /// sector of exam
	    /// </param>
	    /// <param name="oKeyA">
	    /// value of the first check (DLKeyA)
	    /// </param>
	    /// <param name="oKeyB">
	    /// value of the second check (DLKeyB)
	    /// </param>
	    /// <param name="accessTrailer">
	    /// Data read from sector with the format defined by the card.
	    /// </param>
	    /// <param name="accessData0">
	    /// Data read from Block 0.
	    /// </param>
	    /// <param name="accessData1">
	    /// Data read from Block 1.
	    /// </param>
	    /// <param name="accessData2">
	    /// Data read from Block 2.
	    /// (in MFS it doesn't exist - don't care)
	    /// </param>
	    /// <param name="spare">
	    /// Byte access for MFS.
	    /// </param>
	    /// <returns>
        /// Result of the operation
	    /// </returns>
        public bool ReadTrailer(uint nSector, byte[] oKeyA, byte[] oKeyB, uint[] accessTrailer, uint[] accessData0, uint[] accessData1, uint[] accessData2, byte[] spare)
        {
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                // Every array argument is passed by reference, so the caller must allocate each
                // one before the call and read the sector values from them afterwards.
                res = ReadTrailer(m_thisPointer, nSector, oKeyA, oKeyB, accessTrailer, accessData0, accessData1, accessData2, spare);
            }
            catch (MissingMethodException)
            {
            }
            return res;
        }
    } // RFIDScanner class


    /// <summary>
    /// Container class for image scanning operations
    /// </summary>
    public class DLIMAGER : DLScanner
    {
        /// <summary>
        /// This enumeration contains the Image File Format. It is used by the DLIMAGER.LastImageFormat property
        /// </summary>
        public enum FileFormat
        {
            /// <summary>
            /// Image format is Bmp
            /// </summary>
            Bmp = 0,
            /// <summary>
            /// Image format is Jpeg
            /// </summary>
            Jpg = 1
        }

        #region Native Code import
        [DllImport("sedapi.DLL", EntryPoint="?W_SaveLastImage@DLScannerCWrapper@@SAHPAVDLScanner@@PBGW4FileFormat@@@Z")]
        private static extern bool InternalSaveLastImage( int pThis,string filename, FileFormat format);

        [DllImport("sedapi.DLL", EntryPoint="?W_SetImageToDecode@DLScannerCWrapper@@SAHPAVDLScanner@@PBG@Z")]
        private static extern bool InternalSetImageToDecode(int pThis,string filename );

        [DllImport("sedapi.DLL", EntryPoint="?W_DisableTestMode@DLScannerCWrapper@@SAHPAVDLScanner@@@Z")]
        private static extern bool InternalDisableTestMode (int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_EnableTestMode@DLScannerCWrapper@@SAHPAVDLScanner@@@Z")]
        private static extern bool InternalEnableTestMode (int pThis );

        [DllImport("sedapi.DLL", EntryPoint="?W_SetCaptureWindow@DLScannerCWrapper@@SAHPAVDLScanner@@PAUHWND__@@@Z")]
        private static extern bool InternalSetCaptureWindow (int pThis, IntPtr hwnd );

        [DllImport("coredll.dll")]
        private static extern System.IntPtr GetCapture();
        #endregion

        /// <summary>
        /// These are device root paths used until LastImage or TestImage is set.
        /// </summary>
        private string lastimage = "\\lastimage.bmp";
		private string imagetodecode = "\\imagetodecode.bmp";
        private FileFormat lastimageformat;

		/// <summary>
		/// 0xFFFFFFFF marks "not yet set" for both fields, because 0 and 1 are meaningful test mode
		/// states.
		/// </summary>
		private uint previousaim = 0xFFFFFFFF;
		private uint previoustestmode = 0xFFFFFFFF;

		public DLIMAGER():base()
		{
		}

        /// <summary>
        /// This sets the path or the UNC name to use as an image file path to save the last picture.
        /// If this function is not executed, a default path is used in the device \lastimage.bmp
        /// </summary>
        /// <returns>
        /// Path or the UNC name chosen
        /// </returns>
        public string LastImage
        {
            get { return lastimage; }
            set { lastimage = value; }
        }


        /// <summary>
        /// RF_PARAM_LASTIMAGE_SAVE_FORMAT is used to specify the format of the LastImage file. The
        /// possible values are imager.BMP or imager.JPG: the default is BMP.
        /// If imager.JPG is specified, LastImage file name extension is automatically changed from extension
        /// BMP to JPG.
        /// </summary>
        /// <returns>
        /// The format of the last picture
        /// </returns>
        public FileFormat LastImageFormat
        {
            get { return lastimageformat; }
            // Only the field is stored here. SaveLastImage uses the LastImage path exactly as it
            // is set, together with this format, which defaults to Bmp because that is the enum's
            // zero value.
            set { lastimageformat = value; }
        }

        /// <summary>
        /// This routine executes a new decode of the last acquired image and saves it in the data file path and format specified.
        /// The image is processed with the new settings (decoder modes, LEDs, lights, illumination, windows, exposure time, etc.)
        /// </summary>
        /// <returns>
        /// Result of the operation
        /// </returns>
        public bool SaveLastImage()
		{
            if (!init())
            {
                throw new DLScannerException(DLScannerStatus.NotReady);
            }
            bool	res = false;
            try
            {
                // Both the path and the format are read at call time, so they can be changed
                // between saves.
                res = InternalSaveLastImage(m_thisPointer, lastimage, lastimageformat);
            }
            catch (MissingMethodException)
            {
            }
            return res;
		}

		/// <summary>
		/// This function specifies the name of a BMP image file to use as last acquired image
		/// in the decode test operation. The default image file name is "\imagetodecode.bmp" 
		/// </summary>
		/// <returns>
		/// The full path name of the image file specified as an input for the image decode
		/// </returns>
		public string TestImage
		{
			get { return imagetodecode; }
			set 
			{ 
				imagetodecode = value; 
				// Fake disable/enable
				if(previoustestmode == 1u) 
				{
					TestMode = false;
					TestMode = true;
				}
			}
		}

        /// <summary>
        /// This enables/disables a decode operation on the TestImage specified file without taking a new picture.
        /// The decoder uses the last acquired image (TestImage) if a decode image function is executed after having enabled the test mode.
        /// </summary>
		public bool TestMode
		{
			set
			{ 
                if (!init())
                {
                    throw new DLScannerException(DLScannerStatus.NotReady);
                }
                try
                {
                    if (value)
                    {
                        // Test mode is enabled before the image file is set. A false return from
                        // enable raises NotReady, and the image call and the state change are then
                        // skipped.
                        if (!InternalEnableTestMode(m_thisPointer))
                        {
                            throw new DLScannerException(DLScannerStatus.NotReady);
                        }
                        DLScannerSetup cfg = new DLScannerSetup();
                        InternalSetImageToDecode(m_thisPointer, imagetodecode);

                        // previoustestmode records the last state set here: 0xFFFFFFFF means never
                        // set, 1 means enabled and 0 means disabled. It is changed only after the
                        // native call returned true.
                        previoustestmode = 1u;
                    }
                    else
                    {
                        if (!InternalDisableTestMode(m_thisPointer))
                        {
                            throw new DLScannerException(DLScannerStatus.NotReady);
                        }
                        if (previousaim != 0xFFFFFFFF)
                        {
                            DLScannerSetup cfg = new DLScannerSetup();
                        }
                        previoustestmode = 0u;
                    }
                }
                catch (MissingMethodException)
                {
                }
			}
		}

        /// <summary>
        /// This specifies a window handle which behaves as the CCD Capture window. It must be a derived class from WaveWindow (C# Library Window object).
        /// After having received the WM_Label notification or any Event from the CCD, call LastImage to save the last picture in a BMP file.
        /// If an input parameter is NULL, the existing Capture window is released.
        /// </summary>
        public System.Windows.Forms.Control CaptureWindow
        {
            set
            {
                if (!init())
                {
                    throw new DLScannerException(DLScannerStatus.NotReady);
                }
                // A null control leaves hwnd at IntPtr.Zero, and that zero handle is what gets
                // passed to the native call.
                IntPtr hwnd = System.IntPtr.Zero;
                if( value != null)
                {
                    System.Windows.Forms.Control _ctrl = (System.Windows.Forms.Control)value;

                    // Setting Capture and then asking GetCapture gives this control's window
                    // handle without reading a handle property. Capture is released again at once
                    // so the control keeps normal input.
                    _ctrl.Capture = true;

                    hwnd = GetCapture();

                    _ctrl.Capture = false;
                }
                try
                {
                    InternalSetCaptureWindow(m_thisPointer, hwnd);
                }
                catch (MissingMethodException)
                {
                }
            }
        }
	} // Imager class
}
