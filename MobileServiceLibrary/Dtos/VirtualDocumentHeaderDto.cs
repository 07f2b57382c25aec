/*
 * A document header whose DocumentType getter always returns DocumentType.Virtual, whatever the
 * base class would give.
 */
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	[DataContract]
	public class VirtualDocumentHeaderDto : DocumentHeaderDto
	{
		public override DocumentType DocumentType
		{
			get { return DocumentType.Virtual; }
		}
	}
}
