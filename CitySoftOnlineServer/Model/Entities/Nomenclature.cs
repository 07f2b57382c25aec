/*
 * Product card keyed by a reference string, with alcohol and excise attributes. The OneEs
 * constructor sets only Id and Reference. CopyFrom fills or refreshes every other scalar field, so
 * a new item needs both calls, and an existing one needs only CopyFrom. Group and Unit are never
 * set by CopyFrom.
 */
using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class Nomenclature : ReferencedObject
    {
        public String Code { get; set; }
        public String VendorCode { get; set; }
        public String Name { get; set; }
        public String Version { get; set; }
        public Boolean UsePackages { get; set; }
        public Boolean UseCharacteristics { get; set; }

        public Boolean IsAlcohol { get; set; }                  // алкогольная продукция
        public Boolean IsExcise { get; set; }                   // подакцизный товар
        public String AlcoholVendor { get; set; }               // кем произведен
        public String[] AlcoholCodes { get; set; }              // код вида продукции
        public String AlcoholProof { get; set; }                // крепость
        public Decimal AlcoholVolume { get; set; }              // объем
        public String AlcoholType { get; set; }                 // тип (картонная/стеклянная)

        public NomenclatureGroup Group { get; set; }
        public Package Unit { get; set; }      // ед. измерения к пакетам не привязана, т.е. она универсальна для всех пакетов

        public Nomenclature()
        {
            
        }
        public Nomenclature(NomenclatureItem oneEsNomenclature) : base(oneEsNomenclature.Reference)
        {
            
        }

        /// <summary>
        /// Example: Id, Name "Water", Code "001" gives "&lt;Id&gt;: Water (код 001)".
        /// </summary>
        public override String ToString()
        {
            return String.Format("{0}: {1} (код {2})", this.Id, this.Name, this.Code);
        }


        public void CopyFrom(NomenclatureItem oneEsNomenclature)
        {
            this.Code = oneEsNomenclature.Code;
            this.VendorCode = oneEsNomenclature.VCode;
            this.Name = oneEsNomenclature.Name;
            this.Version = oneEsNomenclature.Version;
            this.UsePackages = oneEsNomenclature.UsePackages;
            this.UseCharacteristics = oneEsNomenclature.UseCharacteristics;
            this.IsExcise = oneEsNomenclature.IsExcise;
            this.IsAlcohol = oneEsNomenclature.IsAlco;
            this.AlcoholVendor = oneEsNomenclature.AlcoholVendor;
            // The codes become an empty array when either the container or its list is null, so
            // AlcoholCodes is never null after CopyFrom.
            this.AlcoholCodes = oneEsNomenclature.AlcoholCodes != null && oneEsNomenclature.AlcoholCodes.AlcoholCode != null ? oneEsNomenclature.AlcoholCodes.AlcoholCode : new String[] { };
            this.AlcoholProof = oneEsNomenclature.AlcoholProof;
            // The stored value is ten times the source value: for example, 0.75 is stored as 7.5.
            this.AlcoholVolume = 10 * oneEsNomenclature.AlcoVolume;
            this.AlcoholType = oneEsNomenclature.AlcoholType;
        }
    }
}
