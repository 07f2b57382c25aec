using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    /// <summary>
    /// Only two distinct values exist, 0 and 1. A switch cannot have separate cases for an alias
    /// and the member it equals.
    /// </summary>
    public enum DocumentFillMode
    {
        [Description("Ввести данные заново")]
        FillIn = 0,
        [Description("Дополнить данные")]
        Correction = 1,

        // Имена, под которыми те же режимы читает сервер: пустой документ, по плану, построчно (документ, созданный на ТСД)
        [Description("Ввести данные заново")]
        Empty = FillIn,
        [Description("Дополнить данные")]
        Plan = Correction,
        [Description("Ввести данные заново")]
        Line = FillIn
    }
}
