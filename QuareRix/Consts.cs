/*
 * Gathers shared constant strings: a registry key path, the local host name, regex named-group
 * prefixes in two syntaxes, and the pattern a weight mask must match.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix
{
    internal static class Consts
    {
        internal static readonly String RegistryPath = "HKEY_CURRENT_USER\\Software\\BraroLin\\QuareRix";

        internal static readonly String Localhost = "localhost";

        public static class RegexpGroups
        {
            internal static readonly String Code = "?<code>";
            internal static readonly String Weight = "?<weight>";
            internal static readonly String Qty = "?<qty>";
            internal static readonly String Node = "?<node>";

            /// <summary>
            /// Same group names in the apostrophe-quoted syntax, which .NET regular expressions
            /// treat as equal to the angle-bracket form above.
            /// </summary>
            internal static readonly String CodeAnalogue = "?'code'";
            internal static readonly String WeightAnalogue = "?'weight'";
            internal static readonly String QtyAnalogue = "?'qty'";
            internal static readonly String NodeAnalogue = "?'node'";
        }

        public static class WeightMask
        {
            /// <summary>
            /// Requires at least one character, all drawn from C, Q, W, F, N, K or digits.
            /// </summary>
            internal static readonly String RegexpPattern = @"^[CQWFNK0-9]+$";
        }
    }
}
