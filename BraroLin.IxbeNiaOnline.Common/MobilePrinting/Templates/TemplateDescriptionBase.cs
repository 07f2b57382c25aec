/*
 * Describes a template's printing metadata, such as encoding, size and unit, printer type and
 * language, locale and free-form properties. It also acts as a factory: CreateTemplate builds the
 * matching TemplateBase for a given set of field values.
 */
using System.Collections.Generic;
using System.Text;

namespace BraroLin.TeldeLin.Common.MobilePrinting.Templates
{
    public abstract class TemplateDescriptionBase
    {
        public string Id { get; set; }

        public string Name { get; protected set; }
        public Encoding Encoding { get; protected set; }

        public double Width { get; protected set; }
        public double Height { get; protected set; }
        public MeasureUnit Unit { get; protected set; }
        public PrinterType PrinterType { get; protected set; }
        public PrinterLanguage PrinterLanguage { get; protected set; }

        public string Comment { get; protected set; }
        public string Author { get; protected set; }
        public System.Globalization.CultureInfo Locale { get; protected set; }

        public IDictionary<string, string> Properties { get; private set; }

        public TemplateSourceProperties SourceProperties { get; private set; }

        protected TemplateDescriptionBase(TemplateSourceProperties sourceProperties)
        {
            Properties = new Dictionary<string, string>();
            // Locale defaults to the current culture at construction; TemplateBase formats values
            // with it unless a derived class sets another.
            Locale = System.Globalization.CultureInfo.CurrentCulture;
            SourceProperties = sourceProperties;
        }

        public abstract TemplateBase CreateTemplate(IDictionary<string, object> fields);
    }
}
