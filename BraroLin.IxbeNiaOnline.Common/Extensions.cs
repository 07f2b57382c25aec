using System;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Common.Attributes;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Common.WebService;

namespace BraroLin.IxbeNiaOnline.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Получить описание перечисления, заданное атрибутом.
        /// </summary>
        public static string Description(this Enum value)
        {
            var descriptionAttribute = EnumTools.GetValueAttribute<DescriptionAttribute>(value);
            // Values without a Description attribute fall back to their member name. For example,
            // PictureSize.Large gives "Large".
            return descriptionAttribute != null ? descriptionAttribute.Description : value.ToString();
        }

        /// <summary>
        /// Задано ли атрибутом, что тип документа относится к алкоголю?
        /// </summary>
        public static bool IsAlcohol(this DocumentType type)
        {
            var attr = EnumTools.GetValueAttribute<IsAlcoholAttribute>(type);

            // True only when the value's own field is marked. Combined or undefined values have no
            // field, so they give false.
            return attr != null;
        }
    }
}
