namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Результат поиска номенклатуры.
    /// </summary>
    internal class NomenclatureSearchItem
    {
        public Nomenclature Nomenclature { get; set; }
        public Barcode Barcode { get; set; }
        public bool IsFoundByBarcode { get; set; }
    }
}
