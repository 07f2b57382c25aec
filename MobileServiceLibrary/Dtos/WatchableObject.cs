/*
 * Base contract for objects passed to GetObjectChange and CancelObjectChangeWatch; the KnownType
 * attributes let DocumentLineDto and DiscrepancyLines be sent where a WatchableObject is declared.
 */
using System;
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[KnownType(typeof(DocumentLineDto))]
	[KnownType(typeof(DiscrepancyLines))]
	[DataContract]
	public class WatchableObject
	{
		[DataMember(IsRequired = true)]
		public Guid Id { get; set; }
	}
}
