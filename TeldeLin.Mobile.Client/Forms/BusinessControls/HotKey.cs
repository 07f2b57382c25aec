/*
 * A business control that reacts to one key combination. A form passes each key event to
 * OnHotKeyPressed, which checks the combination and Enabled, marks the key handled, logs the
 * press, and runs the single Pressed handler under a waiting window. Exceptions are reported as a
 * message, and the form is redrawn afterwards if it still exists. Lock and Unlock save and restore
 * the Enabled flag itself.
 */
using System;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    public class HotKey : BusinessControl
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("BusinessControls.HotKey");

        #region Конструкторы

        public HotKey(string name)
            : base(name)
        {
        }

        #endregion

        #region Свойства, влияющие на состояние контрола

        /// <summary>
        /// Compared with KeyEventArgs.KeyData, so modifier flags must be included. For example,
        /// Keys.Control | Keys.S matches Ctrl+S but not a plain S. The default Keys.None matches
        /// only a KeyData of zero.
        /// </summary>
        public Keys Combination { get; set; }

        #endregion

        #region Реализация событий

        /// <summary>
        /// Событие нажатия горячей клавиши.
        /// </summary>
        /// <remarks>У события возможен только один подписчик, при повторной подписке
        /// выбрасывается исключение.</remarks>
        public event EventHandler<KeyEventArgs> Pressed
        {
            // Only one handler may subscribe; a second subscription throws. Remove clears the slot
            // whatever handler it is given.
            add
            {
                if (_onPressedDelegate != null)
                    throw new InvalidOperationException("У события Pressed возможен только один подписчик!");

                _onPressedDelegate = value;
            }
            remove
            {
                _onPressedDelegate = null;
            }
        }

        /// <summary>
        /// Проверяет, соответствует ли нажатие комбинации горячей клавиши,
        /// и, если да, вызывает обработчик события Pressed.
        /// </summary>
        /// <param name="e">Аргументы обработанного метода опроса Form.OnKeyDown.</param>
        public bool OnHotKeyPressed(ApplicationForm form, KeyEventArgs e)
        {
            // Returns false without touching e when the keys differ or the control is disabled, so
            // the caller can try other hot keys. Returns true once the press is handled, even with
            // no subscriber or a failing handler.
            if (Combination != e.KeyData)
                return false;

            if (!this.Enabled)
                return false;

            // Handled is set before the form check, so a null form throws with the key already
            // marked handled.
            e.Handled = true;

            WaitingWindow window = null;
            if (form == null)
            {
                throw new ArgumentNullException("sender");
            }

            _log.DebugFormat("Pressed: HotKey={0} ({1})",
                this.Name,
                form.GetType().FullName);

            try
            {
                // Hot keys always show the waiting window; this control has no option to turn it
                // off.
                window = new WaitingWindow(form);
                if (_onPressedDelegate != null)
                    _onPressedDelegate(this, e);
            }
            catch (Exception ex)
            {
                Utilities.Utils.ShowUnhandledExceptionMessage(ex);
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
            
            return true;
        }

        #endregion

        #region Методы, связанные с командами, исполняемыми над контролом

        public override string ToString()
        {
            return string.Format("HotKey{{Name={0},Combination={1}}}", this.Name, this.Combination);
        }

        public override void Lock()
        {
            base.Lock();

            // There is no widget behind this control, so the base Enabled flag itself is saved and
            // restored.
            _enabledBeforeLock = Enabled;
            Enabled = false;
        }

        public override void Unlock()
        {
            base.Unlock();

            Enabled = _enabledBeforeLock;
        }

        #endregion

        #region Поля

        private EventHandler<KeyEventArgs> _onPressedDelegate;
        private bool _enabledBeforeLock;

        #endregion
    }
}
