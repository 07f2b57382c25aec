/*
 * How a document session ends: write, hold or cancel. Normal and Pause are second names that share
 * the Write and Hold values and texts.
 */
using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    public enum FinishType
    {
        [Description("Завершить")]
        Write,
        [Description("Отложить")]
        Hold,
        [Description("Отменить")]
        Cancel,

        // Имена, под которыми те же значения читает сервер
        [Description("Завершить")]
        Normal = Write,
        [Description("Отложить")]
        Pause = Hold
    }
}
