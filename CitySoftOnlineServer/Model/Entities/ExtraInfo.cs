using System;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Дополнительное свойство номенклатуры из 1С (поле для шаблонов печати).
    /// </summary>
    internal class ExtraInfo
    {
        public String Name { get; set; }
        public String Value { get; set; }

        /// <summary>
        /// Copies name and value unchanged from the 1C item.
        /// </summary>
        public ExtraInfo(ExtraInfoItem oneEsExtraInfo)
        {
            this.Name = oneEsExtraInfo.Name;
            this.Value = oneEsExtraInfo.Value;
        }
    }
}
