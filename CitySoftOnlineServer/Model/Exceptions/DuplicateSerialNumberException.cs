using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Серийный номер уже считан.
    /// </summary>
    internal class DuplicateSerialNumberException : BusinessLogicException
    {
        /// <summary>
        /// The description is used as a format string, and the serial number fills its first
        /// placeholder.
        /// </summary>
        public DuplicateSerialNumberException(string serialNumber)
            : base(FaultCodes.DuplicateSerialNumber, string.Format(FaultCodes.DuplicateSerialNumberDescription, serialNumber))
        {
        }
    }
}
