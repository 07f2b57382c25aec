using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Ошибка проверки акцизной марки.
    /// </summary>
    internal class ExciseMarkException : BusinessLogicException
    {
        /// <summary>
        /// The inner exception is optional and is kept for diagnostics.
        /// </summary>
        public ExciseMarkException(string message, Exception innerException = null)
            : base(FaultCodes.ExciseMarkException, message, innerException)
        {
        }
    }
}
