/*
 * Polls once a second whether the terminal sits in its cradle and raises OnCradleEnter or
 * OnCradleExit when that state changes. It queries DeviceApi.dll on the model IsMemorX3 matches
 * and Dl_Api.dll otherwise.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace velrara.device
{
	public class Cradle : Component
	{
		#region     API DL

		const string IMPORT_LIB = "Dl_Api.dll";
		const string IMPORT_MX3LIB = "DeviceApi.dll";


		#region 		API DLL IMPORT

		[DllImport(IMPORT_LIB, EntryPoint = "DLDEVICE_IsInCradle")]
		static extern bool IsInCradle();

		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetIsInCradle")]
		static extern bool MX3_IsInCradle();
		
		[DllImport(IMPORT_MX3LIB, EntryPoint = "DeviceGetModelName")]
		static extern int GetDeviceName(StringBuilder sName, int n);
		#endregion

		#endregion 

		// events
		public event EventHandler OnCradleEnter;
		public event EventHandler OnCradleExit;

		private string about = "Cradle " + DeviceVersion.VERSION + DeviceVersion.rel;
		public String About
		{
			get
			{
				return about;
			}
		}

		public Cradle()
		{
			timer = new Timer();
			timer.Enabled = false;
			timer.Interval = 1000;
			timer.Tick += new EventHandler(timer1_Tick);
			// Starting at false means a terminal already cradled when polling begins raises
			// OnCradleEnter on the first tick.
			oldInCradle = false;
		}

		private Timer timer;
		bool oldInCradle;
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
					// Outside Windows CE DesignMode is true, so enabling only records the flag and
					// the timer never runs.
					if (!DesignMode)
					{
						timer.Enabled = value;
					}
				}
			}
		}
		
		#endregion
	
		public bool GetInCradle()
		{
			if (IsMemorX3())
			{
				return MX3_IsInCradle();
			}
			else
			{
				return IsInCradle();
			}
		}


		private void timer1_Tick(object sender, EventArgs e)
		{
			bool bInCradle = GetInCradle();

			// oldInCradle is updated before the handlers run, so each change raises exactly one
			// event and further ticks in the same state raise none.
			if (bInCradle != oldInCradle)
			{
				oldInCradle = bInCradle;

				if ((bInCradle) && (OnCradleEnter != null))
					OnCradleEnter(this, new EventArgs());

				if ((!bInCradle) && (OnCradleExit != null))
					OnCradleExit(this, new EventArgs());
			}
		}

		/// <summary>
		/// Same exact model-name match as in BatteryMonitor: a 100-character buffer, and false if
		/// the native call throws MissingMethodException.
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
