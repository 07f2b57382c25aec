using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraroLin.IxbeNiaOnline.Server.Utilities
{
	/// <summary>
	/// Функции Windows API. Вне Windows (kernel32 отсутствует) ответ строится по <see cref="TimeZoneInfo.Local"/>.
	/// </summary>
	internal static class Win32
	{
		[DllImport( "kernel32.dll", EntryPoint = "GetTimeZoneInformation", CharSet = CharSet.Unicode, SetLastError = true )]
		private static extern TimeZoneId GetTimeZoneInformationNative( ref TimeZoneInformation timeZoneInformation );

		public static TimeZoneId GetTimeZoneInformation( ref TimeZoneInformation timeZoneInformation )
		{
			// On Windows the native call answers. Elsewhere the structure is filled from
			// TimeZoneInfo.Local.
			if( Environment.OSVersion.Platform == PlatformID.Win32NT )
				return GetTimeZoneInformationNative( ref timeZoneInformation );

			var zone = TimeZoneInfo.Local;
			var now = DateTime.Now;
			// Windows bias is UTC minus local time in minutes, so UTC+3 gives -180.
			timeZoneInformation.Bias = -(int)zone.BaseUtcOffset.TotalMinutes;
			timeZoneInformation.StandardName = zone.StandardName;
			timeZoneInformation.DaylightName = zone.DaylightName;
			timeZoneInformation.StandardBias = 0;
			timeZoneInformation.DaylightBias = 0;
			timeZoneInformation.StandardDate = new SystemTime();
			timeZoneInformation.DaylightDate = new SystemTime();

			// Only the rule in force now is used. Without one, or without DST, both dates stay
			// zeroed and Unknown is returned.
			var rule = zone.GetAdjustmentRules().FirstOrDefault( x => x.DateStart <= now && now <= x.DateEnd );
			if( rule == null || !zone.SupportsDaylightSavingTime )
				return TimeZoneId.Unknown;

			// A one-hour DaylightDelta gives DaylightBias -60.
			timeZoneInformation.DaylightBias = -(int)rule.DaylightDelta.TotalMinutes;
			timeZoneInformation.DaylightDate = ToSystemTime( rule.DaylightTransitionStart, now.Year );
			// StandardDate is the moment daylight time ends.
			timeZoneInformation.StandardDate = ToSystemTime( rule.DaylightTransitionEnd, now.Year );
			return zone.IsDaylightSavingTime( now ) ? TimeZoneId.Daylight : TimeZoneId.Standard;
		}

		private static SystemTime ToSystemTime( TimeZoneInfo.TransitionTime transition, int year )
		{
			// Плавающее правило: wYear = 0, wDay — номер недели (5 — последняя), как в Windows
			var time = new SystemTime
			{
				wMonth = (short)transition.Month,
				wHour = (short)transition.TimeOfDay.Hour,
				wMinute = (short)transition.TimeOfDay.Minute,
				wSecond = (short)transition.TimeOfDay.Second,
			};
			if( transition.IsFixedDateRule )
			{
				time.wYear = (short)year;
				time.wDay = (short)transition.Day;
			}
			else
			{
				time.wDay = (short)transition.Week;
				time.wDayOfWeek = (short)transition.DayOfWeek;
			}
			return time;
		}
	}
}
