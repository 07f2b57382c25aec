using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Ошибка блокировки объекта в 1С.
    /// </summary>
    internal class LockObjectException : BusinessLogicException
    {
        /// <summary>
        /// The 1C error is kept as the inner exception, so the original failure stays in the logged
        /// exception chain.
        /// </summary>
        public LockObjectException(string message, Exception innerException)
            : base(FaultCodes.LockObject, message, innerException)
        {
        }
    }
}
