/*
 * Marker on enum fields; its mere presence flags alcohol kinds.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class IsAlcoholAttribute : Attribute
    {
    }
}
