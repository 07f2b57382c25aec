/*
 * Base for entities whose Id is the Guid parsed from their reference string. GetId and
 * GetReference convert between the two forms.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
	internal abstract class ReferencedObject
	{
	    public Guid Id { get; set; }
	    public String Reference { get; set; }

        public ReferencedObject(){}

        public ReferencedObject(String reference)
        {
            this.Id = GetId(reference);
            this.Reference = reference;
        }

        public static Guid GetId(String reference)
        {
            // Guid.Parse throws on null or on text that is not a Guid, so the reference
            // constructor fails for such references.
            return Guid.Parse(reference);
        }
        public static String GetReference(Guid id)
        {
            return id.ToString();
        }
	}
}
