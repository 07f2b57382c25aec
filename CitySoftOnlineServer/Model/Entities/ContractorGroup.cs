using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Группа контрагентов.
    /// </summary>
    internal class ContractorGroup : ReferencedObject
    {
        public String Code { get; set; }
        public String Name { get; set; }
        public ContractorGroup Parent { get; set; }

        public ContractorGroup()
        {
        }

        public ContractorGroup(ContragentGroup oneEsItem) : base(oneEsItem.Reference)
        {
        }

        public override string ToString()
        {
            return this.Name;
        }

        public void CopyFrom(ContragentGroup oneEsItem)
        {
            this.Code = oneEsItem.Code;
            this.Name = oneEsItem.Name;
        }

        /// <summary>
        /// A null group counts as the root, so every group descends from it; the group itself also
        /// counts as its own descendant.
        /// </summary>
        public Boolean IsDescendant(ContractorGroup group)
        {
            if (group == null) return true;

            // Walks up Parent links; the chain must end in null or the loop never stops.
            for (var node = this; node != null; node = node.Parent)
            {
                if (node == group) return true;
            }
            return false;
        }
    }
}
