using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Цена не задана.
    /// </summary>
    internal class PriceNotSetException : BusinessLogicException
    {
        /// <summary>
        /// All three names go into the message. The characteristic part is left out when
        /// characteristic is null, but nomenclature and priceKind must be non-null.
        /// </summary>
        public PriceNotSetException(Nomenclature nomenclature, Characteristic characteristic, PriceKind priceKind)
            : base(FaultCodes.PriceNotSet, string.Format("Не задана цена «{0}» для номенклатуры «{1}»{2}!", priceKind.Name, nomenclature.Name, characteristic != null ? ", характеристика «" + characteristic.Name + "»" : string.Empty))
        {
        }
    }
}
