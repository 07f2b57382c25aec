/*
 * Base form for the terminal screens: it builds the title, battery, user-name and hint rows, and
 * routes keys, barcode scans and timer ticks to the business controls that a derived form puts
 * into BusinessControls. A derived form drives it by setting CurrentPhase and calling Render.
 * Render works out each control's enabled state, focus and resets from its phase sets, switches
 * the barcode scanner on or off, and shows the phase hint or a pending warning. Lock and Unlock
 * wrap long operations: they suspend controls, the form timer and the scanner, and later restore
 * them. The optional Loading and TryClose events each take one handler, run from the form's Load
 * and Closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Services;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.Common.Translation;
using BraroLin.Terminal.Hardware;
using BraroLin.TeldeLin.Mobile.Client.Properties;

namespace BraroLin.TeldeLin.Mobile.Client.Forms
{
    public class ApplicationForm : Form
    {
        /// <summary>
        /// Defaults applied by the constructor.
        /// </summary>
        private static class Consts
        {
            internal static readonly bool DefaultDisableTriggerWhenNoInputExpected = true;
        }

        /// <summary>
        /// Label heights as multiples of one text line: 17, 34 and 51.
        /// </summary>
        public static class HintHeight
        {
            public static readonly int SingleLine = 17;
            public static readonly int DoubleLine = 2 * SingleLine;
            public static readonly int TripleLine = 3 * SingleLine;
        }
        #region Fields
        
        /// <summary>
        /// Hint text saved by Lock and put back by Unlock.
        /// </summary>
        private string _hintBeforeLock;
        private bool _isLocked;
        /// <summary>
        /// Set once a close goes through, so that later timer ticks and the end of OnLoad skip
        /// Render on a closing form.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// Callback and timer installed by SetTimer. OnTimerTick stops the timer while the callback
        /// runs, and Lock stops it while the form is locked.
        /// </summary>
        private EventHandler _timerCallback;
        private Timer _timer;
        private EventHandler _onLoadingDelegate;
        private CancelEventHandler _onClosingDelegate;
        private readonly BusinessControlCollection _businessControls = new BusinessControlCollection();
        private readonly Font _batteryFont;
        private Label _titleControl;
        /// <summary>
        /// Fill step of the charging animation. It moves by 10 on each battery repaint and wraps
        /// after 100.
        /// </summary>
        private int _chargingCoefficient;
        /// <summary>
        /// Warning set by WarnNonModal. Each Render shows it in warning colors until Lock clears
        /// it.
        /// </summary>
        private string _warnMessage;
        /// <summary>
        /// Hint colors taken from the designer values in the constructor, so Render and Lock can
        /// restore them after a warning.
        /// </summary>
        private readonly Color _hintForeColor;
        private readonly Color _hintBackColor;
        private readonly Color _warnForeColor = Color.White;
        private readonly Color _warnBackColor = Color.Red;
        /// <summary>
        /// When true, the scanner is on only while a field that accepts scanner input is receiving
        /// input in the current phase. When false, ReenableScanner always turns it on.
        /// </summary>
        public bool DisableTriggerWhenNoInputExpected { get; set; }
        #endregion
        #region Controls
        private System.ComponentModel.IContainer components;

        protected Label HintLabel;
        protected Label TitleLabel;
        protected PictureBox BatteryPicture;
        private Timer BatteryTimer;
        protected Label UserNameLabel;
        #endregion
        #region Layout

        public GridLayout MainLayout { get; protected set; }
        public GridLayout ContentLayout { get; protected set; }

        public GridRow TitleRow { get; protected set; }

        public GridRow UserNameRow { get; protected set; }

        public GridRow ContentRow { get; protected set; }

        public GridRow HintRow { get; protected set; }

        /// <summary>
        /// Decides whether the user-name row is shown. AllocateControls reads it while the base
        /// constructor is still running, so an override must not depend on fields that the derived
        /// constructor sets.
        /// </summary>
        public virtual bool ShowUserName
        {
            get { return false; }   
        }

        /// <summary>
        /// True when the current app domain's friendly name contains that text. The constructor and
        /// OnLoad then skip the scanner subscription and all load logic.
        /// </summary>
        public static bool IsDesignMode
        {
            get
            {
                return AppDomain.CurrentDomain.FriendlyName.Contains("DefaultDomain");
            }
        }

        #endregion

        /// <summary>
        /// Designer controls must exist before their colors are captured. The layout is sized from
        /// GetParentRectangle only after WindowState is set to Maximized, because that method
        /// branches on the window state.
        /// </summary>
        public ApplicationForm()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            _hintForeColor = HintLabel.ForeColor;
            _hintBackColor = HintLabel.BackColor;
            DisableTriggerWhenNoInputExpected = Consts.DefaultDisableTriggerWhenNoInputExpected;
            _batteryFont = new Font("Tahoma", 8, FontStyle.Regular);

            // Scans are routed only when a scanning service is registered. OnClosing unsubscribes
            // once a close is not cancelled.
            if (!IsDesignMode && ServiceLocator.BarcodeScanningService != null)
            {
                Cursor.Current = Cursors.Default;
                ServiceLocator.BarcodeScanningService.BarcodeScanned += OnBarcodeScanned;
            }
            WindowState = FormWindowState.Maximized;
            MainLayout = new GridLayout { ActualRect = GetParentRectangle() };

            // Timer ticks and closing show a WaitingWindow while this is true.
            LockFormWhileInputHandling = true;

            Load += OnLoad;
            TextChanged += OnApplicationFormTextChanged;

            TitleControl = TitleLabel;
            AllocateControls();
        }

        /// <summary>
        /// Builds a four-row main grid: an exact title row, an exact user-name row, a content row
        /// that takes the remaining height, and an exact hint row, all in one stretched column.
        /// </summary>
        private void AllocateControls()
        {
            TitleRow = MainLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TitleHeight);
            UserNameRow = MainLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentRow =  MainLayout.Rows.Add(SizeMode.Stretch, 1);
            HintRow = MainLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.SingleLineHintHeight);

            MainLayout.Cols.Add(SizeMode.Stretch, 1);
            // The header is a nested grid. The title takes the stretched column, and the battery
            // picture takes a fixed 35-wide column on the right.
            var headerLayout = new GridLayout();
            headerLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TitleHeight);
            headerLayout.Cols.Add(SizeMode.Stretch, 1);
            headerLayout.Cols.Add(SizeMode.Exact, 35);
            headerLayout.Content.Add(new ControlWrapper(TitleLabel, 0, 0) { Margin = new Margin(0), VerticalAlignment = VerticalAlignment.Top });
            headerLayout.Content.Add(new ControlWrapper(BatteryPicture, 0, 1) { Margin = new Margin(0), VerticalAlignment = VerticalAlignment.Top });
            MainLayout.Content.Add(new LayoutWrapper(headerLayout, 0, 0, 1, MainLayout.Cols.Count) { Margin = new Margin(0, 0, 0, ContentWrapper.CommonMargin), VerticalAlignment = VerticalAlignment.Top });
            ContentLayout = new GridLayout();
            // ContentLayout sits in row 2, the stretched row, and derived forms place their
            // controls in it.
            MainLayout.Content.Add(new LayoutWrapper(ContentLayout, 2, 0, 1, MainLayout.Cols.Count) { Margin = new Margin(0, 0, 0, ContentWrapper.CommonMargin), VerticalAlignment = VerticalAlignment.Top });
            MainLayout.Content.Add(new ControlWrapper(UserNameLabel, 1, 0, 1, MainLayout.Cols.Count) { Margin = new Margin(0, 0, 0, ContentWrapper.CommonMargin), VerticalAlignment = VerticalAlignment.Bottom });
            MainLayout.Content.Add(new ControlWrapper(HintLabel, MainLayout.Rows.Count - 1, 0, 1, MainLayout.Cols.Count) { Margin = new Margin(0, ContentWrapper.CommonMargin, 0, 0), VerticalAlignment = VerticalAlignment.Bottom });
            // A collapsed row takes no height.
            UserNameRow.Visibility = ShowUserName ? Visibility.Normal : Visibility.Collapsed;
        }

        /// <summary>
        /// Gives the scan to the first business control, in collection order, that receives input
        /// in the current phase and is an input, list or selection field. A list field gets the
        /// code at index 0. Once such a field is found the method returns, even if that field does
        /// not accept scanner input, so later controls never see the scan.
        /// </summary>
        private void OnBarcodeScanned(object sender, BarcodeReadEventArgs e)
        {
            foreach (var bc in _businessControls)
                if (bc.InputSinkPhases.Contains(CurrentPhase))
                {
                    var inputField = bc as InputField;
                    
                    if (inputField != null)
                    {
                        if ((inputField.InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner)
                            inputField.RaiseInputted(new InputtedEventArgs { Source = InputSources.BarcodeScanner, Text = e.Barcode });
                        return;
                    }

                    var listField = bc as ListField;
                    if (listField != null)
                    {
                        if ((listField.InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner)
                            listField.RaiseInputted(new ListInputtedEventArgs { Source = InputSources.BarcodeScanner, Barcode = e.Barcode, Index = 0 });
                        return;
                    }

                    var selectionField = bc as SelectionField;
                    if (selectionField != null)
                    {
                        if ((selectionField.InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner)
                            selectionField.RaiseInputted(new InputtedEventArgs { Source = InputSources.BarcodeScanner, Text = e.Barcode });
                        return;
                    }
                }
        }

        /// <summary>
        /// Keeps the title control in step with the form's Text.
        /// </summary>
        private void OnApplicationFormTextChanged(object sender, EventArgs e)
        {
            if (_titleControl != null) _titleControl.Text = Text;
        }

        #region Properties

        /// <summary>
        /// Assigning a label copies the current Text into it at once.
        /// </summary>
        protected Label TitleControl
        {
            get { return _titleControl; }
            set
            {
                _titleControl = value;
                if (_titleControl != null) _titleControl.Text = Text;
            }
        }

        /// <summary>
        /// A key that closes the form. It is Keys.None by default, and OnKeyDown ignores None, so
        /// no key closes the form until one is set.
        /// </summary>
        protected Keys CloseKey { get; set; }

        protected BusinessControlCollection BusinessControls
        {
            get { return _businessControls; }
        }

        /// <summary>
        /// Phase that Render, the scan routing and ReenableScanner test against the controls' phase
        /// sets.
        /// </summary>
        protected Phase CurrentPhase { get; set; }

        /// <summary>
        /// Устанавливается в True, если форма должна игнорировать ввод с клавиатуры и сканера во время обработки события. По умолчанию - true.
        /// </summary>
        public bool LockFormWhileInputHandling { get; set; }

        /// <summary>
        /// Для использования в событии Loading и т.д., когда надо, чтобы после окончания обработки формы не происходил её ре-рендер
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Only one handler is allowed, and a second add throws. Removing clears the stored handler
        /// whatever delegate is passed.
        /// </summary>
        public event EventHandler Loading
        {
            add
            {
                if (_onLoadingDelegate != null)
                    throw new InvalidOperationException("У события Loading возможен только один подписчик!");
                _onLoadingDelegate = value;
            }
    
            remove
            {
                _onLoadingDelegate = null;
            }
    
        }

        /// <summary>
        /// Only one handler is allowed. The handler may set Cancel to keep the form open, and
        /// OnClosing then renders again.
        /// </summary>
        public event CancelEventHandler TryClose
        {
            add
            {
                if (_onClosingDelegate != null)
                    throw new InvalidOperationException("У события Closing возможен только один подписчик!");
                _onClosingDelegate = value;
            }
    
            remove
            {
                _onClosingDelegate = null;
            }
    
        }
        #endregion
        
        /// <summary>
        /// Applies CurrentPhase to every business control in one pass, then settles focus, the
        /// scanner and the hint. When several fields receive input in the phase, each takes focus
        /// in turn, so the last one keeps it. The last scanner-enabled input field supplies the
        /// symbologies.
        /// </summary>
        public virtual void Render()
        {
            var focusList = new List<Control>();

            bool gridFucus = false;
            InputField inputFieldForBarcodeScanner = null;
            bool selectionFieldForBarcodeScanner = false;

            foreach (BusinessControl businessControl in _businessControls)
            {
                bool isEnabled = false;
                
                // A control listed for the exact phase is judged for that phase, otherwise a
                // control listed for AnyPhase is judged for AnyPhase. A control listed for neither
                // stays disabled.
                if (businessControl.AvailablePhases.Contains(CurrentPhase))
                    isEnabled = IsControlEnabled(businessControl, CurrentPhase);
                else if (businessControl.AvailablePhases.Contains(Phase.AnyPhase))
                    isEnabled = IsControlEnabled(businessControl, Phase.AnyPhase);
                
                businessControl.Enabled = isEnabled; 

                // Enabled push buttons are kept only as fallback focus targets.
                if (isEnabled && businessControl is PushingButton)
                    focusList.Add(((PushingButton)businessControl).Button);

                if (isEnabled && businessControl is Grid)
                    gridFucus = true;

                // Reset runs on every Render while the phase is in the control's reset set,
                // whether or not the control is enabled.
                if (businessControl.ResetPhases.Contains(CurrentPhase))
                    businessControl.Reset();

                
                // The control currently receiving input takes focus. An input field also marks
                // focus as settled, so the push-button fallback below is skipped.
                if (businessControl.InputSinkPhases.Contains(CurrentPhase))
                    if (businessControl is InputField)
                    {
                        var inputField = (InputField)businessControl;
                        inputField.TextBox.Focus();
                        gridFucus = true;
                        if (inputField.SelectAll)
                            inputField.TextBox.SelectAll();
                        if ((inputField.InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner)
                            inputFieldForBarcodeScanner = inputField;
                    }
                    else if (businessControl is SelectionField)
                    {
                        ((SelectionField)businessControl).ComboBox.Focus();
                        // A selection field switches the scanner directly here. Its flag only
                        // stops the final step from turning the scanner off again.
                        if ((((SelectionField)businessControl).InputSource & InputSources.BarcodeScanner) == 0)
                            ServiceLocator.BarcodeScanningService.TurnOffScanner();
                        else
                        {
                            ServiceLocator.BarcodeScanningService.TurnOnScanner();
                            selectionFieldForBarcodeScanner = true;
                        }
                    }
            }

            // With no enabled grid and no focused input field, the enabled push button with the
            // lowest TabIndex gets focus.
            if (!gridFucus)
            {
                var controlForTabindexFocus = focusList.OrderBy(x => x.TabIndex).FirstOrDefault();
                if (controlForTabindexFocus != null) controlForTabindexFocus.Focus();
            }

            if (inputFieldForBarcodeScanner != null)
            {
                ServiceLocator.BarcodeScanningService.TurnOnScanner();
                // Each configured symbology is sent with its enabled flag, keyed by symbology, so
                // a symbology listed twice would make ToDictionary throw.
                var symbologies = inputFieldForBarcodeScanner.EnabledSymbologies.ToDictionary(x => x.Symbology, x => x.Enabled);
                ServiceLocator.BarcodeScanningService.SetSymbologies(symbologies);
            }
            else if (!selectionFieldForBarcodeScanner) ServiceLocator.BarcodeScanningService.TurnOffScanner();
            
            // A pending warning replaces the phase hint. With no warning and a null phase, the
            // hint is empty.
            if (!string.IsNullOrEmpty(_warnMessage))
            {
                HintLabel.Text = _warnMessage;
                HintLabel.BackColor = _warnBackColor;
                HintLabel.ForeColor = _warnForeColor;
            }
            else
            {
                HintLabel.Text = CurrentPhase != null ? CurrentPhase.Hint : string.Empty;
                HintLabel.BackColor = _hintBackColor;
                HintLabel.ForeColor = _hintForeColor;
            }
            TitleLabel.Text = Text;
        }

        /// <summary>
        /// Looks up the phase entry by the phase's name, falling back to the AnyPhase entry. A
        /// missing extra condition counts as true. Example: a control listed only under AnyPhase
        /// with a condition returning false is disabled in every phase.
        /// </summary>
        public bool IsControlEnabled(BusinessControl businessControl, Phase phase)
        {
            PhaseWithExtraCondition emitPhase = null;

            if (businessControl.AvailablePhases.Contains(phase))
                emitPhase = businessControl.AvailablePhases[phase.Name];
            else if (businessControl.AvailablePhases.Contains(Phase.AnyPhase))
                emitPhase = businessControl.AvailablePhases[Phase.AnyPhase.Name];
            else
                return false;

            return (emitPhase != null) && 
                (emitPhase.ExtraCondition != null ? emitPhase.ExtraCondition() : true);
        }

        public virtual void Lock()
        {
            Lock(false);
        }

        /// <summary>
        /// Stops everything that could start new input: it saves the hint, shows a translated busy
        /// text in normal colors, clears any warning, stops the form timer and locks each control.
        /// The argument is passed through to TurnOffScanner.
        /// </summary>
        public virtual void Lock(bool allowToReadSpecialBarcode)
        {
            _hintBeforeLock = HintLabel.Text;
            _warnMessage = null;
            HintLabel.Text = TranslationTools.Translate("Выполняется запрос...");
            HintLabel.ForeColor = _hintForeColor;
            HintLabel.BackColor = _hintBackColor;
            _isLocked = true;
            if (_timer != null) _timer.Enabled = false;
            
            foreach (var businessControl in _businessControls)
                businessControl.Lock();

            ServiceLocator.BarcodeScanningService.TurnOffScanner(allowToReadSpecialBarcode);
        }

        /// <summary>
        /// Reverses Lock. It restores the saved hint, re-enables the timer only if the form itself
        /// is enabled, and lets ReenableScanner decide the scanner state from the current phase.
        /// </summary>
        public virtual void Unlock()
        {
            foreach (var businessControl in _businessControls)
                businessControl.Unlock();
            HintLabel.Text = _hintBeforeLock;
            _isLocked = false;
            if (_timer != null) _timer.Enabled = Enabled;
            ReenableScanner();
        }

        /// <summary>
        /// The message is logged now but appears only on the next Render.
        /// </summary>
        public void WarnNonModal(string message)
        {
            _warnMessage = message;
            Program.Log.Warn("В строке состояния отображено предупреждение: " + _warnMessage);
        }

        /// <summary>
        /// Only input and selection fields count here. The scanner goes on if any scanner-enabled
        /// field of those kinds receives input in the current phase, and off if none does.
        /// </summary>
        private void ReenableScanner()
        {
            if (DisableTriggerWhenNoInputExpected)
            {
                foreach (var businessControl in _businessControls)
                    if ((businessControl is InputField &&
                        (((InputField) businessControl).InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner ||
                        businessControl is SelectionField &&
                        (((SelectionField) businessControl).InputSource & InputSources.BarcodeScanner) == InputSources.BarcodeScanner) &&
                       businessControl.InputSinkPhases.Contains(CurrentPhase))
                        {
                            ServiceLocator.BarcodeScanningService.TurnOnScanner();
                            return;
                        }
                ServiceLocator.BarcodeScanningService.TurnOffScanner();
            }
            else ServiceLocator.BarcodeScanningService.TurnOnScanner();
        }

        /// <summary>
        /// Replaces any earlier timer and callback. The old timer is stopped and disposed before
        /// the new one starts. The interval is truncated to whole milliseconds, so 1.5 s becomes
        /// 1500.
        /// </summary>
        public void SetTimer(EventHandler timerCallback, TimeSpan interval)
        {
            _timerCallback = timerCallback;
            if (_timer != null)
            {
                _timer.Enabled = false;
                _timer.Dispose();
                _timer = null;
            }
            _timer = new Timer { Interval = (int)interval.TotalMilliseconds, Enabled = true };
            _timer.Tick += OnTimerTick;
             
        }

        /// <summary>
        /// Ticks that arrive while the form is locked are dropped. Otherwise the timer is stopped
        /// for the length of the callback so ticks cannot overlap. Callback exceptions are shown,
        /// not thrown. The form renders afterwards unless it was closed, and the timer restarts if
        /// it still exists.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (!_isLocked)
            {
                WaitingWindow waitingWindow = null;
                try
                {
                    if (_timer != null) _timer.Enabled = false;
                    if (LockFormWhileInputHandling)
                        waitingWindow = new WaitingWindow(this);
                    try
                    {

                        if (_timerCallback != null)
                            _timerCallback(_timer, EventArgs.Empty);
                    }
                    catch (Exception exception)
                    {
                        Utils.ShowUnhandledExceptionMessage(exception);
                    }
                }
                finally
                {
                    if (!_isClosed) Render();
                    if (waitingWindow != null)
                        waitingWindow.Dispose();
                    if (_timer != null) _timer.Enabled = true;
                }
            }
        }
        /// <summary>
        /// KeyPreview lets the form see keys before the focused control. While the form is locked
        /// every key is ignored.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!_isLocked)
            {
                // Without this check a Keys.None event would match the default CloseKey and close
                // the form.
                if (e.KeyCode != Keys.None)
                {
                    if (e.KeyCode == CloseKey)
                    {
                        Close();
                        e.Handled = true;
                        return;
                    }

                    // Controls are visited in collection order. Grids and hot-key controls ahead
                    // of a matching push button get the key, and the first enabled, visible button
                    // with a matching HotKey is pressed and stops the loop.
                    foreach (var businessControl in _businessControls)
                        if (businessControl is PushingButton)
                        {
                            var pushingButton = (PushingButton)businessControl;
                            if (pushingButton.Enabled && pushingButton.Visible &&
                                pushingButton.HotKey == TranslateKeyCode(e.KeyCode))
                            {
                                pushingButton.SimulatePress();
                                e.Handled = true;
                                return;
                            }
                        }
                        else if (businessControl is Grid)
                            ((Grid)businessControl).ProcessKey(e);

                        else if (businessControl is HotKey)
                            ((HotKey)businessControl).OnHotKeyPressed(this, e);
                }
            }
        }

        /// <summary>
        /// Maps four raw key codes to F1–F4 when the current reader reports one particular
        /// manufacturer. Any other code, or any other manufacturer, comes back unchanged.
        /// </summary>
        protected static Keys TranslateKeyCode(Keys keycode)
        {
            int code = (int)keycode;
            if (BarcodeReader.CurrentReader.Manufacturer == TerminalManufacturer.Symbol)
                switch (code)
                {
                    case 0xC1: return Keys.F1;
                    case 0xC2: return Keys.F2;
                    case 0xC3: return Keys.F3;
                    case 0xC4: return Keys.F4;
                }

            return keycode;
        }

        /// <summary>
        /// When the form is not locked, it stops the timer and may show a WaitingWindow. It then
        /// runs the TryClose handler.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            WaitingWindow waitingWindow = null;
            try
            {
                // A locked form already has its timer stopped by Lock, so only an unlocked one is
                // stopped and given a waiting window.
                if (!_isLocked)
                {
                    if (_timer != null) _timer.Enabled = false;
                    if (LockFormWhileInputHandling)
                        waitingWindow = new WaitingWindow(this);
                }
                try
                {
                    if (_onClosingDelegate != null) _onClosingDelegate(this, e);
                    // Past this point the close goes ahead: the scan handler is detached and both
                    // timers are stopped, and the form timer is disposed.
                    if (!e.Cancel)
                    {
                        // e.Cancel == false - закрытие формы будет успешным
                        ServiceLocator.BarcodeScanningService.BarcodeScanned -= OnBarcodeScanned;
                        if (_timer != null)
                        {
                            _timer.Enabled = false;
                            _timer.Dispose();
                            _timer = null;
                        }
                        BatteryTimer.Enabled = false;
                    }
                }
                catch (Exception exception)
                {
                    Utils.ShowUnhandledExceptionMessage(exception);
                }
            }
            finally
            {
                // A cancelled close renders again to restore the screen and restarts the surviving
                // timer. A close that goes ahead only sets _isClosed.
                if (e.Cancel)
                    Render();
                else
                    _isClosed = true;
                if (waitingWindow != null) waitingWindow.Dispose();
                if (_timer != null) _timer.Enabled = true;
            }
        }

        /// <summary>
        /// Starts the battery timer, runs the Loading handler, renders and sets the scanner. An
        /// ObjectDisposedException, for example from a handler that closed the form, is swallowed.
        /// Any other exception is shown and the form is closed.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            if (IsDesignMode)
                return;
            BatteryTimer.Enabled = true;
            try
            {
                if (_onLoadingDelegate != null) _onLoadingDelegate(this, e);
                // The Loading handler may have closed the form.
                if (!_isClosed)
                    Render();
                ReenableScanner();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Utils.ShowUnhandledExceptionMessage(ex);
                Close();
            }
        }

        /// <summary>
        /// Forces a repaint once a second, the designer interval, so the battery picture follows
        /// the charge level.
        /// </summary>
        private void OnBatteryTmrTick(object sender, EventArgs e)
        {
            BatteryPicture.Invalidate();
            BatteryPicture.Refresh();
        }

        /// <summary>
        /// Draws the battery as a green bar over a red remainder. If the power status cannot be
        /// read, or in the designer, the values stay Unknown and 0, which draws an all-red bar
        /// labelled 0%.
        /// </summary>
        private void OnBatteryPicPaint(object sender, PaintEventArgs e)
        {
            BraroLin.Terminal.Hardware.BatteryChargeStatus chargeStatus = BraroLin.Terminal.Hardware.BatteryChargeStatus.Unknown;
            int percentage = 0;
            // A failure to read the power status is ignored, so painting never throws from here.
            if (Site == null || !Site.DesignMode)
                try
                {
                    var powerStatus = new BraroLin.Terminal.Hardware.PowerStatus();
                    chargeStatus = powerStatus.BatteryChargeStatus;
                    percentage = powerStatus.BatteryLifePercent;
                }
                catch { }

            var greenColor = Color.FromArgb(32, 128, 32);
            var redColor = Color.FromArgb(128, 32, 32);
            if (chargeStatus == BraroLin.Terminal.Hardware.BatteryChargeStatus.Charging)
            {
                // While charging, the bar animates: the step runs 10, 20 … 100 and then wraps back
                // to 10. On a 32-wide picture, step 30 gives 32*30/100 = 9 green pixels.
                if (_chargingCoefficient >= 100) _chargingCoefficient = 0;
                _chargingCoefficient += 10;
                int greenWidth = BatteryPicture.Width * _chargingCoefficient / 100;
                using (var greenBrush = new SolidBrush(greenColor))
                    e.Graphics.FillRectangle(greenBrush, 0, 0, greenWidth, BatteryPicture.Height);
                using (var redBrush = new SolidBrush(redColor))
                    e.Graphics.FillRectangle(redBrush, greenWidth, 0, BatteryPicture.Width - greenWidth,
                                             BatteryPicture.Height);
                e.Graphics.DrawIcon(Resources.ChargingIcon, 10, 1);
            }
            else
            {
                // The percentage is clamped to 0–100 so the bar stays inside the picture. Example:
                // at 75 on a 32-wide picture, 24 pixels are green and 8 are red.
                percentage = Math.Max(Math.Min(percentage, 100), 0);
                int greenWidth = BatteryPicture.Width * percentage / 100;
                using (var greenBrush = new SolidBrush(greenColor))
                    e.Graphics.FillRectangle(greenBrush, 0, 0, greenWidth, BatteryPicture.Height);
                using (var redBrush = new SolidBrush(redColor))
                    e.Graphics.FillRectangle(redBrush, greenWidth, 0, BatteryPicture.Width - greenWidth,
                                             BatteryPicture.Height);
                string percentageStr = String.Concat(percentage, "%");
                // The text is centred on the picture with a small fixed offset.
                var percentageSize = e.Graphics.MeasureString(percentageStr, _batteryFont);
                using (var blackBrush = new SolidBrush(Color.Black))
                    e.Graphics.DrawString(percentageStr,_batteryFont,
                        blackBrush,
                        (BatteryPicture.Width - percentageSize.Width + 3)/2,
                        (BatteryPicture.Height - percentageSize.Height)/2 - 1);
            }
        }

        /// <summary>
        /// On Windows CE the working area is used, elsewhere the full screen bounds.
        /// </summary>
        private static Rectangle MaximizedScreenRectangle
        {
            get
            {
                return Utils.IsWinCe ? Screen.PrimaryScreen.WorkingArea : Screen.PrimaryScreen.Bounds;
            }
        }

        /// <summary>
        /// Gives the rectangle the main layout fills. When maximized on CE, it subtracts 2 from the
        /// width for a FixedSingle border and the frame height from the height unless there is no
        /// border. With the designer's borderless style, it is the whole working area.
        /// </summary>
        public Rectangle GetParentRectangle()
        {
            if (FormWindowState.Maximized == WindowState)
                if (!Utils.IsWinCe)
                    return MaximizedScreenRectangle;
                else
                    return new Rectangle(0, 0,
                                         MaximizedScreenRectangle.Width -
                                         (2*(FormBorderStyle == FormBorderStyle.FixedSingle ? 1 : 0)),
                                         MaximizedScreenRectangle.Height -
                                         (FormBorderStyle == FormBorderStyle.None
                                              ? 0
                                              : Height - ClientRectangle.Height));
            else
                if (!Utils.IsWinCe)
                    return Screen.PrimaryScreen.WorkingArea;
                else
                    return ClientRectangle;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the header, hint and user-name labels, the battery picture and a one-second
        /// battery timer, and wires the Closing and KeyDown handlers. The hint and title texts set
        /// here are replaced by Render.
        /// </summary>
        public void InitializeComponent()
        {
            HintLabel = new Label();
            TitleLabel = new Label();
            BatteryPicture = new PictureBox();
            BatteryTimer = new Timer();
            UserNameLabel = new Label();
            SuspendLayout();
            // 
            // HintLabel
            // 
            HintLabel.BackColor = Color.FromArgb(255, 255, 128);
            HintLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            HintLabel.ForeColor = Color.Green;
            HintLabel.Location = new Point(0, 274);
            HintLabel.Name = "HintLabel";
            HintLabel.Size = new Size(240, 17);
            HintLabel.Text = "1234567890123456789012345 678901234567890";
            HintLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // TitleLabel
            // 
            TitleLabel.BackColor = SystemColors.ActiveCaption;
            TitleLabel.Font = new Font("Tahoma", 8F, FontStyle.Bold);
            TitleLabel.ForeColor = SystemColors.ActiveCaptionText;
            TitleLabel.Location = new Point(0, 0);
            TitleLabel.Name = "TitleLabel";
            TitleLabel.Size = new Size(208, 17);
            TitleLabel.Text = "(заголовок)";
            TitleLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // BatteryPicture
            // 
            BatteryPicture.Location = new Point(206, 0);
            BatteryPicture.Name = "BatteryPicture";
            BatteryPicture.Size = new Size(32, 17);
            BatteryPicture.Paint += OnBatteryPicPaint;
            // 
            // BatteryTimer
            // 
            BatteryTimer.Interval = 1000;
            BatteryTimer.Tick += OnBatteryTmrTick;
            // 
            // UserNameLabel
            // 
            UserNameLabel.BackColor = Color.Wheat;
            UserNameLabel.Location = new Point(0, 17);
            UserNameLabel.Name = "UserNameLabel";
            UserNameLabel.Size = new Size(240, 15);
            UserNameLabel.Text = "Иванов Иван Иваныч";
            UserNameLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // ApplicationForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(240, 291);
            ControlBox = false;
            Controls.Add(UserNameLabel);
            Controls.Add(BatteryPicture);
            Controls.Add(TitleLabel);
            Controls.Add(HintLabel);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ApplicationForm";
            Closing += OnClosing;
            KeyDown += OnKeyDown;
            ResumeLayout(false);
        }
        #endregion
    }
}
