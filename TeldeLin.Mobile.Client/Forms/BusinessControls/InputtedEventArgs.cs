/*
 * Carries one input to the Inputted and Validating handlers: the text, where it came from, and a
 * message that a Validating handler sets to reject the input. InputField treats any non-empty
 * InvalidMessage as a rejection.
 */
using System;
using System.Windows.Forms;
using BraroLin.Terminal;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    internal class InputtedEventArgs : EventArgs
    {
        /// <summary>
        /// Введённый текст.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Источник ввода.
        /// </summary>
        public InputSources Source
        {
            get;
            set;
        }

        public string InvalidMessage
        {
            get;
            set;
        }

        public override string ToString()
        {
            // The InvalidMessage part is appended only when it is non-empty. For example, text 12
            // from the keyboard gives "InputtedEventArgs (Text: 12, Source: Keyboard)".
            return string.Format("InputtedEventArgs (Text: {0}, Source: {1}{2})",
                this.Text, this.Source.ToString(), string.IsNullOrEmpty(InvalidMessage)?string.Empty:", InvalidMessage: " + InvalidMessage);
        }
    }
}
