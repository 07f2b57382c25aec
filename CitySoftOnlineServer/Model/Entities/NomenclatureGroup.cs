/*
 * Product group tree linked upward through Parent. Names are copied from OneEs groups, and
 * IsDescendant answers membership in a subtree.
 */
using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class NomenclatureGroup : ReferencedObject
    {
        public String Name { get; set; }
        public NomenclatureGroup Parent { get; set; }

        public NomenclatureGroup()
        {
            
        }
        public NomenclatureGroup(BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup oneEsNomenclature) : base(oneEsNomenclature.Reference)
        {
            
        }

        public override String ToString()
        {
            return this.Name;
        }

        public void CopyFrom(BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup oneEsGroup)
        {
            this.Name = oneEsGroup.Name;
        }

        /// <summary>
        /// A null group means no restriction and returns true. The group itself counts as its own
        /// descendant. Otherwise the method walks Parent links upward, comparing by reference.
        /// Example: for A→B→C with B passed in, C returns true, and for a sibling of B it returns
        /// false.
        /// </summary>
        public Boolean IsDescendant(NomenclatureGroup group)
        {
            if (group == null) return true;

            var node = this;
            while (node != null)
            {
                if (node == group) return true;
                node = node.Parent;
            }
            return false;
        }
    }
}
