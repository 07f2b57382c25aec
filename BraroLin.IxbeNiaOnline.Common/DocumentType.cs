/*
 * Lists document kinds with Russian display texts, read through Extensions.Description, and an
 * IsAlcohol marker on the alcohol kinds. With [DataContract], only names marked [EnumMember]
 * belong to the contract. The aliases at the end have no [EnumMember] and reuse earlier numbers,
 * so they add names but no values. Numbers follow declaration order from Unknown = 0, so inserting
 * a member in the middle shifts every later number.
 */
using System.Runtime.Serialization;
using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    // [DataContract]: только так пространство имён сборки (ContractNamespace) доходит до перечисления в массивах (SessionDto.AvailableModes)
    [DataContract]
    public enum DocumentType
    {
        /// <summary>
        /// Unknown is 0 and therefore default(DocumentType), which EnumTools.GetEnumByDescription
        /// returns when no text matches. It has no Description, so its display text is its own
        /// name.
        /// </summary>
        [EnumMember]
        Unknown,

        [Description("Инвентаризация")]
        [EnumMember]
        Inventory,
        [Description("Реализация")]
        [EnumMember]
        Realization,
        [Description("Приёмка")]
        [EnumMember]
        Acceptance,
        [Description("Сбор штрихкодов")]
        [EnumMember]
        BarcodeCollection,
        [Description("Сбор штрихкодов без документа")]
        [EnumMember]
        VirtualDocument,
        
        /// <summary>
        /// Only these five members carry IsAlcohol, so Extensions.IsAlcohol is true just for them.
        /// </summary>
        [IsAlcohol]
        [Description("Приёмка алкоголя")]
        [EnumMember]
        AlcoholAcceptance,
        [IsAlcohol]
        [Description("Списание алкоголя")]
        [EnumMember]
        AlcoholWriteOff,
        [IsAlcohol]
        [Description("Пересчёт алкоголя")]
        [EnumMember]
        AlcoholInventory,
        [IsAlcohol]
        [Description("Отгрузка алкоголя")]
        [EnumMember]
        AlcoholRealization,
        [IsAlcohol]
        [Description("Постановка на баланс")]
        [EnumMember]
        AlcoholRegistration,

        // Типы документов, которые сервер различает только в AllowOverdelivery
        [EnumMember]
        Reconciliation,
        [EnumMember]
        WriteOff,
        [EnumMember]
        Order,
        [EnumMember]
        OrderTransfer,
        [EnumMember]
        CirculationIncome,
        [EnumMember]
        CirculationRequest,
        [EnumMember]
        CirculationOutcome,

        // Имена, под которыми те же типы читает сервер
        [Description("Приёмка")]
        Income = Acceptance,
        /// <summary>
        /// An alias shares its value with the original, so Enum.ToString may give either name. Both
        /// names carry the same Description, so the display text is the same whichever name is
        /// found.
        /// </summary>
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
