using System;

namespace BraroLin.TeldeLin.Server.OneEsInterop
{
    /// <summary>
    /// Ошибка, которую вернула 1С при вызове функции внешней обработки
    /// </summary>
    public class OneEsException : Exception
    {
        /// <summary>
        /// Сообщение об ошибке в том виде, в каком его выдала 1С
        /// </summary>
        public string OriginalMessage { get; private set; }

        /// <summary>
        /// Функция внешней обработки, при вызове которой возникла ошибка
        /// </summary>
        public string Method { get; private set; }

        /// <summary>
        /// method is the processor function name, or "Connect" for connection failures.
        /// OriginalMessage keeps the 1C text; Message adds the method.
        /// </summary>
        public OneEsException(string method, string originalMessage, Exception innerException)
            : base(string.Format("Ошибка 1С при вызове {0}: {1}", method, originalMessage), innerException)
        {
            Method = method;
            OriginalMessage = originalMessage;
        }
    }
}
