/*
 * Turns a password and a base64 salt into a base64 hash, and creates random salts. When the
 * algorithm name equals the configured one, the hash is PBKDF2 with SHA-256; any other name gets a
 * single-pass hash over salt, password and salt. It also reads attributes from enum members and
 * converts values between enum types by member name. Enum members are found by scanning public
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Common.Tools
{
    public static class PasswordTools
    {
        private static RandomNumberGenerator _saltRandom;
        /// <summary>
        /// Created on first use and then reused for every salt.
        /// </summary>
        private static RandomNumberGenerator SaltRandom { get { return _saltRandom ?? (_saltRandom = new RNGCryptoServiceProvider()); } }

        public static string GetPasswordHash(string password, string hashAlgName, string salt)
        {
            var saltBytes = Convert.FromBase64String(salt);
            var passwordBytes = Consts.PasswordHash.Encoding.GetBytes(password);
            // Any other name falls through to a single-pass hash looked up by that name.
            if (hashAlgName == Consts.PasswordHash.HashAlg)
            {
                using (var pbkdf2 = new Rfc2898DeriveBytes(passwordBytes, saltBytes, Consts.PasswordHash.Iterations, HashAlgorithmName.SHA256))
                    return Convert.ToBase64String(pbkdf2.GetBytes(Consts.PasswordHash.HashLength));
            }
            // The salt goes on both sides of the password: salt bytes S and password bytes P give
            // S+P+S.
            var secretBytes = saltBytes.Concat(passwordBytes).Concat(saltBytes).ToArray();

            return Convert.ToBase64String(System.Security.Cryptography.HashAlgorithm.Create(hashAlgName).ComputeHash(secretBytes));
        }

        /// <summary>
        /// The algorithm name and salt are returned so they can be stored with the hash. To verify,
        /// pass the same two values to the three-argument overload and compare the results.
        /// </summary>
        public static string GetPasswordHash(string password, out string hashAlgName, out string salt)
        {
            hashAlgName = Consts.PasswordHash.HashAlg;
            salt = CreateSalt();

            return GetPasswordHash(password, hashAlgName, salt);
        }

        public static string CreateSalt()
        {
            var saltBytes = new byte[Consts.PasswordHash.SaltLength];
            SaltRandom.GetBytes(saltBytes);
            return Convert.ToBase64String(saltBytes);
        }
    }

    public static class EnumTools
    {
        public static List<string> GetDescriptions(Type enumType)
        {
            return GetValueAttributes<DescriptionAttribute>(enumType).Select(x => x.Description).ToList();
        }

        /// <summary>
        /// Only the first DescriptionAttribute on each member is checked, and strings are compared
        /// by ordinal equality. A null description matches the first member with no attribute. With
        /// no match at all, default(T) is returned.
        /// </summary>
        public static T GetEnumByDescription<T>(string description)
        {
            var fields = typeof(T).GetFields().ToList();
            foreach (var field in fields)
            {
                if (!field.IsPublic) continue;
                if (!field.IsStatic) continue;
                var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                var attribute = attributes.FirstOrDefault() as DescriptionAttribute;
                if (attribute?.Description == description)
                    return (T)field.GetValue(null);
            }

            return default(T);
        }

        public static TAttribute GetValueAttribute<TAttribute>(object value) where TAttribute : Attribute
        {
            var fields = value.GetType().GetFields().ToList();
            foreach (var field in fields)
            {
                // A value with no single named member prints as a number or a list, so it matches
                // no field and the method returns null.
                if (field.Name != value.ToString()) continue;
                if (!field.IsPublic) continue;
                if (!field.IsStatic) continue;
                var attributes = field.GetCustomAttributes(typeof(TAttribute), false);
                // Returns on the first name match, giving null if that member lacks the attribute.
                return attributes.FirstOrDefault() as TAttribute;
            }

            return null;
        }

        /// <summary>
        /// Members without the attribute are skipped, so the list can be shorter than the member
        /// count.
        /// </summary>
        public static List<TAttribute> GetValueAttributes<TAttribute>(Type enumType) where TAttribute : Attribute
        {
            var outputConfigurations = new List<TAttribute>();
            var fields = enumType.GetFields().ToList();
            foreach (var field in fields)
            {
                if (!field.IsPublic) continue;
                if (!field.IsStatic) continue;
                var attributes = field.GetCustomAttributes(typeof(TAttribute), false);
                var outputConfiguration = attributes.FirstOrDefault() as TAttribute;
                if (outputConfiguration != null)
                    outputConfigurations.Add(outputConfiguration);
            }
            
            return outputConfigurations;
        }

        public static TResultEnum EnumConverter<TSourceEnum, TResultEnum>(TSourceEnum value)
        {
            // Maps by name, not number: Red in the source becomes the target's Red, whatever its
            // value. Enum.Parse throws if the target has no such name.
            return (TResultEnum)Enum.Parse(typeof(TResultEnum), value.ToString());
        }

        public static Nullable<TResultEnum> EnumConverter<TSourceEnum, TResultEnum>(Nullable<TSourceEnum> value)
            where TSourceEnum : struct
            where TResultEnum : struct
        {
            // Null stays null; any other value goes through the non-nullable overload.
            return value == null ? null : (TResultEnum?)EnumConverter<TSourceEnum, TResultEnum>(value.Value);
        }
    }
}
