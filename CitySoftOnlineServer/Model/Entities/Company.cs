using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Организация.
    /// </summary>
    internal class Company : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public String INN { get; set; }

        public Company()
        {
        }

        /// <summary>
        /// Takes only the reference; Code, Name and INN stay null until CopyFrom is called.
        /// </summary>
        public Company(CompanyItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Overwrites code, name and INN; the reference is left as it was.
        /// </summary>
        public void CopyFrom(CompanyItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
            this.INN = oneEsItem.INN;
        }
    }
}
