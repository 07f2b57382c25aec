using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Партнёр (компания, объединяющая контрагентов).
    /// </summary>
    internal class Partner : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }

        public Partner()
        {
        }

        /// <summary>
        /// Only the reference is taken; CopyFrom fills Code and Name.
        /// </summary>
        public Partner(PartnerItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        /// <summary>
        /// Returns Name, which stays null until CopyFrom runs.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public void CopyFrom(PartnerItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
        }
    }
}
