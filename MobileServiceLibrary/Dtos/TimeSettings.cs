/*
 * Time zone data returned by GetTimeSettings: a base bias, the names, biases and transition dates
 * of standard and daylight time, and the current time.
 */
using System;
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class TimeSettings
	{
		[DataMember(IsRequired = true)]
		public int Bias;

		[DataMember(IsRequired = true)]
		public string StandardName;

		[DataMember(IsRequired = true)]
		public TimeTransitionDate StandardTransition;

		[DataMember(IsRequired = true)]
		public int StandardBias;

		[DataMember(IsRequired = true)]
		public string DaylightName;

		/// <summary>
		/// Unlike StandardTransition this member is not required, so it may be missing and stay
		/// null.
		/// </summary>
		[DataMember]
		public TimeTransitionDate DaylightTransition;

		[DataMember(IsRequired = true)]
		public int DaylightBias;

		[DataMember]
		public DateTime CurrentTime;
	}
}
