using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Склад.
    /// </summary>
    internal class Storage : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public Company Company { get; set; }
        public Shop Shop { get; set; }

        public Storage()
        {
        }

        /// <summary>
        /// Only the reference is taken; the other fields come from CopyFrom.
        /// </summary>
        public Storage(StorageItem oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Company and Shop are not copied here and must be linked separately.
        /// </summary>
        public void CopyFrom(StorageItem oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
        }
    }
}
