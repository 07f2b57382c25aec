/*
 * A text box for entering a date in a fixed "dd.mm.yyyy" mask. Its own buffer `_currentText` and
 * caret index `_caretPos` are the real state. Typed digits overwrite mask positions one by one,
 * and the shown text is then copied from the buffer. Arrow, Home and End keys are blocked so the
 * real caret cannot move away from `_caretPos`. The static `ValidateDate` turns the buffer, or any
 * string, into a date, or null when it does not parse.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.CustomControls
{
    internal class DateTextBox : TextBox
    {
        /// <summary>
        /// The empty mask: spaces where digits go and dots at indexes 2 and 5. It is always 10
        /// characters long.
        /// </summary>
        private const string EmptyText = "  .  .    ";

        private readonly StringBuilder _currentText = new StringBuilder(EmptyText);

        private int _caretPos;

        public DateTime? ValidateDate()
        {
            return ValidateDate(_currentText.ToString());
        }

        /// <summary>
        /// Accepts "dd.mm.yyyy", or "dd.mm.yy" with 2000 added to the year, so "05.03.24" gives 5
        /// March 2024. The empty mask trims to ".  ." and fails the length check. A failed parse or
        /// an impossible date such as 31.02 gives null.
        /// </summary>
        public static DateTime? ValidateDate(string dateTime)
        {
            string text = dateTime.Trim();
            if (string.IsNullOrEmpty(text) || (text.Length != 10 && text.Length != 8) || text[2] != '.' || text[5] != '.')
            {
                return null;
            }

            string day = text.Substring(0, 2);
            string month = text.Substring(3, 2);
            string year = text.Substring(6, text.Length == 10 ? 4 : 2);

            int iDay;

            try
            {
                iDay = int.Parse(day.Trim());
            }
            catch
            {
                return null;
            }

            int iMonth;

            try
            {
                iMonth = int.Parse(month.Trim());
            }
            catch
            {
                return null;
            }

            int iYear;

            try
            {
                iYear = int.Parse(year.Trim());
            }
            catch
            {
                return null;
            }
            try
            {
                return new DateTime(iYear <= 99 ? iYear + 2000 : iYear, iMonth, iDay);
            }
            catch
            {
                return null;
            }
        }

        public void SetText(string text)
        {
            _currentText.Remove(0, _currentText.Length);
            _currentText.Append(text);
            base.Text = Text;
            _caretPos = _currentText.Length;
            base.Select(_caretPos, 0);
        }

        public void SetDate(DateTime dateTime)
        {
            SetText(dateTime.ToString("dd.MM.yyyy"));
        }

        public void Clear()
        {
            _currentText.Remove(0, _currentText.Length);
            _currentText.Append(EmptyText);
            base.Text = EmptyText;
            _caretPos = 0;
        }

        /// <summary>
        /// The setter keeps only valid dates and rewrites them as dd.MM.yyyy, so "05.03.24" becomes
        /// "05.03.2024". Any other value resets the box to the empty mask with the caret at 0.
        /// </summary>
        public new string Text
        {
            get
            {
                return _currentText.ToString();
            }
            set
            {
                _currentText.Remove(0, _currentText.Length);
                DateTime? date = ValidateDate(value);
                if (date != null)
                {
                    _currentText.Append(string.Format("{0:dd.MM.yyyy}", date));
                    base.Text = Text;
                    _caretPos = _currentText.Length;
                    base.Select(_caretPos, 0);
                }
                else
                {
                    _currentText.Append(EmptyText);
                    base.Text = Text;
                    _caretPos = 0;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // These keys would move the real caret away from `_caretPos`, so they are swallowed.
            // All keys are swallowed while the box is disabled.
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || !Enabled)
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled) return;
            
            // Every key press is marked handled, so the base text box never edits the text itself.
            // Only the buffer changes below.
            e.Handled = true;
            if (char.IsDigit(e.KeyChar))
            {
                // The caret jumps over a dot. Typing at index 2 writes the digit at index 3.
                if (_caretPos == 2 || _caretPos == 5)
                {
                    _caretPos++;
                }
                if (_caretPos == 10)
                {
                    return;
                }
                // Insert then remove the next character, which overwrites in place and keeps the
                // length at 10. For example, "1" at caret 0 gives "1 .  .    ".
                _currentText.Insert(_caretPos, e.KeyChar.ToString());
                _currentText.Remove(_caretPos + 1, 1);
                _caretPos++;
            }
            else if (e.KeyChar == '\b')
            {
                // Just after a dot, step back over it first. From caret 3 the digit at index 1
                // becomes a space and the caret ends at 1.
                if (_caretPos == 3 || _caretPos == 6)
                {
                    _caretPos--;
                }
                if (_caretPos == 0)
                {
                    return;
                }
                _currentText.Insert(_caretPos - 1, " ");
                _currentText.Remove(_caretPos, 1);
                _caretPos--;
            }
            base.Text = _currentText.ToString();
            base.Select(_caretPos, 0);
        }
    }
}
