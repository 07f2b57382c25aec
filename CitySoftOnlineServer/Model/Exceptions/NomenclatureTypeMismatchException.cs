using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Вид товара не соответствует типу документа.
    /// </summary>
    internal class NomenclatureTypeMismatchException : BusinessLogicException
    {
        /// <summary>
        /// Raised when a non-alcohol item is added to an alcohol document. The message is the fixed
        /// description from FaultCodes.
        /// </summary>
        public NomenclatureTypeMismatchException()
            : base(FaultCodes.NomenclatureTypeMismatch, FaultCodes.NomenclatureTypeMismatchDescription)
        {
        }
    }
}
