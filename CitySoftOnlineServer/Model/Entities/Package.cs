/*
 * Packaging unit chained to a parent package by ParentPackage, each with a coefficient relative to
 * that parent. Derived properties walk the chain to the root unit. CopyFrom refreshes only the
 * name, coefficient and deletion flag and leaves Unit and ParentPackage as they are.
 */
using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class Package : ReferencedObject
    {
        public String Name { get; set; }
        public Decimal Coefficient { get; set; }
        public Boolean IsDeleted { get; set; }

        public Package Unit { get; set; }
        public Package ParentPackage { get; set; }

        public Decimal CoefficientInBaseUnits
        {
            // Multiplies the coefficients up the chain. Example: a box with coefficient 12 whose
            // parent pack has coefficient 6 and no parent gives 12 × 6 × 1 = 72.
            get { return this.Coefficient*(this.ParentPackage == null ? 1 : this.ParentPackage.CoefficientInBaseUnits); }
        }


        public Package BaseUnit
        {
            // Follows ParentPackage to the package that has no parent. A package with no parent is
            // its own base unit.
            get { return this.ParentPackage == null ? this : this.ParentPackage.BaseUnit; }
        }


        public Package()
        {

        }
        public Package(PackageItem oneEsPackage)
            : base(oneEsPackage.Reference)
        {
            
        }

        public override String ToString()
        {
            return string.Format("{0}: {1}", this.Id, this.Name);
        }

        public void CopyFrom(PackageItem oneEsPackage)
        {
            this.Name = oneEsPackage.Name;
            this.Coefficient = oneEsPackage.Coefficient;
            this.IsDeleted = oneEsPackage.DeletionMark;
        }
    }
}
