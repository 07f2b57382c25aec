using System.Collections.Generic;

namespace BraroLin.TeldeLin.Common.MobilePrinting.Templates
{
    /// <summary>
    /// Базовый класс шаблонов ценников, которые сервер компилирует из файлов шаблонов.
    /// Поля ценника — значения <see cref="TemplateBase.Fields"/>, заполняемые сервером.
    /// </summary>
    public abstract class PriceTagTemplateBase : TemplateBase
    {
        protected PriceTagTemplateBase(IDictionary<string, object> fields, TemplateDescriptionBase description)
            : base(fields, description)
        {
        }

        /// <summary>
        /// The casts are direct, so a field must hold exactly the type read here. For example, a
        /// boxed double under "Price" would fail the decimal unboxing cast.
        /// </summary>
        public string Barcode => (string)this["Barcode", string.Empty];
        public string NomenclatureName => (string)this["NomenclatureName", string.Empty];
        public string CharacteristicName => (string)this["CharacteristicName", string.Empty];
        public string PackageName => (string)this["PackageName", string.Empty];
        public decimal PackageCoefficient => (decimal)this["PackageCoefficient", decimal.One];
        public string UnitName => (string)this["UnitName", string.Empty];
        public decimal Price => (decimal)this["Price", decimal.Zero];
        /// <summary>
        /// SecondPrice passes null where Price passes zero. The nullable cast accepts null, so this
        /// price can come back empty.
        /// </summary>
        public decimal? SecondPrice => (decimal?)this["SecondPrice", null];
    }
}
