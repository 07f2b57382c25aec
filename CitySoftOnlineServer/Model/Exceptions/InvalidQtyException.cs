using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Недопустимое количество.
    /// </summary>
    internal class InvalidQtyException : BusinessLogicException
    {
        /// <summary>
        /// The caller supplies the text so it can show the quantities involved. The fault code is
        /// always InvalidQty, whatever the message says.
        /// </summary>
        public InvalidQtyException(string message)
            : base(FaultCodes.InvalidQty, message)
        {
        }
    }
}
