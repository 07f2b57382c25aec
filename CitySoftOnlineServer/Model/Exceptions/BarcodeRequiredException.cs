using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Для номенклатуры нет штрихкода.
    /// </summary>
    internal class BarcodeRequiredException : BusinessLogicException
    {
        /// <summary>
        /// Null arguments format as empty text in the appended details.
        /// </summary>
        public BarcodeRequiredException(Nomenclature nomenclature, Characteristic characteristic, Package package)
            : base(FaultCodes.BarcodeRequired, FaultCodes.BarcodeRequiredDescription + string.Format(" ({0}, {1}, {2})", nomenclature, characteristic, package))
        {
        }
    }
}
