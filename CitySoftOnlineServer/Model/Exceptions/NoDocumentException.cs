using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Документ не найден в 1С.
    /// </summary>
    internal class NoDocumentException : BusinessLogicException
    {
        /// <summary>
        /// Takes no arguments, so the fixed description is sent and the missing document is not
        /// named.
        /// </summary>
        public NoDocumentException()
            : base(FaultCodes.NoDocument, FaultCodes.NoDocumentDescription)
        {
        }
    }
}
