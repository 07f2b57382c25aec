using System;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server.Model.Exceptions
{
    /// <summary>
    /// Ошибка формирования шаблона печати.
    /// </summary>
    internal class TemplateRenderException : BusinessLogicException
    {
        /// <summary>
        /// The message includes the inner exception's text, so both description and innerException
        /// must be non-null.
        /// </summary>
        public TemplateRenderException(TemplateDescriptionBase description, Exception innerException)
            : base(FaultCodes.TemplateRenderError, string.Format("Ошибка формирования шаблона «{0}»: {1}", description.Name, innerException.Message), innerException)
        {
        }
    }
}
