/*
 * Runs a barcode-collection session for one document on a handheld. A scanned or typed barcode
 * goes through ProcessBarcode: the server either returns a document line directly or returns
 * barcode details, from which the user may pick an entry and a characteristic. The resulting line
 * then goes to AfterLineSelection. In single-piece mode the quantity is added to the line right
 * away (1, or the quantity carried by the barcode). Otherwise the form switches to the quantity
 * phase and ProcessQty sends the typed value. The selected line, its package, the operation id and
 * the last barcode are shared between these steps in fields, while a menu and hotkeys open
 * discrepancies, nomenclature search (which can also bind an unknown barcode), document finishing
 * and the entry-mode switch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using log4net;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Acceptance
{
    /// <summary>
    ///     Форма сбора штрих-кодов.
    /// </summary>
    public class BarcodeCollectionForm : ApplicationForm
    {
        /// <summary>
        /// Tags attached to the menu buttons built in ShowMenu; the chosen tag comes back as
        /// SelectionResult and is cast to this enum to pick the action.
        /// </summary>
        private enum CustomAction
        {
            Discrepancies,
            Search,
            Finish,
            SwitchFilter,
            BarcodeInput,
            SwitchEntryType
        }

        /// <summary>
        /// Logger for the debug and warning messages written while a barcode is resolved; the other
        /// handlers log through Program.Log instead.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("BarcodeCollectionForm");

        // Поля формы
        private readonly DocumentDto _document;
        private readonly string _tableName;
        /// <summary>
        /// Regenerated as a new GUID on every line selection and passed to AddQtyToLine, so every
        /// quantity sent for one selection carries the same id. In single-piece mode each scan
        /// selects again, so each scan gets its own id.
        /// </summary>
        private string _operationId;
        /// <summary>
        /// Starts from the saved setting and is flipped and saved again by SwitchEntryType. It
        /// decides whether a selected line is credited immediately or waits for a typed quantity,
        /// and Render uses it to swap the quantity row for the barcode info row.
        /// </summary>
        private bool _isSinglePieceEntry;
        // Строка документа
        private ClientWatchableObject<DocumentLineDto> _line;
        /// <summary>
        /// Package of the barcode or search result that produced the current line. It is shown in
        /// PackageLabel and sent with AddQtyToLine, and may differ from the line's own package
        /// shown after the fact/plan numbers.
        /// </summary>
        private PackageDto _inputtedPackage;
        // Строки макета
        private GridRow _barcodeRow;
        private GridRow _qtyRow;
        private GridRow _barcodeInfoRow;
        // Фазы
        private readonly Phase _barcodePhase;
        private readonly Phase _qtyPhase;
        // Контролы бизнес-логики
        private string _barcode;
        private InputField _barcodeField;
        private InputField _qtyField;
        private PushingButton _menuButton;
        private HotKey _menuHotKey;
        private HotKey _processDiscrepanciesHotKey;
        private HotKey _findNomenclatureHotKey;
        private HotKey _finishDocumentHotKey;
        private HotKey _switchEntryTypeHotKey;

        #region Управляемые компоненты

        private System.ComponentModel.IContainer components;
        private Label CharacteristicLabel;
        private Label FactPlanQtyLabel;
        private Label PackageLabel;
        private Label FactPlanQtyHeaderLabel;
        private Label PackageHeaderLabel;
        private Label CharacteristicHeaderLabel;
        private Label NomenclatureNameLabel;
        private Label QtyLabel;
        private Label BarcodeLabel;
        private TextBox QtyTextBox;
        private TextBox BarcodeTextBox;
        private Button MenuButton;
        private Label BarcodeInfoLabel;
        private Label BarcodeHeaderLabel;

        #endregion

        /// <summary>
        ///     Пользователь вошел в систему?
        /// </summary>
        public override bool ShowUserName
        {
            // Makes the base form show the user name label, which Render fills from the session
            // user.
            get { return true; }
        }

        /// <summary>
        ///     Создать и инициализировать экземпляр класса <c>BarcodeCollectionForm</c>.
        /// </summary>
        /// <param name="document">Документ для сбора штрих-кодов.</param>
        /// <param name="tableName">Наименование справочного общего документа по антипереучету, с которым производится сбор.</param>
        public BarcodeCollectionForm(DocumentDto document, string tableName)
        {
            // Фазы
            _barcodePhase = new Phase("BarcodePhase", () => ((_line == null ? "Завершайте документ" : "Считайте ШК товара") + " (F1 - меню)").Translate());
            // The phases are built before InitializeBusinessControls runs, because the business
            // controls register these phase objects in their phase lists.
            _qtyPhase = new Phase("QtyPhase", () => ((_line == null ? "Завершайте документ" : "Введите кол-во") + " (F1 - меню)").Translate());

            // Import arguments
            _document = document;
            // The document supplies the number and fill mode for the title and is passed to
            // DiffLinesForm and FinishDocument.
            _tableName = tableName;

            // Read once here; afterwards the field, not the setting, drives behaviour until
            // SwitchEntryType writes it back.
            _isSinglePieceEntry = Settings.IsSinglePieceEntry;

            // Инициализация компонентов.
            InitializeComponent();

            // Set after InitializeComponent because the designer code assigns WindowState Normal,
            // which would overwrite an earlier value.
            WindowState = FormWindowState.Maximized;

            // Генерация компоновки.
            AllocateControls();

            // Инициализация бизнес-контролов
            InitializeBusinessControls();

            // Collection starts by waiting for a barcode, with no line selected.
            CurrentPhase = _barcodePhase;
        }

        #region Designer

        /// <summary>Выполняет определенные приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.</summary>
        /// <param name="disposing">Значение true, если управляемые ресурсы должны быть удалены; в противном случае — значение false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer code shown never assigns components, so the null check lets disposal
            // fall through to the base form.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Обязательный метод для поддержки конструктора - не изменяйте содержимое данного метода при помощи редактора кода.</summary>
        private void InitializeComponent()
        {
            this.CharacteristicLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyLabel = new System.Windows.Forms.Label();
            this.PackageLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyHeaderLabel = new System.Windows.Forms.Label();
            this.PackageHeaderLabel = new System.Windows.Forms.Label();
            this.CharacteristicHeaderLabel = new System.Windows.Forms.Label();
            this.NomenclatureNameLabel = new System.Windows.Forms.Label();
            this.QtyLabel = new System.Windows.Forms.Label();
            this.BarcodeLabel = new System.Windows.Forms.Label();
            this.QtyTextBox = new System.Windows.Forms.TextBox();
            this.BarcodeTextBox = new System.Windows.Forms.TextBox();
            this.MenuButton = new System.Windows.Forms.Button();
            this.BarcodeInfoLabel = new System.Windows.Forms.Label();
            this.BarcodeHeaderLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // HintLabel
            //
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 303);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            //
            // TitleLabel
            //
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.Size = new System.Drawing.Size(205, 17);
            this.TitleLabel.Text = "Сбор штрихкодов";
            //
            // BatteryPicture
            //
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
            //
            // UserNameLabel
            //
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            //
            // CharacteristicLabel
            //
            this.CharacteristicLabel.Location = new System.Drawing.Point(125, 185);
            this.CharacteristicLabel.Name = "CharacteristicLabel";
            this.CharacteristicLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicLabel.Text = "норм";
            //
            // FactPlanQtyLabel
            //
            this.FactPlanQtyLabel.Location = new System.Drawing.Point(125, 223);
            this.FactPlanQtyLabel.Name = "FactPlanQtyLabel";
            this.FactPlanQtyLabel.Size = new System.Drawing.Size(86, 19);
            this.FactPlanQtyLabel.Text = "0 / 2 ";
            //
            // PackageLabel
            //
            this.PackageLabel.Location = new System.Drawing.Point(125, 204);
            this.PackageLabel.Name = "PackageLabel";
            this.PackageLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageLabel.Text = "ящик";
            //
            // FactPlanQtyHeaderLabel
            //
            this.FactPlanQtyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.FactPlanQtyHeaderLabel.Location = new System.Drawing.Point(3, 223);
            this.FactPlanQtyHeaderLabel.Name = "FactPlanQtyHeaderLabel";
            this.FactPlanQtyHeaderLabel.Size = new System.Drawing.Size(102, 19);
            this.FactPlanQtyHeaderLabel.Text = "Факт / План:";
            //
            // PackageHeaderLabel
            //
            this.PackageHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.PackageHeaderLabel.Location = new System.Drawing.Point(3, 204);
            this.PackageHeaderLabel.Name = "PackageHeaderLabel";
            this.PackageHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageHeaderLabel.Text = "Упаковка:";
            //
            // CharacteristicHeaderLabel
            //
            this.CharacteristicHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CharacteristicHeaderLabel.Location = new System.Drawing.Point(3, 185);
            this.CharacteristicHeaderLabel.Name = "CharacteristicHeaderLabel";
            this.CharacteristicHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicHeaderLabel.Text = "Хар-ка:";
            //
            // NomenclatureNameLabel
            //
            this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 115);
            this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 52);
            this.NomenclatureNameLabel.Text = "Наименование";
            this.NomenclatureNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // QtyLabel
            //
            this.QtyLabel.Location = new System.Drawing.Point(3, 89);
            this.QtyLabel.Name = "QtyLabel";
            this.QtyLabel.Size = new System.Drawing.Size(65, 15);
            this.QtyLabel.Text = "Кол-во:";
            //
            // BarcodeLabel
            //
            this.BarcodeLabel.Location = new System.Drawing.Point(3, 60);
            this.BarcodeLabel.Name = "BarcodeLabel";
            this.BarcodeLabel.Size = new System.Drawing.Size(86, 15);
            this.BarcodeLabel.Text = "Штрихкод:";
            //
            // QtyTextBox
            //
            this.QtyTextBox.Location = new System.Drawing.Point(95, 89);
            this.QtyTextBox.Name = "QtyTextBox";
            this.QtyTextBox.Size = new System.Drawing.Size(142, 23);
            this.QtyTextBox.TabIndex = 1;
            //
            // BarcodeTextBox
            //
            this.BarcodeTextBox.Location = new System.Drawing.Point(95, 60);
            this.BarcodeTextBox.Name = "BarcodeTextBox";
            this.BarcodeTextBox.Size = new System.Drawing.Size(142, 23);
            this.BarcodeTextBox.TabIndex = 0;
            //
            // MenuButton
            //
            this.MenuButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.MenuButton.Location = new System.Drawing.Point(3, 268);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new System.Drawing.Size(234, 32);
            this.MenuButton.TabIndex = 2;
            this.MenuButton.Text = "Меню (F1)";
            //
            // BarcodeInfoLabel
            //
            this.BarcodeInfoLabel.Location = new System.Drawing.Point(125, 166);
            this.BarcodeInfoLabel.Name = "BarcodeInfoLabel";
            this.BarcodeInfoLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeInfoLabel.Text = "2100012345678";
            //
            // BarcodeHeaderLabel
            //
            this.BarcodeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.BarcodeHeaderLabel.Location = new System.Drawing.Point(3, 166);
            this.BarcodeHeaderLabel.Name = "BarcodeHeaderLabel";
            this.BarcodeHeaderLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeHeaderLabel.Text = "Штрихкод:";
            //
            // BarcodeCollectionForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.BarcodeInfoLabel);
            this.Controls.Add(this.BarcodeHeaderLabel);
            this.Controls.Add(this.MenuButton);
            this.Controls.Add(this.CharacteristicLabel);
            this.Controls.Add(this.FactPlanQtyLabel);
            this.Controls.Add(this.PackageLabel);
            this.Controls.Add(this.FactPlanQtyHeaderLabel);
            this.Controls.Add(this.PackageHeaderLabel);
            this.Controls.Add(this.CharacteristicHeaderLabel);
            this.Controls.Add(this.NomenclatureNameLabel);
            this.Controls.Add(this.QtyLabel);
            this.Controls.Add(this.BarcodeLabel);
            this.Controls.Add(this.QtyTextBox);
            this.Controls.Add(this.BarcodeTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BarcodeCollectionForm";
            this.Text = "Сбор штрихкодов";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.TryClose += new System.ComponentModel.CancelEventHandler(this.OnFormTryClose);
            this.Loading += new System.EventHandler(this.OnFormLoading);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeTextBox, 0);
            this.Controls.SetChildIndex(this.QtyTextBox, 0);
            this.Controls.SetChildIndex(this.BarcodeLabel, 0);
            this.Controls.SetChildIndex(this.QtyLabel, 0);
            this.Controls.SetChildIndex(this.NomenclatureNameLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageHeaderLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicLabel, 0);
            this.Controls.SetChildIndex(this.MenuButton, 0);
            this.Controls.SetChildIndex(this.BarcodeHeaderLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeInfoLabel, 0);
            this.ResumeLayout(false);
        }

        #endregion

        #region Формирование и отображение компоновки

        /// <summary>
        ///     Сгенерировать размещение контролов на форме.
        /// </summary>
        private void AllocateControls()
        {
            // Строки
            _barcodeRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            // Row indexes used below: 0 barcode input, 1 quantity input, 2 nomenclature name, 3 to
            // 6 header and value pairs, 7 spacer, 8 menu button.
            _qtyRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            // Row 2 is three label heights plus 3 pixels so the centred nomenclature name can wrap
            // over several lines.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 3 + 1 * 3);
            // Row 3 holds the scanned barcode pair; Render shows it only in single-piece mode.
            _barcodeInfoRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            // Row 4, the characteristic pair, is twice the label height less 3 pixels.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 2 - 3);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            // The stretch row takes whatever height is left, which pushes the menu button in row 8
            // to the bottom of the screen.
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);
            // Колонки
            ContentLayout.Cols.Add(SizeMode.Exact, 100);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // Штрихкод
            ContentLayout.Content.Add(new ControlWrapper(BarcodeLabel, 0, 0) {WidthMode = SizeMode.Stretch, HeightMode = SizeMode.Auto, HorizontalAlignment = HorizontalAlignment.Left});
            ContentLayout.Content.Add(new ControlWrapper(BarcodeTextBox, 0, 1));

            // Кол-во
            ContentLayout.Content.Add(new ControlWrapper(QtyLabel, 1, 0) {WidthMode = SizeMode.Auto, HeightMode = SizeMode.Auto, HorizontalAlignment = HorizontalAlignment.Left});
            ContentLayout.Content.Add(new ControlWrapper(QtyTextBox, 1, 1));

            // Spans every column (Cols.Count, here 2) so the name uses the full width.
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 2, 0, 1, ContentLayout.Cols.Count));

            // Headers sit in column 0 of rows 3 to 6 and their values in column 1 of the same
            // rows.
            ContentLayout.Content.Add(new ControlWrapper(BarcodeHeaderLabel, 3, 0));
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicHeaderLabel, 4, 0));
            ContentLayout.Content.Add(new ControlWrapper(PackageHeaderLabel, 5, 0));
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyHeaderLabel, 6, 0));

            ContentLayout.Content.Add(new ControlWrapper(BarcodeInfoLabel, 3, 1));
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicLabel, 4, 1));
            ContentLayout.Content.Add(new ControlWrapper(PackageLabel, 5, 1));
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyLabel, 6, 1));

            // The menu button also spans all columns, in the last row after the spacer.
            ContentLayout.Content.Add(new ControlWrapper(MenuButton, 8, 0, 1, ContentLayout.Cols.Count));

            // Генерация компоновки
            MainLayout.AllocateContent();
        }

        /// <summary>
        ///     Инициализация бизнес-контролов.
        /// </summary>
        private void InitializeBusinessControls()
        {
            // ШК
            _barcodeField = new InputField("BarcodeField")
            {
                TextBox = BarcodeTextBox,
                Label = BarcodeLabel,
                InputSource = InputSources.Keyboard | InputSources.BarcodeScanner
            };
            // The barcode field accepts keyboard and scanner input and is the input sink of the
            // barcode phase, so scans arriving in that phase land here and reach
            // OnBarcodeInputted.
            _barcodeField.Inputted += BusinessControlLogger.WrapInputted(OnBarcodeInputted);
            _barcodeField.AvailablePhases.Add(_barcodePhase);
            _barcodeField.ResetPhases.Add(_barcodePhase);
            _barcodeField.InputSinkPhases.Add(_barcodePhase);
            BusinessControls.Add(_barcodeField);

            // Кол-во
            _qtyField = new InputField("QtyField")
            {
                TextBox = QtyTextBox,
                Label = QtyLabel,
                ValidSymbols = SymbolCategory.FloatNumbers,
                InputSource = InputSources.Keyboard,
                SelectAll = true
            };
            _qtyField.Inputted += BusinessControlLogger.WrapInputted(OnQtyInputted);
            // The quantity field is offered in the quantity phase only while a line is selected,
            // which keeps ProcessQty from running without _line.
            _qtyField.AvailablePhases.Add(_qtyPhase, () => _line != null);
            // Both input fields list the barcode phase as their reset phase.
            _qtyField.ResetPhases.Add(_barcodePhase);
            _qtyField.InputSinkPhases.Add(_qtyPhase);
            BusinessControls.Add(_qtyField);

            // Кнопки
            _menuButton = new PushingButton("MenuButton") {Button = MenuButton, HotKey = Keys.F1};
            // F1 opens the menu from any phase; Escape is bound to the same menu below.
            _menuButton.AvailablePhases.Add(Phase.AnyPhase);
            _menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
            BusinessControls.Add(_menuButton);

            _menuHotKey = new HotKey("MenuHotKey") {Combination = Keys.Escape};
            _menuHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _menuHotKey.Pressed += OnMenuHotKeyPressed;
            BusinessControls.Add(_menuHotKey);

            // F2, F3 and F4 run discrepancies, search and finish from any phase; the menu reuses
            // these hotkeys both for its enabled state and for its key hints.
            _processDiscrepanciesHotKey = new HotKey("ProcessDiscrepanciesHotKey") {Combination = Keys.F2};
            _processDiscrepanciesHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _processDiscrepanciesHotKey.Pressed += OnProcessDiscrepanciesHotKeyPressed;
            BusinessControls.Add(_processDiscrepanciesHotKey);

            _findNomenclatureHotKey = new HotKey("FindNomenclatureHotKey") {Combination = Keys.F3};
            _findNomenclatureHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _findNomenclatureHotKey.Pressed += OnFindNomenclatureHotKeyPressed;
            BusinessControls.Add(_findNomenclatureHotKey);

            _finishDocumentHotKey = new HotKey("FinishDocumentHotKey") {Combination = Keys.F4};
            _finishDocumentHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _finishDocumentHotKey.Pressed += OnFinishDocumentHotKeyPressed;
            BusinessControls.Add(_finishDocumentHotKey);

            _switchEntryTypeHotKey = new HotKey("SwitchEntryTypeHotKey") {Combination = Keys.F5};
            // F5 is limited to the barcode phase, so the entry mode cannot be switched while a
            // typed quantity is pending; ShowMenu disables its menu entry in the same phases.
            _switchEntryTypeHotKey.AvailablePhases.Add(_barcodePhase);
            _switchEntryTypeHotKey.Pressed += OnSwitchEntryTypeHotKeyPressed;
            BusinessControls.Add(_switchEntryTypeHotKey);
        }

        /// <summary>
        ///     Отрисовка формы.
        /// </summary>
        public override void Render()
        {
            // The base render runs first and the title is overridden afterwards; fill modes other
            // than the two handled keep whatever the base set.
            base.Render();

            // Fill-in and correction sessions differ only in title wording and title colour, with
            // the document number appended.
            switch (_document.FillMode)
            {
                case DocumentFillMode.FillIn:
                    TitleControl.Text = string.Format("Сбор штрихкодов {0}", _document.Number);
                    TitleControl.BackColor = SystemColors.ActiveCaption;
                    break;

                case DocumentFillMode.Correction:
                    TitleControl.Text = string.Format("Коррекция {0}", _document.Number);
                    TitleControl.BackColor = Color.Chocolate;
                    break;
            }

            UserNameLabel.Text = Program.Session.User.FullName;

            // Single-piece mode marks the caption with "+1", hides the quantity row and shows the
            // row with the scanned barcode instead.
            BarcodeLabel.Text = _isSinglePieceEntry ? "Штрихкод (+1):" : "Штрихкод:";
            _qtyRow.Visibility = _isSinglePieceEntry ? Visibility.Collapsed : Visibility.Visible;
            _barcodeInfoRow.Visibility = _isSinglePieceEntry ? Visibility.Visible : Visibility.Collapsed;

            // Cleared before the early return so the screen shows no stale name when no line is
            // selected.
            NomenclatureNameLabel.Text = string.Empty;

            // With no line, all header and value labels are hidden; they are filled only below
            // this check.
            var isLine = _line != null;
            BarcodeHeaderLabel.Visible = isLine;
            CharacteristicHeaderLabel.Visible = isLine;
            PackageHeaderLabel.Visible = isLine;
            FactPlanQtyHeaderLabel.Visible = isLine;

            BarcodeInfoLabel.Visible = isLine;
            CharacteristicLabel.Visible = isLine;
            PackageLabel.Visible = isLine;
            FactPlanQtyLabel.Visible = isLine;

            if (!isLine)
                return;

            NomenclatureNameLabel.Text = _line.Object.Nomenclature.Name;
            BarcodeInfoLabel.Text = _barcode;
            CharacteristicLabel.Text = _line.Object.Characteristic != null ? _line.Object.Characteristic.Name : string.Empty;
            // Shows the package that was scanned or chosen, not the line's own package, which
            // appears after the fact/plan numbers.
            PackageLabel.Text = _inputtedPackage != null ? _inputtedPackage.Name : string.Empty;
            // Formatted with the invariant culture; for example fact 3, plan 10 and line package
            // "ящик" give "3 / 10 ящик".
            FactPlanQtyLabel.Text = string.Format("{0} / {1} {2}", _line.Object.FactQty.ToString(CultureInfo.InvariantCulture),
                _line.Object.GivenQty.ToString(CultureInfo.InvariantCulture), _line.Object.Package != null ? _line.Object.Package.Name : string.Empty);
        }

        #endregion

        #region Обработка переходов

        /// <summary>
        ///     Обработчик первого отображения формы.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnFormLoading(object sender, EventArgs e)
        {
            // Only logs the first display; the layout and controls are already prepared by the
            // constructor.
            Program.Log.InfoFormat("Загружается форма сбора штрихкодов");
        }

        /// <summary>
        /// Used by nomenclature search, which has no barcode quantity; the null makes single-piece
        /// mode add 1 and leaves the quantity box untouched in regular mode.
        /// </summary>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage)
        {
            AfterLineSelection(line, inputtedPackage, null);
        }

        /// <summary>
        /// Replaces the current selection with the given line and credits it or waits for a
        /// quantity, depending on the entry mode.
        /// </summary>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage, decimal? qty)
        {
            // The old wrapper is disposed before a new one is made, so at most one line is watched
            // at a time.
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }

            // A null line leaves the form with no selection and the current phase unchanged.
            if (line == null)
                return;

            // The wrapper links this line to OnLineChanged, so server-side changes to it redraw
            // the form.
            _line = new ClientWatchableObject<DocumentLineDto>(line, OnLineChanged);
            _inputtedPackage = inputtedPackage;
            // A fresh id for every selection; see _operationId.
            _operationId = Guid.NewGuid().ToString();

            if (_isSinglePieceEntry)
            {
                // The barcode's own quantity wins over 1; for example a barcode carrying 6 adds 6
                // to the line in one scan.
                decimal productionQty = qty ?? 1;

                // ProcessQty restarts watching afterwards and keeps the line on screen in this
                // mode.
                ProcessQty(productionQty);
                CurrentPhase = _barcodePhase;
            }
            else
            {
                // In regular mode the line is watched while the user types, so its fact/plan
                // values stay current before the quantity is sent.
                _line.StartWatch();
                CurrentPhase = _qtyPhase;

                if (qty != null)
                {
                    // Prefills the barcode's quantity so the user can confirm it or type another
                    // value.
                    QtyTextBox.Text = qty.Value.ToString();
                }
            }
        }

        /// <summary>
        ///     Обработчик изменения наблюдаемого объекта строки.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="eventArgs">Параметры события.</param>
        private void OnLineChanged(object sender, EventArgs eventArgs)
        {
            // Change notifications may come from another thread; BeginInvoke queues the same
            // handler on the UI thread and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnLineChanged), new[] {sender, eventArgs});
                return;
            }

            Program.Log.Info("Получено изменение строки на форме сбора ШК");
            Render();
        }

        /// <summary>
        ///     Обработчик ввода ШК.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnBarcodeInputted(object sender, InputtedEventArgs e)
        {
            // Empty input is ignored and leaves _barcode and the selection as they were.
            string barcode = e.Text;
            if (string.IsNullOrEmpty(barcode))
                return;

            // Stored before processing because the "not found" messages and a barcode binding read
            // it from the field.
            _barcode = e.Text;

            // ProcessBarcode returns true when it selected a line, or when the binding path
            // through FindNomenclature returned true; cancellations, unknown barcodes and errors
            // return false.
            if (!ProcessBarcode(barcode))
            {
                // На случае, если во время обработки штрихкода строка была удалена и не добавлен новый штрихкод
                if (_isSinglePieceEntry && _line != null)
                {
                    // Dropping the line hides the previous item's details on the next render
                    // instead of leaving them next to a barcode that was not credited.
                    _line.Dispose();
                    _line = null;
                }
            }
        }

        /// <summary>
        ///     Обработчик ввода кол-ва.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnQtyInputted(object sender, InputtedEventArgs e)
        {
            // SafeParseDecimal yields null for text that is not a number, which is reported
            // without leaving the quantity phase.
            decimal? inputedQty = e.Text.SafeParseDecimal();
            if (inputedQty == null)
            {
                Utils.ShowErrorMessage("Некорректное число!");
                return;
            }
            // A value of 0 is accepted; ProcessQty then skips the server but still returns to the
            // barcode phase.
            ProcessQty(inputedQty.Value);
        }

        /// <summary>
        /// Builds the action menu; each entry is enabled exactly when its hotkey is available in
        /// the current phase and shows that hotkey as its shortcut.
        /// </summary>
        private void ShowMenu()
        {
            // The switch entry names the change it will make: switching off when single-piece
            // entry is on, switching on otherwise.
            string onOffText = _isSinglePieceEntry ? Consts.SwitchOffText : Consts.SwitchOnText;
            string buttonText = string.Format("{0} поштучный ввод", onOffText);

            using (var actionForm = new SelectActionForm(
                SelectActionForm.ActionButton.GetBackButton(),
                new SelectActionForm.ActionButton(
                    "Расхождения",
                    CustomAction.Discrepancies)
                {
                    Enabled = IsControlEnabled(_processDiscrepanciesHotKey, CurrentPhase),
                    HotKey = _processDiscrepanciesHotKey.Combination
                },
                new SelectActionForm.ActionButton(
                    "Поиск номенклатуры",
                    CustomAction.Search)
                {
                    Enabled = IsControlEnabled(_findNomenclatureHotKey, CurrentPhase),
                    HotKey = _findNomenclatureHotKey.Combination
                },
                new SelectActionForm.ActionButton(
                    "Завершить",
                    CustomAction.Finish)
                {
                    Enabled = IsControlEnabled(_finishDocumentHotKey, CurrentPhase),
                    HotKey = _finishDocumentHotKey.Combination
                },
                new SelectActionForm.ActionButton(
                    buttonText,
                    CustomAction.SwitchEntryType)
                {
                    Enabled = IsControlEnabled(_switchEntryTypeHotKey, CurrentPhase),
                    HotKey = _switchEntryTypeHotKey.Combination
                }))
            {
                // Closing the dialog or choosing Back does nothing.
                if (actionForm.ShowDialog() != DialogResult.OK || 
                    actionForm.SelectionResult == SelectActionForm.BackAction)
                    return;
                // Each menu entry runs the same method as its hotkey handler.
                switch ((CustomAction)actionForm.SelectionResult)
                {
                    case CustomAction.Discrepancies:
                        ProcessDiscrepancies();
                        break;

                    case CustomAction.Search:
                        FindNomenclature();
                        break;

                    case CustomAction.Finish:
                        FinishDocument();
                        break;

                    case CustomAction.SwitchEntryType:
                        SwitchEntryType();
                        break;
                }
            }
        }

        #region Обработка нажатий на горячие клавиши

        /// <summary>
        ///     Обработчик нажатия на горячую клавишу просмотра расхождений по документу.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnProcessDiscrepanciesHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Same action as the Discrepancies menu entry.
            ProcessDiscrepancies();
        }

        #endregion

        /// <summary>
        /// Resolves a barcode to a document line, asking the user to choose when the barcode is
        /// ambiguous or has no characteristic, and offering to bind an unknown barcode when the
        /// user is allowed to.
        /// </summary>
        private bool ProcessBarcode(string barcode)
        {
            try
            {
                using (var service = new ServerAccess("запроса строки по документу"))
                {
                    // The server answers with either a ready line plus its quantity, or the
                    // barcode details matching the text.
                    var barcodesOrLine = service.Service.GetBarcodesOrLine(Program.Session.SessionId, barcode);

                    if (barcodesOrLine.Line != null)
                    {
                        // For a direct hit, the package comes from the first barcode detail and
                        // the quantity from the server answer.
                        AfterLineSelection(barcodesOrLine.Line, barcodesOrLine.BarcodeDetails.First().Barcode.Package, barcodesOrLine.Qty);
                        return true;
                    }

                    // Both stay null when no barcode detail matches; the branches below choose the
                    // message for that case.
                    BarcodeDto barcodeDto = null;
                    decimal? qty = null;

                    // Если кол-во строк по ШК больше 1 
                    // - выводим на экран перечень строк для выбора пользователем
                    if (barcodesOrLine.BarcodeDetails != null && barcodesOrLine.BarcodeDetails.Count() > 1)
                    {
                        // Wrappers expose the column values (names, package, quantity) that the
                        // selection grid binds to.
                        var barcodeWrappers = barcodesOrLine.BarcodeDetails.Select(b=>new BarcodeWrapper(b)).ToList();
                        // Each column is shown only when its values differ between entries; for
                        // example two entries with the same barcode and product but different
                        // packages show only the package column.
                        bool diffBarcodeTexts = barcodeWrappers.Select(x => x.Barcode.BarcodeText).Distinct().Count() > 1;
                        bool diffNomenclatures = barcodeWrappers.Select(x => x.Barcode.Nomenclature.Id).Distinct().Count() > 1;
                        // A missing characteristic is compared as null, so an entry without one
                        // differs from any entry with one.
                        bool diffCharacteristics = barcodeWrappers
                            .Select(x => x.Barcode.Characteristic == null ? null : x.Barcode.Characteristic.Id)
                            .Distinct().Count() > 1;
                        bool diffPackages = barcodeWrappers.Select(x => x.Barcode.Package.Id).Distinct().Count() > 1;
                        bool diffQtys = barcodeWrappers.Select(x => x.Qty).Distinct().Count() > 1;

                        _log.Debug("Пользователю показывается список для выбора товара");
                        // Entries are listed sorted by nomenclature name.
                        using (var nomenclatureNameSelectionForm = new ListForm(
                            "Товар", "Выберите товар", barcodeWrappers.OrderBy(x=>x.NomenclatureName).ToList<object>(),
                            new DataSourceSetting() {HideColumnsWoSettings = true, NullText = String.Empty},
                            new ColumnSetting("BarcodeText") 
                            { 
                                ColumnHeader = "Штрихкод", AutoWidthToFit = true, IsHidden = !diffBarcodeTexts
                            },
                            new ColumnSetting("NomenclatureName") 
                            { 
                                ColumnHeader = "Наименование", AutoWidthToFit = true, IsHidden = !diffNomenclatures
                            },
                            new ColumnSetting("CharacteristicName")
                            { 
                                ColumnHeader = "Хар-ка", AutoWidthOnHeaderText = true, IsHidden = !diffCharacteristics
                            },
                            new ColumnSetting("PackageName")
                            { 
                                ColumnHeader = "Упаковка", AutoWidthOnHeaderText = true, IsHidden = !diffPackages
                            },
                            new ColumnSetting("Qty")
                            { 
                                ColumnHeader = "Кол-во", AutoWidthOnHeaderText = true, IsHidden = !diffQtys
                            }))
                        {
                            // Cancelling the choice ends processing without a message.
                            if (nomenclatureNameSelectionForm.ShowDialog() != DialogResult.OK)
                                return false;

                            barcodeDto = ((BarcodeWrapper)nomenclatureNameSelectionForm.SelectedItem).Barcode;
                            qty = ((BarcodeWrapper) nomenclatureNameSelectionForm.SelectedItem).Qty;
                        }
                    }
                    else
                    {
                        // Если кол-во строк по ШК равно 1 - переназначаем barcodeDto
                        if (barcodesOrLine.BarcodeDetails != null && barcodesOrLine.BarcodeDetails.Count() == 1)
                        {
                            // A single match needs no dialog and is taken as it is.
                            var barcodeWrapper = new BarcodeWrapper(barcodesOrLine.BarcodeDetails.Single());
                            barcodeDto = barcodeWrapper.Barcode;
                            qty = barcodeWrapper.Qty;
                        }
                    }

                    // A product that uses characteristics but was found by a barcode without one
                    // needs a characteristic before a line can be looked up.
                    if (barcodeDto != null && barcodeDto.Nomenclature.UseCharacteristics && barcodeDto.Characteristic == null)
                    {
                        NomenclatureOptions nomenclatureOptions = service.Service.GetNomenclatureOptions(Program.Session.SessionId, barcodeDto.Nomenclature);

                        // && binds tighter than ||, so the choice is offered when there are
                        // characteristics or when "no characteristic" is allowed.
                        if (nomenclatureOptions.Characteristics != null && nomenclatureOptions.Characteristics.Any()
                            || nomenclatureOptions.AllowNoCharacteristic)
                        {
                            // The null wrapper stands for the "no characteristic" option and is
                            // inserted at the top; for example A and B with none allowed give
                            // [none, A, B].
                            List<CharacteristicWrapper> characteristicList = new List<CharacteristicWrapper>();
                            if (nomenclatureOptions.Characteristics != null)
                                characteristicList = nomenclatureOptions.Characteristics.Select(ch => new CharacteristicWrapper(ch)).OrderBy(cw => cw.Name).ToList();
                            if (nomenclatureOptions.AllowNoCharacteristic)
                                characteristicList.Insert(0, new CharacteristicWrapper(null));
                            _log.Debug("Пользователю показывается список для выбора характеристики");
                            using (var characteristicSelectionForm = new ListForm(
                                "Характеристика", "Выберите характеристику", characteristicList.ToList<object>(), 
                                new DataSourceSetting() { HideColumnsWoSettings = true, NullText = String.Empty }, 
                                new ColumnSetting("Name") { ColumnHeader = "Наименование" }))
                            {
                                if (characteristicSelectionForm.ShowDialog() != DialogResult.OK)
                                    return false;

                                // The choice is written into barcodeDto, so the line lookup below
                                // uses it.
                                barcodeDto.Characteristic = ((CharacteristicWrapper)characteristicSelectionForm.SelectedItem).Characteristic;
                            }
                        }
                        else
                        {
                            // With nothing to choose from, the product is reported as not found.
                            _log.Warn(string.Format("Для номенклатуры {0} отсутствуют характеристики", barcodeDto.Nomenclature.Name));
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                            return false;
                        }
                    }

                    // An unknown barcode leads to the binding offer only for users allowed to
                    // append barcodes. Answering Yes returns the search result, answering No
                    // returns false silently, and other users get the warning in the last branch.
                    if (barcodeDto == null && Program.Session.User.CanAppendBarcode)
                    {
                        var selectionResult = Utils.ShowQuestionMessage(string.Format("Товар по штрихкоду {0} не найден! Привязать штрихкод к номенклатуре?", _barcode));
                        if (selectionResult == DialogResult.Yes)
                            return FindNomenclature(true);
                    }
                    else if (barcodeDto != null)
                    {
                        // A line is looked up by product, characteristic and package; the
                        // barcode's quantity goes with it.
                        var lineInfo = service.Service.GetLine(Program.Session.SessionId, barcodeDto.Nomenclature, barcodeDto.Characteristic, barcodeDto.Package);
                        if (lineInfo != null && lineInfo.Line != null)
                        {
                            AfterLineSelection(lineInfo.Line, barcodeDto.Package, qty);
                            return true;
                        }
                        // A known barcode whose combination has no line in the document is logged
                        // with its parameters and reported to the user as not found.
                        _log.Warn(string.Format("Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}", barcodeDto.Nomenclature.Name, barcodeDto.Characteristic != null ? barcodeDto.Characteristic.Name : string.Empty, barcodeDto.Package.Name));
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                    }
                    else
                    {
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                    }
                    return false;
                }
            }
            catch (Exception exception)
            {
                // A session error shows its description and sets DialogResult to Abort so the
                // caller learns the session ended; other errors get the general message.
                Program.Log.Error("Ошибка при обработке ШК", exception);
                if (FaultCodes.IsInvalidSession(exception))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(exception);
                }
                return false;
            }
        }

        /// <summary>
        /// Sends a quantity for the selected line and then restores the watch and phase; it expects
        /// _line to be set. It returns true on success, including for zero.
        /// </summary>
        private bool ProcessQty(decimal qty)
        {
            bool showUnhandledException = false;
            try
            {
                // Watching is paused during the server update; the finally block restarts or
                // cancels it.
                _line.PauseWatch();
                // Zero sends nothing but still takes the success path below.
                if (qty != 0)
                {
                    using (var service = new ServerAccess("изменения количества по строке"))
                    {
                        // The line, the scanned package and the selection's operation id go to the
                        // server together.
                        service.Service.AddQtyToLine(
                            Program.Session.SessionId, _line.Object, qty, true, _inputtedPackage, _operationId);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Program.Log.Error("Ошибка при обработке кол-ва", exception);
                if (FaultCodes.IsInvalidSession(exception))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    showUnhandledException = true;
                    Utils.ShowUnhandledExceptionMessage(exception);
                }
                // Errors return false after the message; the finally block still runs.
                return false;
            }
            finally
            {
                // On success or an expired session, single-piece mode keeps watching the same line
                // while regular mode cancels and drops it, and both go back to the barcode phase.
                // On other errors watching resumes and the phase stays, so a typed quantity can be
                // retried.
                if (!showUnhandledException)
                {
                    if (_isSinglePieceEntry)
                    {
                        _line.StartWatch();
                    }
                    else
                    {
                        _line.CancelWatch();
                        _line.Dispose();
                        _line = null;
                    }
                    CurrentPhase = _barcodePhase;
                }
                else
                {
                    _line.StartWatch();
                }
            }
        }

        #region Обработка нажатий на горячие клавиши

        /// <summary>
        ///     Обработчик нажатия на горячую клавишу поиска по прикладной таблице.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnFindNomenclatureHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Same action as the Search menu entry; the result is ignored here.
            FindNomenclature();
        }

        /// <summary>
        ///     Обработчик нажатия на горячую клавишу завершения работы с текущим документом.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnFinishDocumentHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Same action as the Finish menu entry.
            FinishDocument();
        }

        #endregion

        /// <summary>
        ///     Обработчик нажатия на горячую клавишу ввода ШК.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnInputBarcodeHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Passes the hotkey on to the phase toggle.
            ProcessInputBarcode();
        }

        /// <summary>
        /// Switches to the quantity phase from the barcode phase and back from any other phase.
        /// </summary>
        private void ProcessInputBarcode()
        {
            if (CurrentPhase == _barcodePhase)
            {
                CurrentPhase = _qtyPhase;
            }
            else
            {
                CurrentPhase = _barcodePhase;
            }
        }

        /// <summary>
        /// Искать номенклатуру.
        /// </summary>
        /// <returns>True - номенклатура с характеристикой и упаковкой выбрана, иначе - False.</returns>
        private bool FindNomenclature()
        {
            // Plain search with no barcode binding.
            return FindNomenclature(false);
        }

        /// <summary>
        /// Lets the user pick a product, characteristic and package and selects the matching line.
        /// With newBarcodeAdd set, it first binds _barcode to that choice after a confirmation.
        /// </summary>
        private bool FindNomenclature(bool newBarcodeAdd)
        {
            try
            {
                NomenclatureDto nomenclatureDto;
                CharacteristicDto characteristicDto;
                PackageDto packageDto;
                using (var nomenclatureForm = new SelectNomenclatureForm())
                {
                    // An Abort from the search form means the session ended, so this form is set
                    // to close the same way before returning false below.
                    var result = nomenclatureForm.ShowDialog();
                    if (result == DialogResult.Abort)
                    {
                        // Если форма SelectNomenclatureForm закрылась по причине истечения сессии
                        // - закрываем текущую форму с таким же указанием
                        DialogResult = DialogResult.Abort;
                    }

                    // Any result other than OK, including Abort, ends the search with false.
                    if (result != DialogResult.OK)
                    {
                        return false;
                    }
                    nomenclatureDto = nomenclatureForm.Nomenclature;
                    characteristicDto = nomenclatureForm.Characteristic;
                    packageDto = nomenclatureForm.Package;
                    if (nomenclatureDto == null)
                        return false;

                    // The confirmation lists the product, the characteristic line only when one
                    // was chosen, the package and the barcode being bound.
                    if (newBarcodeAdd)
                    {
                        string characteristicText = characteristicDto == null ? String.Empty : $"Характеристика: {characteristicDto.Name}\r\n";
                        string question = $"{nomenclatureDto.Name}\r\n{characteristicText}Упаковка: {packageDto.Name}\r\nШтрихкод: {_barcode}";
                        Program.Log.InfoFormat("Показ окна подтверждения привязки штрихкода: \"{0}\"", question);
                        using (var question11 = new SelectActionForm(
                            "Привязка штрихкода",
                            question,
                            96,
                            new SelectActionForm.ActionButton(
                                "Привязать",
                                true),
                            new SelectActionForm.ActionButton(
                                "Отменить",
                                false)))
                        {
                            // Binding goes ahead only when the dialog returns OK and the chosen
                            // result is the "Привязать" button's true; Back, Cancel or closing it
                            // returns false.
                            if (question11.ShowDialog() != DialogResult.OK ||
                                question11.SelectionResult == SelectActionForm.BackAction ||
                                !((bool) question11.SelectionResult))
                            {
                                Program.Log.InfoFormat("Привязка ШК отменена, выход из окна выбора номенклатуры");
                                return false;
                            }
                            else
                            {
                                Program.Log.InfoFormat("Привязка ШК произведена, продолжение работы с номенклатурой");
                            }
                        }
                    }
                }

                using (var service = new ServerAccess("добавления строки по номенклатуре"))
                {
                    string useBarcode = string.Empty;
                    if (newBarcodeAdd)
                    {
                        // The barcode is bound on the server before the line lookup, and the
                        // returned text is shown in the barcode box.
                        BarcodeDto barcode1 = service.Service.AddBarcode(Program.Session.SessionId, _barcode, nomenclatureDto, characteristicDto, packageDto);
                        useBarcode = barcode1.BarcodeText;
                    }

                    // When the server returns no line, nothing is selected but the method still
                    // returns true.
                    LineInformation line = service.Service.GetLine(Program.Session.SessionId, 
                        nomenclatureDto, characteristicDto, packageDto);
                    if (line != null)
                    {
                        // The barcode box shows the newly bound barcode first, otherwise the
                        // line's barcode, otherwise nothing.
                        if (!string.IsNullOrEmpty(useBarcode))
                            BarcodeTextBox.Text = useBarcode;
                        else if (line.Barcode != null)
                            BarcodeTextBox.Text = line.Barcode.BarcodeText;
                        else
                            BarcodeTextBox.Text = string.Empty;

                        // The overload without a quantity means single-piece mode adds 1 for this
                        // selection.
                        AfterLineSelection(line.Line, packageDto);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                // Every failure here is shown with the general message and reported as false,
                // without the session-specific handling used elsewhere.
                Utils.ShowUnhandledExceptionMessage(exception);
                return false;
            }
        }

        /// <summary>
        ///     Просмотр расхождений по документу.
        /// </summary>
        private void ProcessDiscrepancies()
        {
            // Shows the document's discrepancy list modally; only its Abort result affects this
            // form.
            using (var discrepanciesForm = new DiffLinesForm(_document))
            {
                var result = discrepanciesForm.ShowDialog();
                // Passes an expired session on by closing this form with Abort too.
                if (result == DialogResult.Abort)
                {
                    // Если форма DiffLinesForm закрылась по причине истечения сессии
                    // - закрываем текущую форму с таким же указанием
                    DialogResult = DialogResult.Abort;
                }
            }
        }

        /// <summary>
        ///     Завершить работу с документом.
        /// </summary>
        private void FinishDocument()
        {
            // Asks how to finish, confirms with the user and sends the choice to the server; the
            // form closes only after the server call returns.
            FinishType finishType;
            // The labels serve both as button captions and as the verb at the start of the
            // confirmation question.
            var finishTypes = new Dictionary<FinishType, string>();
            finishTypes[FinishType.Write] = "Завершить";
            finishTypes[FinishType.Hold] = "Отложить";
            finishTypes[FinishType.Cancel] = "Отменить";

            using (var actionForm = new SelectActionForm(
                SelectActionForm.ActionButton.GetBackButton(),
                new SelectActionForm.ActionButton(
                    finishTypes[FinishType.Write], FinishType.Write),
                new SelectActionForm.ActionButton(
                    finishTypes[FinishType.Hold], FinishType.Hold),
                new SelectActionForm.ActionButton(
                    finishTypes[FinishType.Cancel], FinishType.Cancel)))
            {
                // Back or closing the dialog leaves the document open.
                if (actionForm.ShowDialog() != DialogResult.OK ||
                    actionForm.SelectionResult == SelectActionForm.BackAction)
                    return;
                finishType = (FinishType) actionForm.SelectionResult;
            }

            try
            {
                using (var service = new ServerAccess("завершения работы с документом"))
                {
                    // The question names the session's current document by number and short date,
                    // starting with the chosen verb.
                    string question = string.Format("{0} документ {1} от {2}?", finishTypes[finishType], Program.Session.CurrentDocument.Number, Program.Session.CurrentDocument.Date.ToString(Consts.DateShortTimeFormat));
                    // The document state is checked only for writing; holding and cancelling skip
                    // straight to the confirmation.
                    if (finishType == FinishType.Write)
                    {
                        bool needSessionQty;
                        DocumentState documentState;
                        // needSessionQty false is treated as a server error and stops without
                        // asking or finishing.
                        service.Service.GetDocumentState(Program.Session.SessionId, out documentState, out needSessionQty);
                        if (!needSessionQty)
                        {
                            Utils.ShowErrorMessage("Серверная ошибка!");
                            return;
                        }

                        // Incomplete lines or an overdelivery add a warning in front of the
                        // question; other states leave it as built.
                        switch (documentState)
                        {
                            case DocumentState.IncompleteLines:
                                question = "Документ обработан не полностью! " + question;
                                break;

                            case DocumentState.OverdeliveryLines:
                                question = "В документе есть превышение! " + question;
                                break;
                        }
                    }

                    // Anything but Yes leaves the document open and the form on screen.
                    var result = Utils.ShowQuestionMessage(question);
                    if (result != DialogResult.Yes)
                        return;

                    service.Service.FinishDocument(Program.Session.SessionId,
                        _document,
                        finishType,
                        true);

                }
                // Reached only after FinishDocument returned; an exception skips it, so the form
                // stays unless the session error set Abort.
                Close();
            }
            catch (Exception exception)
            {
                // Session errors close the form with Abort; other errors only show the general
                // message.
                Program.Log.Error("Ошибка при обработке нажатия на кнопку завершения", exception);
                if (FaultCodes.IsInvalidSession(exception))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(exception);
                }
            }
        }

        /// <summary>
        ///     Проверить возможность закрытия формы.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnFormTryClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops watching the selected line when the form tries to close; closing itself is
            // never cancelled here.
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        /// <summary>
        ///     Обработчик нажатия на кнопку меню.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnMenuButtonPressed(object sender, EventArgs e)
        {
            // The on-screen button, F1 and Escape all open the same menu.
            ShowMenu();
        }

        private void OnMenuHotKeyPressed(object sender, KeyEventArgs e)
        {
            ShowMenu();
        }

        private void SwitchEntryType()
        {
            // The new mode is saved at once, so it also becomes the starting mode of later
            // collection forms.
            _isSinglePieceEntry = !_isSinglePieceEntry;

            Settings.IsSinglePieceEntry = _isSinglePieceEntry;
            Settings.Save();
            // Leaving single-piece mode drops the kept line, since regular mode expects no
            // selection while waiting for a barcode.
            if (!_isSinglePieceEntry && _line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        private void OnSwitchEntryTypeHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Same action as the switch entry in the menu; the hotkey works only in the barcode
            // phase.
            SwitchEntryType();
        }

        #endregion
    }
}
