/*
 * Abstract base for named form controls. Each instance carries a name, three phase collections, an
 * Enabled flag and a Visible flag. Reset, Lock and Unlock are empty hooks that derived controls
 * override to push state onto their own widgets.
 */
namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    public abstract class BusinessControl
    {
        /// <summary>
        /// The three phase collections are created once here and are readonly, so callers can fill
        /// them through the getters but cannot replace them.
        /// </summary>
        private readonly PhaseCollection _availablePhases = new PhaseCollection();
        private readonly PhaseCollection _inputSinkPhases = new PhaseCollection();
        private readonly PhaseCollection _resetPhases = new PhaseCollection();
        private bool _visible = true;
        /// <summary>
        /// The constructor always overwrites this initial value, so Name is exactly what the caller
        /// passed, including null.
        /// </summary>
        private readonly string _name = string.Empty;

        protected BusinessControl(string name)
        {
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public PhaseCollection AvailablePhases
        {
            get
            {
                return _availablePhases;
            }
        }

        public PhaseCollection InputSinkPhases
        {
            get
            {
                return _inputSinkPhases;
            }
        }

        public PhaseCollection ResetPhases
        {
            get
            {
                return _resetPhases;
            }
        }

        /// <summary>
        /// This auto-property starts false while Visible starts true, so a new control reports
        /// itself disabled until a caller sets Enabled.
        /// </summary>
        public virtual bool Enabled
        {
            get;
            set;
        }

        public virtual bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        /// <summary>
        /// Сбросить контрол
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Заблокировать контрол
        /// </summary>
        public virtual void Lock()
        {
        }

        /// <summary>
        /// Разблокировать контрол
        /// </summary>
        public virtual void Unlock()
        {
        }
    }
}
