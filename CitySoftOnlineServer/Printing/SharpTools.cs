using System;
using System.Collections.Generic;
using System.Text;

namespace BraroLin.IxbeNiaOnline.Server.Printing
{
    /// <summary>
    /// Статический класс для работы с кодом
    /// </summary>
    static class SharpTools
    {
        #region Работа с кодом

        /// <summary>
        /// Превращает строку в строковый литерал (специальные символы подставляются с обратным слэшем)
        /// </summary>
        public static string ToStringLiteral(string text, bool addQuotes)
        {
            // Each escape-table character is replaced in place, so the builder grows as the loop
            // runs and sb.Length is re-read on every pass.
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < sb.Length; i++)
            {
                string literalEscape;
                if (RegularStringLiteralEscapes.TryGetValue(sb[i], out literalEscape))
                {
                    sb.Remove(i, 1);
                    sb.Insert(i, literalEscape);
                    // Skips over the inserted escape so it is not scanned again. Without this, a
                    // backslash turns into two backslashes, and the loop would then reach the new
                    // backslash and escape it again, forever. Example: after "\n" is inserted at
                    // i, i moves forward by 1, and the loop's i++ lands on the next original
                    // character.
                    i += literalEscape.Length - 1;
                }
            }
            if (addQuotes)
            {
                // Quotes are added after escaping so that they are not themselves escaped to \".
                sb.Insert(0, '"');
                sb.Append('"');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Превращает строку в символьный литерал
        /// </summary>
        public static string ToCharLiteral(char ch)
        {
            string literalEscape;
            // This uses the same table as string literals and adds no surrounding quotes, so '"'
            // comes back as \" and a plain character comes back as itself.
            if (RegularStringLiteralEscapes.TryGetValue(ch, out literalEscape))
                return literalEscape;
            return ch.ToString();
        }

        #endregion

        #region Экранирования названий

        /// <summary>
        /// Возвращает имя класса с экранированными символами,
        /// недопустимыми в идентификаторах
        /// </summary>
        public static string EscapeClassName(string str)
        {
            // An empty name throws ArgumentNullException as well as a null one.
            if (string.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            StringBuilder sb = new StringBuilder(str);
            for (int i = 0; i < sb.Length; i++)
            {
                // Letters are kept anywhere, and digits are kept everywhere except the first
                // position. Everything else becomes '_'. Example: "1a-b" becomes "_a_b". The
                // length of the name never changes.
                if (!char.IsLetter(sb[i]) && (!char.IsDigit(sb[i]) || i == 0))
                    sb[i] = '_';
            }
            return sb.ToString();
        }



        #region Таблицы замен для различных видов экранирования

        /// <summary>Таблица замен символов для обычного строкового литерала</summary>
        static Dictionary<char, string> RegularStringLiteralEscapes = new Dictionary<char, string>()
        {
            { '\0', @"\0" },
            { '\t', @"\t" },
            { '\r', @"\r" },
            { '\n', @"\n" },
            { '\\', @"\\" },
            { '"', "\\\"" },
        };

        /// <summary>Таблица замен символов для дословного строкового литерала</summary>
        static Dictionary<char, string> VerbatimStringLiteralEscapes = new Dictionary<char, string>()
        {
            { '"', "\"\"" },
        };

        #endregion

        #endregion
    }
}
