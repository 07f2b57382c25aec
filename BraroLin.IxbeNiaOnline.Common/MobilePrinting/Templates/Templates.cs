/*
 * Defines the measure units, printer types and printer languages used by template descriptions;
 * each unit carries a Description attribute with display text.
 */
using System.ComponentModel;

namespace BraroLin.TeldeLin.Common.MobilePrinting.Templates
{
    public enum MeasureUnit
    {
        [Description("")]
        Unknown,
        [Description("Миллиметр")]
        Millimeter,
        [Description("Сантиметр")]
        Centimeter,
        [Description("Дюйм")]
        Inch
    }

    public enum PrinterType
    {
        Zebra,
        Tsc
    }

    public enum PrinterLanguage
    {
        Zpl,
        Tspl,
        Cpcl
    }
}
