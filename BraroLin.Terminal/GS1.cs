using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace BraroLin.Barcode
{
    public class GS1 : IEnumerable<GS1.Element>
    {
        #region Constants

        /// <summary>
        /// Константы формирования и разбора штрихкодов.
        /// </summary>
        private static class Consts
        {
            /// <summary>
            /// Значение символа-разделителя в GS1-128 штрихкодах.
            /// </summary>
            internal static readonly Char SeparatorChar = '\u001d';

            /// <summary>
            /// Значение альтернативного символа-разделителя (Code-128 FNC1).
            /// </summary>
            internal static readonly Char AlternateSeparatorChar = '%';
        }

        #endregion Constants

        #region Private variables

        private List<Element> _elements;
        private string _hriText = null;
        private string _gsText = null;

        #endregion Private variables

        #region Public structures

        /// <summary>
        /// Элемент данных GS1-128.
        /// </summary>
        public class Element
        {
            #region Constructors

            /// <summary>
            /// Создать.
            /// </summary>
            /// <param name="ai">Описатель идентификатора приложения.</param>
            /// <param name="aiCode">Код идентификатора приложения в виде строки.</param>
            /// <param name="value">Значение идентификатора приложения.</param>
            public Element(AI ai, string aiCode, string value)
            {
                this.AI = ai;
                this.AICode = aiCode;
                this.Value = value;

                if (ai != null)
                {
                    // For AIs with an extra digit, the last character of aiCode is that digit. For
                    // example, a code ending in '3' gives 3. For other AIs, Serial and
                    // DecimalPosition stay 0.
                    if (ai.ExtraDigit == AI.ExtraDigitType.Point)
                        this.DecimalPosition = aiCode[aiCode.Length - 1] - '0';
                    else if (ai.ExtraDigit == AI.ExtraDigitType.Serial)
                        this.Serial = aiCode[aiCode.Length - 1] - '0';
                }
            }

            #endregion Constructors

            #region Public properties

            /// <summary>
            /// Идентификатор приложения. Null - нет соответствующего в спецификации.
            /// </summary>
            public AI AI { get; private set; }

            /// <summary>
            /// Строковое значение идентификатора приложения.
            /// </summary>
            public string AICode { get; private set; }

            /// <summary>
            /// Значение идентификатора приложения.
            /// </summary>
            public string Value { get; private set; }

            /// <summary>
            /// Серийный номер разделённой посылки (0..9) для AI, поддерживающих этот тип кодирования.
            /// </summary>
            public int Serial { get; private set; }

            /// <summary>
            /// Номер позиции в кодированном значении, на которую следует установить десятичную точку для AI, поддерживающих этот тип кодирования.
            /// </summary>
            public int DecimalPosition { get; private set; }

            #endregion Public properties
        }

        #endregion Public structures

        #region Constructors

        /// <summary>
        /// Создать.
        /// </summary>
        public GS1() { _elements = new List<Element>(); }

        /// <summary>
        /// Разобрать штрихкод.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <returns>Результат разбора штрихкода.</returns>
        public static GS1 Parse(string barcode) { return Parse(barcode, false); }

        /// <summary>
        /// Разобрать штрихкод.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="allowAlternateSeparator">True - поддерживать использование символа FNC1 в качестве разделителя.</param>
        /// <returns>Результат разбора штрихкода.</returns>
        public static GS1 Parse(string barcode, bool allowAlternateSeparator)
        {
            String error;
            GS1 result;
            // The exception message is the parse error text.
            if (!TryParse(barcode, allowAlternateSeparator, out result, out error))
                throw new ArgumentException(error, "barcode");
            return result;
        }

        /// <summary>
        /// Попытаться разобрать штрихкод.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="gs1">Результат разбора штрихкода или null.</param>
        /// <returns>True - парсинг успешно выполнен. False - штрихкод не соответствует GS1.</returns>
        public static bool TryParse(string barcode, out GS1 gs1) { return TryParse(barcode, false, out gs1); }

        /// <summary>
        /// Попытаться разобрать штрихкод.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="allowAlternateSeparator">True - поддерживать использование символа FNC1 в качестве разделителя.</param>
        /// <param name="gs1">Результат разбора штрихкода или null.</param>
        /// <returns>True - парсинг успешно выполнен. False - штрихкод не соответствует GS1.</returns>
        public static bool TryParse(string barcode, bool allowAlternateSeparator, out GS1 gs1)
        {
            String error;
            return TryParse(barcode, allowAlternateSeparator, out gs1, out error);
        }

        #endregion Constructors

        #region Инструменты

        /// <summary>
        /// Вычленить первый элемент данных с указанным AI.
        /// </summary>
        public string this[AI ai]
        {
            get
            {
                // An AI with an extra digit can occur several times with different digits. Only
                // the first one in list order is returned.
                Element element = _elements.Find(
                    delegate(Element x) { return x.AI == ai; });
                return (element == null) ? null : element.Value;
            }
            set
            {
                if (value == null)
                {
                    // This matches by AI, so it removes every element of this AI, including
                    // variants with different extra digits. The string indexer removes only the
                    // exact code.
                    _elements.RemoveAll(
                        delegate(Element x) { return x.AI == ai; });
                    _hriText = null;
                    _gsText = null;
                }
                else
                {
                    // AICode by itself carries no extra digit, so AIs that need one must be set
                    // through the string indexer with the digit appended.
                    if (ai.ExtraDigit != AI.ExtraDigitType.None)
                        throw new ArgumentException(string.Format("Для AI {0} требуется дополнительная цифра.", ai.AICode));
                    AddElement(-1, ai, ai.AICode, value);
                }
            }
        }

        /// <summary>
        /// Вычленить первый элемент данных с указанным кодом AI.
        /// </summary>
        /// <param name="aiCode">Код AI.</param>
        /// <returns>Значение элемента данных или null.</returns>
        public string this[string aiCode]
        {
            get
            {
                Element element = _elements.Find(
                    delegate(Element x) { return x.AICode == aiCode; });
                return (element == null) ? null : element.Value;
            }
            set
            {
                if (value == null)
                {
                    _elements.RemoveAll(delegate(Element x) { return x.AICode == aiCode; });
                    _hriText = null;
                    _gsText = null;
                }
                else
                    AddElement(-1, null, aiCode, value);
            }
        }

        /// <summary>
        /// Возвратить строковое представление этого штрихкода GS1 в формате HRI.
        /// </summary>        
        public override string ToString() { return ToString(GS1Mode.Hri); }

        /// <summary>
        /// Возвратить строковое представление этого штрихкода GS1 в указанном формате.
        /// </summary>        
        public string ToString(GS1Mode mode)
        {
            // The texts are built lazily and cached. Every change to the elements sets both caches
            // to null, so they are rebuilt together.
            if (_hriText == null || _gsText == null) RenderBarcode();
            switch (mode)
            {
                case GS1Mode.Hri: return _hriText;
                // Any mode other than Hri returns the GS text.
                default: return _gsText;
            }
        }

        /// <summary>
        /// Enumeration follows list order: scan order after parsing, AI order after indexer
        /// inserts.
        /// </summary>
        public IEnumerator<GS1.Element> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        #endregion Инструменты

        #region Внутренние методы (не part of public API)

        /// <summary>
        /// Попытаться разобрать штрихкод.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="allowAlternateSeparator">True - поддерживать использование символа FNC1 в качестве разделителя.</param>
        /// <param name="gs1">Результат разбора штрихкода или null.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True - парсинг успешно выполнен. False - штрихкод не соответствует GS1.</returns>
        private static bool TryParse(string barcode, bool allowAlternateSeparator, out GS1 gs1, out String errorMessage)
        {
            errorMessage = null;
            gs1 = null;
            if (string.IsNullOrEmpty(barcode))
            {
                errorMessage = "Пустой штрихкод не может быть разобран как GS1.";
                return false;
            }

            // A leading '(' always selects HRI parsing, and allowAlternateSeparator is ignored
            // there.
            if (barcode.StartsWith("("))
                return TryParseHri(barcode, out gs1, out errorMessage);

            Char[] separators = allowAlternateSeparator
                ? new Char[] { Consts.SeparatorChar, Consts.AlternateSeparatorChar }
                : new Char[] { Consts.SeparatorChar };

            GS1 gs1_ = new GS1();
            int bi = 0; // barcode index
            while (bi < barcode.Length)
            {
                AI ai = null;
                // The loop tries the shortest prefix first and takes the first match. TryGetValue
                // leaves ai null when no prefix matches.
                int maxAiSize = Math.Min(barcode.Length - bi, AI.MaxAICodeLength);
                for (int aiSize = AI.MinAICodeLength; aiSize <= maxAiSize; aiSize++)
                {
                    if (AI.All.TryGetValue(barcode.Substring(bi, aiSize), out ai)) break;
                }

                string aiCode = null;
                if (ai != null)
                {
                    // The character that ends the full AI code must be a digit and must lie inside
                    // the barcode. Otherwise the extra digit an AI may need is missing.
                    if (bi + ai.AICodeLength > barcode.Length || !char.IsDigit(barcode[bi + ai.AICodeLength - 1]))
                    {
                        errorMessage = string.Format("У AI {0} отсутствует дополнительная цифра.", ai.AICode);
                        return false;
                    }

                    aiCode = barcode.Substring(bi, ai.AICodeLength);
                    bi += ai.AICodeLength;
                }

                // ai == null || ai.SeparatorRequired
                string dataPart; // value
                // An unknown AI has no code length, so the whole segment up to the next separator
                // becomes a value with a null AICode.
                if (ai == null || ai.SeparatorRequired)
                {
                    // With the alternate separator enabled, a '%' inside variable-length data also
                    // ends the value.
                    int nextSeparator = barcode.IndexOfAny(separators, bi);
                    if (nextSeparator < 0)
                    {
                        // The parse fails only when nothing is recognised at the very start and
                        // there is no separator. Elsewhere the rest of the string is taken as one
                        // value.
                        if (ai == null && bi == 0)
                        {
                            errorMessage = "Штрихкод не содержит предопределённых AI.";
                            return false;
                        }
                        nextSeparator = barcode.Length;
                    }

                    int dataLength = nextSeparator - bi;
                    dataPart = barcode.Substring(bi, dataLength);
                    // Without a separator, bi goes one past the end, which ends the loop.
                    bi += dataLength + 1; // Пропустить разделитель
                }
                else
                {
                    // Для AI обладающих фиксированной длиной, читать информацию фиксированного размера. 
                    // Если в данных встретяться разделители, трактовать это как ошибку.
                    dataPart = barcode.Substring(bi, Math.Min(ai.MinDataLength, barcode.Length - bi));
                    if (dataPart.IndexOfAny(separators) >= 0)
                    {
                        errorMessage = string.Format("Значение AI {0} содержит символ-разделитель, что запрещено для AI постоянной длины.", aiCode);
                        return false;
                    }

                    bi += ai.MinDataLength;
                    // A separator after fixed-length data is optional and is skipped when present.
                    if (bi < barcode.Length && Array.IndexOf(separators, barcode[bi]) >= 0)
                        bi++; // Пропустить разделитель
                }

                // The index passed is the count before AddElement removes any earlier element with
                // the same code, so a repeated AI in the barcode replaces the earlier one, and the
                // clamped index then appends it at the end.
                if (!gs1_.AddElement(gs1_._elements.Count, ai, aiCode, dataPart, out errorMessage))
                    return false;
            }

            gs1 = gs1_;
            return true;
        }

        /// <summary>
        /// Попытаться разобрать штрихкод в формате HRI.
        /// </summary>
        /// <param name="barcode">Штрихкод.</param>
        /// <param name="gs1">Результат разбора штрихкода или null.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True - парсинг успешно выполнен. False - штрихкод не соответствует GS1.</returns>
        private static bool TryParseHri(string barcode, out GS1 gs1, out String errorMessage)
        {
            errorMessage = null;
            gs1 = null;
            if (string.IsNullOrEmpty(barcode) || !barcode.StartsWith("("))
            {
                errorMessage = "Штрихкод не является штрихкодом GS1 в формате HRI.";
                return false;
            }

            GS1 gs1_ = new GS1();
            Regex rx = new Regex(@"\(\d+\)"); // HRI-включения
            int bi = 0; // barcode index
            while (bi < barcode.Length)
            {
                int closing = barcode.IndexOf(')', bi); // Скобка закрывает AI.
                if (closing < 0)
                {
                    errorMessage = string.Format("Отсутствует закрывающая скобка для AI в позиции {0}.", bi);
                    return false;
                }
                
                // The text between the parentheses is not checked here. AddElement rejects codes
                // that are empty or not digits.
                string aiCode = barcode.Substring(bi+1, closing-bi-1);
                // The value runs up to the next "(digits)" group, so a value that contains such
                // text is split at that point.
                Match m = rx.Match(barcode, closing);
                int nextAi = m.Success ? m.Index : barcode.Length;
                string dataPart = barcode.Substring(closing+1, nextAi-closing-1);
                bi = nextAi;

                // Игнорировать символ-разделитель, если он располагается в конце значения переменной длинны.
                if (dataPart.Length > 0 && dataPart[dataPart.Length - 1] == Consts.SeparatorChar)
                    dataPart = dataPart.Substring(0, dataPart.Length-1);

                if (!gs1_.AddElement(gs1_._elements.Count, null, aiCode, dataPart, out errorMessage))
                    return false;
            }

            gs1 = gs1_;
            return true;
        }

        /// <summary>
        /// Добавить данные в GS1.
        /// </summary>
        /// <param name="index">Позиция. -1: поиск начиная с первого элемента.</param>
        /// <param name="ai">Описатель идентификатора, или null, если он не известен.</param>
        /// <param name="aiCode">Код идентификатора.</param>
        /// <param name="value">Значение идентификатора.</param>
        private void AddElement(int index, AI ai, string aiCode, string value)
        {
            String error;
            if (!AddElement(index, ai, aiCode, value, out error))
                throw new ArgumentException(error);
        }

        /// <summary>
        /// Добавить данные в GS1.
        /// </summary>
        /// <param name="index">Позиция. -1: поиск начиная с первого элемента.</param>
        /// <param name="ai">Описатель идентификатора, или null, если он не известен.</param>
        /// <param name="aiCode">Код идентификатора.</param>
        /// <param name="value">Значение идентификатора.</param>
        /// <param name="errorMessage">Текст ошибки.</param>
        /// <returns>True: операция успешно выполнена. False: Ошибка.</returns>
        private bool AddElement(int index, AI ai, string aiCode, string value, out string errorMessage)
        {
            errorMessage = null;

            // Both cached strings are cleared even when the add fails.
            _hriText = null;
            _gsText = null;

            if (aiCode != null)
            {
                // The exact code is tried first. Then the last character is treated as the extra
                // digit and the remainder is looked up, so "xxxxD" resolves to the AI "xxxx" only
                // if that AI takes an extra digit.
                if (ai == null)
                {
                    // Разделить идентификатор приложения и дополнительную цифру для AI с дополнительной цифрой.
                    // Считается, что код AI оканчивается дополнительной цифрой.
                    if (AI.All.TryGetValue(aiCode, out ai))
                    {
                        if(ai.ExtraDigit != AI.ExtraDigitType.None)
                        {
                            errorMessage = string.Format("Для AI {0} требуется дополнительная цифра.", ai.AICode);
                            return false;
                        }
                    }
                    else if (aiCode.Length > 1 && AI.All.TryGetValue(aiCode.Substring(0, aiCode.Length - 1), out ai))
                    {
                        if(ai.ExtraDigit == AI.ExtraDigitType.None)
                        {
                            errorMessage = string.Format("Для AI {0} не требуется дополнительная цифра.", ai.AICode);
                            return false;
                        }
                    }
                    else
                    {
                        // An unknown code is kept as long as it is non-empty and all digits. It
                        // then gets no length validation.
                        if (string.IsNullOrEmpty(aiCode))
                        {
                            errorMessage = string.Format("Указан пустой AI.", aiCode);
                            return false;
                        }
                        
                        for (int i = 0; i < aiCode.Length; i++)
                        {
                            if (!char.IsDigit(aiCode[i]))
                            {
                                errorMessage = string.Format("Некорректный AI {0}.", aiCode);
                                return false;
                            }
                        }
                    }
                }
                
                // Each AI code appears at most once. Old elements with this code are removed
                // before the value's length is checked, so a rejected value still drops the
                // previous one.
                _elements.RemoveAll(delegate(Element x) { return x.AICode == aiCode; });
            }
            
            if (ai != null)
            {
                // Validate data.
                if (value.Length < ai.MinDataLength)
                {
                    errorMessage = string.Format("Недостаточная длина значения для AI {0} ({1} символов; требуется {2}{3}).",
                        aiCode, value.Length, ai.MaxDataLength > ai.MinDataLength ? "минимум " : string.Empty, ai.MinDataLength);
                    return false;
                }
                if (value.Length > ai.MaxDataLength)
                {
                    errorMessage = string.Format("Длина значения AI {0} ({1} символов) превышает максимально допустимую ({2} символов).",
                        aiCode, value.Length, ai.MaxDataLength);
                    return false;
                }
            }

            // With index -1, the element is inserted before the first element whose known AI
            // compares greater than ai, or appended if there is none. Elements with a null AI
            // never stop the scan.
            if (index < 0)
            {
                for (index = 0; index < _elements.Count; index++)
                {
                    if (_elements[index].AI != null && _elements[index].AI > ai)
                        break;
                }
            }
            else if (index >= _elements.Count)
                index = _elements.Count;

            Element element = new Element(ai, aiCode, value);
            _elements.Insert(index, element);

            return true;
        }

        /// <summary>
        /// Сгенерировать строковый представление штрихкода.
        /// </summary>
        private void RenderBarcode()
        {
            System.Text.StringBuilder hriBuilder = new StringBuilder();
            System.Text.StringBuilder gsBuilder = new StringBuilder();

            for (int i = 0; i < _elements.Count; i++)
            {
                Element element = _elements[i];

                // Elements with a null AICode come from unrecognised raw segments and are written
                // as a bare value, without parentheses.
                if(element.AICode != null)
                {
                    hriBuilder.Append("(");
                    hriBuilder.Append(element.AICode);
                    hriBuilder.Append(")");
                    gsBuilder.Append(element.AICode);
                }

                hriBuilder.Append(element.Value);
                gsBuilder.Append(element.Value);

                if ((element.AI == null || element.AI.SeparatorRequired) && i < _elements.Count - 1)
                    gsBuilder.Append(Consts.SeparatorChar);
            }

            _hriText = hriBuilder.ToString();
            _gsText = gsBuilder.ToString();
        }

        #endregion Внутренние методы (не part of public API)
    }
}
