/*
 * Polls the terminal's battery on a Windows Forms timer and turns changes into events. Each tick
 * reads the charge level and the external-power flag, from DeviceApi.dll when IsMemorX3 matches
 * the model and from Dl_Api.dll otherwise. It compares them with the previous tick's values in
 * oldExternal and oldLevel, so the events fire on transitions only. Polling starts once Enabled is
 * set to true.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace velrara.device
{
	public class BatteryMonitor : Component
	{
		// events
		public event EventHandler OnLowBattery;
		public event EventHandler OnChargeBegin;
		public event EventHandler OnChargeEnd;


		#region     API DL

		const string IMPORT_LIB = "Dl_Api.dll";
		const string IMPORT_MX3LIB = "DeviceApi.dll";


		#region 		API DLL IMPORT

		[DllImport(IMPORT_LIB, EntryPoint = "DLBATTERY_GetLevelEx")]
		static extern bool GetBatteryLevelEx(ref int nLevel,ref int boExt);

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetBatteryLevel")]
		static extern int MX3_GetBatteryLevelEx();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetExtPowerStatus")]
		static extern bool MX3_GetExtPowerStatusEx();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetModelName")]
		static extern int GetDeviceName(StringBuilder sName, int n);
		#endregion

		#endregion 

		private string about = "BatteryMonitor " + DeviceVersion.VERSION + DeviceVersion.rel;
		public String About
		{
			get
			{
				return about;
			}
		}

		/// <summary>
		/// Poll period in milliseconds (10 s) and the low-battery percentage; the constructor
		/// copies Interval into the timer.
		/// </summary>
		private int interval = 10000, threshold = 20;

		public BatteryMonitor()
		{
			timer = new Timer();
			timer.Enabled = false;
			timer.Interval = Interval;
			timer.Tick += new EventHandler(timer1_Tick);
		}

		private Timer timer;
		bool oldExternal;
		bool External;
		int oldLevel;
		bool enabled;
		
		#region properties

		public bool Enabled
		{
			get 
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{ 
					enabled = value;
					timer.Enabled = value;
				}
			}
		}

		public int Interval
		{
			get
			{
				return interval;
			}
			set
			{
				if (interval != value)
				{
					// The timer is stopped while its period changes and then put back in its prior
					// running state, so a disabled monitor stays disabled.
					bool curent = timer.Enabled;
					interval = value;
					timer.Enabled = false;
					timer.Interval = value;
					timer.Enabled = curent;
				}
			}
		}

		public int Threshold
		{
			get
			{
				return threshold;
			}
			set
			{
				if ((value >= 0) && (value <= 100))
				{
					threshold = value;
				}
				else
				{
					throw (new Exception("Threshold value must be between 0 and 100."));
				}
			}
		}
		
		#endregion
		
		
		/// <summary>
		/// On the DeviceApi path the result is always true; otherwise it is the native call's
		/// result, and any nonzero external flag counts as external power.
		/// </summary>
		public bool GetBatteryLevel(ref Int32 nLev, ref bool External)
		{
			if (IsMemorX3())
			{
				nLev = MX3_GetBatteryLevelEx();
				External = MX3_GetExtPowerStatusEx();
				return true;
			}
			else
			{
				int nL = new int();
				int boE = new int();
				bool boR = GetBatteryLevelEx(ref nL, ref boE);
				nLev = nL;
				if (boE == 0)
					External = false;
				else
					External = true;

				return boR;
			}
		}
		
		private void timer1_Tick(object sender, EventArgs e)
		{
			Int32 level = 0;
			External = false;

			// Outside Windows CE, DesignMode is true, so the native query is skipped and the tick
			// sees level 0 with no external power.
			if (!DesignMode)
			{
				if (IsMemorX3())
				{
					level = MX3_GetBatteryLevelEx();
					External = MX3_GetExtPowerStatusEx();
				}
				else
				{
					int nL = new int();
					int boE = new int();
					GetBatteryLevelEx(ref nL, ref boE);

					level = nL;
					if (boE == 0)
						External = false;
					else
						External = true;
				}
			}

			if (External && !oldExternal && OnChargeBegin != null)
				OnChargeBegin(this, e);

			if (!External && oldExternal && OnChargeEnd != null)
				OnChargeEnd(this, e);

			oldExternal = External;

			// Fires only when the level crosses below Threshold. With threshold 20, readings 25
			// then 18 fire once, and a later 15 does not. oldLevel starts at 0, so a low first
			// reading does not fire.
			if (level < Threshold && oldLevel >= Threshold && OnLowBattery != null)
				OnLowBattery(this, e);

			oldLevel = level;
		}

		/// <summary>
		/// Reads the model name into a 100-character buffer and compares it exactly. A
		/// MissingMethodException gives false, and the lookup repeats on every call and tick.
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
		/// Treats any platform other than Windows CE as design mode.
		/// </summary>
		protected bool DesignMode
		{
			get
			{
				OperatingSystem currentOs = Environment.OSVersion;
				if (currentOs.Platform == PlatformID.WinCE)
				{
					return false;
				}
				return true;
			}
		}
	}
}
