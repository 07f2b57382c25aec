/*
 * Declares coredll.dll entry points for setting the time zone and local time, flushing a registry
 * key and showing or enabling a window, plus the structs those calls marshal. A web-service
 * TimeSettings is turned into a TimeZoneInfomation, and each transition is converted by the
 * SystemTime constructor, so the result can be passed to SetTimeZoneInformation.
 * GetTimeZoneInformation fills the same struct, so the current zone can be compared with ==
 * against a requested one.
 */
using System;
using System.Runtime.InteropServices;
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
	public static class Win32
	{
        internal static class Consts
        {
            /// <summary>
            /// 0x80000002 is above int.MaxValue, so the unchecked cast yields the negative int
            /// whose 32-bit pattern is the predefined HKEY_LOCAL_MACHINE handle.
            /// </summary>
            internal static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        }

		/// <summary>
		/// SetLastError is true, so after a false return Marshal.GetLastWin32Error gives the
		/// failure code.
		/// </summary>
		[DllImport("coredll.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = false)]
		internal extern static bool SetTimeZoneInformation([In] ref TimeZoneInfomation lpTimeZoneInformation);

		/// <summary>
		/// [In][Out] makes the marshaler copy the fields written by native code back into the
		/// caller's struct.
		/// </summary>
		[DllImport("coredll.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false)]
		internal extern static bool GetTimeZoneInformation([In][Out]ref TimeZoneInfomation lpTimeZoneInformation);
		
		[DllImport("coredll.dll")]
        internal static extern int RegFlushKey(IntPtr hKey);

        [DllImport("coredll.dll")]
        internal static extern bool SetLocalTime([In] ref SystemTime time);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("coredll.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("coredll.dll")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);
	}

    /// <summary>
    /// Eight 16-bit fields in SYSTEMTIME order. A C# struct defaults to sequential layout, so it
    /// marshals inline within TimeZoneInfomation.
    /// </summary>
    internal struct SystemTime
    {
        public short Year;
        public short Month;
        public short DayOfWeek;
        public short Day;
        public short Hour;
        public short Minute;
        public short Second;
        public short Milliseconds;

        /// <summary>
        /// A null dt leaves every field zero, which the native struct treats as no transition. The
        /// relative form leaves Year at 0, and Day carries the week-of-month (5 means last). For
        /// example, second Sunday of March at 02:00 gives Month 3, DayOfWeek 0, Day 2, Hour 2.
        /// </summary>
        public SystemTime(TimeTransitionDate dt)
        {
            // A struct constructor must assign every field before the conditional paths below.
            Year = 0;
            Month = 0;
            DayOfWeek = 0;
            Day = 0;
            Hour = 0;
            Minute = 0;
            Second = 0;
            Milliseconds = 0;

            if (dt != null)
            {
                if (dt.AbsoluteDate != null)
                {
                    this.Year = (short)dt.AbsoluteDate.Value.Year;
                    Month = (short)dt.AbsoluteDate.Value.Month;
                    // The DayOfWeek enum starts with Sunday at 0, as SYSTEMTIME does.
                    this.DayOfWeek = (short)dt.AbsoluteDate.Value.DayOfWeek;
                    this.Day = (short)dt.AbsoluteDate.Value.Day;
                    this.Hour = (short)dt.AbsoluteDate.Value.Hour;
                    this.Minute = (short)dt.AbsoluteDate.Value.Minute;
                    this.Second = (short)dt.AbsoluteDate.Value.Second;
                    this.Milliseconds = (short)dt.AbsoluteDate.Value.Millisecond;    
                }
                else
                {
                    this.Day = dt.WeekNumber;
                    this.DayOfWeek = dt.DayOfWeek;
                    this.Month = dt.Month;
                    this.Hour = dt.Hour;
                    this.Minute = dt.Minute;
                }
            }
        }

        public static bool operator ==(SystemTime t1, SystemTime t2)
        {
            return t1.Equals(t2);
        }

        public static bool operator !=(SystemTime t1, SystemTime t2)
        {
            return !t1.Equals(t2);
        }

        /// <summary>
        /// Value equality over all eight fields, so two relative transitions match only when Second
        /// and Milliseconds are also equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SystemTime)) return false;

            SystemTime st = (SystemTime)obj;

            return Year == st.Year
                && Month == st.Month
                && DayOfWeek == st.DayOfWeek
                && Day == st.Day
                && Hour == st.Hour
                && Minute == st.Minute
                && Second == st.Second
                && Milliseconds == st.Milliseconds;
        }

        /// <summary>
        /// XOR of the same fields that Equals compares, so equal values always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Year.GetHashCode()
                ^ Month.GetHashCode()
                ^ DayOfWeek.GetHashCode()
                ^ Day.GetHashCode()
                ^ Hour.GetHashCode()
                ^ Minute.GetHashCode()
                ^ Second.GetHashCode()
                ^ Milliseconds.GetHashCode();
        }
    }

    // Used for Get/SetTimeZoneInformation P/Invokes.
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct TimeZoneInfomation
    {
        /// <summary>
        /// Minutes added to local time to get UTC.
        /// </summary>
        public int Bias;
        
        /// <summary>
        /// With the Unicode charset this is an inline 32-character buffer. The marshaler truncates
        /// longer names to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;

        public SystemTime StandardDate;

        public int StandardBias;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;

        // Time of when Daylight Saving Time starts.
        public SystemTime DaylightDate;

        // Bias to be used during Daylight Saving Time.        
        public int DaylightBias;

        /// <summary>
        /// Copies the biases and names directly. A null transition produces an all-zero SystemTime.
        /// </summary>
        public TimeZoneInfomation(TimeSettings tzi)
        {
            Bias = tzi.Bias;
            StandardName = tzi.StandardName;
            StandardDate = new SystemTime(tzi.StandardTransition);
            StandardBias = tzi.StandardBias;
            DaylightName = tzi.DaylightName;
            DaylightDate = new SystemTime(tzi.DaylightTransition);
            DaylightBias = tzi.DaylightBias;
        }
        
        public static bool operator ==(TimeZoneInfomation tzi1, TimeZoneInfomation tzi2)
        {
            return tzi1.Equals(tzi2);
        }

        public static bool operator !=(TimeZoneInfomation tzi1, TimeZoneInfomation tzi2)
        {
            return !tzi1.Equals(tzi2);
        }

        /// <summary>
        /// StandardName and DaylightName are not compared, so zones that differ only in their names
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is TimeZoneInfomation)) return false;

            TimeZoneInfomation tzi = (TimeZoneInfomation)obj;

            return Bias == tzi.Bias
                && DaylightBias == tzi.DaylightBias
                && DaylightDate == tzi.DaylightDate
                && StandardBias == tzi.StandardBias
                && StandardDate == tzi.StandardDate;
        }

        /// <summary>
        /// Uses the same five fields as Equals, so the names do not affect the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Bias.GetHashCode()
                ^ DaylightBias.GetHashCode()
                ^ DaylightDate.GetHashCode()
                ^ StandardBias.GetHashCode()
                ^ StandardDate.GetHashCode();
        }		
	}
}
