using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Строка не найдена в документе.
    /// </summary>
    internal class LineNotFoundException : BusinessLogicException
    {
        /// <summary>
        /// The caller supplies the message. The fault code is always LineNotFound, whatever the
        /// text says.
        /// </summary>
        public LineNotFoundException(string message)
            : base(FaultCodes.LineNotFound, message)
        {
        }
    }
}
