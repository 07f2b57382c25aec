using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Упаковка уже обработана.
    /// </summary>
    internal class BoxIsProcessedException : BusinessLogicException
    {
        /// <summary>
        /// The message is passed to the client unchanged.
        /// </summary>
        public BoxIsProcessedException(string message)
            : base(FaultCodes.BoxIsProcessed, message)
        {
        }
    }
}
