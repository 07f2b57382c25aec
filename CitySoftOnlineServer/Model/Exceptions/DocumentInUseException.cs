using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Документ в работе.
    /// </summary>
    internal class DocumentInUseException : BusinessLogicException
    {
        /// <summary>
        /// DocumentInUseDescription is used as a format string, and the document fills its first
        /// placeholder.
        /// </summary>
        public DocumentInUseException(Document document)
            : base(FaultCodes.DocumentInUse, string.Format(FaultCodes.DocumentInUseDescription, document))
        {
        }
    }
}
