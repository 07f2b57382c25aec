using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Договор (соглашение) с контрагентом.
    /// </summary>
    internal class Contract : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public String Number { get; set; }
        public DateTime Date { get; set; }
        public Company Company { get; set; }
        public Contractor Contractor { get; set; }

        public Contract()
        {
        }

        /// <summary>
        /// Takes only the reference; the other fields are filled later by CopyFrom.
        /// </summary>
        public Contract(ContractItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Company and Contractor are not set here and keep whatever value they had.
        /// </summary>
        public void CopyFrom(ContractItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
            this.Number = oneEsItem.Number;
            this.Date = oneEsItem.Date;
        }
    }
}
