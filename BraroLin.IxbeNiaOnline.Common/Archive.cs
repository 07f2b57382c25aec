/*
 * Document availability state, available or archived, each with Russian display text.
 */
using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common
{
    public enum DocumentArchiveStatus
    {
        [Description("Доступен")]
        Available,
        [Description("Архивирован")]
        Archived
    }
}
