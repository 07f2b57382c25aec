/*
 * A business control over a ListView and its label that reports a chosen item through one Inputted
 * event. When InputSource includes Keyboard, Enter on the list sends the first selected index or
 * -1. Other code can send its own arguments through RaiseInputted. Either way the handler runs
 * under an optional waiting window, its exceptions are reported, and the form is redrawn
 * afterwards. Enabled and Visible are copied to both widgets, and Lock and Unlock save and restore
 * the list's enabled state.
 */
using System;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    internal class ListField : BusinessControl
    {
        #region Конструкторы

        public ListField(string name)
            : base(name)
        {
        }

        #endregion

        #region Свойства, влияющие на состояние контрола

        /// <summary>
        /// Ассоциированный с бизнес-контролом список.
        /// </summary>
        public ListView ListView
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

        public InputSources InputSource
        {
            get;
            set;
        }

        #endregion

        #region Реализация событий

        private System.EventHandler<ListInputtedEventArgs> _onInputtedDelegate;

        public event EventHandler<ListInputtedEventArgs> Inputted
        {
            add
            {
                // Label and ListView must be set before subscribing, because the key hooks are
                // attached to ListView here. A second subscriber throws.
                if (Label == null || ListView == null)
                    throw new NullReferenceException("При подписке на событие Inputted свойства Label" +
                        " и ListBox должны быть заполнены!");

                if (_onInputtedDelegate != null)
                    throw new InvalidOperationException("У события Inputted возможен только один подписчик!");

                _onInputtedDelegate = value;

                ListView.KeyDown += OnListBoxKeyDown;
                ListView.KeyPress += OnListBoxKeyPress;
            }
            remove
            {
                _onInputtedDelegate = null;

                ListView.KeyDown -= OnListBoxKeyDown;
            }
        }

        #region Обработчики событий

        private void OnListBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Without the Keyboard flag, every character typed on the list is swallowed.
            if ((InputSource & InputSources.Keyboard) != InputSources.Keyboard)
            {
                e.Handled = true;
                return;
            }
        }

        private void OnListBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Without the Keyboard flag, Enter is left unhandled and passes on to the form. Unlike
            // InputField, there is no confirm-only mode.
            if ((InputSource & InputSources.Keyboard) != InputSources.Keyboard)
                return;

            if (e.KeyCode == Keys.Enter)
            {
                // The form lookup and the waiting window come before the try, so a FindForm
                // exception reaches the ListView's key event.
                ApplicationForm form = FindForm();
                WaitingWindow window = null;
                if (_lockFormWhileInputHandling)
                    window = new WaitingWindow(form);
                try
                {
                    // Index is the first entry of SelectedIndices, or -1 when nothing is selected.
                    // Barcode is null for keyboard input.
                    _onInputtedDelegate(this, new ListInputtedEventArgs()
                    {
                        Index = (ListView.SelectedIndices.Count > 0) ? ListView.SelectedIndices[0] : -1,
                        Barcode = null,
                        Source = InputSources.Keyboard
                    });                    
                }
                catch (Exception exc)
                {
                    Utilities.Utils.ShowUnhandledExceptionMessage(exc);
                }
                finally
                {
                    if (window != null)
                    {
                        window.Dispose();
                    }

                    form.Render();
                }

                // Handled is set after finally, so Enter is marked handled even when the handler
                // threw.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Climbs to the root of ListView's parent chain and requires that root to be an
        /// ApplicationForm.
        /// </summary>
        private ApplicationForm FindForm()
        {
            Control ctrl = ListView;
            while (ctrl.Parent != null)
            {
                ctrl = ctrl.Parent;
            }

            ApplicationForm result = ctrl as ApplicationForm;
            if (result == null)
            {
                throw new InvalidCastException("Форма обязательно должна наследоваться от BaseForm!");
            }

            return result;
        }

        #endregion

        #endregion

        /// <summary>
        /// The setter dereferences both ListView and Label, so both must be assigned.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                this.ListView.Enabled = value;
                this.Label.Enabled = value;
                base.Enabled = value;
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                this.ListView.Visible = value;
                this.Label.Visible = value;
                base.Visible = value;
            }
        }

        #region Методы, связанные с командами, исполняемыми над контролом

        /// <summary>
        /// Keeps only the base behaviour; the list's items and selection are left unchanged.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
        }

        public override string ToString()
        {
            // Shows ListView.Text, not the selected item, and needs both Label and ListView
            // assigned.
            return string.Format("ListField (label: {0}, selection: {1})", Label.Text, ListView.Text);
        }

        private bool _enabledBeforeLock;

        public override void Lock()
        {
            base.Lock();

            // Saves the ListView's actual enabled state so Unlock restores the widget's prior
            // state.
            _enabledBeforeLock = ListView.Enabled;
            Enabled = false;
        }

        public override void Unlock()
        {
            base.Unlock();

            Enabled = _enabledBeforeLock;
        }

        #endregion

        /// <summary>
        /// Repeats the form lookup inline, then runs the handler with the caller's arguments under
        /// the same waiting-window and error-reporting pattern as Enter. With no subscriber, the
        /// call throws NullReferenceException inside the try, and it is reported like a handler
        /// failure.
        /// </summary>
        public void RaiseInputted(ListInputtedEventArgs args)
        {
            Control ctrl = ListView;
            while (ctrl.Parent != null)
            {
                ctrl = ctrl.Parent;
            }

            ApplicationForm form = ctrl as ApplicationForm;
            if (form == null)
            {
                throw new InvalidCastException("Форма обязательно должна наследоваться от BaseForm!");
            }

            WaitingWindow window = null;
            if (_lockFormWhileInputHandling)
                window = new WaitingWindow(form);
            try
            {
                _onInputtedDelegate(this, args);
            }
            catch (Exception exc)
            {
                Utilities.Utils.ShowUnhandledExceptionMessage(exc);
            }
            finally
            {
                if (window != null)
                {
                    window.Dispose();
                }

                form.Render();
            }
        }
    }
}
