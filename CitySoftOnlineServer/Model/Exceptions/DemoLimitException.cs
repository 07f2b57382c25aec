using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Превышено ограничение демо-режима.
    /// </summary>
    internal class DemoLimitException : BusinessLogicException
    {
        /// <summary>
        /// The message goes to the client as the fault reason.
        /// </summary>
        public DemoLimitException(string message)
            : base(FaultCodes.DemoLimit, message)
        {
        }
    }
}
