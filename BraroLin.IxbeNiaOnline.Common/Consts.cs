/*
 * Shared constants for password hashing: salt and hash sizes, the algorithm label, iteration count
 * and text encoding, plus the column names for the hash, its algorithm, its salt and a
 * require-password flag.
 */
using System.Text;

namespace BraroLin.IxbeNiaOnline.Common
{
    public static class Consts
    {
        public static class PasswordHash
        {
            /// <summary>
            /// These hashing settings are internal, so only code in this assembly can read them,
            /// while the column names below are public.
            /// </summary>
            internal static readonly int SaltLength = 32;
            internal static readonly string HashAlg = "PBKDF2";
            internal static readonly int Iterations = 10000;
            internal static readonly int HashLength = 32;
            internal static readonly Encoding Encoding = Encoding.UTF8;

            public static readonly string PasswordHashColumnName = "PasswordHash";
            public static readonly string PasswordHashAlgColumnName = "PasswordHashAlg";
            public static readonly string PasswordSaltColumnName = "PasswordSalt";
            public static readonly string RequirePasswordColumnName = "RequirePassword";
        }
    }
}
