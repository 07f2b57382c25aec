/*
 * A user as returned by GetUsers and inside SessionDto, with login, full name and a barcode
 * permission flag.
 */
using System.Runtime.Serialization;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class UserDto
	{
		[DataMember]
		public string Login { get; set; }

		[DataMember]
		public string FullName { get; set; }

		[DataMember]
		public bool CanAppendBarcode { get; set; }
	}
}
