/*
 * Builds a printer command byte stream from a template: RenderTemplate empties the buffer, then
 * runs the PrepareRender, Render and RenderComplete hooks in that order, and returns the bytes
 * collected. Derived classes write their output in Render through the Append and AppendData
 * helpers, reading values from the Fields dictionary. Text is encoded with the description's
 * Encoding, and AppendData first escapes line breaks and quotes according to the description's
 * PrinterLanguage. When debug is on, appended text and hex dumps of raw bytes are also collected
 * into DebugText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BraroLin.TeldeLin.Common.MobilePrinting.Templates
{
    public abstract class TemplateBase
    {
        private List<byte> _renderedData;
        private string _debugText;
        private bool _debug;

        protected abstract void Render();
        public TemplateDescriptionBase Description { get; private set; }
        public IDictionary<string, object> Fields { get; private set; }
        public CultureInfo Locale => Description.Locale;
        public CultureInfo Neutral => CultureInfo.InvariantCulture;
        public CultureInfo ru_RU => CultureInfo.GetCultureInfo("ru-RU");
        public CultureInfo en_US => CultureInfo.GetCultureInfo("en-US");
        public string DebugText => _debugText;

        public object this[string propertyName] => Fields[propertyName];

        /// <summary>
        /// Returns defaultValue only when the key is absent; a key stored with a null value still
        /// yields null.
        /// </summary>
        public object this[string propertyName, object defaultValue]
        {
            get
            {
                object value;
                if (!Fields.TryGetValue(propertyName, out value))
                    value = defaultValue;

                return value;
            }
        }

        protected TemplateBase(IDictionary<string, object> fields, TemplateDescriptionBase description)
        {
            if (fields == null) throw new ArgumentNullException(nameof(fields));
            if (description == null) throw new ArgumentNullException(nameof(description));

            Fields = fields;
            Description = description;
        }


        public byte[] RenderTemplate(bool debug)
        {
            _debug = debug;

            // A fresh buffer for each call keeps bytes from an earlier render out of this one.
            _renderedData = new List<byte>();
            PrepareRender();
            Render();
            RenderComplete();

            return GetRenderedData();
        }

        public byte[] GetRenderedData()
        {
            return _renderedData.ToArray();
        }

        protected virtual void PrepareRender()
        {
        }

        protected virtual void RenderComplete()
        {
        }

        protected void Append(string text)
        {
            if (string.IsNullOrEmpty(text)) return;

            if (_debug) _debugText += text;
            Append(Description.Encoding.GetBytes(text));
        }

        protected void AppendData(string text)
        {
            var escaped = Escape(text);
            Append(escaped);
        }

        protected void AppendData(string[] lines)
        {
            for (var ndx = 0; ndx < lines.Length; ndx++)
            {
                var escaped = Escape(lines[ndx]);
                // Each line is escaped before the CRLF separator is added, so separators reach the
                // printer as real line breaks while breaks inside a line are escaped; no separator
                // follows the last line.
                if (ndx < lines.Length - 1)
                    escaped += "\r\n";
                Append(escaped);
            }
        }

        protected void AppendData(byte[] data)
        {
            if (data == null) return;

            // Raw bytes appear in the debug text as hex pairs in braces, for example {1B 40}.
            if (_debug)
                _debugText += "{" + string.Join(" ", data.Select(x => x.ToString("X2")).ToArray()) + "}";
            Append(data);
        }

        protected void AppendData(object data)
        {
            var convertible = data as IConvertible;

            var text = (string)null;
            // IConvertible values are formatted with Locale, so 1.5 renders as "1,5" under ru-RU;
            // null data gives null text, which Append skips.
            if (convertible != null)
                text = convertible.ToString(Locale);
            else if (data != null) text = data.ToString();

            AppendData(text);
        }

        protected string[] WrapChar(string data, int width)
        {
            return WrapChar(data, width, 0);
        }

        /// <summary>
        /// Splits on CRLF, then cuts each line into chunks of at most width characters. Leading
        /// spaces of each remainder are trimmed, an empty line still yields one empty entry, and
        /// maxLines of zero means no limit. For example, "abcdefg" with width 3 gives "abc", "def",
        /// "g", or only the first two when maxLines is 2.
        /// </summary>
        protected string[] WrapChar(string data, int width, int maxLines)
        {
            var lines = data.Split(new[] { "\r\n" }, StringSplitOptions.None);

            var resultList = new List<string>();
            foreach (var line in lines)
            {
                var text = line;
                do
                {
                    var len = Math.Min(text.Length, width);

                    resultList.Add(text.Substring(0, len));
                    text = text.Substring(len).TrimStart();

                    if (maxLines > 0 && resultList.Count >= maxLines)
                        break;
                } while (text.Length > 0);

                if (maxLines > 0 && resultList.Count >= maxLines)
                    break;
            }

            return resultList.ToArray();
        }

        private string Escape(string text)
        {
            var result = text;

            if (!string.IsNullOrEmpty(result))
            {
                // Zpl text passes unchanged; the Tspl quote replacement runs after the line-break
                // ones, so its output is not rescanned.
                switch (Description.PrinterLanguage)
                {
                    case PrinterLanguage.Tspl:
                        result = result.Replace("\r", "\\[R]");
                        result = result.Replace("\n", "\\[L]");
                        result = result.Replace("\"", "\\[\"]");
                        break;
                    case PrinterLanguage.Cpcl:
                        result = result.Replace("\r", " ");
                        result = result.Replace("\n", " ");
                        break;
                }
            }

            return result;
        }

        private void Append(byte[] data)
        {
            if (data != null)
                _renderedData.AddRange(data);
        }
    }
}
