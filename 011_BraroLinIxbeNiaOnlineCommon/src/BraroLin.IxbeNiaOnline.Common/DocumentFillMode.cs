using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    public enum DocumentFillMode
    {
        [Description("Ввести данные заново")]
        FillIn = 0,
        [Description("Дополнить данные")]
        Correction = 1
    }
}
