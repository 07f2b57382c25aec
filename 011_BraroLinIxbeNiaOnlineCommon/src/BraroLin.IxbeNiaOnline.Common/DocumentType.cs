using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    public enum DocumentType
    {
        Unknown,

        [Description("Инвентаризация")]
        Inventory,
        [Description("Реализация")]
        Realization,
        [Description("Приёмка")]
        Acceptance,
        [Description("Сбор штрихкодов")]
        BarcodeCollection,
        [Description("Сбор штрихкодов без документа")]
        VirtualDocument,
        
        [IsAlcohol]
        [Description("Приёмка алкоголя")]
        AlcoholAcceptance,
        [IsAlcohol]
        [Description("Списание алкоголя")]
        AlcoholWriteOff,
        [IsAlcohol]
        [Description("Пересчёт алкоголя")]
        AlcoholInventory,
        [IsAlcohol]
        [Description("Отгрузка алкоголя")]
        AlcoholRealization,
        [IsAlcohol]
        [Description("Постановка на баланс")]
        AlcoholRegistration
    }
}
