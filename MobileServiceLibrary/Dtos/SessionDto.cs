/*
 * Returned by Authorize: the user, the SessionId that the session-bound service operations take
 * first, the open document, the demo flag, the allowed document types and the server version.
 */
using System;
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class SessionDto
	{
		[DataMember]
		public UserDto User { get; set; }

		[DataMember]
		public Guid SessionId { get; set; }

		[DataMember]
		public DocumentDto CurrentDocument { get; set; }

		[DataMember]
		public bool DemoMode { get; set; }

		[DataMember]
		public DocumentType[] AvailableModes { get; set; }

		[DataMember]
		public string ServerVersion { get; set; }
	}
}
