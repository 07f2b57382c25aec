using System;
using System.ServiceModel;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Ошибка бизнес-логики, которая передаётся клиенту как <see cref="FaultException"/> с кодом ошибки из <see cref="Common.WebService.FaultCodes"/>.
    /// </summary>
    internal abstract class BusinessLogicException : Exception
    {
        /// <summary>
        /// FaultCode keeps the code for ToFaultException, and innerException is optional.
        /// </summary>
        protected BusinessLogicException(string faultCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            FaultCode = faultCode;
        }

        /// <summary>
        /// Код ошибки для клиента.
        /// </summary>
        public string FaultCode { get; private set; }

        /// <summary>
        /// Message becomes the fault reason and FaultCode the code the client sees.
        /// </summary>
        public FaultException ToFaultException()
        {
            return new FaultException(new FaultReason(Message), new FaultCode(FaultCode));
        }
    }
}
