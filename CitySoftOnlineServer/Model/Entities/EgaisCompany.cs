using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Организация ЕГАИС (грузоотправитель).
    /// </summary>
    internal class EgaisCompany : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public String FullName { get; set; }
        public String Version { get; set; }

        public EgaisCompany()
        {
        }

        /// <summary>
        /// Only the 1C reference is taken here; CopyFrom fills the other fields.
        /// </summary>
        public EgaisCompany(EGAISCompanyItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Overwrites every descriptive field, including with nulls from the item.
        /// </summary>
        public void CopyFrom(EGAISCompanyItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
            this.FullName = oneEsItem.FullName;
            this.Version = oneEsItem.Version;
        }
    }
}
