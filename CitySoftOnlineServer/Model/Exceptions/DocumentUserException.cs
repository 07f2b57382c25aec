using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Пользователь не работает с документом.
    /// </summary>
    internal class DocumentUserException : BusinessLogicException
    {
        /// <summary>
        /// A null user means the user is not working with the document. Otherwise the user's work
        /// is postponed.
        /// </summary>
        public DocumentUserException(DocumentUser user)
            : base(FaultCodes.DocumentUserValidationError, user == null ? "Пользователь не работает с текущим документом!" : "Работа пользователя с документом отложена!")
        {
        }
    }
}
