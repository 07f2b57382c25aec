using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Документ в архиве.
    /// </summary>
    internal class DocumentIsArchivedException : BusinessLogicException
    {
        /// <summary>
        /// The document text is appended after a single space.
        /// </summary>
        public DocumentIsArchivedException(Document document)
            : base(FaultCodes.DocumentIsArchived, FaultCodes.DocumentIsArchivedDescription + " " + document)
        {
        }
    }
}
