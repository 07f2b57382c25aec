/*
 * Binds a TextBox and its labels into a business control that reports input through a single
 * Inputted event. Keyboard input is filtered key by key according to InputSource and ValidSymbols
 * and is confirmed with Enter. Other code sends input through RaiseInputted, which can also write
 * the text into the box. Both paths meet in RaiseInput. It finds the owning form, optionally shows
 * a waiting window, and runs the Validating handler, stopping if that handler sets InvalidMessage.
 * Otherwise it calls Inputted and redraws the form. Enabled and Visible are copied to every
 * associated widget, and Lock saves the TextBox state so Unlock can restore it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    internal class InputField : BusinessControl
    {
        private System.EventHandler<InputtedEventArgs> _onInputtedDelegate;
        private System.EventHandler<InputtedEventArgs> _onValidatingDelegate;
        private bool _enabledBeforeLock;

        /// <summary>
        /// The constructor copies the given sequence into a new list, and LINQ's ToList throws
        /// ArgumentNullException on null. The setter is private, but callers can still change the
        /// list's contents.
        /// </summary>
        public System.Collections.Generic.IList<SymbologyEnabled> EnabledSymbologies
        {
            get;
            private set;
        }

        #region Конструкторы

        public InputField(string name)
            : this(name, new List<SymbologyEnabled>())
        {
        }

        public InputField(string name, IEnumerable<SymbologyEnabled> enabledSymbologies)
            : base(name)
        {
            // ExtraLabels and ReadOnlyTextBoxes start as empty lists, so the Enabled and Visible
            // setters can walk them. Their public setters also accept null, which those setters
            // tolerate.
            this.ExtraLabels = new List<Label>();
            this.ReadOnlyTextBoxes = new List<TextBox>();
            this.EnabledSymbologies = enabledSymbologies.ToList();
        }

        #endregion

        #region Свойства, влияющие на состояние контрола

        /// <summary>
        /// Ассоциированный с бизнес-контролом элемент формы, запрашивающий ввод.
        /// </summary>
        public TextBox TextBox
        {
            get;
            set;
        }

        /// <summary>
        /// Выделен ли весь текст в TextBox.
        /// </summary>
        public bool SelectAll
        {
            get;
            set;
        }

        /// <summary>
        /// Определяет, попадает ли в текстовое поле TextBox строка,
        /// предоставляемая сканером штрих-кодов. Если свойство установлено в false, обработчику события
        /// InputField.Inputted передается сгенерированная сканером строка,
        /// но реального попадания в текстовое поле TextBox не происходит.
        /// </summary>
        private bool _putBarcodeToField = true;
        /// <summary>
        /// Used only on the RaiseInputted path. With false, the handler still receives the text in
        /// the arguments, but TextBox keeps its current contents.
        /// </summary>
        public bool PutBarcodeToField
        {
            get
            {
                return _putBarcodeToField;
            }
            set
            {
                _putBarcodeToField = value;
            }
        }

        /// <summary>
        /// Null lets every key through; a value makes OnTextBoxKeyPress filter characters by that
        /// category.
        /// </summary>
        public SymbolCategory? ValidSymbols
        {
            get;
            set;
        }

        private bool _lockFormWhileInputHandling = true;
        public bool LockFormWhileInputHandling
        {
            get
            {
                return _lockFormWhileInputHandling;
            }
            set
            {
                _lockFormWhileInputHandling = value;
            }
        }

        public Label Label
        {
            get;
            set;
        }

        public List<Label> ExtraLabels
        {
            get;
            set;
        }

        public List<TextBox> ReadOnlyTextBoxes
        {
            get;
            set;
        }

        /// <summary>
        /// A flags value that defaults to none. With no flags, all typing and the Enter
        /// confirmation are blocked until a source is set.
        /// </summary>
        public InputSources InputSource
        {
            get;
            set;
        }

        #endregion

        #region Реализация событий

        /// <summary>
        /// Событие изменения состояния, зависящего от ввода.
        /// </summary>
        /// <remarks>У события возможен только один подписчик, при повторной подписке
        /// выбрасывается исключение; если в рамках данной инстанции класса свойствам TextBox и/или Label
        /// не присвоено значение, также выбрасывается исключение.</remarks>
        public event EventHandler<InputtedEventArgs> Inputted
        {
            add
            {
                // Label and TextBox must be assigned before subscribing, because the KeyDown and
                // KeyPress hooks are attached to TextBox right here.
                if (Label == null || TextBox == null)
                    throw new NullReferenceException("При подписке на событие Inputted свойства Label " +
                        "и TextBox должны быть заполнены!");

                if (_onInputtedDelegate != null)
                    throw new InvalidOperationException("У события Inputted возможен только один подписчик!");

                _onInputtedDelegate = value;

                TextBox.KeyDown += OnTextBoxKeyDown;
                TextBox.KeyPress += OnTextBoxKeyPress;
            }
            remove
            {
                _onInputtedDelegate = null;

                TextBox.KeyDown -= OnTextBoxKeyDown;
            }
        }

        /// <summary>
        /// Событие проверки ввода перед вызовом события Inputted.
        /// </summary>
        /// <remarks>У события возможен только один подписчик, при повторной подписке
        /// выбрасывается исключение; если в рамках данной инстанции класса свойствам TextBox и/или Label
        /// не присвоено значение, также выбрасывается исключение.</remarks>
        public event EventHandler<InputtedEventArgs> Validating
        {
            // Holds one handler of its own. It runs only inside RaiseInput, before Inputted, and
            // can reject the input through InvalidMessage.
            add
            {
                if (Label == null || TextBox == null)
                    throw new NullReferenceException("При подписке на событие Validating свойства Label и" +
                        " TextBox должны быть заполнены!");

                if (_onValidatingDelegate != null)
                    throw new InvalidOperationException("У события Validating возможен только один подписчик!");

                _onValidatingDelegate = value;
            }
            remove
            {
                _onValidatingDelegate = null;
            }
        }

        #region Обработчики событий

        /// <summary>
        /// Without the Keyboard flag every character is swallowed. Enter is always swallowed here
        /// because OnTextBoxKeyDown already handles the confirmation. When ValidSymbols is set,
        /// Backspace, LineFeed and Enter pass through, and every other character is checked against
        /// the category.
        /// </summary>
        private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if ((InputSource & InputSources.Keyboard) != InputSources.Keyboard)
            {
                e.Handled = true;
                return;
            }

            if (e.KeyChar == (char)Keys.Enter)
            {
                e.Handled = true;
                return;
            }

            if (ValidSymbols != null && e.KeyChar != (char)System.Windows.Forms.Keys.Back
                && e.KeyChar != (char)System.Windows.Forms.Keys.LineFeed && e.KeyChar != (char)System.Windows.Forms.Keys.Enter)
            {
                // Integers accepts only digits. FloatNumbers accepts digits and a single
                // separator, either '.' or ','. For example, after "12" either separator is
                // accepted, but after "12." both are rejected. Any other category accepts every
                // character.
                switch (ValidSymbols)
                {
                    case SymbolCategory.Integers:
                        if (!char.IsDigit(e.KeyChar))
                        {
                            e.Handled = true;
                        }
                        break;
                    case SymbolCategory.FloatNumbers:
                        if (!char.IsDigit(e.KeyChar))
                        {
                            if (e.KeyChar == '.' || e.KeyChar == ',')
                            {
                                if (((TextBox)sender).Text.IndexOfAny(new char[] { '.', ',' }) >= 0)
                                {
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                e.Handled = true;
                            }
                        }
                        break;
                }
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // KeyboardConfirmOnly lets Enter through here, while KeyPress still requires the
            // Keyboard flag. With only that flag, text placed in the box by other code can be
            // confirmed but not edited from the keys.
            if ((InputSource & (InputSources.Keyboard | InputSources.KeyboardConfirmOnly)) == 0)
            {
                e.Handled = true;
                return;
            }

            // Enter raises input with the box's current text and Keyboard as the source. setText
            // is false because the text is already in the box.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;

                // Не устанавливаем текст в TextBox,
                // так как при вводе с клавиатуры он уже находится в поле
                RaiseInput(new InputtedEventArgs() { Text = TextBox.Text, Source = InputSources.Keyboard }, false);
            }
        }

        #endregion

        /// <summary>
        /// TextBox must be set and sit under an ApplicationForm at the root of its parent chain,
        /// otherwise this throws.
        /// </summary>
        private ApplicationForm FindForm()
        {
            Control ctrl = TextBox;
            while (ctrl.Parent != null)
            {
                ctrl = ctrl.Parent;
            }

            ApplicationForm result = ctrl as ApplicationForm;
            if (result == null)
            {
                throw new InvalidCastException("Форма обязательно должна наследоваться от ApplicationForm!");
            }

            return result;
        }

        #endregion

        /// <summary>
        /// The setter always dereferences TextBox, while Label and the two lists may be null. The
        /// base flag is written last.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                this.TextBox.Enabled = value;
                if (this.Label != null)
                {
                    this.Label.Enabled = value;
                }
                if (this.ExtraLabels != null)
                {
                    foreach (Label lb in this.ExtraLabels)
                    {
                        lb.Enabled = value;
                    }
                }
                if (this.ReadOnlyTextBoxes != null)
                {
                    foreach (TextBox tb in this.ReadOnlyTextBoxes)
                    {
                        tb.Enabled = value;
                    }
                }
                base.Enabled = value;
            }
        }

        /// <summary>
        /// This setter dereferences both TextBox and Label, so both must be assigned before Visible
        /// is set.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                this.TextBox.Visible = value;
                this.Label.Visible = value;
                if (this.ExtraLabels != null)
                {
                    foreach (Label lb in this.ExtraLabels)
                    {
                        lb.Visible = value;
                    }
                }
                if (this.ReadOnlyTextBoxes != null)
                {
                    foreach (TextBox tb in this.ReadOnlyTextBoxes)
                    {
                        tb.Visible = value;
                    }
                }
                base.Visible = value;
            }
        }

        #region Методы, связанные с командами, исполняемыми над контролом

        /// <summary>
        /// Clears only the TextBox text; the labels and read-only boxes keep what they show.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            TextBox.Text = string.Empty;
        }

        public override string ToString()
        {
            // Both Label and TextBox must be assigned, because both are dereferenced here.
            return string.Format("InputField (label: {0}, text: {1})", Label.Text, TextBox.Text);
        }

        public override void Lock()
        {
            base.Lock();

            // Saves the TextBox's actual enabled state rather than the base flag, so Unlock
            // restores the widget's prior state.
            _enabledBeforeLock = TextBox.Enabled;
            Enabled = false;
        }

        public override void Unlock()
        {
            base.Unlock();

            Enabled = _enabledBeforeLock;
        }

        #endregion

        /// <summary>
        /// Entry point for input that does not come from the keyboard. The text in args is written
        /// to TextBox only when validation passes and PutBarcodeToField is true.
        /// </summary>
        public void RaiseInputted(InputtedEventArgs args)
        {
            RaiseInput(args, true);
        }

        /// <summary>
        /// With no Validating handler, every input is valid. Otherwise the handler rejects input by
        /// setting args.InvalidMessage, and any non-empty message stops processing. The method is
        /// virtual, so a subclass can replace this rule.
        /// </summary>
        protected virtual bool ValidateInput(InputtedEventArgs args)
        {
            if (_onValidatingDelegate != null)
            {
                _onValidatingDelegate(this, args);
                return string.IsNullOrEmpty(args.InvalidMessage);
            }
            return true;
        }

        protected void RaiseInput(InputtedEventArgs args, bool setText)
        {
            // FindForm runs before the try, so a missing form throws to the caller before any
            // waiting window exists.
            ApplicationForm form = FindForm();
            WaitingWindow window = null;
            try
            {
                if (_lockFormWhileInputHandling)
                    window = new WaitingWindow(form);

                // A rejected input returns early; finally still disposes the window and redraws
                // the form, and neither the text nor Inputted is touched. Exceptions from the
                // Validating handler are not inside the inner catch, so they reach the caller
                // after finally runs.
                if (!ValidateInput(args))
                    return;

                // Помещаем текст только если текст не был помещен в TextBox ранее (сканер штрих-кодов)
                if (_putBarcodeToField)
                {
                    if (setText)
                    {
                        TextBox.Text = args.Text;
                    }
                }

                // Only exceptions from the Inputted handler are caught and shown as a message.
                try
                {
                    if (_onInputtedDelegate != null)
                        _onInputtedDelegate(this, args);
                }
                catch (Exception exc)
                {
                    Utilities.Utils.ShowUnhandledExceptionMessage(exc);
                }
            }
            finally
            {
                if (window != null)
                {
                    window.Dispose();
                }

                // The handler may have closed the form, so Render runs only while the form is not
                // disposed.
                if (!form.IsDisposed)
                {
                    form.Render();
                }
            }
        }
    }
}
