/*
 * Attribute carrying a display text, read back through EnumTools.GetValueAttribute. Equals and
 * GetHashCode both use that text, so two instances with the same text compare equal and hash
 * alike.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Common.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        /// <summary>
        /// Shared instance whose text is empty.
        /// </summary>
        public static readonly DescriptionAttribute Default = new DescriptionAttribute();

        public virtual string Description
        {
            get { return DescriptionValue; }
        }

        /// <summary>
        /// The protected setter lets subclasses replace the text.
        /// </summary>
        protected string DescriptionValue { get; set; }

        public DescriptionAttribute() : this(string.Empty)
        {
        }

        public DescriptionAttribute(string description)
        {
            DescriptionValue = description;
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
                return true;

            DescriptionAttribute other = obj as DescriptionAttribute;
            return (other != null) && other.Description == Description;
        }

        public override int GetHashCode()
        {
            return Description.GetHashCode();
        }
    }
}
