using System;
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Exceptions
{
    internal class WrongDocumentTypeException : Exception
    {
        /// <summary>
        /// Carries the unsupported document type inside its message text.
        /// </summary>
        public WrongDocumentTypeException(DocumentType type) : base(string.Format("Тип документа {0} не поддерживается!", type))
        {
        }
    }
}
