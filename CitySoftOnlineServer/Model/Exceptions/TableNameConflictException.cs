using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Документ уже запущен с другой табличной частью.
    /// </summary>
    internal class TableNameConflictException : BusinessLogicException
    {
        /// <summary>
        /// The message names the table already stored on the document, not the one requested, so
        /// document.TableName must be set before this is thrown.
        /// </summary>
        public TableNameConflictException(Document document)
            : base(FaultCodes.TableNameConflict, string.Format("Документ {0} уже запущен с табличной частью {1}!", document, document.TableName))
        {
        }
    }
}
