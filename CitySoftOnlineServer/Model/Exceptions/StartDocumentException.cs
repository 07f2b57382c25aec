using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Ошибка чтения документа из 1С при запуске.
    /// </summary>
    internal class StartDocumentException : BusinessLogicException
    {
        /// <summary>
        /// Used when reading document lines from 1C fails at start. The 1C error is kept as the
        /// inner exception.
        /// </summary>
        public StartDocumentException(string message, Exception innerException)
            : base(FaultCodes.StartDocumentError, message, innerException)
        {
        }
    }
}
