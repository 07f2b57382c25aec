using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Торговая точка.
    /// </summary>
    internal class Shop : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }

        public Shop()
        {
        }

        /// <summary>
        /// Only the reference is taken; Code and Name come from CopyFrom.
        /// </summary>
        public Shop(ShopItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        public void CopyFrom(ShopItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
        }
    }
}
