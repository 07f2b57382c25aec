/*
 * Adapts a native reader library and a system library, both called through P/Invoke, to the
 * ReaderBase interface, and exposes one eagerly created instance. Model stays at its default until
 * TestIfTerminalIsSupported matches a device description. Initialize, EnableTrigger and SetLed
 * branch on that model, so the support check comes first. Initialize hooks a registered window
 * message, so each decode notification flows through OnMessage to RetrieveBarcode and then to the
 * shared barcode processor. Settings such as scan mode, timeout, symbologies and sound use native
 * functions that take an 'r'/'w' mode and a full set of ref values; they pick the SE955 or SE4507
 * variant from the device type that HasReaderDevice queries once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.CipherLabCP30
{
	class CP30 : ReaderBase
	{
		/// <summary>
		/// Pairs a native symbology function's name with the position, in its reflected parameter
		/// list, of the enable flag that DoSymbologyEnabling reads or writes. Position 0 is the
		/// 'r'/'w' mode argument, so 1 is the first ref parameter. For example, EAN13 on SE955 maps
		/// to EanJan_1D_SE955 at 2, which is enableEanJan13.
		/// </summary>
		private class SymFuncParam
		{
			public string FunctionName { get; private set; }
			public int ParamIndex { get; private set; }

			public SymFuncParam(string functionName, int paramIndex)
			{
				this.FunctionName = functionName;
				this.ParamIndex = paramIndex;
			}
		}

		#region DLL Imports (Marshalling declarations)

		/// <summary>
		/// Bit flags read from GetReaderType. All is the union of the six device bits
		/// (0x20+0x40+0x80+0x100+0x200+0x400 = 0x7E0), and HasReaderDevice rejects any reported
		/// value that has a bit outside it.
		/// </summary>
		[Flags]
		public enum ReaderDeviceType
		{
			Unknown1 = 0x0020,
			SE4507 = 0x0040,
			SE955 = 0x0080,
			MP_RFID = 0x0100,
			TwoDim4500 = 0x0200,
			SM1 = 0x0400,

			All = 0x7E0
		}

		/// <summary>
		/// Тип считывателя ШК на терминале
		/// </summary>
		private enum ReaderType : byte
		{
			None = 0x0,
			/// <summary>
			/// Only Barcode is passed to SetActiveDevice, in Initialize. This nested enum hides
			/// BraroLin.Barcode.ReaderType inside the class, which is why Initialize's parameter
			/// spells out the namespace.
			/// </summary>
			Barcode = 0x7,
			RFID = 0x20,
			All = 0xff
		}

		/// <summary>
		/// Коды ошибок
		/// </summary>
		private enum ErrorCode
		{
			/// <summary>
			/// CheckError never reaches this member, because it lets zero and positive codes pass.
			/// Every negative code listed here is turned into its member name for the exception
			/// text.
			/// </summary>
			E_READER_UNKNOWN_ERROR = 0,
			E_READER_NOT_INIT = -101,
			E_READER_INIT_FAILED = -102,
			E_NO_READER_INSTALLED = -103,
			E_READER_BC_RESET_FAILED = -111,
			E_READER_RFID_RESET_FAILED = -112,
			E_READER_RESET_FAILED = -113,
			E_READER_GET_PARAM_FAILED = -121,
			E_READER_SET_PARAM_FAILED = -122,
			E_READER_NO_SPEC_DC_BC = -131,
			E_READER_NO_SPEC_DC_RFID = -132,
			E_READER_NO_SPEC_DC = -133,
			E_SOUND_INVALID_INDEX = -241,
			E_SOUND_INVALID_PATH = -242,
			E_SOUND_PALY_FAILED = -243,
			E_VIBRATOR_INVALID_MODE = -251,
			E_VIBRATOR_INVALID_DURATION = -252,
			E_WRONG_READER_TYPE = -253,
			E_TAG_READ_FAILED = -272,
			E_TAG_VALUE_OVER_RANGE = -273,
			E_TAG_INVALID_LENGTH = -274,
			E_TAG_GET_DATA_FAILED = -275,
			E_TAG_WRITE_FAILED = -276,
			E_TAG_CANNOT_WRITE = -277,
			E_TAG_NO_TAG = -278,
			E_TAG_WRITE_TIMEOUT = -279,
			E_TAG_CANNOT_READ = -280,
			E_TAG_READ_TIMEOUT = -281,
			E_BUFF_IS_TOO_SMALL = -300		//prefix or suffix less 4096 bytes
		}

		/// <summary>
		/// EnableTrigger assigns Scan to the scan buttons to enable the trigger and LaunchProgram
		/// to disable it.
		/// </summary>
		private enum ButtonKeyCode
		{
			UserDefinedKey = 0x00,
			LaunchProgram = 0x01,
			Enter = 0x02,
			Scan = 0x03,
			Escape = 0x04,
			Delete = 0x05,
			Backspace = 0x06,
			Space = 0x07,
			Tab = 0x08,
			F1 = 0x09,
			F2 = 0x0a,
			F3 = 0x0b,
			F4 = 0x0c,
			F5 = 0x0d,
			F6 = 0x0e,
			F7 = 0x0f,
			F8 = 0x10,
			F9 = 0x11,
			F10 = 0x12,
			F11 = 0x13,
			F12 = 0x14,
			StartMenu = 0x15,
			Alt = 0x16,
			OEM_Key1 = 0x17,
			OEM_Key2 = 0x18,
			OEM_Key3 = 0x19,
			OEM_Key4 = 0x1a,
			OEM_Key5 = 0x1b,
			OEM_Key6 = 0x1c,
			OEM_Key7 = 0x1d,
			OEM_Key8 = 0x1e,
			OEM_Key9 = 0x1f,
			OEM_Key10 = 0x20,
			Asterisk = 0x21,
			NumberSign = 0x22
		}

		/// <summary>
		/// Only Scan, LeftScan and RightScan are reassigned, and only when Model is
		/// TerminalModel.CipherLabCP30.
		/// </summary>
		private enum ButtonID
		{
			LeftScan = 0x01,
			RightScan = 0x02,
			Scan = 0x03,
			Asterisk = 0x05,
			NumberSign = 0x06
		}

		/// <summary>
		/// Colour numbers differ from LEDLight_CP50 (green is 1 here and 2 there). SetLed chooses
		/// the enum, and with it the SetLEDLight overload, by model.
		/// </summary>
		private enum LEDLight
		{
			Red = 0x00,
			Green = 0x01,
			Amber = 0x02
		}

		private enum LEDLight_CP50
		{
			Red = 0x01,
			Green = 0x02,
			Blue = 0x03
		}

		/// <summary>
		/// Trigger-mode values stored in the last argument of the UserPreferences functions.
		/// ScanMode reads only 4 as Continuous and maps every other stored value, including ones
		/// not listed here, to Laser.
		/// </summary>
		private enum CP30ScanMode
		{
			Continuous = 0x04,
			Laser = 0x08
		}

		/// <summary>
		/// Initialize calls this once, after hooking the decode message and before any device or
		/// settings call. A negative result aborts Initialize through CheckError before
		/// bolInitialized is set.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "InitReaderForNet")]
		private static extern int InitReaderForNet();
        
		[DllImport("ReaderDllMobile.dll", EntryPoint = "SetActiveDevice")]
		private static extern int SetActiveDevice(ReaderType ReaderType);
        
		[DllImport("ReaderDllMobile.dll", EntryPoint = "SetTriggerKey")]
		private static extern int SetTriggerKey([MarshalAs(UnmanagedType.Bool)] bool Key);

		[DllImport("SystemMobile.dll", EntryPoint = "GetButtonAssignment")]
		private static extern int GetButtonAssignment([In, MarshalAs(UnmanagedType.I4)] ButtonID buttonId, [In, Out, MarshalAs(UnmanagedType.I4)] ref ButtonKeyCode keyCode, StringBuilder buffer);

		[DllImport("SystemMobile.dll", EntryPoint = "SetButtonAssignment")]
		private static extern int SetButtonAssignment([In, MarshalAs(UnmanagedType.I4)] ButtonID buttonId, [In, MarshalAs(UnmanagedType.I4)] ButtonKeyCode keyCode, string buffer);

		/// <summary>
		/// RetrieveBarcode treats a positive result as the number of bytes written into Buffer.
		/// SizeParamIndex = 1 ties the marshalled array length to BufferSize.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "GetDecodeData", CharSet = CharSet.Ansi)]
		private static extern int GetDecodeData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] Buffer, int BufferSize);

		/// <summary>
		/// RetrieveBarcode treats the result as a character code and maps it through its switch.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "GetDecodeType")]
		private static extern int GetDecodeType();

		/// <summary>
		/// Called once by HasReaderDevice, which reads the result as ReaderDeviceType bits.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "GetReaderType")]
		private static extern int GetReaderType();

		[DllImport("SystemMobile.dll", EntryPoint = "SetVibratorPower")]
		private static extern int SetVibratorPower(bool enable);

		/// <summary>
		/// Both overloads bind to the same entry point and differ only in the string layout they
		/// marshal. TestIfTerminalIsSupported tries the Unicode form first and falls back to the
		/// ANSI form.
		/// </summary>
		[DllImport("SystemMobile.DLL", EntryPoint = "GetSysInfo", CharSet = CharSet.Unicode)]
		private static extern int GetSysInfo(ref SYSINFO_W pSysInfo);

		[DllImport("SystemMobile.DLL", EntryPoint = "GetSysInfo", CharSet = CharSet.Ansi)]
		private static extern int GetSysInfo(ref SYSINFO_A pSysInfo);

		/// <summary>
		/// Mode 0x72 ('r') fills the ref arguments and 0x77 ('w') stores them. GoodReadSound reads
		/// all four, then writes them back with only the first replaced.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "NotificationSettings")]
		private static extern int NotificationSettings(
			int rw,
			ref int goodRead,
			ref int enableVibrator,
			ref int vibrationTime,
			ref int ledDuration
		);

		/// <summary>
		/// Uses the same 'r'/'w' mode convention. The prefix and suffix buffers carry their lengths
		/// in the arguments named by SizeParamIndex. Initialize passes 4096-byte buffers, the size
		/// named in the E_BUFF_IS_TOO_SMALL note.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "DataOutputSettings", CharSet = CharSet.Ansi)]
		private static extern int DataOutputSettings(
			int rw,
			ref int enableKeyboardEmulation,
			ref int autoEnterWay,
			ref int autoEnterChar,
			ref int showCodeType,
			ref int showCodeLen,
			[In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7)] byte[] prefixCode,
			int prefixCodeLen,
			[In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)] byte[] suffixCode,
			int suffixCodeLen
		);

		#region Symbology functions SE955

		/// <summary>
		/// Each SE955 symbology function takes the mode first, then ref ints. Their order fixes the
		/// ParamIndex values in the static constructor, so reordering a declaration silently
		/// changes which flag DoSymbologyEnabling touches.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "EanJan_1D_SE955")]
		private static extern int EanJan_1D_SE955(
			int rw,
			ref int enableEanJan8,
			ref int enableEanJan13,
			ref int enableBooklandEan,
			ref int enableAddons,
			ref int addonsRedundancy,
			ref int enableEanJan8Extended,
			ref int uccCouponExtendedCode,
			ref int upcEanSecurityLevel
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code128_1D_SE955")]
		private static extern int Code128_1D_SE955(
			int rw,
			ref int enable,
			ref int enableGS1_128,
			ref int enableISBT128
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Upc_1D_SE955")]
		private static extern int Upc_1D_SE955(
			int rw,
			ref int enableUpcA,
			ref int enableUpcE,
			ref int enableUpcE1,
			ref int enableAddons,
			ref int addonsRedundancy,
			ref int transmitUpcACheckDigit,
			ref int transmitUpcECheckDigit,
			ref int transmitUpcE1CheckDigit,
			ref int preambleUpcA,
			ref int preambleUpcE,
			ref int preambleUpcE1,
			ref int convertUpcEToA,
			ref int convertUpcE1ToA,
			ref int uccCouponExtendedCode,
			ref int upcEanSecurityLevel
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code39_1D_SE955")]
		private static extern int Code39_1D_SE955(
			int rw,
			ref int enable,
			ref int enableTrioptic,
			ref int convertToCode32,
			ref int prefixCode32,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int fullASCII,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code93_1D_SE955")]
		private static extern int Code93_1D_SE955(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Interleaved2Of5_1D_SE955")]
		private static extern int Interleaved2Of5_1D_SE955(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int convertToEan13
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Industrial2Of5_1D_SE955")]
		private static extern int Industrial2Of5_1D_SE955(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Codabar_1D_SE955")]
		private static extern int Codabar_1D_SE955(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int enableCLSIEditing,
			ref int enableNOTISEditing
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Msi_1D_SE955")]
		private static extern int Msi_1D_SE955(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int checkDigitAlgorithm
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "GS1_DataBar_1D_SE955")]
		private static extern int GS1_DataBar_1D_SE955(
			int rw,
			ref int enableRss14,
			ref int enableRssLimited,
			ref int enableRssExpanded,
			ref int convertToUpcEan
		);

		/// <summary>
		/// TimeOut uses the first ref argument, in units of 100 ms, and ScanMode uses the last.
		/// Both setters read all seven values and write them back with one replaced.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "UserPreferences_1D_SE955")]
		private static extern int UserPreferences_1D_SE955(
			int rw,
			ref int timeout,
			ref int scanAngle,
			ref int timeoutBetweenSameBarcode,
			ref int redundancyLevel,
			ref int bidirectionalRedundancy,
			ref int aimDuration,
			ref int triggerMode
		);

		#endregion

		#region Symbology functions SE4500

		/// <summary>
		/// The SE4507 functions follow the same layout rule as the SE955 group: mode first, then
		/// ref ints whose order fixes the ParamIndex values in the SE4507 map.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "EanJan_2D_4507")]
		private static extern int EanJan_2D_4507(
			int rw,
			ref int enableEanJan8,
			ref int enableEanJan13,
			ref int enableBooklandEan,
			ref int decodeSupplementals,
			ref int supplementalsRedundancy,
			ref int enableEanJan8Extended,
			ref int uccCouponExtendedCode
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code128_2D_4507")]
		private static extern int Code128_2D_4507(
			int rw,
			ref int enable,
			ref int enableGS1_128,
			ref int enableISBT128,
			ref int enableIsbtConcatenation,
			ref int isbtConcatenationRedundancy
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Upc_2D_4507")]
		private static extern int Upc_2D_4507(
			int rw,
			ref int enableUpcA,
			ref int enableUpcE,
			ref int enableUpcE1,
			ref int decodeSupplementals,
			ref int supplementalsRedundancy,
			ref int transmitUpcACheckDigit,
			ref int transmitUpcECheckDigit,
			ref int transmitUpcE1CheckDigit,
			ref int preambleUpcA,
			ref int preambleUpcE,
			ref int preambleUpcE1,
			ref int convertUpcEToA,
			ref int convertUpcE1ToA,
			ref int uccCouponExtendedCode
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code39_2D_4507")]
		private static extern int Code39_2D_4507(
			int rw,
			ref int enable,
			ref int enableTrioptic,
			ref int convertToCode32,
			ref int prefixCode32,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int fullASCII,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Code93_2D_4507")]
		private static extern int Code93_2D_4507(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Interleaved2Of5_2D_4507")]
		private static extern int Interleaved2Of5_2D_4507(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int convertToEan13
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Industrial2Of5_2D_4507")]
		private static extern int Industrial2Of5_2D_4507(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Codabar_2D_4507")]
		private static extern int Codabar_2D_4507(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int enableCLSIEditing,
			ref int enableNOTISEditing
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "Msi_2D_4507")]
		private static extern int Msi_2D_4507(
			int rw,
			ref int enable,
			ref int length1,
			ref int length2,
			ref int checkDigitVerification,
			ref int transmitCheckDigit,
			ref int checkDigitAlgorithm
		);

		[DllImport("ReaderDllMobile.dll", EntryPoint = "GS1_DataBar_2D_4507")]
		private static extern int GS1_DataBar_2D_4507(
			int rw,
			ref int enableDataBarOmndirectional,
			ref int enableRssLimited,
			ref int enableRssExpanded,
			ref int convertToUpcEan
		);

		/// <summary>
		/// Three ref values: TimeOut uses the first and ScanMode the third, each written back
		/// together with the others it read.
		/// </summary>
		[DllImport("ReaderDllMobile.dll", EntryPoint = "UserPreferences_2D_4507")]
		private static extern int UserPreferences_2D_4507(
			int rw,
			ref int laserOnTime,
			ref int timeoutBetweenSameSymbol,
			ref int triggerMode
		);

		#endregion

		#region Common symbology params functions

		/// <summary>
		/// Both SetLEDLight overloads bind to one entry point. The enum type decides which colour
		/// numbering is marshalled as a 4-byte integer.
		/// </summary>
		[DllImport("SystemMobile.dll", EntryPoint = "SetLEDLight")]
		private static extern int SetLEDLight(
			[MarshalAs(UnmanagedType.I4)]
			LEDLight Color,
			[MarshalAs(UnmanagedType.I1)]
			bool bONOFF);

		[DllImport("SystemMobile.dll", EntryPoint = "SetLEDLight")]
		private static extern int SetLEDLight(
			[MarshalAs(UnmanagedType.I4)]
			LEDLight_CP50 Color,
			[MarshalAs(UnmanagedType.I1)]
			bool bONOFF);

		#endregion

		[DllImport("SystemMobile.dll", EntryPoint = "GetKeypadLock")]
		private static extern int GetKeypadLock(LockKeys key, ref int state);

		/// <summary>
		/// Passing true locks a key. EnableTrigger on the 9200 model passes !enable, so disabling
		/// the trigger locks the scan key and both side triggers.
		/// </summary>
		[DllImport("SystemMobile.dll", EntryPoint = "SetKeypadLock")]
		private static extern int SetKeypadLock(LockKeys key, [MarshalAs(UnmanagedType.I1)]bool state);

		/// <summary>
		/// All = -1 has every bit set.
		/// </summary>
		[Flags]
		private enum LockKeys
		{
			General = 0x01,
			Alpha = 0x02,
			Fn = 0x04,
			Scan = 0x20,
			Power = 0x40,
			LSTrigger = 0x80,
			RSTrigger = 0x100,
			Shift = 0x200,

			All = -1,
		}

		/// <summary>
		/// Byte arrays of 16, 16, 16 and 272 bytes fix the field offsets, so DevDesc and SerialNum
		/// are read from those positions. TestIfTerminalIsSupported converts them with
		/// Util.GetStringFromBytes over their full 16 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SYSINFO_A
		{
			//char array cannot be marshalled with  string
			//but they could be readed by ToString
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] DevDesc;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] Padding1;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] SerialNum;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 272)]
			byte[] Padding2;
		}

		/// <summary>
		/// Field order and SizeConst values fix where DevDesc and SerialNum sit in the native
		/// structure. Both arrive as managed strings that TestIfTerminalIsSupported compares
		/// directly.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SYSINFO_W
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string DevDesc;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			private char[] Padding1;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string SerialNum;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
			private byte[] Padding2;
		}

		#endregion

		/// <summary>
		/// Created by the static initializer. The constructor is private, so callers share this one
		/// object through Instance.
		/// </summary>
		private static CP30 mobjInstance = new CP30();
		private ImpSymbologiesCP30 mobjSymbologies;
		/// <summary>
		/// Registered id of the decode notification message. 0 means it is not yet registered, so
		/// Initialize registers it only once.
		/// </summary>
		private int WM_DECODEDATA = 0;
		/// <summary>
		/// Cached value only: the GoodReadSound setter pushes it to the device, while the getter
		/// never reads it back.
		/// </summary>
		private GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;
		/// <summary>
		/// Set only as the last step of Initialize. Both Initialize and TestIfTerminalIsSupported
		/// return early once it is true.
		/// </summary>
		private bool bolInitialized = false;
		/// <summary>
		/// _serialNumber and _model are filled only by TestIfTerminalIsSupported. Until then,
		/// SerialNumber is null, Model returns default(TerminalModel), and the model-dependent
		/// branches in Initialize, EnableTrigger and SetLed see that value.
		/// </summary>
		private string _serialNumber;
		private TerminalModel _model;
		/// <summary>
		/// Map each symbology to the native function and argument that enable it, one map per scan
		/// engine. DoSymbologyEnabling chooses between them with HasReaderDevice.
		/// </summary>
		private static Dictionary<Symbology, SymFuncParam> _symbologyEnablingFunctionsSE955;
		private static Dictionary<Symbology, SymFuncParam> _symbologyEnablingFunctionsSE4507;
		/// <summary>
		/// Signalled to stop a pending vibration. A queued Vibrate worker that finds it set returns
		/// without touching the motor.
		/// </summary>
		private ManualResetEvent _stopVibrateEvent = new ManualResetEvent(false);
		/// <summary>
		/// Filled lazily by HasReaderDevice from GetReaderType; null means not yet queried.
		/// </summary>
		private ReaderDeviceType? _readerDeviceType = null;
		/// <summary>
		/// Sound index sent for StandardTerminalSound. Initialize may replace the default 2 with
		/// the goodreadbeepfileidx value from the reader's ini file.
		/// </summary>
		private int _notificationSoundNumber = 2;

		/// <summary>
		/// Both maps hold the same fifteen symbologies and differ only in function names. Some
		/// symbologies share a function: Code128/EAN128 use arguments 1 and 2 of one call, and
		/// EAN8/EAN13, UPC_A/UPC_E and the three RSS types do the same.
		/// </summary>
		static CP30()
		{
			_symbologyEnablingFunctionsSE955 = new Dictionary<Symbology, SymFuncParam>();
			_symbologyEnablingFunctionsSE955[Symbology.Code128] = new SymFuncParam("Code128_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.Code39] = new SymFuncParam("Code39_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.Code93] = new SymFuncParam("Code93_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.EAN8] = new SymFuncParam("EanJan_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.EAN13] = new SymFuncParam("EanJan_1D_SE955", 2);
			_symbologyEnablingFunctionsSE955[Symbology.UPC_A] = new SymFuncParam("Upc_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.EAN128] = new SymFuncParam("Code128_1D_SE955", 2);
			_symbologyEnablingFunctionsSE955[Symbology.UPC_E] = new SymFuncParam("Upc_1D_SE955", 2);
			_symbologyEnablingFunctionsSE955[Symbology.RSS14] = new SymFuncParam("GS1_DataBar_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.RSSLimited] = new SymFuncParam("GS1_DataBar_1D_SE955", 2);
			_symbologyEnablingFunctionsSE955[Symbology.RSSExpanded] = new SymFuncParam("GS1_DataBar_1D_SE955", 3);
			_symbologyEnablingFunctionsSE955[Symbology.Interleaved25] = new SymFuncParam("Interleaved2Of5_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.Standard25] = new SymFuncParam("Industrial2Of5_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.Codabar] = new SymFuncParam("Codabar_1D_SE955", 1);
			_symbologyEnablingFunctionsSE955[Symbology.MSI] = new SymFuncParam("Msi_1D_SE955", 1);

			_symbologyEnablingFunctionsSE4507 = new Dictionary<Symbology, SymFuncParam>();
			_symbologyEnablingFunctionsSE4507[Symbology.Code128] = new SymFuncParam("Code128_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.Code39] = new SymFuncParam("Code39_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.Code93] = new SymFuncParam("Code93_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.EAN8] = new SymFuncParam("EanJan_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.EAN13] = new SymFuncParam("EanJan_2D_4507", 2);
			_symbologyEnablingFunctionsSE4507[Symbology.UPC_A] = new SymFuncParam("Upc_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.EAN128] = new SymFuncParam("Code128_2D_4507", 2);
			_symbologyEnablingFunctionsSE4507[Symbology.UPC_E] = new SymFuncParam("Upc_2D_4507", 2);
			_symbologyEnablingFunctionsSE4507[Symbology.RSS14] = new SymFuncParam("GS1_DataBar_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.RSSLimited] = new SymFuncParam("GS1_DataBar_2D_4507", 2);
			_symbologyEnablingFunctionsSE4507[Symbology.RSSExpanded] = new SymFuncParam("GS1_DataBar_2D_4507", 3);
			_symbologyEnablingFunctionsSE4507[Symbology.Interleaved25] = new SymFuncParam("Interleaved2Of5_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.Standard25] = new SymFuncParam("Industrial2Of5_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.Codabar] = new SymFuncParam("Codabar_2D_4507", 1);
			_symbologyEnablingFunctionsSE4507[Symbology.MSI] = new SymFuncParam("Msi_2D_4507", 1);
		}

		private CP30()
		{
			mobjSymbologies = new ImpSymbologiesCP30(this);
		}

		/// <summary>
		/// Возвращает синглтон-экземпляр считывателя
		/// </summary>
		internal static CP30 Instance
		{
			get
			{
				return mobjInstance;
			}
		}

		/// <summary>
		/// Проверяет, поддерживается ли модель терминала считывателем
		/// </summary>
		public override bool TestIfTerminalIsSupported()
		{
			// Once initialized, the model is already known, so no native call is repeated.
			if (bolInitialized)
				return true;
            
			try
			{
				// The P/Invoke declarations bind to these two libraries; if either file is absent,
				// the terminal is reported as unsupported.
				if (!File.Exists("\\Windows\\ReaderDllMobile.dll"))
					return false;

				if (!File.Exists("\\Windows\\SystemMobile.dll"))
					return false;

				SYSINFO_A info = new SYSINFO_A();
				SYSINFO_W infoW = new SYSINFO_W();

				// The Unicode query recognises the CP30 and 9200 descriptions. A negative code
				// throws, and the catch below returns false without trying the ANSI form.
				CheckError("GetSysInfo", GetSysInfo(ref infoW));
				if (infoW.DevDesc == "CP30")
				{
					_model = TerminalModel.CipherLabCP30;
					_serialNumber = infoW.SerialNum;
					return true;
				}
				else if (infoW.DevDesc == "9200" || infoW.DevDesc == "CPT9200")
				{
					_model = TerminalModel.CipherLab9200;
					_serialNumber = infoW.SerialNum;
					return true;
				}

				// The ANSI layout is read only when the Unicode description matched neither model,
				// and it is the only place a CP50 description is recognised.
				CheckError("GetSysInfo", GetSysInfo(ref info));
				string devDesc = Util.GetStringFromBytes(info.DevDesc, info.DevDesc.Length);
				string sn = Util.GetStringFromBytes(info.SerialNum, info.SerialNum.Length);
				if (devDesc == "CP50")
				{
					_model = TerminalModel.CipherLabCP50;
					_serialNumber = Util.GetStringFromBytes(info.SerialNum, info.SerialNum.Length);
					return true;
				}
				return false;
			}
			catch (Exception)
			{
			}

			// Any exception from a native call or a conversion ends up here and is reported as
			// unsupported.
			return false;
		}

		/// <summary>
		/// Возвращает производителя считывателя
		/// </summary>
		public override TerminalManufacturer Manufacturer
		{
			get
			{
				return TerminalManufacturer.CipherLab;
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
		/// Конфигурирует считыватель
		/// </summary>
		public override void Initialize(BraroLin.Barcode.ReaderType readerType)
		{
			// Repeat calls do nothing. bolInitialized is set only at the very end, so a call that
			// threw partway runs every step again.
			if (bolInitialized)
				return;

			if (WM_DECODEDATA == 0)
				WM_DECODEDATA = Subclassing.RegisterWindowMessage("WM_DECODEDATA");
			// The hook is registered before the reader is started and routes every WM_DECODEDATA
			// message to OnMessage.
			Subclassing.InitializeSubclass();
			Subclassing.RegisterHook(WM_DECODEDATA, OnMessage);

			CheckError("InitReader", InitReaderForNet());

			// read notification setting
			string iniPath = "\\Program Files\\CipherLab\\ReaderCfgINI.txt";
			// On the 9200 model, a missing file under Program Files falls back to the root path.
			// Other models use only the first path. If no file is found, the default sound number
			// stays.
			if (Model == TerminalModel.CipherLab9200 && !File.Exists(iniPath))
				iniPath = "\\ReaderCfgINI.txt";
			if (File.Exists(iniPath))
			{
				string s;
				using (StreamReader sr = new StreamReader(iniPath, true))
					s = sr.ReadToEnd();
				// Case-sensitive search for the first goodreadbeepfileidx= followed by digits; for
				// example, goodreadbeepfileidx=5 sets the sound number to 5. int.Parse throws for
				// a digit run beyond the int range, which aborts Initialize.
				var match = System.Text.RegularExpressions.Regex.Match(s, @"goodreadbeepfileidx=(\d+)");
				if (match.Success)
				{
					_notificationSoundNumber = int.Parse(match.Groups[1].Value);
				}
			}

			// enable barcode devices
			CheckError("SetActiveDevice", SetActiveDevice(ReaderType.Barcode));
			// EnableTrigger branches on Model, so it relies on TestIfTerminalIsSupported having
			// set the model.
			EnableTrigger(true);

			int i = 0;
			byte[] Buffer = new byte[4096];
			byte[] Buffer2 = new byte[4096];
			int j = 0;
			int k = 0;
			int m = 0;
			int n = 0;

			// 0x72 is 'r': this reads the current output settings into all ref values and buffers.
			// If the first value, declared as enableKeyboardEmulation, is nonzero, the same values
			// are written back with 0x77 ('w') with only that one cleared.
			DataOutputSettings(0x72, ref i, ref j, ref k, ref m, ref n, Buffer, Buffer.Length, Buffer2, Buffer2.Length);
			if (i != 0)
			{
				i = 0;
				DataOutputSettings(0x77, ref i, ref j, ref k, ref m, ref n, Buffer, Buffer.Length, Buffer2, Buffer2.Length);
			}

			bolInitialized = true;
		}

		/// <summary>
		/// Ignores the message arguments: each WM_DECODEDATA fetches the latest decode once and
		/// passes its text and symbology to the shared processor. An exception from RetrieveBarcode
		/// propagates out of the hook.
		/// </summary>
		private IntPtr OnMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			string Barcode;
			Symbology Sym;

			RetrieveBarcode(out Barcode, out Sym);
			BarcodeReader.BarcodeProcessor.BeginProcessBarcode(Barcode, Sym);
			return IntPtr.Zero;
		}

		/// <summary>
		/// Выключает считыватель
		/// </summary>
		public override void Terminate()
		{
			// ничего не делаем
		}

		#region Utility members

		/// <summary>
		/// Проверяет код ошибки библиотеки считывателя и при необходимости выбрасывает исключение
		/// </summary>
		/// <param name="ReturnCode">Код ошибки</param>
		private void CheckError(string FunctionName, int ReturnCode)
		{
			// Zero and positive codes count as success, since GetDecodeData returns a byte count
			// this way. For example, -103 puts E_NO_READER_INSTALLED in the message, while -999
			// gives the unknown-error text.
			if (ReturnCode >= 0)
				return;

			string ErrorMessage;
			if (Enum.IsDefined(typeof(ErrorCode), ReturnCode))
				ErrorMessage = ((ErrorCode)ReturnCode).ToString();
			else
				ErrorMessage = "неизвестная ошибка";
			string Msg = string.Format("Ошибка работы со сканером штрихкодов: функция {0} вернула код ошибки {1} ({2})",
				FunctionName, ReturnCode, ErrorMessage);
			throw new Exception(Msg);
		}

		/// <summary>
		/// Считывает данные из считывателя
		/// </summary>
		/// <param name="Barcode">Штрихкод</param>
		/// <param name="Sym">Тип штрихкода</param>
		internal void RetrieveBarcode(out string Barcode, out Symbology Sym)
		{
			// 4096 bytes is the most one decode can return here. The positive return code is used
			// as the byte length, so a return of 0 yields an empty string.
			byte[] Buffer = new byte[4096];
			int RetCode = GetDecodeData(Buffer, Buffer.Length);
			CheckError("GetDecodeData", RetCode);
			Barcode = (RetCode <= 0) ? string.Empty : Util.GetStringFromBytes(Buffer, RetCode);

			// Several codes share a symbology: J–L and a–c are both UPC_E, and A and h are both
			// Code39. Any code not listed, such as 'F', becomes Unknown.
			RetCode = GetDecodeType();
			CheckError("GetDecodeType", RetCode);
			switch (RetCode)
			{
				case (int)'A': Sym = Symbology.Code39; break;
				case (int)'B': Sym = Symbology.Code32; break;
				case (int)'C': Sym = Symbology.FrenchPharmacode; break;
				case (int)'D': Sym = Symbology.Standard25; break;
				case (int)'E': Sym = Symbology.Interleaved25; break;
				case (int)'G': Sym = Symbology.Codabar; break;
				case (int)'H': Sym = Symbology.Code93; break;
				case (int)'I': Sym = Symbology.Code128; break;

				case (int)'J':
				case (int)'K':
				case (int)'L':
					Sym = Symbology.UPC_E;
					break;

				case (int)'M':
				case (int)'N':
				case (int)'O':
					Sym = Symbology.EAN8;
					break;

				case (int)'P':
				case (int)'Q':
				case (int)'R':
					Sym = Symbology.EAN13;
					break;

				case (int)'S': Sym = Symbology.MSI; break;
				case (int)'T': Sym = Symbology.Plessey; break;
				case (int)'U': Sym = Symbology.EAN128; break;
				case (int)'Z': Sym = Symbology.Telepen; break;
				case (int)'[': Sym = Symbology.RSS14; break;
				case (int)'\\': Sym = Symbology.RSSLimited; break;
				case (int)']': Sym = Symbology.RSSExpanded; break;

				case (int)'^':
				case (int)'_':
				case (int)'`':
					Sym = Symbology.UPC_A;
					break;

				case (int)'a':
				case (int)'b':
				case (int)'c':
					Sym = Symbology.UPC_E;
					break;

				case (int)'f': Sym = Symbology.BooklandEAN; break;
				case (int)'h': Sym = Symbology.Code39; break;
				case (int)'j': Sym = Symbology.Standard25; break;

				default: Sym = Symbology.Unknown; break;
			}
		}

		#endregion

		#region ReaderBase members

		/// <summary>
		/// Возвращает true, если считыватель поддерживает тот или иной режим работы.
		/// При попытке обратиться к неподдерживаемому режиму выбрасывается исключение
		/// </summary>
		/// <param name="Option">Проверяемая опция</param>
		/// <returns>True, если опция поддерживается, иначе false</returns>
		public override bool Supports(ReaderOptions Option)
		{
			// Exactly six options return true; Backlight and any option not listed return false.
			switch (Option)
			{
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Vibrate:
				case ReaderOptions.Symbologies:
				case ReaderOptions.TimeOut:
				case ReaderOptions.Led:
					return true;
				case ReaderOptions.Backlight:
				default:
					return false;
			}
		}

		/// <summary>
		/// Возвращает или задает режим сканирования
		/// </summary>
		public override ScanMode ScanMode
		{
			get
			{
				// UserValue starts at Laser, so when neither engine bit is set, no native call is
				// made and Laser is returned.
				int UserValue = (int)CP30ScanMode.Laser;
				int i1 = 0, i2 = 0, i3 = 0, i4 = 0, i5 = 0, i6 = 0;
				// retrieving is universal for both readers, let's use SE955
				if (HasReaderDevice(ReaderDeviceType.SE955))
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'r', ref i1, ref i2, ref i3, ref i4, ref i5, ref i6, ref UserValue));
				else if (HasReaderDevice(ReaderDeviceType.SE4507))
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'r', ref i1, ref i2, ref UserValue));
				return (UserValue == (int)CP30ScanMode.Continuous) ? ScanMode.Continuous : ScanMode.Laser;
			}
			set
			{
				// Any other ScanMode value is rejected before the device is touched.
				if (value != ScanMode.Laser && value != ScanMode.Continuous)
					throw new NotSupportedException(
						string.Format("Режим сканирования {0} не поддерживается.", value.ToString()));

				int UserValue = (int)((value == ScanMode.Continuous) ?
					CP30ScanMode.Continuous : CP30ScanMode.Laser);
				int i1 = 0, i2 = 0, i3 = 0, i4 = 0, i5 = 0, i6 = 0, i7 = 0;
				// i7 receives the current trigger mode and is discarded; the write passes
				// UserValue in its place, with the other six values unchanged. If neither engine
				// is present, the setter silently does nothing.
				if (HasReaderDevice(ReaderDeviceType.SE955))
				{
					// не менять! считывается весь набор параметров, меняется только нужный параметр, а затем
					// весь набор параметров просто сохраняется
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'r', ref i1, ref i2, ref i3, ref i4, ref i5, ref i6, ref i7));
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'w', ref i1, ref i2, ref i3, ref i4, ref i5, ref i6, ref UserValue));
				}
				else if (HasReaderDevice(ReaderDeviceType.SE4507))
				{
					// Same read-then-write rule for SE4507: the third value is replaced and the
					// first two are kept.
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'r', ref i1, ref i2, ref i7));
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'w', ref i1, ref i2, ref UserValue));
				}
			}
		}

		/// <summary>
		/// Возвращает серийный номер считывателя
		/// </summary>
		public override string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
		}

		/// <summary>
		/// Возвращает состояние считывателя со штрихкодами
		/// </summary>
		public override ISymbologies Symbologies
		{
			get
			{
				return mobjSymbologies;
			}
		}

		/// <summary>
		/// Возвращает или задает максимальное время сканирования штрихкода, если не был
		/// получен ответ. При превышении - возвращается пустая строка
		/// </summary>
		public override TimeSpan TimeOut
		{
			get
			{
				// Device units are 100 ms, so a stored 30 returns 3 seconds. With no recognised
				// engine, Value stays 0 and TimeSpan.Zero is returned.
				int Value = 0, i1 = 0, i2 = 0, i3 = 0, i4 = 0, i5 = 0, i6 = 0;
				if (HasReaderDevice(ReaderDeviceType.SE955))
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'r', ref Value, ref i1, ref i2, ref i3, ref i4, ref i5, ref i6));
				else if (HasReaderDevice(ReaderDeviceType.SE4507))
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'r', ref Value, ref i1, ref i2));
				return TimeSpan.FromMilliseconds(Value * 100);
			}
			set
			{
				// Truncates toward zero: 2550 ms becomes 25 (2.5 s), and -50 ms becomes 0, which
				// passes the check below. Only -100 ms or less throws.
				int iInterval = (int)(value.TotalMilliseconds / 100);
				if (iInterval < 0)
					throw new ArgumentException("Неверное значение таймаута");

				// The variable roles are unusual: i1 receives the current timeout and is
				// discarded, while UserValue carries the second stored setting back unchanged.
				// iInterval replaces only the first argument.
				int i1 = 0, UserValue = 0, i2 = 0, i3 = 0, i4 = 0, i5 = 0, i6 = 0;
				if (HasReaderDevice(ReaderDeviceType.SE955))
				{
					// не менять! считывается весь набор параметров, меняется только нужный параметр, а затем
					// весь набор параметров просто сохраняется
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'r', ref i1, ref UserValue, ref i2, ref i3, ref i4, ref i5, ref i6));
					CheckError("UserPreferences_1D_SE955", UserPreferences_1D_SE955(
						'w', ref iInterval, ref UserValue, ref i2, ref i3, ref i4, ref i5, ref i6));
				}
				else if (HasReaderDevice(ReaderDeviceType.SE4507))
				{
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'r', ref i1, ref UserValue, ref i2));
					CheckError("UserPreferences_2D_4507", UserPreferences_2D_4507(
						'w', ref iInterval, ref UserValue, ref i2));
				}
			}
		}

		internal bool IsSymbologyEnabled(Symbology symbology)
		{
			bool flag = false;
			// Read path: DoSymbologyEnabling overwrites flag with the device value.
			DoSymbologyEnabling(true, symbology, ref flag);
			return flag;
		}

		internal void EnableSymbology(Symbology symbology, bool bEnable)
		{
			// bEnable is passed by ref only because of the shared signature; the write path leaves
			// it unchanged.
			DoSymbologyEnabling(false, symbology, ref bEnable);
		}

		internal void DoSymbologyEnabling(bool read, Symbology symbology, ref bool bEnable)
		{
			// SE955 wins when both engine bits are set. With neither bit set, symbology control is
			// refused.
			Dictionary<Symbology, SymFuncParam> dict;
			if (HasReaderDevice(ReaderDeviceType.SE955))
				dict = _symbologyEnablingFunctionsSE955;
			else if (HasReaderDevice(ReaderDeviceType.SE4507))
				dict = _symbologyEnablingFunctionsSE4507;
			else
				throw new NotSupportedException("Текущий считыватель штрихкодов не поддерживает управление типами штрихкодов.");

			SymFuncParam paramInfo;
			if (!dict.TryGetValue(symbology, out paramInfo))
				throw new NotSupportedException(string.Concat(
					"Управление типом штрихкодов ", symbology, " не поддерживается."));

			// The lookup is by the extern's name among private static methods. Renaming a
			// declaration without updating the map makes GetMethod return null, and the next line
			// then throws.
			var method = GetType().GetMethod(paramInfo.FunctionName,
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			// Slot 0 holds the mode; the rest start as boxed int 0 so Invoke can pass them as ref
			// int and copy the results back into the array.
			var parameters = new object[method.GetParameters().Length];
			for (int i = 1; i < parameters.Length; i++)
				parameters[i] = 0;
			// A write first reads every setting into the array, so the later write keeps all
			// values except the target flag. For example, disabling EAN13 on SE955 reads
			// EanJan_1D_SE955, sets slot 2 to 0, and writes all eight values back.
			if (!read)
			{
				parameters[0] = (int)'r';
				method.Invoke(null, parameters);
			}
			parameters[0] = read ? (int)'r' : (int)'w';
			if (!read)
				parameters[paramInfo.ParamIndex] = bEnable ? 1 : 0;
			method.Invoke(null, parameters);
			// After a read, the ref result sits in the array at ParamIndex, and any nonzero value
			// counts as enabled.
			if (read)
				bEnable = (int)parameters[paramInfo.ParamIndex] != 0;
		}

		/// <summary>
		/// Вибрирует в течение заданного интервала
		/// </summary>
		/// <param name="interval">Необходимый интервал вибрации</param>
		public override void Vibrate(TimeSpan interval)
		{
			// Fractional milliseconds are truncated, so an interval under 1 ms is treated as a
			// stop request.
			int iInterval = (int)interval.TotalMilliseconds;
			if (iInterval > 0)
			{
				// The event is reset before the worker is queued, so the worker waits out the full
				// interval unless a later stop sets it; for example, 500 ms turns the motor on,
				// then off 500 ms later.
				_stopVibrateEvent.Reset();
				SetVibratorPower(true);
				ThreadPool.QueueUserWorkItem(
					delegate(object state)
					{
						// если ожидание таймаута было прервано - выходим, не меняя состояния
						if (_stopVibrateEvent.WaitOne(iInterval, false))
							return;
						// On timeout, setting the event marks this vibration as finished before
						// power is cut.
						_stopVibrateEvent.Set();
						SetVibratorPower(false);
					}
				);
			}
			else
			{
				// A zero or negative interval cancels any pending worker through the event and
				// stops the motor at once.
				_stopVibrateEvent.Set();
				SetVibratorPower(false);
			}
		}

		public override void EnableTrigger(bool enable)
		{
			if (Model == TerminalModel.CipherLabCP30)
			{
				// CP30: the three scan buttons are reassigned to Scan to enable the trigger, or to
				// LaunchProgram to disable it, each with an empty buffer.
				ButtonKeyCode mode = enable ? ButtonKeyCode.Scan : ButtonKeyCode.LaunchProgram;
				CheckError("SetButtonAssignment", SetButtonAssignment(ButtonID.Scan, mode, string.Empty));
				CheckError("SetButtonAssignment", SetButtonAssignment(ButtonID.LeftScan, mode, string.Empty));
				CheckError("SetButtonAssignment", SetButtonAssignment(ButtonID.RightScan, mode, string.Empty));
			}
			else if (Model == TerminalModel.CipherLab9200)
			{
				// 9200: locking is the inverse of enabling, applied to the scan key and both side
				// triggers.
				bool lockValue = !enable;
				SetKeypadLock(LockKeys.Scan, lockValue);
				SetKeypadLock(LockKeys.LSTrigger, lockValue);
				SetKeypadLock(LockKeys.RSTrigger, lockValue);
			}
			else
			{
				// Any model not matched above, including CP50, uses the reader library's trigger
				// switch.
				CheckError("SetTriggerKey", SetTriggerKey(enable));
			}
		}

		/// <summary>
		/// Возвращает или задает звук, необходимый при успешном сканировании
		/// </summary>
		public override GoodReadSoundMode GoodReadSound
		{
			get
			{
				return mGoodReadSound;
			}
			set
			{
				mGoodReadSound = value;
				int param;
				// StandardTerminalSound sends the ini-derived index (default 2); every other mode
				// sends 0 as the first setting.
				if (mGoodReadSound == GoodReadSoundMode.StandardTerminalSound)
					param = _notificationSoundNumber;
				else
					param = 0;
				int i1 = 0, i2 = 0, i3 = 0, i4 = 0;
				// Read, then write, so the other three notification values are kept and only the
				// first is replaced by param.
				CheckError("NotificationSettings", NotificationSettings(0x72, ref i1, ref i2, ref i3, ref i4));
				CheckError("NotificationSettings", NotificationSettings(0x77, ref param, ref i2, ref i3, ref i4));
				// The library-side sound is switched on only for InternalWinBarcodeLibSound.
				BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound);
			}
		}

		public override void SetLed(bool isOn)
		{
			// Only the green LED is driven. The model decides which colour numbering is sent, and
			// other models get no call.
			if (Model == TerminalModel.CipherLabCP30 || Model == TerminalModel.CipherLab9200)
			{
				SetLEDLight(LEDLight.Green, isOn);
			}
			else if (Model == TerminalModel.CipherLabCP50)
			{
				SetLEDLight(LEDLight_CP50.Green, isOn);
			}
		}

        #endregion

        #region CP30-специфичые методы

        public bool HasReaderDevice(ReaderDeviceType reader)
		{
			// GetReaderType is queried on first use and cached. A value with bits outside All
			// throws and is not cached, so the next call queries again.
			if (_readerDeviceType == null)
			{
				int readerType = GetReaderType();
				if ((readerType & ~(int)ReaderDeviceType.All) != 0)
					throw new NotSupportedException(string.Concat("Неизвестный тип считывателя штрихкодов (",
						readerType, ")!"));
				_readerDeviceType = (ReaderDeviceType)readerType;
			}
			// True only when every bit of reader is present. A reported 0x80 gives true for SE955
			// and false for SE4507, and asking for All needs all six bits.
			return (_readerDeviceType.Value & reader) == reader;
		}

		#endregion
	}
}
