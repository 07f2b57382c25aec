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
        AlcoholRegistration,

        // Типы документов, которые сервер различает только в AllowOverdelivery
        Reconciliation,
        WriteOff,
        Order,
        OrderTransfer,
        CirculationIncome,
        CirculationRequest,
        CirculationOutcome,

        // Имена, под которыми те же типы читает сервер
        [Description("Приёмка")]
        Income = Acceptance,
        [Description("Приёмка")]
        ArrivalFromSupplier = Acceptance,
        [Description("Реализация")]
        Outcome = Realization,
        [Description("Сбор штрихкодов")]
        Generic = BarcodeCollection,
        [Description("Сбор штрихкодов без документа")]
        Virtual = VirtualDocument,
        [Description("Сбор штрихкодов без документа")]
        ArbitraryScanning = VirtualDocument,
        [Description("Сбор штрихкодов без документа")]
        WeightAndBarcodeCollection = VirtualDocument
    }
}
