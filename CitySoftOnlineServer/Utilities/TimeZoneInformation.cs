/*
 * Interop types for Win32 time zone data: TimeZoneId mirrors the TIME_ZONE_ID result codes, and
 * TimeZoneInformation matches TIME_ZONE_INFORMATION, with each name marshalled inline as a fixed
 * 32-character Unicode buffer.
 */
using System.Runtime.InteropServices;

namespace BraroLin.IxbeNiaOnline.Server.Utilities
{
	enum TimeZoneId
	{
		Invalid = -1,
		Unknown = 0,
		Standard = 1,
		Daylight = 2
	}

	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
	struct TimeZoneInformation
	{
		public int Bias;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string StandardName;
		public SystemTime StandardDate;
		public int StandardBias;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string DaylightName;
		public SystemTime DaylightDate;
		public int DaylightBias;
	}
}
