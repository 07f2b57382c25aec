using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Документ уже запущен в другом режиме заполнения.
    /// </summary>
    internal class FillModeConflictException : BusinessLogicException
    {
        /// <summary>
        /// The message comes from FaultCodes, so every fill mode conflict sends the same fixed text
        /// and does not name the document.
        /// </summary>
        public FillModeConflictException()
            : base(FaultCodes.FillModeConflict, FaultCodes.FillModeConflictDescription)
        {
        }
    }
}
