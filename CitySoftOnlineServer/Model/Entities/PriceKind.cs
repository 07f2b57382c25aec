using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Тип цен.
    /// </summary>
    internal class PriceKind : ReferencedObject
    {
        public String Name { get; set; }

        public PriceKind()
        {
        }

        /// <summary>
        /// Only the reference is taken here; Name comes from CopyFrom.
        /// </summary>
        public PriceKind(PriceKindItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        /// <summary>
        /// Null until CopyFrom has set Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public void CopyFrom(PriceKindItem oneEsItem)
        {
            this.Name = oneEsItem.Name;
        }
    }
}
