/*
 * Runs one acceptance document on a handheld terminal: a scanned or typed barcode is resolved by
 * the server into a document line, and a quantity is then added to that line. OnBarcodeInputted
 * sends the barcode to ProcessBarcode, which can ask the user to pick a barcode variant or a
 * characteristic, or to bind an unknown barcode through FindNomenclature, and then hands the line
 * to AfterLineSelection. In single-piece mode AfterLineSelection calls ProcessQty at once;
 * otherwise it moves to the quantity phase and OnQtyInputted calls ProcessQty later. The selected
 * line is held in _line together with _inputtedPackage, _barcode and _operationId, and its change
 * callback re-renders the form. A menu on F1 or Escape and the hot keys F2 to F5 open the
 * discrepancies, nomenclature search, document finishing and mode switching.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using log4net;
using BraroLin.Common.Translation;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Acceptance
{
    /// <summary>
    /// Представляет форму обработки приемки
    /// </summary>
    public partial class AcceptanceForm : ApplicationForm
    {
        /// <summary>
        /// Действие выбранное в меню
        /// </summary>
        private enum CustomAction
        {
            /// <summary>
            /// These values are handed to the menu buttons in ShowMenu and come back as the menu's
            /// SelectionResult, which is cast to this type there.
            /// </summary>
            Discrepancies,
            Search,
            Finish,
            SwitchFilter,
            BarcodeInput,
            /// <summary>
            /// Переключение поштучного ввода
            /// </summary>
            SwitchEntryType
        }

        /// <summary>
        /// Used for the debug and warning messages in ProcessBarcode; the other messages in this
        /// form go to Program.Log.
        /// </summary>
        private static ILog _log = LogManager.GetLogger("AcceptanceForm");

        /// <summary>
        /// Обрабатываемый документ
        /// </summary>
        private DocumentDto _document;

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        private string _operationId;

        /// <summary>
        /// Принимается ли поштучно
        /// </summary>
        private bool _isSinglePieceEntry;

        /// <summary>
        /// Текущая приёмка позиции
        /// </summary>
        private ClientWatchableObject<DocumentLineDto> _line;

        /// <summary>
        /// Введенная упаковка
        /// </summary>
        private PackageDto _inputtedPackage;

        /// <summary>
        /// Строка с полем штрихкода
        /// </summary>
        private Layouts.GridRow _barcodeRow;
        /// <summary>
        /// Строка с полем количества
        /// </summary>
        private Layouts.GridRow _qtyRow;
        /// <summary>
        /// Строка с инфо по штрихкоду
        /// </summary>
        private Layouts.GridRow _barcodeInfoRow;

        /// <summary>
        /// Фаза ввода штрихкода товара
        /// </summary>
        private readonly Phase _barcodePhase;
        /// <summary>
        /// Фаза ввода кол-ва товара
        /// </summary>
        private readonly Phase _qtyPhase;

        /// <summary>
        /// Last non-empty barcode text entered. It is shown in BarcodeInfoLabel, put into the
        /// not-found messages, and sent to AddBarcode when FindNomenclature binds a new barcode.
        /// </summary>
        private string _barcode;

        /// <summary>
        /// Input wrappers around the designer text boxes; InitializeBusinessControls creates them
        /// and ties them to the phases.
        /// </summary>
        private InputField _barcodeField;
        private InputField _qtyField;
        /// <summary>
        /// Wraps MenuButton so that it also reacts to F1.
        /// </summary>
        private PushingButton _menuButton;

        /// <summary>
        /// Hot keys created in InitializeBusinessControls. ShowMenu reads their combinations and
        /// phase availability, so each menu item shows the same key and enabled state as its hot
        /// key.
        /// </summary>
        private HotKey _menuHotKey;
        private HotKey _processDiscrepanciesHotKey;
        private HotKey _findNomenclatureHotKey;
        private HotKey _finishDocumentHotKey;
        private HotKey _switchEntryTypeHotKey;

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Designer-created controls. AllocateControls places them in the content grid, and Render
        /// fills the value labels from the current line.
        /// </summary>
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
        private Label BarcodeHeaderLabel;
        private Label BarcodeInfoLabel;



        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="document">Документ</param>
        public AcceptanceForm(DocumentDto document)
        {
            // The hint is built by a lambda, so it reads _line when the hint is requested, not
            // here. With no line selected, it asks the user to finish the document.
            _barcodePhase = new Phase("BarcodePhase", () =>
                TranslationTools.Translate((_line != null ? "Считайте ШК товара" : "Завершайте документ") + " (F1 - меню)"));
            // Same rule as the barcode hint: the text depends on whether a line is selected at the
            // time it is shown.
            _qtyPhase = new Phase("QtyPhase", () =>
                TranslationTools.Translate((_line != null ? "Введите кол-во" : "Завершайте документ") + " (F1 - меню)"));

            // This object is shown in the title, passed to DiffLinesForm and sent to the server
            // when the document is finished.
            _document = document;

            // The starting entry mode comes from the stored settings; SwitchEntryType writes it
            // back.
            _isSinglePieceEntry = Settings.IsSinglePieceEntry;

            // The order matters: InitializeComponent creates the controls, AllocateControls places
            // them, and InitializeBusinessControls binds them to the phases. The first phase is
            // set only after the fields are registered in those phases.
            InitializeComponent();
            // Overrides the Normal window state that the designer code sets.
            WindowState = FormWindowState.Maximized;
            AllocateControls();
            InitializeBusinessControls();
            CurrentPhase = _barcodePhase;
        }



        /// <summary>
        /// Always true, so the shared header shows the user name, which Render fills in from the
        /// session.
        /// </summary>
        public override bool ShowUserName
        {
            get { return true; }
        }



        #region Выделение областей

        /// <summary>
        /// Выделяет места на форме для визуальных компонентов
        /// </summary>
        private void AllocateControls()
        {
            // Горизонтальное разделение
            _barcodeRow = ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.TextboxHeight);
            // The wrappers below refer to rows by index: 0 barcode, 1 quantity, 2 name, 3 barcode
            // info, 4 characteristic, 5 package, 6 fact/plan, 7 filler, 8 menu button. Inserting a
            // row here shifts every index after it.
            _qtyRow = ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.TextboxHeight);

            // The name row is three label heights plus 3 pixels high, so a long nomenclature name
            // can wrap onto three lines.
            ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight * 3 + 3);
            // Kept in a field so Render can collapse it when single-piece mode is off; _qtyRow is
            // kept the same way.
            _barcodeInfoRow = ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight);
            // The characteristic row is two label heights minus 3 pixels, which gives back the 3
            // pixels added to the name row.
            ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight * 2 - 3);
            ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight);

            // The stretching row takes the remaining height, which pushes the menu button into the
            // bottom row.
            ContentLayout.Rows.Add(SizeMode.Stretch);

            ContentLayout.Rows.Add(SizeMode.Exact, Layouts.GridLayout.Sizes.ButtonHeight);

            // Вертикальное разделение
            ContentLayout.Cols.Add(SizeMode.Exact, 100);
            // Column 0 is a fixed 100 pixels for captions; column 1 takes the rest for text boxes
            // and values.
            ContentLayout.Cols.Add(SizeMode.Stretch);

            // Размещение контролов
            ContentLayout.Content.Add(
                new Layouts.ControlWrapper(BarcodeLabel, 0, 0)
                {
                    WidthMode = SizeMode.Stretch,
                    HeightMode = SizeMode.Auto,
                    HorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left
                }
            );
            // Text boxes go into column 1, next to their captions in column 0.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(BarcodeTextBox, 0, 1));

            ContentLayout.Content.Add(
                new Layouts.ControlWrapper(QtyLabel, 1, 0)
                {
                    WidthMode = SizeMode.Auto,
                    HeightMode = SizeMode.Auto,
                    HorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left
                }
            );
            // This row is collapsed in single-piece mode, which hides the quantity box together
            // with its caption.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(QtyTextBox, 1, 1));

            // Both columns already exist at this point, so Cols.Count is 2 and the name spans the
            // full width.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(NomenclatureNameLabel, 2, 0, 1, ContentLayout.Cols.Count));

            // Captions in column 0 of rows 3 to 6. Render shows them only while a line is
            // selected.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(BarcodeHeaderLabel, 3, 0));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(CharacteristicHeaderLabel, 4, 0));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(PackageHeaderLabel, 5, 0));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(FactPlanQtyHeaderLabel, 6, 0));

            // Values for the captions above, in column 1 of the same rows.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(BarcodeInfoLabel, 3, 1));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(CharacteristicLabel, 4, 1));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(PackageLabel, 5, 1));
            ContentLayout.Content.Add(new Layouts.ControlWrapper(FactPlanQtyLabel, 6, 1));

            // The menu button is in row 8, below the filler row, and spans both columns.
            ContentLayout.Content.Add(new Layouts.ControlWrapper(MenuButton, 8, 0, 1, ContentLayout.Cols.Count));

            // Applies the placement. It has to run after every row, column and wrapper has been
            // added.
            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Инициализирует компоненты ввода
        /// </summary>
        private void InitializeBusinessControls()
        {
            // The barcode field accepts both keyboard input and scanner input.
            _barcodeField = new InputField("BarcodeField")
            {
                TextBox = BarcodeTextBox,
                Label = BarcodeLabel,
                InputSource = InputSources.Keyboard | InputSources.BarcodeScanner
            };
            // The handler is wrapped by BusinessControlLogger before it is subscribed; the other
            // input and button handlers are wrapped the same way.
            _barcodeField.Inputted += BusinessControlLogger.WrapInputted(OnBarcodeInputted);
            // The barcode field is available, reset and receives input only in the barcode phase.
            _barcodeField.AvailablePhases.Add(_barcodePhase);
            _barcodeField.ResetPhases.Add(_barcodePhase);
            _barcodeField.InputSinkPhases.Add(_barcodePhase);
            BusinessControls.Add(_barcodeField);

            // Only floating-point number symbols are accepted, only from the keyboard, and the
            // existing text is selected so that a pre-filled quantity is overwritten by typing.
            _qtyField = new InputField("QtyField")
            {
                TextBox = QtyTextBox,
                Label = QtyLabel,
                ValidSymbols = SymbolCategory.FloatNumbers,
                InputSource = InputSources.Keyboard,
                SelectAll = true
            };
            _qtyField.Inputted += BusinessControlLogger.WrapInputted(OnQtyInputted);
            // The condition makes the quantity field available in the quantity phase only while a
            // line is selected.
            _qtyField.AvailablePhases.Add(_qtyPhase, () => _line != null);
            // Its reset is tied to the barcode phase, the phase that ProcessQty returns to after a
            // quantity is sent.
            _qtyField.ResetPhases.Add(_barcodePhase);
            _qtyField.InputSinkPhases.Add(_qtyPhase);
            BusinessControls.Add(_qtyField);

            // F1 presses this button in any phase.
            _menuButton = new PushingButton("MenuButton") { Button = MenuButton, HotKey = Keys.F1 };
            _menuButton.AvailablePhases.Add(Phase.AnyPhase);
            _menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
            BusinessControls.Add(_menuButton);

            // Escape opens the same menu as F1.
            _menuHotKey = new HotKey("MenuHotKey") { Combination = Keys.Escape };
            _menuHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _menuHotKey.Pressed += OnMenuHotKeyPressed;
            BusinessControls.Add(_menuHotKey);

            // F2 to F4 work in any phase, so discrepancies, search and finishing can also be
            // reached while a quantity is being entered.
            _processDiscrepanciesHotKey = new HotKey("ProcessDiscrepanciesHotKey") { Combination = Keys.F2 };
            _processDiscrepanciesHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _processDiscrepanciesHotKey.Pressed += OnProcessDiscrepanciesHotKeyPressed;
            BusinessControls.Add(_processDiscrepanciesHotKey);

            _findNomenclatureHotKey = new HotKey("FindNomenclatureHotKey") { Combination = Keys.F3 };
            _findNomenclatureHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _findNomenclatureHotKey.Pressed += OnFindNomenclatureHotKeyPressed;
            BusinessControls.Add(_findNomenclatureHotKey);

            _finishDocumentHotKey = new HotKey("FinishDocumentHotKey") { Combination = Keys.F4 };
            _finishDocumentHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _finishDocumentHotKey.Pressed += OnFinishDocumentHotKeyPressed;
            BusinessControls.Add(_finishDocumentHotKey);

            // F5 is available only in the barcode phase, so the mode cannot be switched (by key or
            // from the menu) while a quantity is pending.
            _switchEntryTypeHotKey = new HotKey("SwitchEntryTypeHotKey") { Combination = Keys.F5 };
            _switchEntryTypeHotKey.AvailablePhases.Add(_barcodePhase);
            _switchEntryTypeHotKey.Pressed += OnSwitchEntryTypeHotKeyPressed;
            BusinessControls.Add(_switchEntryTypeHotKey);
        }
        #endregion

        #region Вывод информации на форму

        /// <summary>
        /// Выводит на форму всю информацию
        /// </summary>
        public override void Render()
        {
            // Runs the base rendering first, so the title and user name set below replace whatever
            // it wrote.
            base.Render();

            // Only Correction and FillIn change the title. For example, Correction shows "Корр.
            // приёмки" plus the document number on a chocolate background. Other fill modes keep
            // the title set by the base.
            switch (_document.FillMode)
            {
                case DocumentFillMode.Correction:
                    TitleControl.Text = string.Format("Корр. приёмки {0}", _document.Number);
                    TitleControl.BackColor = System.Drawing.Color.Chocolate;
                    break;
                case DocumentFillMode.FillIn:
                    TitleControl.Text = string.Format("Приёмка {0}", _document.Number);
                    TitleControl.BackColor = System.Drawing.SystemColors.ActiveCaption;
                    break;
            }

            UserNameLabel.Text = Program.Session.User.FullName;

            // The "(+1)" caption tells the user that each scan adds a quantity by itself.
            BarcodeLabel.Text = _isSinglePieceEntry ? "Штрихкод (+1):" : "Штрихкод:";

            // Если включено поштучное - то убираем ввод кол-ва и показываем инфо по ШК
            _qtyRow.Visibility = _isSinglePieceEntry ? Layouts.Visibility.Collapsed : Layouts.Visibility.Visible;
            // In single-piece mode the quantity row is hidden and the scanned barcode row is
            // shown; otherwise it is the reverse.
            _barcodeInfoRow.Visibility = _isSinglePieceEntry ? Layouts.Visibility.Visible : Layouts.Visibility.Collapsed;

            // Cleared first, so no name from an earlier line stays on screen when no line is
            // selected.
            NomenclatureNameLabel.Text = string.Empty;

            // All line captions and values are shown or hidden together, depending only on whether
            // a line is selected.
            bool showLineInfo = (_line != null);
            BarcodeHeaderLabel.Visible = showLineInfo;
            CharacteristicHeaderLabel.Visible = showLineInfo;
            PackageHeaderLabel.Visible = showLineInfo;
            FactPlanQtyHeaderLabel.Visible = showLineInfo;
            BarcodeInfoLabel.Visible = showLineInfo;
            CharacteristicLabel.Visible = showLineInfo;
            PackageLabel.Visible = showLineInfo;
            FactPlanQtyLabel.Visible = showLineInfo;

            // With no line there is nothing more to fill; the labels are already hidden.
            if (!showLineInfo)  return;

            // Values come from the watched line object, so a re-render triggered by OnLineChanged
            // shows the server's current numbers.
            NomenclatureNameLabel.Text = _line.Object.Nomenclature.Name;
            BarcodeInfoLabel.Text = _barcode;
            CharacteristicLabel.Text = _line.Object.Characteristic != null ? _line.Object.Characteristic.Name : string.Empty;
            PackageLabel.Text = _inputtedPackage != null ? _inputtedPackage.Name : string.Empty;
            // Fact and plan are formatted with the invariant culture, so a decimal point is used
            // on any device culture. For example, FactQty 3.5, GivenQty 10 and package "ящик" give
            // "3.5 / 10 ящик".
            FactPlanQtyLabel.Text = string.Format("{0} / {1} {2}",
                _line.Object.FactQty.ToString(System.Globalization.CultureInfo.InvariantCulture),
                _line.Object.GivenQty.ToString(System.Globalization.CultureInfo.InvariantCulture),
                _line.Object.Package != null ? _line.Object.Package.Name : string.Empty);
        }

        #endregion

        #region Обработка событий

        /// <summary>
        /// Обработчик события загрузки формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormLoading(object sender, System.EventArgs e)
        {
            // Subscribed to Loading in InitializeComponent; it only writes a log entry.
            Program.Log.InfoFormat("Загружается форма реализации");
        }

        #region Обработка штрихкода
        /// <summary>
        /// Продолжение после выбора строки
        /// </summary>
        /// <param name="line">Строка</param>
        /// <param name="inputtedPackage">Введенная упаковка</param>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage)
        {
            // Used by FindNomenclature. Passing no quantity means single-piece mode adds 1 and the
            // other mode leaves the quantity box as it is.
            AfterLineSelection(line, inputtedPackage, null);
        }

        /// <summary>
        /// Продолжение после выбора строки
        /// </summary>
        /// <param name="line">Строка</param>
        /// <param name="inputtedPackage">Введенная упаковка</param>
        /// <param name="qty">Количество</param>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage, decimal? qty)
        {
            // Отцепляем старую строку
            if (_line != null)
            {
                // The earlier watched line is released before anything else, so at most one
                // wrapper with the OnLineChanged callback is held at a time.
                _line.Dispose();
                _line = null;
            }

            // A null line leaves the form with no selected line. The package, operation id and
            // phase are not changed then.
            if (line == null)
                return;

            // Сохраняем строку
            _line = new ClientWatchableObject<DocumentLineDto>(line, OnLineChanged);
            // и введенную упаковку
            _inputtedPackage = inputtedPackage;

            // Идентификатор операции для ввода кол-ва
            _operationId = Guid.NewGuid().ToString();

            // In single-piece mode the quantity is sent at once; ProcessQty resumes watching the
            // line there instead of StartWatch below.
            if (_isSinglePieceEntry)
            {
                // A quantity given with the barcode is used as it is; otherwise 1 is added. For
                // example, a scan returning Qty 6 adds 6, and a plain scan adds 1.
                decimal qtyReal = qty == null ? 1 : qty.Value;
                ProcessQty(qtyReal);
                // ProcessQty sets this phase itself except after an unexpected error, so this line
                // also covers that case.
                CurrentPhase = _barcodePhase;
                return;
            }

            // Запускаем отслежку изменений по строке
            _line.StartWatch();

            // Переходим к фазе ввода количества
            CurrentPhase = _qtyPhase;

            // Проставляем количество если нам его передали
            if (qty != null)
                QtyTextBox.Text = qty.Value.ToString();
        }

        /// <summary>
        /// Обработчик события фиксации введенного штрихкода
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnBarcodeInputted(object sender, InputtedEventArgs e)
        {
            // Empty input is ignored without any message.
            string barcode = e.Text;
            if (string.IsNullOrEmpty(barcode))
                return;

            // Сохраняем штрихкод для последующей обработки
            _barcode = e.Text;

            // _barcode is stored before this call because ProcessBarcode and FindNomenclature read
            // it for messages and for binding.
            bool isSuccess = ProcessBarcode(barcode);

            // Если не получилось - сбрасываем то, чего могло наворотить сервер
            if (_isSinglePieceEntry && !isSuccess && _line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        /// <summary>
        /// Обработчик события фиксации введенного кол-ва
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnQtyInputted(object sender, InputtedEventArgs e)
        {
            // An unreadable number gives an error, and the phase stays as it was so the user can
            // type the quantity again.
            decimal? qty = Utils.SafeParseDecimal(e.Text);
            if (qty == null)
            {
                Utils.ShowErrorMessage("Некорректное число!");
                return;
            }

            // A quantity of zero is accepted: ProcessQty skips the server call but still releases
            // the line.
            ProcessQty(qty.Value);
        }
        #endregion

        /// <summary>
        /// The text of the switch item depends on the current mode: in single-piece mode it offers
        /// to turn that mode off, otherwise to turn it on.
        /// </summary>
        private void ShowMenu()
        {
            var switchText = (_isSinglePieceEntry) ? Consts.SwitchOffText : Consts.SwitchOnText;
            var actionText = string.Format("{0} поштучный ввод", switchText);

            using
            (
                SelectActionForm menu = new SelectActionForm(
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
                        actionText,
                        CustomAction.SwitchEntryType)
                    {
                        Enabled = IsControlEnabled(_switchEntryTypeHotKey, CurrentPhase),
                        HotKey = _switchEntryTypeHotKey.Combination
                    }
                )
            )
            {
                // Closing the dialog or choosing the back button does nothing.
                if (menu.ShowDialog() != DialogResult.OK)   return;
                if (menu.SelectionResult == SelectActionForm.BackAction)    return;

                // The result is the value given to the chosen ActionButton above, so the cast back
                // to CustomAction holds.
                CustomAction customAction = (CustomAction)menu.SelectionResult;
                switch (customAction)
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

        #region Обработка штрихкода
        /// <summary>
        /// Обработчик нажатия функциональной клавиши запроса расхождений
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnProcessDiscrepanciesHotKeyPressed(object sender, KeyEventArgs e)
        {
            // F2 handler; it does the same as the menu's discrepancies item.
            ProcessDiscrepancies();
        }

        /// <summary>
        /// Обработка штрихкода
        /// </summary>
        /// <param name="barcode">Штрихкод</param>
        /// <returns>true в случае успешного выполнения, false - в обратном случае</returns>
        private bool ProcessBarcode(string barcode)
        {
            // A single server connection serves every request below. The order is: ask the server
            // for a line or barcode details; pick one barcode if several match; pick a
            // characteristic if one is needed; offer binding for an unknown barcode; fetch the
            // line. The method returns true only when AfterLineSelection was reached or the
            // binding in FindNomenclature succeeded.
            try
            {
                // The connection is disposed when the using block ends, including on the early
                // returns from the selection dialogs.
                using (ServerAccess accessObject = new ServerAccess("запроса строки по документу"))
                {
                    // По штрихкоду пытаемся получить строку или штрихкод
                    BarcodesOrSingleLine barcodesOrLine = accessObject.Service.GetBarcodesOrLine(Program.Session.SessionId, barcode);

                    // Если строка найдена - то переходим к вводу кол-ва
                    if (barcodesOrLine.Line != null)
                    {
                        // When the server resolves the barcode straight to a line, the package
                        // comes from the first barcode detail and the quantity from the response.
                        AfterLineSelection(
                            barcodesOrLine.Line,
                            barcodesOrLine.BarcodeDetails.First().Barcode.Package,
                            barcodesOrLine.Qty
                        );
                        // Line selected; OnBarcodeInputted keeps the line in this case.
                        return true;
                    }

                    // Определяем штрихкод (номенклатуру, характеристику и упаковку)
                    BarcodeDto barcodeDto = null;
                    // Stays null unless the chosen barcode detail carries a quantity, in which
                    // case AfterLineSelection receives that quantity.
                    decimal? qty = null;

                    // More than one match means the user has to choose; exactly one is taken
                    // without asking.
                    if (     barcodesOrLine.BarcodeDetails != null
                         &&  barcodesOrLine.BarcodeDetails.Count() > 1)
                    {
                        #region получены несколько штрихкодов, запросить выбор

                        // оборачиваем полученные стркои
                        var wrappedBarcodes = barcodesOrLine.BarcodeDetails.Select(
                            b => new BarcodeWrapper(b));

                        // определяем, имеет ли смысл отображать каждый столбец
                        bool showBarcodeText = wrappedBarcodes
                            .Select(x => x.Barcode.BarcodeText).Distinct().Count() > 1;
                        // A column is shown only where the candidates differ. For example, two
                        // matches with the same barcode text and nomenclature but the packages
                        // "шт" and "ящик" show only the package column, plus quantity if the
                        // quantities differ.
                        bool showNomenclature = wrappedBarcodes
                            .Select(x => x.Barcode.Nomenclature.Id).Distinct().Count() > 1;
                        // A missing characteristic counts as its own value, so a null and a
                        // non-null characteristic make the column visible.
                        bool showCharacteristic = wrappedBarcodes
                            .Select(x => x.Barcode.Characteristic == null ? null : x.Barcode.Characteristic.Id).Distinct().Count() > 1;
                        bool showPackage = wrappedBarcodes
                            .Select(x => x.Barcode.Package.Id).Distinct().Count() > 1;
                        bool showQty = wrappedBarcodes
                           .Select(x => x.Qty).Distinct().Count() > 1;

                        // Logs that a product choice is shown to the user.
                        _log.Debug("Пользователю показывается список для выбора товара");
                        // Candidates are sorted by nomenclature name. Only the columns that have
                        // settings appear, and empty values show as blank.
                        using (ListForm listForm = new ListForm(
                            "Товар", // header 
                            "Выберите товар", // hint 
                            // items 
                            wrappedBarcodes.OrderBy(x => x.NomenclatureName).ToList(),
                            new DataSourceSetting()
                            {
                                HideColumnsWoSettings = true,
                                NullText = string.Empty
                            },
                            new ColumnSetting("BarcodeText")
                            {
                                ColumnHeader = "Штрихкод",
                                AutoWidthToFit = true,
                                IsHidden = !showBarcodeText
                            },
                            new ColumnSetting("NomenclatureName")
                            {
                                ColumnHeader = "Наименование",
                                AutoWidthToFit = true,
                                IsHidden = !showNomenclature
                            },
                            new ColumnSetting("CharacteristicName")
                            {
                                ColumnHeader = "Хар-ка",
                                AutoWidthOnHeaderText = true,
                                IsHidden = !showCharacteristic
                            },
                            new ColumnSetting("PackageName")
                            {
                                ColumnHeader = "Упаковка",
                                AutoWidthOnHeaderText = true,
                                IsHidden = !showPackage
                            },
                            new ColumnSetting("Qty")
                            {
                                ColumnHeader = "Кол-во",
                                AutoWidthOnHeaderText = true,
                                IsHidden = !showQty
                            }))
                        {
                            // Cancelling the choice makes the scan fail, so in single-piece mode
                            // OnBarcodeInputted releases the previous line.
                            DialogResult dr = listForm.ShowDialog();
                            if (dr != DialogResult.OK)
                                return false;
                            // получаем частные параметры
                            barcodeDto = (listForm.SelectedItem as BarcodeWrapper).Barcode;
                            // The selected item is one of the listed wrappers, and its barcode and
                            // quantity drive the rest of the method.
                            qty = (listForm.SelectedItem as BarcodeWrapper).Qty;
                        }

                        #endregion
                    }
                    else if (    barcodesOrLine.BarcodeDetails != null
                             &&  barcodesOrLine.BarcodeDetails.Count() == 1)
                    {
                        // Single matches skip the dialog but are still wrapped, so the quantity is
                        // read the same way as in the list case.
                        var single = new BarcodeWrapper(barcodesOrLine.BarcodeDetails.Single());
                        barcodeDto = single.Barcode;
                        qty = single.Qty;
                    }

                    // A characteristic is asked for only when the nomenclature uses
                    // characteristics and the barcode did not fix one.
                    if (barcodeDto != null
                     && barcodeDto.Nomenclature.UseCharacteristics
                     && barcodeDto.Characteristic == null)
                    {
                        #region запросить выбор характеристики
                        // Reuses the same connection to fetch the characteristics allowed for this
                        // nomenclature.
                        NomenclatureOptions
                            options = accessObject.Service.GetNomenclatureOptions(
                                Program.Session.SessionId,
                                barcodeDto.Nomenclature);
                        
                        // The dialog is offered when there is at least one characteristic or when
                        // choosing none is allowed; otherwise the barcode is reported as not
                        // found.
                        if ((options.Characteristics != null
                                && options.Characteristics.Any())
                            ||  options.AllowNoCharacteristic)
                        {
                            // Characteristics are sorted by name, and a null entry is put first
                            // when having no characteristic is allowed.
                            List<CharacteristicWrapper> characteristics = new List<CharacteristicWrapper>();
                            if (options.Characteristics != null)
                                characteristics = options.Characteristics
                                    .Select((ch) => new CharacteristicWrapper(ch))
                                    .OrderBy(cw => cw.Name).ToList();
                            if (options.AllowNoCharacteristic)
                                characteristics.Insert(0, new CharacteristicWrapper(null));

                            // Logs that a characteristic choice is shown to the user.
                            _log.Debug("Пользователю показывается список для выбора характеристики");
                            using (ListForm listForm = new ListForm(
                                "Характеристика", // header 
                                "Выберите характеристику", // hint
                                // items 
                                characteristics,
                                new DataSourceSetting() 
                                {
                                    HideColumnsWoSettings = true,
                                    NullText = string.Empty
                                },
                                new ColumnSetting("Name")
                                {
                                    ColumnHeader = "Наименование"
                                }))
                            {
                                DialogResult dr = listForm.ShowDialog();
                                if (dr != DialogResult.OK)
                                    return false;
                                // The choice is written into barcodeDto, which is then passed to
                                // GetLine below. A chosen null entry keeps the characteristic
                                // empty.
                                barcodeDto.Characteristic = (listForm.SelectedItem as CharacteristicWrapper).Characteristic;
                            }
                            // далее выполняется дальше по коду
                        }
                        else
                        {
                            // Logs the nomenclature name and reports the barcode as not found.
                            _log.WarnFormat(
                                "Для номенклатуры {0} отсутствуют характеристики",
                                barcodeDto.Nomenclature.Name);
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                            return false;
                        }
                        #endregion
                    }

                    // An unresolved barcode is offered for binding only to users allowed to append
                    // barcodes. A "No" answer returns false without a message, while users without
                    // that right get the not-found message in the last branch.
                    if (barcodeDto == null && Program.Session.User.CanAppendBarcode)
                    {
                        DialogResult dr = Utils.ShowQuestionMessage(
                                string.Format("Товар по штрихкоду {0} не найден! Привязать штрихкод к номенклатуре?", _barcode));

                        // The result of the binding flow becomes the scan result.
                        if (dr == DialogResult.Yes)
                            return FindNomenclature(true);
                    }
                    else if (barcodeDto != null)
                    {
                        #region Запрос строки (или создание) для выбранного штрихкода/товара, и дальнейшая обработка этой строки
                        // Asks the server for the line that matches the nomenclature,
                        // characteristic and package; the characteristic may come from the dialog
                        // above.
                        LineInformation line = accessObject.Service.GetLine(
                            Program.Session.SessionId,
                            barcodeDto.Nomenclature,
                            barcodeDto.Characteristic, 
                            barcodeDto.Package);

                        // The quantity from the barcode detail is passed on, so single-piece mode
                        // adds that amount instead of 1.
                        if (line != null && line.Line != null)
                        {
                            // Если нашлась строка - переходим к вводу количества
                            AfterLineSelection(line.Line, barcodeDto.Package, qty);
                            return true;
                        }
                        else
                        {
                            // The log records the nomenclature, characteristic and package that
                            // gave no line, and the user is told the barcode was not found.
                            _log.WarnFormat("Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}",
                                    barcodeDto.Nomenclature.Name,
                                    barcodeDto.Characteristic != null ? barcodeDto.Characteristic.Name : null, 
                                    barcodeDto.Package.Name);
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached when no barcode detail was returned and the user may not append
                        // barcodes.
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                    }
                    // Every path that reaches this line failed to select a line.
                    return false;
                }

            }
            catch (Exception ex)
            {
                // An invalid session sets this form's DialogResult to Abort; any other error is
                // shown as unhandled. ProcessQty and FinishDocument use the same pattern.
                Program.Log.Error("Ошибка при обработке ШК", ex);

                // Обработка ошибок
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                    Utils.ShowUnhandledExceptionMessage(ex);

                return false;
            }
        }
        #endregion

        /// <summary>
        /// Обработка введенного кол-ва
        /// </summary>
        /// <param name="qty">Кол-во</param>
        /// <returns>true в случае успешного выполнения, false - в обратном случае</returns>
        private bool ProcessQty(decimal qty)
        {
            // Expects _line to be set: AfterLineSelection sets it just before calling, and the
            // quantity field is available only while a line exists. toLog marks an unexpected
            // error, which decides what the finally block does.
            bool toLog = false;
            try
            {
                // Останавливаем наблюдение за строкой
                _line.PauseWatch();

                // Если количество не ноль
                if (qty != 0)
                {
                    // The operation id created in AfterLineSelection is sent with the quantity, so
                    // all additions for one selection share that id.
                    using (
                        ServerAccess accessObject =
                            new ServerAccess("изменения количества по строке"))
                    {
                        // Добавлем кол-во по строке
                        accessObject.Service.AddQtyToLine(
                            Program.Session.SessionId,
                            _line.Object,
                            qty, true, _inputtedPackage,
                            _operationId);
                    }
                }

                // The finally block still runs after this return. For example, entering 5 without
                // single-piece mode pauses watching, adds 5, then cancels watching, releases the
                // line and goes back to the barcode phase.
                return true;
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при обработке кол-ва", ex);

                // Обработка ошибок
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    // Only errors other than an invalid session set this flag; an invalid session
                    // is handled like success in the finally block.
                    toLog = true;
                    Utils.ShowUnhandledExceptionMessage(ex);
                }

                return false;
            }
            finally
            {
                // Отцепляем строку
                if (!toLog)
                {
                    // Если не ошибка - отцепляем строку
                    if (_isSinglePieceEntry)
                    {
                        // Single-piece mode keeps the line and resumes watching, so later server
                        // changes still re-render it until the next selection or a failed scan
                        // releases it.
                        _line.StartWatch();
                    }
                    else
                    {
                        // In quantity mode the line is finished with, so watching is cancelled and
                        // the wrapper released before returning to the barcode phase.
                        _line.CancelWatch();
                        _line.Dispose();
                        _line = null;
                    }
                    CurrentPhase = _barcodePhase;
                }
                else
                {
                    // After an unexpected error the line is kept and watched again, and the phase
                    // is unchanged, so the quantity can be entered again.
                    _line.StartWatch();
                }
            }
        }

        #endregion

        #region Обработка меню

        /// <summary>
        /// Обработчик нажатия функциональной клавиши выбора номенклатуры
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnFindNomenclatureHotKeyPressed(object sender, KeyEventArgs e)
        {
            // F3 handler; it searches without binding a barcode.
            FindNomenclature();
        }

        /// <summary>
        /// Обработчик нажатия функциональной клавиши завершения документа
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnFinishDocumentHotKeyPressed(object sender, KeyEventArgs e)
        {
            // F4 handler; it does the same as the menu's finish item.
            FinishDocument();
        }

        /// <summary>
        /// Обработчик нажатия функциональной клавиши ввода штрихкода
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnInputBarcodeHotKeyPressed(object sender, KeyEventArgs e)
        {
            ProcessInputBarcode();
        }

        /// <summary>
        /// Обработка ввода штрихкода с клавиатуры
        /// </summary>
        private void ProcessInputBarcode()
        {
            // Toggles between the barcode and quantity phases.
            if (CurrentPhase == _barcodePhase)
                CurrentPhase = _qtyPhase;
            else
                CurrentPhase = _barcodePhase;
        }

        /// <summary>
        /// Поиск номенклатуры
        /// </summary>
        private bool FindNomenclature()
        {
            // Plain search: picks a nomenclature and selects its line without binding any barcode.
            return FindNomenclature(false);
        }

        /// <summary>
        /// Поиск номенклатуры
        /// </summary>
        /// <param name="newBarcodeAdd">True, если проводится поиск для привязки нового ШК</param>
        private bool FindNomenclature(bool newBarcodeAdd)
        {
            // With newBarcodeAdd set, the last scanned barcode is bound to the chosen
            // nomenclature, characteristic and package after the user confirms it, and the line is
            // then fetched as in a plain search.
            try
            {
                NomenclatureDto nomenclature;
                CharacteristicDto characteristic;
                PackageDto package;

                using
                (
                    SelectNomenclatureForm form = new SelectNomenclatureForm())
                {
                    // An Abort from the picker is passed on to this form's DialogResult, and the
                    // method then returns false.
                    DialogResult dialogResult = form.ShowDialog();

                    if (dialogResult == DialogResult.Abort)
                        DialogResult = DialogResult.Abort;

                    // Если не ОК - выходим
                    if (dialogResult != DialogResult.OK)
                        return false;


                    // Если не выбрали номенклатуру - выходим
                    nomenclature = form.Nomenclature;
                    characteristic = form.Characteristic;
                    package = form.Package;

                    // Confirming the picker without a nomenclature gives false.
                    if (nomenclature == null)
                        return false;

                    // Binding needs an explicit confirmation of what the barcode will be linked
                    // to.
                    if (newBarcodeAdd)
                    {
                        // запрос на подтверждение привязки штрихкода

                        string characteristicName = characteristic == null ? string.Empty
                            : string.Format("Характеристика: {0}\r\n", characteristic.Name);
                        // For example, nomenclature "Чай", characteristic "Зелёный", package
                        // "ящик" and the scanned barcode give four lines; with no characteristic,
                        // its line is left out.
                        string confirmationText = string.Format(
                            "{0}\r\n{1}Упаковка: {2}\r\nШтрихкод: {3}",
                            nomenclature.Name, characteristicName, package.Name, _barcode);

                        Program.Log.InfoFormat(
                            "Показ окна подтверждения привязки штрихкода: \"{0}\"",
                            confirmationText);

                        // The two buttons carry true and false as their selection results, which
                        // the check below reads.
                        using (SelectActionForm confirmDialog = new SelectActionForm(
                            "Привязка штрихкода",
                            confirmationText,
                            96,
                            new SelectActionForm.ActionButton("Привязать", true),
                            new SelectActionForm.ActionButton("Отменить", false)))
                        {
                            DialogResult rcd = confirmDialog.ShowDialog();
                            // Closing the dialog, choosing back or choosing "Отменить" all cancel
                            // the binding without any server call.
                            if (rcd != DialogResult.OK ||
                                confirmDialog.SelectionResult == SelectActionForm.BackAction ||
                                (bool)confirmDialog.SelectionResult == false)
                            {
                                Program.Log.InfoFormat(
                                    "Привязка ШК отменена, выход из окна выбора номенклатуры");
                                return false;
                            }
                            else
                            {
                                Program.Log.InfoFormat(
                                    "Привязка ШК произведена, продолжение работы с номенклатурой");
                            }
                        }
                    }
                }

                // Получаем строку и обрабатываем ее
                using (ServerAccess accessObject = new ServerAccess("добавления строки по номенклатуре"))
                {
                    string barcodeText = string.Empty;
                    // The barcode is bound before the line is requested, and the text returned by
                    // the server is preferred when filling BarcodeTextBox. If it is empty, the
                    // line's own barcode is used. The line is then selected with no quantity, so
                    // single-piece mode adds 1.
                    if (newBarcodeAdd)
                    {
                        // чтобы связать штрих-код
                        BarcodeDto barcodeDetails = accessObject.Service.AddBarcode(
                            Program.Session.SessionId,
                            _barcode,
                            nomenclature,
                            characteristic,
                            package);

                        barcodeText = barcodeDetails.BarcodeText;
                    }

                    // Получаем
                    LineInformation lineInformation = accessObject.Service.GetLine(
                        Program.Session.SessionId,
                        nomenclature,
                        characteristic,
                        package);

                    // Если получили
                    if (lineInformation != null)
                    {
                        // Заполнить штрих-код

                        if (!string.IsNullOrEmpty(barcodeText))
                            BarcodeTextBox.Text = barcodeText;
                        else if (lineInformation.Barcode != null)
                            BarcodeTextBox.Text = lineInformation.Barcode.BarcodeText;
                        else
                            BarcodeTextBox.Text = string.Empty;

                        // Закрываем форму и переходим к вводу кол-ва
                        AfterLineSelection(lineInformation.Line, package);
                    }
                }

                // True is returned once the picker was confirmed and the server calls succeeded,
                // even when GetLine returned nothing and no line was selected.
                return true;
            }
            catch (Exception ex)
            {
                // Any error here is shown to the user and gives false.
                Utils.ShowUnhandledExceptionMessage(ex);

                return false;
            }
        }

        /// <summary>
        /// Обработка расхождений
        /// </summary>
        private void ProcessDiscrepancies()
        {
            using
                (DiffLinesForm form = new DiffLinesForm(_document))
            {
                // An Abort from the discrepancies form is passed on to this form.
                DialogResult dialogResult = form.ShowDialog();
                //если пришла запрашиваему закрытие формы закрываем себя
                if (dialogResult == DialogResult.Abort)
                    DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Завершение работы с документом
        /// </summary>
        private void FinishDocument()
        {
            // The same names label the buttons and start the confirmation question.
            FinishType finishType;
            var names = new Dictionary<FinishType, string>();
            names[FinishType.Write] = "Завершить";
            names[FinishType.Hold] = "Отложить";
            names[FinishType.Cancel] = "Отменить";

            using (
                SelectActionForm form = new SelectActionForm(
                    SelectActionForm.ActionButton.GetBackButton(),
                    new SelectActionForm.ActionButton(
                        names[FinishType.Write],
                        FinishType.Write),
                    new SelectActionForm.ActionButton(
                        names[FinishType.Hold],
                        FinishType.Hold),
                    new SelectActionForm.ActionButton(
                        names[FinishType.Cancel],
                        FinishType.Cancel)))
            {
                // Closing the dialog or choosing back leaves the document open.
                if (form.ShowDialog() != DialogResult.OK)   return;
                if (form.SelectionResult == SelectActionForm.BackAction)    return;

                // The selection result is the FinishType value given to the chosen button.
                finishType = (FinishType) form.SelectionResult;
            }

            try
            {
                using
                (
                    ServerAccess accessObject =
                        new ServerAccess("завершения работы с документом"))
                {
                    // Uses the number and date of the session's current document, so the question
                    // reads like "Отложить документ 15 от" followed by the short date and "?".
                    string confirmPrompt = string.Format(
                        "{0} документ {1} от {2}?",
                        names[finishType],
                        Program.Session.CurrentDocument.Number,
                        Program.Session.CurrentDocument.Date.ToString(Consts.DateShortTimeFormat));

                    // Наличие расхождений анализируем только при завершении,
                    // при отложении и отмене это игнорируется
                    if (finishType == FinishType.Write)
                    {
                        // Only a real finish checks the document state; holding and cancelling
                        // skip it.
                        bool _success;
                        DocumentState state;
                        accessObject.Service.GetDocumentState(Program.Session.SessionId, out state, out _success);
                        // If the state query fails, an error is shown and nothing is finished.
                        if (!_success)
                        {
                            Utils.ShowErrorMessage("Серверная ошибка!");
                            return;
                        }
                        
                        switch (state)
                        {
                            // Incomplete or over-delivered lines add a warning in front of the
                            // question; any other state leaves it unchanged.
                            case DocumentState.IncompleteLines:
                                confirmPrompt = "Документ обработан не полностью! " + confirmPrompt;
                                break;
                            case DocumentState.OverdeliveryLines:
                                confirmPrompt = "В документе есть превышение! " + confirmPrompt;
                                break;
                        }
                    }

                    // Спрашиваем подтверждения на завершение
                    DialogResult dr = Utils.ShowQuestionMessage(confirmPrompt);
                    // Any answer other than Yes leaves the document open.
                    if (dr != DialogResult.Yes)
                        return;

                    accessObject.Service.FinishDocument(
                        Program.Session.SessionId,
                        _document,
                        finishType,
                        true);
                }

                // The form closes only after the server has accepted the finish; the TryClose
                // handler then releases any selected line.
                Close();
            }
            catch (Exception ex)
            {
                // The error handling matches ProcessBarcode: an invalid session sets Abort, and
                // any other error is shown as unhandled.
                Program.Log.Error("Ошибка при обработке нажатия на кнопку завершения", ex);

                // Обработка ошибок
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                    Utils.ShowUnhandledExceptionMessage(ex);
            }
        }

        #endregion

        /// <summary>
        /// Обработчик события изменения строки
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="eventArgs">Аргументы события</param>
        private void OnLineChanged(object sender, EventArgs eventArgs)
        {
            // The change callback can arrive on another thread. It is queued to the form's thread
            // with BeginInvoke, and this call returns without rendering.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnLineChanged), new[] {sender, eventArgs});
                return;
            }

            Program.Log.Info("Получено изменение строки на форме приёмки");

            // A full re-render picks up the new fact quantity of the watched line.
            Render();
        }
        /// <summary>
        /// Releases the selected line when the form is about to close. Closing is never cancelled
        /// here.
        /// </summary>
        private void OnFormTryClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // При закрытии то, что есть на сервере - забывается
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        private void OnMenuButtonPressed(object sender, EventArgs e)
        {
            // Both the F1 button and Escape open the same menu.
            ShowMenu();
        }

        /// <summary>
        /// Обработка нажатия ф/к вызова меню формы
        /// </summary>
        private void OnMenuHotKeyPressed(object sender, KeyEventArgs e)
        {
            ShowMenu();
        }

        #region Поштучный режим
        /// <summary>
        /// Переключение режима
        /// </summary>
        private void SwitchEntryType()
        {
            // The new mode is stored in the settings at once, so the next acceptance form starts
            // in it.
            _isSinglePieceEntry = !_isSinglePieceEntry;
            Settings.IsSinglePieceEntry = _isSinglePieceEntry;
            Settings.Save();

            // Если после переключения выключились в режиме подтверждения получения кол-ва по товару
            // - то нужно отцепить строку
            if (!_isSinglePieceEntry && _line != null)
            {
                // A line kept by single-piece mode after its quantity was added is released when
                // that mode is turned off. When the mode is turned on, any current line is kept.
                _line.Dispose();
                _line = null;
            }
        }

        /// <summary>
        /// Обработчик нажатия функциональной клавиши переключения ввода продукции
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        private void OnSwitchEntryTypeHotKeyPressed(object sender, KeyEventArgs e)
        {
            // F5 handler; it is available only in the barcode phase.
            SwitchEntryType();
        }
        #endregion
    }
}
