using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Контрагент.
    /// </summary>
    internal class Contractor : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public String INN { get; set; }
        public ContractorGroup Group { get; set; }
        public Partner Partner { get; set; }

        public Contractor()
        {
        }

        /// <summary>
        /// Takes only the reference; the other fields are filled later by CopyFrom.
        /// </summary>
        public Contractor(ContragentItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Group and Partner are not set here and keep whatever value they had.
        /// </summary>
        public void CopyFrom(ContragentItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
            this.INN = oneEsItem.INN;
        }
    }
}
