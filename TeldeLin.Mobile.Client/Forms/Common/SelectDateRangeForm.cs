/*
 * Shows a full-screen dialog where the user enters a start date, then an end date, and returns
 * them through DateFrom and DateTo. Three phases drive the flow. A valid start date moves to
 * end-date entry. An acceptable end date moves to a confirm phase where the continue button
 * becomes available. Cancel steps back one phase, or closes the dialog when used in the first
 * phase. Render prepares the text boxes for the current phase, and continue re-reads both boxes
 * before closing with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using log4net;

using BraroLin.Common.Translation;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public class SelectDateRangeForm : ApplicationForm
    {
        #region Controls

        private InputField _fromField;
        private InputField _toField;

        private PushingButton _cancelButton;
        private PushingButton _continueButton;

        #endregion Controls

        #region Phases

        /// <summary>
        /// Each business control lists the phases it works in, so these instances decide which
        /// field takes keyboard input and which buttons respond at each step.
        /// </summary>
        private readonly Phase _fromPhase = new Phase(
            "FromPhase",
            TranslationTools.Translate("Укажите начальную дату"));

        private readonly Phase _toPhase = new Phase(
            "ToPhase",
            TranslationTools.Translate("Укажите конечную дату"));

        private readonly Phase _continuePhase = new Phase(
            "ContinuePhase",
            TranslationTools.Translate("Завершайте выбор"));

        #endregion Phases

        #region Properties

        /// <summary>
        /// Both dates stay null until continue is pressed; DateTo can also be null then, because an
        /// empty end box is accepted as an open end.
        /// </summary>
        public DateTime? DateFrom { get; private set; }

        public DateTime? DateTo { get; private set; }

        #endregion

        public SelectDateRangeForm()
        {
            InitializeComponent();
            // Replaces the Normal state that InitializeComponent sets, so the form fills the
            // screen.
            WindowState = FormWindowState.Maximized;

            // InitializeComponent has to run first because these steps use the controls it
            // creates; the phase is set last, after the business controls are registered.
            AllocateControls();
            InitializeBusinessControls();

            CurrentPhase = _fromPhase;
        }

        private void AllocateControls()
        {
            // Rows hold two text-box rows, a stretching spacer and a button row; columns hold a
            // 60-wide label column and a stretching field column.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Stretch);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Exact, 60);
            ContentLayout.Cols.Add(SizeMode.Stretch);

            ContentLayout.Content.Add(new ControlWrapper(FromLabel, 0, 0));
            ContentLayout.Content.Add(new ControlWrapper(FromTextBox, 0, 1));

            ContentLayout.Content.Add(new ControlWrapper(ToLabel, 1, 0));
            ContentLayout.Content.Add(new ControlWrapper(ToTextBox, 1, 1));

            var buttonLayout = new GridLayout();
            buttonLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);
            buttonLayout.Cols.Add(SizeMode.Stretch);
            buttonLayout.Cols.Add(SizeMode.Stretch);

            buttonLayout.Content.Add(new ControlWrapper(CancelButton, 0, 0));
            buttonLayout.Content.Add(new ControlWrapper(ContinueButton, 0, 1));

            // The two-button sub-grid goes into the last content row (index 3), below the spacer.
            ContentLayout.Content.Add(new LayoutWrapper(buttonLayout, 3, 0, 0, 2));

            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructor

            _fromField = new InputField("FromField") { 
                TextBox = FromTextBox,
                Label = FromLabel,
                InputSource = InputSources.Keyboard,
                SelectAll = true };

            _fromField.Inputted += BusinessControlLogger.WrapInputted(OnFromInputted);

            // The start field is available and receives input only during the start phase, so
            // typing goes nowhere else then.
            _fromField.AvailablePhases.Add(_fromPhase);
            _fromField.InputSinkPhases.Add(_fromPhase);

            BusinessControls.Add(_fromField);

            _toField = new InputField("ToField") {
                TextBox = ToTextBox,
                Label = ToLabel,
                InputSource = InputSources.Keyboard,
                SelectAll = true };

            _toField.Inputted += BusinessControlLogger.WrapInputted(OnToInputted);

            _toField.AvailablePhases.Add(_toPhase);
            _toField.InputSinkPhases.Add(_toPhase);

            BusinessControls.Add(_toField);

            _cancelButton = new PushingButton("CancelButton") {
                Button = CancelButton,
                HotKey = Keys.Escape };

            // Cancel (Escape) works in every phase, since its handler covers going back from each
            // one.
            _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
            _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);

            BusinessControls.Add(_cancelButton);

            _continueButton = new PushingButton("ContinueButton") {
                Button = ContinueButton,
                HotKey = Keys.F1 };

            // Continue (F1) is registered only for the confirm phase, so it works only after
            // OnToInputted accepted the end date.
            _continueButton.AvailablePhases.Add(_continuePhase);
            _continueButton.Pressed += BusinessControlLogger.WrapPressed(OnContinueButtonPressed);

            BusinessControls.Add(_continueButton);

            // ReSharper restore DoNotCallOverridableMethodsInConstructor
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            Render();
        }

        public override void Render()
        {
            base.Render();

            // In the start phase an invalid start entry is cleared, and the end box gets today's
            // date unless it already holds a valid date. In the end phase only invalid end text is
            // cleared.
            if (CurrentPhase == _fromPhase)
            {
                var dateFrom = FromTextBox.ValidateDate();
                if (!dateFrom.HasValue)
                {
                    FromTextBox.Clear();
                }

                var dateTo = ToTextBox.ValidateDate();
                if (!dateTo.HasValue)
                {
                    ToTextBox.SetDate(DateTime.Today);
                }
            }
            else if (CurrentPhase == _toPhase)
            {
                var dateTo = ToTextBox.ValidateDate();
                if (!dateTo.HasValue)
                {
                    ToTextBox.Clear();
                }
            }
        }

        private void OnFromInputted(object sender, InputtedEventArgs e)
        {
            // An invalid or empty start entry leaves the phase unchanged, so the user stays on the
            // start field.
            var dateFrom = FromTextBox.ValidateDate();
            if (dateFrom.HasValue)
            {
                CurrentPhase = _toPhase;
            }
        }

        private void OnToInputted(object sender, InputtedEventArgs e)
        {
            var dateFrom = FromTextBox.ValidateDate();
            var dateTo = ToTextBox.ValidateDate();
            // A valid end date is accepted only if the start date is valid and not later, so a
            // start on the 10th with an end on the 5th stays in this phase. An invalid end entry
            // is accepted only when nothing remains after trimming spaces and dots, as in a blank
            // date mask.
            if (dateTo.HasValue ? dateFrom.HasValue && dateTo.Value >= dateFrom.Value : ToTextBox.Text.Trim(' ', '.').Length == 0)
            {
                CurrentPhase = _continuePhase;
            }
        }

        private void OnCancelButtonPressed(object sender, EventArgs e)
        {
            // Walks back one phase per press; only in the start phase does it close the dialog
            // with Cancel.
            if (CurrentPhase == _fromPhase)
            {
                DialogResult = DialogResult.Cancel;
            }
            else if (CurrentPhase == _toPhase)
            {
                CurrentPhase = _fromPhase;
            }
            else if (CurrentPhase == _continuePhase)
            {
                CurrentPhase = _toPhase;
            }
        }

        private void OnContinueButtonPressed(object sender, EventArgs e)
        {
            // The boxes are read again here rather than taken from the input handlers, so the
            // returned values match what the boxes show at confirmation.
            DateFrom = FromTextBox.ValidateDate();
            DateTo = ToTextBox.ValidateDate();

            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose rather than a
            // finalizer, then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places controls at fixed designer positions and adds them to the form. AllocateControls
        /// later arranges them in the grid layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.ContinueButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.FromLabel = new System.Windows.Forms.Label();
            this.FromTextBox = new BraroLin.TeldeLin.Mobile.Client.CustomControls.DateTextBox();
            this.ToTextBox = new BraroLin.TeldeLin.Mobile.Client.CustomControls.DateTextBox();
            this.ToLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 300);
            this.HintLabel.Size = new System.Drawing.Size(238, 17);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.Text = "Диапазон дат";
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.BatteryPicture.Location = new System.Drawing.Point(200, 0);
            this.BatteryPicture.Size = new System.Drawing.Size(38, 17);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(238, 17);
            // 
            // ContinueButton
            // 
            this.ContinueButton.Location = new System.Drawing.Point(124, 265);
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.Size = new System.Drawing.Size(113, 32);
            this.ContinueButton.TabIndex = 2;
            this.ContinueButton.TabStop = false;
            this.ContinueButton.Text = "Продолжить (F1)";
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(5, 265);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(113, 32);
            this.CancelButton.TabIndex = 3;
            this.CancelButton.TabStop = false;
            this.CancelButton.Text = "Отменить (ESC)";
            // 
            // FromLabel
            // 
            this.FromLabel.Location = new System.Drawing.Point(3, 40);
            this.FromLabel.Name = "FromLabel";
            this.FromLabel.Size = new System.Drawing.Size(40, 15);
            this.FromLabel.Text = "От:";
            // 
            // FromTextBox
            // 
            this.FromTextBox.Location = new System.Drawing.Point(74, 40);
            this.FromTextBox.Name = "FromTextBox";
            this.FromTextBox.Size = new System.Drawing.Size(154, 20);
            this.FromTextBox.TabIndex = 0;
            // 
            // ToTextBox
            // 
            this.ToTextBox.Location = new System.Drawing.Point(74, 66);
            this.ToTextBox.Name = "ToTextBox";
            this.ToTextBox.Size = new System.Drawing.Size(154, 20);
            this.ToTextBox.TabIndex = 1;
            // 
            // ToLabel
            // 
            this.ToLabel.Location = new System.Drawing.Point(3, 66);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(40, 15);
            this.ToLabel.Text = "До:";
            // 
            // SelectDateRangeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.ToTextBox);
            this.Controls.Add(this.ToLabel);
            this.Controls.Add(this.FromTextBox);
            this.Controls.Add(this.FromLabel);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.ContinueButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectDateRangeForm";
            this.Text = "Диапазон дат";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.ContinueButton, 0);
            this.Controls.SetChildIndex(this.CancelButton, 0);
            this.Controls.SetChildIndex(this.FromLabel, 0);
            this.Controls.SetChildIndex(this.FromTextBox, 0);
            this.Controls.SetChildIndex(this.ToLabel, 0);
            this.Controls.SetChildIndex(this.ToTextBox, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.ResumeLayout(false);

        }

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;

        private Button ContinueButton;
        private Button CancelButton;
        private Label FromLabel;
        private BraroLin.TeldeLin.Mobile.Client.CustomControls.DateTextBox FromTextBox;
        private BraroLin.TeldeLin.Mobile.Client.CustomControls.DateTextBox ToTextBox;
        private Label ToLabel;

        #endregion
    }
}
