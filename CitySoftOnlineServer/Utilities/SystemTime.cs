/*
 * Sequential interop layout of eight 16-bit fields, from year down to milliseconds, matching the
 * Win32 SYSTEMTIME structure.
 */
using System.Runtime.InteropServices;

namespace BraroLin.IxbeNiaOnline.Server.Utilities
{
	[StructLayout(LayoutKind.Sequential)]
	struct SystemTime
	{
		public short wYear;
		public short wMonth;
		public short wDayOfWeek;
		public short wDay;
		public short wHour;
		public short wMinute;
		public short wSecond;
		public short wMilliseconds;
	};
}
