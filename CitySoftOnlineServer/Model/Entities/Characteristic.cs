using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Характеристика номенклатуры.
    /// </summary>
    internal class Characteristic : ReferencedObject
    {
        public String Name { get; set; }
        public String Owner { get; set; }

        public Characteristic()
        {
        }

        /// <summary>
        /// Takes only the reference; Name and Owner stay null until CopyFrom is called.
        /// </summary>
        public Characteristic(CharacteristicItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Overwrites name and owner; the reference is left as it was.
        /// </summary>
        public void CopyFrom(CharacteristicItem oneEsItem)
        {
            this.Name = oneEsItem.Name;
            this.Owner = oneEsItem.Owner;
        }
    }
}
