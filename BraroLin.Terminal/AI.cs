using System;
using System.Collections.Generic;

namespace BraroLin.Barcode
{
    /// <summary>
    /// Описатель идентификатора приложения (AI) GS1: код, длина данных, дополнительная цифра
    /// (позиция десятичной точки или серийный номер) и необходимость разделителя после значения.
    /// </summary>
    public class AI
    {
        #region Public structures

        /// <summary>
        /// Назначение дополнительной цифры, которой оканчивается код AI.
        /// </summary>
        public enum ExtraDigitType
        {
            /// <summary>
            /// Нет дополнительной цифры.
            /// </summary>
            None,
            /// <summary>
            /// Позиция десятичной точки (например, 310n).
            /// </summary>
            Point,
            /// <summary>
            /// Серийный номер (например, 703s).
            /// </summary>
            Serial
        }

        #endregion Public structures

        #region Constructors

        private AI(string aiCode, ExtraDigitType extraDigit, int minDataLength, int maxDataLength, bool separatorRequired)
        {
            AICode = aiCode;
            ExtraDigit = extraDigit;
            MinDataLength = minDataLength;
            MaxDataLength = maxDataLength;
            SeparatorRequired = separatorRequired;
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Код AI без дополнительной цифры.
        /// </summary>
        public string AICode { get; private set; }

        /// <summary>
        /// Длина кода AI в штрихкоде, включая дополнительную цифру.
        /// </summary>
        public int AICodeLength
        {
            // An extra digit adds one character, so "310" with a point digit occupies 4
            // characters, as in "3102".
            get { return AICode.Length + (ExtraDigit == ExtraDigitType.None ? 0 : 1); }
        }

        /// <summary>
        /// Назначение дополнительной цифры.
        /// </summary>
        public ExtraDigitType ExtraDigit { get; private set; }

        /// <summary>
        /// Минимальная длина значения.
        /// </summary>
        public int MinDataLength { get; private set; }

        /// <summary>
        /// Максимальная длина значения.
        /// </summary>
        public int MaxDataLength { get; private set; }

        /// <summary>
        /// True - после значения требуется разделитель (FNC1), если за ним следует другой элемент.
        /// False - AI с предопределённой постоянной длиной данных.
        /// </summary>
        public bool SeparatorRequired { get; private set; }

        /// <summary>
        /// Минимальная длина кода AI (без дополнительной цифры).
        /// </summary>
        public static readonly int MinAICodeLength = 2;

        /// <summary>
        /// Максимальная длина кода AI (без дополнительной цифры).
        /// </summary>
        public static readonly int MaxAICodeLength = 4;

        /// <summary>
        /// Все известные AI по коду без дополнительной цифры.
        /// </summary>
        public static readonly Dictionary<string, AI> All = CreateAll();

        #endregion Public properties

        #region Operators

        /// <summary>
        /// Порядок AI в штрихкоде: по коду; неизвестный AI (null) — после всех.
        /// </summary>
        public static bool operator >(AI a, AI b)
        {
            // A null AI ranks after every known one, and two nulls are neither greater nor less
            // than each other.
            if (a == null)
                return b != null;
            if (b == null)
                return false;
            // Codes compare ordinally as strings, so "01" sorts before "10" and "8001" before
            // "90".
            return string.CompareOrdinal(a.AICode, b.AICode) > 0;
        }

        public static bool operator <(AI a, AI b)
        {
            // Defined through > so null handling is the same in both directions.
            return b > a;
        }

        public override string ToString()
        {
            return AICode;
        }

        #endregion Operators

        #region Таблица AI

        private static Dictionary<string, AI> CreateAll()
        {
            // Entries are set through the indexer, so a code listed twice keeps its last
            // definition instead of throwing.
            Dictionary<string, AI> all = new Dictionary<string, AI>();
            // Предопределённая постоянная длина: разделитель не нужен.
            Fixed(all, 18, "00");
            Fixed(all, 14, "01", "02");
            Fixed(all, 6, "11", "12", "13", "15", "16", "17");
            Fixed(all, 2, "20");
            // Codes 310 through 369 each take a point digit and exactly 6 data characters.
            for (int i = 310; i <= 369; i++)
                all[i.ToString()] = new AI(i.ToString(), ExtraDigitType.Point, 6, 6, false);
            Fixed(all, 13, "410", "411", "412", "413", "414", "415", "416", "417");
            // Постоянная длина, но с разделителем.
            Add(all, ExtraDigitType.None, 3, 3, "422", "424", "426");
            Add(all, ExtraDigitType.None, 13, 13, "7001");
            Add(all, ExtraDigitType.None, 10, 10, "7003", "8101");
            Add(all, ExtraDigitType.None, 6, 6, "7006", "8005", "8100");
            Add(all, ExtraDigitType.None, 14, 14, "8001");
            Add(all, ExtraDigitType.None, 17, 17, "402");
            Add(all, ExtraDigitType.None, 18, 18, "8006", "8017", "8018", "8026");
            Add(all, ExtraDigitType.None, 2, 2, "8102");
            Add(all, ExtraDigitType.None, 4, 4, "8111");
            Add(all, ExtraDigitType.Point, 4, 4, "394");
            Add(all, ExtraDigitType.Point, 6, 6, "395");
            // Переменная длина.
            Add(all, ExtraDigitType.None, 1, 20, "10", "21", "22", "243", "254", "420", "7020", "7021", "7022", "710", "711", "712", "713", "714", "7240", "8002", "8012");
            Add(all, ExtraDigitType.None, 1, 28, "235");
            Add(all, ExtraDigitType.None, 1, 30, "240", "241", "250", "251", "400", "401", "403", "7002", "7023", "8004", "8010");
            Add(all, ExtraDigitType.None, 1, 6, "242");
            Add(all, ExtraDigitType.None, 14, 30, "253", "8003");
            Add(all, ExtraDigitType.None, 14, 25, "255");
            Add(all, ExtraDigitType.None, 1, 8, "30", "37");
            Add(all, ExtraDigitType.Point, 1, 15, "390", "392");
            Add(all, ExtraDigitType.Point, 4, 18, "391", "393");
            Add(all, ExtraDigitType.None, 4, 12, "421");
            Add(all, ExtraDigitType.None, 4, 15, "423", "425");
            Add(all, ExtraDigitType.None, 1, 3, "427", "7008");
            Add(all, ExtraDigitType.None, 1, 4, "7004");
            Add(all, ExtraDigitType.None, 6, 12, "7007");
            Add(all, ExtraDigitType.None, 1, 12, "7005", "8011");
            Add(all, ExtraDigitType.None, 1, 10, "7009", "8019");
            Add(all, ExtraDigitType.None, 1, 2, "7010");
            Add(all, ExtraDigitType.Serial, 4, 30, "703");
            Add(all, ExtraDigitType.Serial, 3, 30, "723");
            Add(all, ExtraDigitType.None, 1, 34, "8007");
            Add(all, ExtraDigitType.None, 8, 12, "8008");
            Add(all, ExtraDigitType.None, 1, 50, "8009");
            Add(all, ExtraDigitType.None, 1, 25, "8013", "8020");
            Add(all, ExtraDigitType.None, 1, 70, "8110", "8112", "8200");
            Add(all, ExtraDigitType.None, 1, 30, "90");
            Add(all, ExtraDigitType.None, 1, 90, "91", "92", "93", "94", "95", "96", "97", "98", "99");
            return all;
        }

        /// <summary>
        /// Every code here gets min = max = length, no extra digit and no separator.
        /// </summary>
        private static void Fixed(Dictionary<string, AI> all, int length, params string[] codes)
        {
            foreach (string code in codes)
                all[code] = new AI(code, ExtraDigitType.None, length, length, false);
        }

        /// <summary>
        /// Every code added here requires a separator after its value when another element follows.
        /// </summary>
        private static void Add(Dictionary<string, AI> all, ExtraDigitType extraDigit, int minLength, int maxLength, params string[] codes)
        {
            foreach (string code in codes)
                all[code] = new AI(code, extraDigit, minLength, maxLength, true);
        }

        #endregion Таблица AI
    }
}
