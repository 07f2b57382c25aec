/*
 * Wraps native handheld-terminal libraries in a Component that exposes device identity, reset,
 * power, display, keyboard, receiver, WiFi, battery and PC card calls. Most public methods first
 * call IsMemorX3, which reads the device name through Dl_Api.dll and compares it with one fixed
 * model name. On a match they call DeviceApi.dll; otherwise they fall back to Dl_Api.dll,
 * dl_bsp_api.dll or a fixed default. Every P/Invoke sits inside a catch of MissingMethodException,
 * so an absent entry point yields false, 0, -1 or an empty string instead of an exception. The
 * class keeps no state besides the About text, and the model check runs again on every call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace velrara.device
{
	public class Device : Component
	{
		/// <summary>
		/// Values line up with the codes that GetDeviceBootType reads back and with the index that
		/// ResetTermEx hands to MX3_Reset, so 0 is cold, 1 warm and 2 clean.
		/// </summary>
		public enum BootType : int
		{
			BootCold = 0,
			BootWarm = 1,
			BootClean = 2
		}

		#region API DL

		/// <summary>
		/// DllImport loads these libraries by file name when an entry point is first called.
		/// </summary>
		const string IMPORT_LIB = "Dl_Api.dll";
		const string IMPORT_BSP_LIB = "dl_bsp_api.dll";
		const string IMPORT_MX3LIB = "DeviceApi.dll";
		const int MAX_SIGNAL = 31;

		#region API DLL IMPORT

		/// <summary>
		/// The native side fills the StringBuilder, and the int tells it the buffer's capacity;
		/// callers here pass 100.
		/// </summary>
		[DllImport(IMPORT_LIB, EntryPoint = "DLDEVICE_GetSerialNumber")]
		static extern int GetDeviceSerialNumber(StringBuilder sNum, int n);

		[DllImport(IMPORT_LIB, EntryPoint = "DLDEVICE_GetName")]
		static extern int GetDeviceName(StringBuilder sName, int n);

		[DllImport(IMPORT_LIB, EntryPoint = "DLWLAN_GetID")]
		static extern int GetWlanID();

		[DllImport(IMPORT_LIB, EntryPoint = "DLKEYBOARD_GetID")]
		static extern int GetKeyboardID();

		[DllImport(IMPORT_LIB, EntryPoint = "DLDEVICE_GetWinCEVersion")]
		static extern int GetWinCEVersion(StringBuilder sVer, int n);

		/// <summary>
		/// True asks for the reset with memory flushed; ResetTerm and ResetTermEx map their inputs
		/// onto this flag.
		/// </summary>
		[DllImport(IMPORT_LIB, EntryPoint = "DLDEVICE_Reset")]
		static extern int Reset(bool FlushMemory); 
		
		/// <summary>
		/// The slot index is passed straight through; WiFiSetPowerState uses slot 0 on the
		/// non-matching path.
		/// </summary>
		[DllImport(IMPORT_BSP_LIB, EntryPoint = "PcCardEmulateInsertion")]
		static extern void _PcCardEmulateInsertion(uint nSlotIndex); 
		
		[DllImport(IMPORT_BSP_LIB, EntryPoint = "PcCardEmulateExtraction")]
		static extern void _PcCardEmulateExtraction(uint nSlotIndex);
		
		#endregion	

		#region API MX3 DLL IMPORT

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetSerialNumber")]
		static extern bool MX3_GetDeviceSerialNumber(StringBuilder sNum, int n);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetBootType")]
		static extern int MX3_GetBootType();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetModelName")]
		static extern int MX3_GetDeviceName(StringBuilder sName, int n);

		/// <summary>
		/// Index selects one version entry, and each buffer travels with its own length;
		/// GetWinImageVersion asks for entry 0 and keeps only the version text.
		/// </summary>
		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetVersionInfo")]
		static extern bool MX3_GetVersionInfo(uint index, StringBuilder label, int labelLen, StringBuilder version, int versionLen);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetVersionCount")]
		static extern int MX3_GetVersionCount();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceReset")]
		static extern int MX3_Reset(int bootTypeIndex); 

		/// <summary>
		/// The bool return reports whether the query worked, and the out parameter carries the
		/// state.
		/// </summary>
		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetTouchScreenEnable")]
		static extern bool MX3_DeviceGetTouchScreenEnable(out bool enable);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceSetTouchScreenEnable")]
		static extern bool MX3_DeviceSetTouchScreenEnable(bool enable);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetBatterySuspendTimeout")]
		static extern int MX3_DeviceGetBatterySuspendTimeout();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetACSuspendTimeout")]
		static extern int MX3_DeviceGetACSuspendTimeout();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceSetBatterySuspendTimeout")]
		static extern bool MX3_DeviceSetBatterySuspendTimeout(int timeout);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceSetACSuspendTimeout")]
		static extern bool MX3_DeviceSetACSuspendTimeout(int timeout);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DisplayGetBkltBrightness")]
		static extern int MX3_GetBkltBrightness();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DisplaySetBkltBrightness")]
		static extern int MX3_SetBkltBrightness(int brightness);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetOSType")]
		static extern int MX3_DeviceGetOSType();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "KeybdGetStatus")]
		static extern int MX3_DeviceKeybdGetStatus();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "KeybdSetState")]
		static extern bool MX3_DeviceKeybdSetState(int State);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceReceiverStatus")]
		static extern bool MX3_DeviceReceiverStatus(out bool enable);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceEnableReceiver")]
		static extern bool MX3_DeviceEnableReceiver(bool enable);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetPowerMode")]
		static extern bool MX3_DeviceGetPowerMode(out int mode);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceSetPowerMode")]
		static extern bool MX3_DeviceSetPowerMode(int mode);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetPowerStatus")]
		static extern bool MX3_DeviceWiFiGetPowerStatus();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiSetPowerState")]
		static extern bool MX3_DeviceWiFiSetPowerState(bool on);
		
		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetAssociationStatus")]
		static extern bool MX3_GetAssociationStatus(out bool pbAssStatus);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetSignalQuality")]
		static extern bool MX3_GetChannelQuality(ref uint signal);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetRssi")]
		static extern bool MX3_GetRssi(ref int rssi);
		
		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetPowerMode")]
		static extern bool MX3_DeviceWiFiGetPowerMode(out int mode);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiSetPowerMode")]
		static extern bool MX3_DeviceWiFiSetPowerMode(int mode);

		/// <summary>
		/// No buffer length is passed, which is why WiFiGetMacAddress pre-sizes its builder to
		/// twenty characters.
		/// </summary>
		[DllImport(IMPORT_MX3LIB, EntryPoint = "WiFiGetMacAddress")]
		static extern bool MX3_DeviceWiFiGetMacAddress(StringBuilder sName);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetBatteryLevel")]
		static extern int MX3_GetBatteryLevelEx();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetExtPowerStatus")]
		static extern bool MX3_GetExtPowerStatusEx();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetIsInCradle")]
		static extern bool MX3_IsInCradle();

		#endregion 

		#endregion 

		/// <summary>
		/// With rel empty this evaluates to "Device 3.0.2".
		/// </summary>
		private string about = "Device " + DeviceVersion.VERSION + DeviceVersion.rel;
		public String About
		{
			get
			{
				return about;
			}
		}

		/// <summary>
		/// Emulates the card, then records the slot as enabled at startup; if the native entry
		/// point is missing, the exception skips the registry write too.
		/// </summary>
		public void PcCardEmulateInsertion(uint nSlotIndex)
		{
			try 
			{
				_PcCardEmulateInsertion(nSlotIndex);
				writeToRegistry(nSlotIndex,true);
			}
			catch (System.MissingMethodException)
			{
			}
		}

		public void PcCardEmulateExtraction(uint nSlotIndex)
		{
			try
			{
				_PcCardEmulateExtraction(nSlotIndex);
				writeToRegistry(nSlotIndex,false);
			}
			catch (System.MissingMethodException)
			{
				// This method is supported only by terminal with two pc-card slot
			}
		}

		/// <summary>
		/// Opens or creates DL_Config under HKEY_LOCAL_MACHINE and stores 1 or 0 under a per-slot
		/// name; for example, extracting slot 1 writes PcmciaAtStartup_slot1 = 0. The key is closed
		/// before returning.
		/// </summary>
		private void writeToRegistry(uint whichSlot,bool enable)
		{			
			IntPtr dlConfigKey = IntPtr.Zero;
			dlConfigKey = Registry.CreateKey(Registry.GetRootKey(Registry.HKey.LOCAL_MACHINE),
				"DL_Config");
			Registry.SetValue(dlConfigKey, "PcmciaAtStartup_slot" + whichSlot,enable?1:0 );
			Registry.CloseKey( dlConfigKey );
		}

		/// <summary>
		/// The native result is ignored, so true only means the entry point existed; the serial
		/// comes from the 100-character buffer.
		/// </summary>
		public bool GetSerialNumber(out String sNum)
		{
			StringBuilder sbNum = new StringBuilder(100);
			try
			{
				if (IsMemorX3())
				{
					MX3_GetDeviceSerialNumber(sbNum, sbNum.Capacity);
				}
				else
				{
					GetDeviceSerialNumber(sbNum, sbNum.Capacity);
				}
				sNum = sbNum.ToString();
				return true;
			}
			catch (System.MissingMethodException)
			{
				sNum = "";
				return false;
			}
		}

		/// <summary>
		/// Reads the name with the same dispatch as GetSerialNumber, and the native return value is
		/// not checked.
		/// </summary>
		public bool GetName(out String sName)
		{
			try
			{
				StringBuilder sbMName = new StringBuilder(100);
				if (IsMemorX3())
				{
					MX3_GetDeviceName(sbMName, sbMName.Capacity);
				}
				else
				{
					GetDeviceName(sbMName, sbMName.Capacity);
				}
				sName = sbMName.ToString();
				return true;
			}
			catch (System.MissingMethodException)
			{
				sName ="";
				return false;
			}
		}

		/// <summary>
		/// On the matching model, the label buffer is filled but thrown away; only the version
		/// string of entry 0 is returned.
		/// </summary>
		public bool GetWinImageVersion(out String sVer)
		{
			try
			{
				StringBuilder sbMVer = new StringBuilder(100);
				StringBuilder sbMLabel = new StringBuilder(100);
				if (IsMemorX3())
				{
					MX3_GetVersionInfo(0,sbMLabel,sbMLabel.Capacity,sbMVer,sbMVer.Capacity);
				}
				else
				{
					GetWinCEVersion(sbMVer, sbMVer.Capacity);
				}
				sVer = sbMVer.ToString();
				return true;
			}
			catch (System.MissingMethodException)
			{
				sVer = "";
				return false;
			}
		}

		/// <summary>
		/// On the matching model the flag becomes a boot index: true gives 0 (cold) and false gives
		/// 1 (warm). Other devices get the flag unchanged.
		/// </summary>
		public bool ResetTerm(bool boFlushMemory)
		{
			try 
			{
				if (IsMemorX3())
				{
					int bootType = 0;	
				
					if (boFlushMemory == false)
					{
						bootType = 1;		//warmboot
					}
					MX3_Reset(bootType);
				}
				else
				{
					Reset(boFlushMemory);
				}
				return true;
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}
		/// <summary>
		/// The matching model receives the index as is. Elsewhere only BootWarm (1) clears the
		/// flush flag, so 0, 2 or any other value, say 7, ends in Reset(true).
		/// </summary>
		public bool ResetTermEx(int bootTypeIndex)
		{
			bool boFlushMemory = true;				
			try 
			{
				if (IsMemorX3())
				{
					MX3_Reset(bootTypeIndex);
				}
				else
				{
					if (bootTypeIndex == (int)BootType.BootWarm)
					{
						boFlushMemory = false;				
					}
					Reset(boFlushMemory);
				}
				return true;
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}
		/// <summary>
		/// Only the matching model can report a boot type; other devices and codes outside 0 to 2
		/// give -1.
		/// </summary>
		public int GetDeviceBootType()
		{
			try 
			{
				if (IsMemorX3())
				{
					int typeCode = MX3_GetBootType(); 
					switch (typeCode)
					{
						case 0: return ((int)BootType.BootCold); // Cold Boot (0)
						case 1: return ((int)BootType.BootWarm); // Warm Boot (1)
						case 2: return ((int)BootType.BootClean); // Clean Boot (2)
						default: return -1; //Unknown
					}
				}
				else
				{
					return (-1);
				}
			}
			catch (System.MissingMethodException)
			{
				return (-1);
			}
		}

		/// <summary>
		/// Devices other than the matching model are reported as enabled (true). A failed native
		/// query or a missing entry point gives false.
		/// </summary>
		public bool GetTouchScreenEnable()
		{
			try 
			{
				bool state  = false;

				if (!IsMemorX3())
					return true;

				if (MX3_DeviceGetTouchScreenEnable(out state))
				{ 
					return state;
				}
				else
				{
					return false;
				}
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}
		/// <summary>
		/// On other devices this does nothing and gives no signal of it.
		/// </summary>
		public void SetTouchScreenEnable(bool enable)
		{
			try
			{
				if (IsMemorX3())
				{
					MX3_DeviceSetTouchScreenEnable(enable);
				}
			}
			catch (System.MissingMethodException)
			{
			}
		}

		/// <summary>
		/// A result of 0 covers three cases: an unsupported device, a missing entry point or a real
		/// 0 from the native call.
		/// </summary>
		public int GetBatterySuspendTimeout()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;

				return MX3_DeviceGetBatterySuspendTimeout();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}
		public int GetACSuspendTimeout()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;

				return MX3_DeviceGetACSuspendTimeout();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}

		public void SetBatterySuspendTimeout(int timeout)
		{
			try
			{
				if (IsMemorX3())
				{
					MX3_DeviceSetBatterySuspendTimeout(timeout);
				}
			}
			catch (System.MissingMethodException)
			{
			}
		}

		public void SetACSuspendTimeout(int timeout)
		{
			try
			{
				if (IsMemorX3())
				{
					MX3_DeviceSetACSuspendTimeout(timeout);
				}
			}
			catch (System.MissingMethodException)
			{
			}
		}

		public int DisplayGetBkltBrightness()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;
				
				return MX3_GetBkltBrightness();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the native result on the matching model and 0 everywhere else.
		/// </summary>
		public int DisplaySetBkltBrightness(int value)
		{
			try 
			{
				if (!IsMemorX3())
					return 0; 

				// normalize value
				if ((value >= 0)&&(value < 3))
					value = 0;
				else
					if ((value >= 3)&&(value < 8))
						value = 5;
					else
						if ((value >= 8)&&(value < 13))
							value = 10;
						else
							if ((value >= 13)&&(value < 18))
								value = 15;
							else
								if (value >= 18)
									value = 20;

				return MX3_SetBkltBrightness(value);
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}	

		public int DeviceGetOSType()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;

				return MX3_DeviceGetOSType();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}

		public int KeybdGetStatus()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;

				return MX3_DeviceKeybdGetStatus();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}
		
		/// <summary>
		/// The state value is forwarded without checks; false covers both other devices and a
		/// failed call.
		/// </summary>
		public bool KeybdSetState(int State)
		{
			try 
			{
				if (!IsMemorX3())
					return false;

				return MX3_DeviceKeybdSetState(State);
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// True only when the query succeeds and the receiver reports enabled.
		/// </summary>
		public bool ReceiverStatus()
		{
			try 
			{
				bool state  = false;
			
				if (!IsMemorX3())
					return false;

				if (MX3_DeviceReceiverStatus(out state))
				{
					return state;
				}
				else
				{
					return false;
				}
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		public bool EnableReceiver(bool enable)
		{
			try 
			{
				if (!IsMemorX3())
					return false;

				return MX3_DeviceEnableReceiver(enable);
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// Mode is set to 0 before any path returns, so callers see 0 on every failure; the native
		/// value is copied only when the call reports success.
		/// </summary>
		public bool DevGetPowerMode(out int mode)
		{
			bool state  = false;
			mode = 0;
			try 
			{	
				if (!IsMemorX3())
					return false;

				int m;

				if (MX3_DeviceGetPowerMode(out m))
				{
					mode = m;
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		public bool DevSetPowerMode(int mode)
		{
			try 
			{
				if (!IsMemorX3())
					return false;

				return MX3_DeviceSetPowerMode(mode);
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		public bool WiFiGetPowerStatus()
		{
			try 
			{
				if (!IsMemorX3())
					return false;
				
				return MX3_DeviceWiFiGetPowerStatus();
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// On other devices this toggles PC card slot 0 emulation and reports true no matter the
		/// outcome. It calls the raw imports, so unlike PcCardEmulateInsertion no startup registry
		/// value is written.
		/// </summary>
		public bool WiFiSetPowerState(bool value)
		{
			try 
			{
				bool bResult = false;
				if (IsMemorX3())
				{
					bResult = MX3_DeviceWiFiSetPowerState(value);
				}
				else
				{				
					bResult = true;
					if (value)
					{
						_PcCardEmulateInsertion(0);
					}
					else
					{
						_PcCardEmulateExtraction(0);
					}
				}
				return bResult;
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// -1 means the RSSI is not available: another device, or any exception from the inner
		/// call.
		/// </summary>
		public int WiFiGetRssi()
		{
			try 
			{
				if (!IsMemorX3())
					return -1;

				int rssi = 0;
				try
				{
					// The inner catch takes every exception type, not only a missing entry point.
					// The native bool result is ignored, so rssi stays 0 if the call fails without
					// throwing.
					MX3_GetRssi(ref rssi);
				}
				catch
				{
					return -1;
				}
				return rssi;
			}
			catch (System.MissingMethodException)
			{
				return -1;
			}
		}

		/// <summary>
		/// The model check sits outside the try because IsMemorX3 already handles a missing entry
		/// point itself.
		/// </summary>
		public bool WiFiGetAssociationStatus()
		{
			if (!IsMemorX3())
				return false;

			bool pbAssStatus = false;
			bool result = false;
			try
			{
				result = MX3_GetAssociationStatus(out pbAssStatus);
			}
			catch (System.MissingMethodException)
			{
				return false;
			}

			if (result)
				return pbAssStatus;
			else
				return false;
		}

		/// <summary>
		/// Follows the same pattern as DevGetPowerMode: mode is 0 unless the native call reports
		/// success.
		/// </summary>
		public bool WiFiGetPowerMode(out int mode)
		{
			mode = 0;
			try 
			{
				if (!IsMemorX3())
					return false;

				int m;
					
				if (MX3_DeviceWiFiGetPowerMode(out m))
				{
					mode = m;
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		public bool WiFiSetPowerMode(int mode)
		{
			try 
			{
				if (!IsMemorX3())
					return false;

				return MX3_DeviceWiFiSetPowerMode(mode);
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		public bool WiFiGetMacAddress(out String str)
		{
			// Twenty placeholder characters give the unsized native call room to write into. On
			// other devices the method returns false, and str still holds these zeros rather than
			// an empty string.
			StringBuilder sb = new StringBuilder("00000000000000000000");
			try 
			{
				str = sb.ToString();
				bool state = true;

				if (!IsMemorX3())
					return false;

				state = MX3_DeviceWiFiGetMacAddress(sb);
 					
				str = sb.ToString();
				return state;
			}
			catch (System.MissingMethodException)
			{
				str = "";
				return  false;
			}
		}

		/// <summary>
		/// The native level is returned unchanged, and 0 also stands for an unsupported device or a
		/// missing entry point.
		/// </summary>
		public int GetBatteryLevel()
		{
			try 
			{
				if (!IsMemorX3())
					return 0;

				return MX3_GetBatteryLevelEx();
			}
			catch (System.MissingMethodException)
			{
				return 0;
			}
		}

		public bool GetExternalPowerStatus()
		{
			try 
			{
				if (!IsMemorX3())
					return false;

				return MX3_GetExtPowerStatusEx();
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// False covers three cases: another device, a missing entry point, or a device that is not
		/// in the cradle.
		/// </summary>
		public bool GetInCradle()
		{
			try 
			{
				if (!IsMemorX3())
					return false;
				return MX3_IsInCradle();
			}
			catch (System.MissingMethodException)
			{
				return false;
			}
		}

		/// <summary>
		/// Works on any device, with no model check. The raw id is returned, and several ids (0, 2,
		/// 4 and anything above 5) share the same unknown label. A missing entry point gives id 0
		/// and an empty name.
		/// </summary>
		public int GetWLANID(out String wName)
		{
			try 
			{
				int id = GetWlanID();

				switch (id)
				{
					case 0:  wName = "Unknown device"; break;// No WLAN device installed
					case 1:  wName = "RadioReady"; break;
					case 2:	 wName = "Unknown device"; break;// WaveLAN 1 Mb (1)
					case 3:  wName = "WiFi3 (802.11b)"; break;// WaveLAN 2 Mb (2) o WiFi3
					case 4:  wName = "Unknown device"; break;// CISCO DS340
					case 5:  wName = "WiFi5 (802.11b)"; break;// WIFIS5
					default: wName = "Unknown device"; break;// WLAN Device NOT detected 
				}
				return id;
			}
			catch (System.MissingMethodException)
			{
				wName = "";
				return 0;
			}
		}

		/// <summary>
		/// Maps ids 1 to 4 to keyboard labels; 0 and any other value give the unknown label. A
		/// missing entry point gives 0 with an empty name.
		/// </summary>
		public int GetKeybID(out String kbName)
		{
			try 
			{
				int id = GetKeyboardID();
				switch(id)
				{
					case 0:		kbName = "Unknown keyboard"; break;
					case 1:  	kbName = "Numeric keyboard"; break;
					case 2:		kbName = "Alphanumeric keyboard"; break;
					case 3:		kbName = "Web oriented keyboard"; break;
					case 4:		kbName = "Function oriented keyboard"; break;
					default:	kbName = "Unknown keyboard"; break;
				}
				return id;
			}
			catch (System.MissingMethodException)
			{
				kbName = "";
				return 0;
			}
		}

		/// <summary>
		/// Makes a native name query on every call, with no caching, through a 100-character
		/// buffer. The match is an exact, case-sensitive string comparison, and a missing entry
		/// point means no match.
		/// </summary>
		protected bool IsMemorX3()
		{
			string sName;
			bool bIsMX3 = false;
			try
			{
				StringBuilder sbMName = new StringBuilder(100);
				GetDeviceName(sbMName, sbMName.Capacity);
				sName = sbMName.ToString();

				if (sName == "Velrara Memor X3")
				{
					bIsMX3 = true;
				}
			}
			catch (System.MissingMethodException)
			{
			}
			return bIsMX3;
		}

		/// <summary>
		/// True only when the component is sited and that site reports design mode; an unsited
		/// component is treated as being at run time.
		/// </summary>
		protected bool DesignMode
		{
			get
			{
				if (Site != null)
				{
					if (Site.DesignMode)
						return true;
					else
						return false;
				}
				else
				{
					return false;
				}
			}
		}
	}

	/// <summary>
	/// Supplies the text that is joined into the About string.
	/// </summary>
	internal class DeviceVersion
	{
		public const string VERSION = "3.0.2";
		public const string rel = "";
	}
}
