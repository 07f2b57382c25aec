/*
 * Holds one transition point used by TimeSettings: an optional AbsoluteDate plus month,
 * day-of-week, week-number, hour and minute values.
 */
using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class TimeTransitionDate
	{
		/// <summary>
		/// AbsoluteDate равен null для даты перевода на зимнее/летнее время
		/// </summary>
		[DataMember(IsRequired = true)]
		public DateTime? AbsoluteDate;

		/// <summary>
		/// All five short fields are required, so they must be present in the serialized data even
		/// when AbsoluteDate carries a value.
		/// </summary>
		[DataMember(IsRequired = true)]
		public short Month;

		[DataMember(IsRequired = true)]
		public short DayOfWeek;

		[DataMember(IsRequired = true)]
		public short WeekNumber;

		[DataMember(IsRequired = true)]
		public short Hour;

		[DataMember(IsRequired = true)]
		public short Minute;
	}
}
