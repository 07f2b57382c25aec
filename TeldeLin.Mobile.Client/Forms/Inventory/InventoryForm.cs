/*
 * Runs an inventory-count screen. The user scans or types a barcode, and the form asks the server
 * for a matching document line. If the match is unclear, the user picks a product or
 * characteristic from a list, and the form then adds a quantity to that line on the server. In
 * single-piece mode, saved in Settings, each resolved scan adds one piece (or a server-supplied
 * quantity) at once and the line stays on screen; in quantity mode the form opens the quantity
 * phase and waits for a typed number. The watched line, chosen package, operation id and last
 * barcode are shared by ProcessBarcode, AfterLineSelection, ProcessQty and Render, and
 * AfterLineSelection must run before ProcessQty because ProcessQty uses _line without a null
 * check. A menu and hotkeys open discrepancy review, manual product search (optionally binding an
 * unknown barcode), document finishing and the mode switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Common.Translation;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Inventory
{
    public partial class InventoryForm : ApplicationForm
    {
        #region Private types

        /// <summary>
        /// Tags for the menu's action buttons. ShowMenu attaches one value to each ActionButton,
        /// then casts the chosen button's SelectionResult back to this type and dispatches on it.
        /// </summary>
        enum CustomAction
        {
            Discrepancies,
            Search,
            Finish,
            SwitchEntryType
        }

        #endregion Private types

        /// <summary>
        /// Returns true unconditionally. Render fills UserNameLabel with the session user's full
        /// name.
        /// </summary>
        public override bool ShowUserName
        {
            get { return true; }
        }

        /// <summary>
        /// The document being counted. It is set once in the constructor and used for the title,
        /// for DiffLinesForm and for the final FinishDocument server call.
        /// </summary>
        private DocumentDto _document = null;
        /// <summary>
        /// A fresh GUID string, created in AfterLineSelection for each selected line and sent with
        /// AddQtyToLine for that line. In quantity mode, a call that fails with an unexpected error
        /// keeps the line, so a retry sends the same id.
        /// </summary>
        private string _operationId;
        /// <summary>
        /// Current entry mode, read from Settings in the constructor and flipped by
        /// SwitchEntryType. True means each resolved scan adds a quantity at once; false means a
        /// quantity is typed in the quantity phase.
        /// </summary>
        private bool _isSinglePieceEntry;
        /// <summary>
        /// The selected document line, wrapped for change watching with OnLineChanged as its
        /// callback; null when no line is selected. Code that replaces or clears it disposes the
        /// old wrapper first.
        /// </summary>
        private ClientWatchableObject<DocumentLineDto> _line;
        /// <summary>
        /// Package taken from the barcode or search that picked the line. It is passed to
        /// AddQtyToLine and shown in PackageLabel, separately from the line's own package shown in
        /// the fact/plan text.
        /// </summary>
        private PackageDto _inputtedPackage;
        /// <summary>
        /// Phase in which the barcode field takes input and F5 is available. The form starts here
        /// and returns here after each processed quantity.
        /// </summary>
        private readonly Phase _barcodePhase = new Phase("BarcodePhase", TranslationTools.Translate("Считайте ШК товара"));
        /// <summary>
        /// Phase in which the quantity field takes input. Only AfterLineSelection enters it, and
        /// only in quantity mode.
        /// </summary>
        private readonly Phase _qtyPhase = new Phase("QtyPhase", TranslationTools.Translate("Введите кол-во"));
        /// <summary>
        /// Kept so Render can collapse the quantity row in single-piece mode.
        /// </summary>
        private GridRow _qtyRow;
        /// <summary>
        /// Kept so Render can show the scanned-barcode row only in single-piece mode.
        /// </summary>
        private GridRow _barcodeInfoRow;
        /// <summary>
        /// Text last entered in the barcode field, set before ProcessBarcode runs. The server
        /// lookups, not-found messages, AddBarcode, the binding confirmation and BarcodeInfoLabel
        /// all read this field.
        /// </summary>
        private string _barcode;
        /// <summary>
        /// Logger for the list-selection and not-found paths; the other messages in this form go to
        /// Program.Log.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("InventoryForm");

        #region Business controls

        /// <summary>
        /// Wrappers around the designer controls. InitializeBusinessControls creates them and
        /// registers them in BusinessControls together with the phases that enable them.
        /// </summary>
        private InputField _barcodeField;
        private InputField _qtyField;
        private PushingButton _menuButton;

        /// <summary>
        /// Escape opens the menu, F2 opens discrepancies, F3 search, F4 finish and F5 switches
        /// entry mode. ShowMenu reuses their Combination values on its buttons.
        /// </summary>
        private HotKey _menuHotKey;
        private HotKey _processDiscrepanciesHotKey;
        private HotKey _findNomenclatureHotKey;
        private HotKey _finishDocumentHotKey;
        private HotKey _switchEntryTypeHotKey;

        #endregion

        /// <summary>
        /// The order matters. The mode is read first, the designer controls exist before
        /// AllocateControls places them, the business controls that wrap those controls come next,
        /// and the starting phase is set last.
        /// </summary>
        public InventoryForm(DocumentDto document)
        {
            this._document = document;
            _isSinglePieceEntry = Settings.IsSinglePieceEntry;

            InitializeComponent();
            WindowState = FormWindowState.Maximized;

            AllocateControls();
            InitializeBusinessControls();
            CurrentPhase = _barcodePhase;
        }

        /// <summary>
        /// Builds a nine-row, two-column grid. Rows 0 to 6 hold the barcode and quantity inputs,
        /// the product name and four caption/value pairs; row 7 is a stretch row with no control;
        /// row 8 holds the menu button. The ControlWrapper arguments below are row and column
        /// indices into these lists, so adding or removing a row shifts every later index.
        /// </summary>
        private void AllocateControls()
        {
            // Строки
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight); // Штрихкод
            // Row 1: the quantity input. Its handle is kept so Render can collapse it.
            _qtyRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight); // Кол-во

            // The name row is LabelHeight*3 + 3 and the characteristic row below is LabelHeight*2
            // - 3, so together they take exactly five label heights. Changing one offset alone
            // changes that total.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight*3 + 3); // Наименование
            // Row 3: the scanned barcode, shown only in single-piece mode.
            _barcodeInfoRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight); // Штрихкод

            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight*2 - 3); // Хар-ка
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight); // Упаковка
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight); // Факт

            // Row 7: stretch row with weight 1 and no control placed in it.
            ContentLayout.Rows.Add(SizeMode.Stretch, 1); // Пустое место
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight); // Меню

            // Столбцы
            ContentLayout.Cols.Add(SizeMode.Exact, 100); // Заголовок
            // Column 0 is fixed at 100 for captions; column 1 stretches for values.
            ContentLayout.Cols.Add(SizeMode.Stretch, 1); // Данные

            // Расчет размеров и положения элементов управления
            ContentLayout.Content.Add(new ControlWrapper(BarcodeLabel, 0, 0)
                                          {
                                              WidthMode = SizeMode.Stretch,
                                              HeightMode = SizeMode.Auto,
                                              HorizontalAlignment = HorizontalAlignment.Left
                                          });
            ContentLayout.Content.Add(new ControlWrapper(BarcodeTextBox, 0, 1));
            ContentLayout.Content.Add(new ControlWrapper(QtyLabel, 1, 0)
                                          {
                                              WidthMode = SizeMode.Auto,
                                              HeightMode = SizeMode.Auto,
                                              HorizontalAlignment = HorizontalAlignment.Left
                                          });
            ContentLayout.Content.Add(new ControlWrapper(QtyTextBox, 1, 1));

            // The product name row spans the columns. ContentLayout.Cols.Count is 2 only because
            // both columns were added above, so columns must be added before this line.
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 2, 0, 1, ContentLayout.Cols.Count));

            // Captions sit in column 0 and their values in column 1, rows 3 to 6. Render shows or
            // hides all eight labels together.
            ContentLayout.Content.Add(new ControlWrapper(BarcodeHeaderLabel, 3, 0));
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicHeaderLabel, 4, 0));
            ContentLayout.Content.Add(new ControlWrapper(PackageHeaderLabel, 5, 0));
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyHeaderLabel, 6, 0));

            ContentLayout.Content.Add(new ControlWrapper(BarcodeInfoLabel, 3, 1));
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicLabel, 4, 1));
            ContentLayout.Content.Add(new ControlWrapper(PackageLabel, 5, 1));
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyLabel, 6, 1));

            // The menu button on row 8 also spans both columns.
            ContentLayout.Content.Add(new ControlWrapper(MenuButton, 8, 0, 1, ContentLayout.Cols.Count));

            // Runs only after every row, column and wrapper above has been added.
            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Registers each input and hotkey with the phases that enable it. The barcode field and F5
        /// are limited to the barcode phase and the quantity field to the quantity phase, so only
        /// one of the two fields takes input at a time. Escape, F2 to F4 and the menu button (F1)
        /// are registered for Phase.AnyPhase.
        /// </summary>
        private void InitializeBusinessControls()
        {
            // The barcode field accepts both typed text and barcode-scanner input.
            _barcodeField = new InputField("BarcodeField")
                                {
                                    TextBox = BarcodeTextBox,
                                    Label = BarcodeLabel,
                                    InputSource = InputSources.Keyboard | InputSources.BarcodeScanner
                                };
            // Inputted goes through BusinessControlLogger.WrapInputted before reaching
            // OnBarcodeInputted. The quantity field and menu button are wrapped the same way; the
            // hotkey handlers are attached directly.
            _barcodeField.Inputted += BusinessControlLogger.WrapInputted(OnBarcodeInputted);
            _barcodeField.AvailablePhases.Add(_barcodePhase);
            // Both input fields list the barcode phase in ResetPhases, while each lists only its
            // own phase in AvailablePhases and InputSinkPhases.
            _barcodeField.ResetPhases.Add(_barcodePhase);
            _barcodeField.InputSinkPhases.Add(_barcodePhase);
            BusinessControls.Add(_barcodeField);

            _menuHotKey = new HotKey("MenuHotKey") {Combination = Keys.Escape};
            _menuHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _menuHotKey.Pressed += OnMenuHotKeyPressed;
            BusinessControls.Add(_menuHotKey);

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

            // F5 is available only in the barcode phase, not while a quantity is awaited. ShowMenu
            // passes this same hotkey to IsControlEnabled to set its switch button's Enabled.
            _switchEntryTypeHotKey = new HotKey("SwitchEntryTypeHotKey") {Combination = Keys.F5};
            _switchEntryTypeHotKey.AvailablePhases.Add(_barcodePhase);
            _switchEntryTypeHotKey.Pressed += OnSwitchEntryTypeHotKeyPressed;
            BusinessControls.Add(_switchEntryTypeHotKey);

            // The quantity field takes keyboard input restricted to float-number symbols, with
            // SelectAll set. The text is parsed again in OnQtyInputted.
            _qtyField = new InputField("QtyField")
                            {
                                TextBox = QtyTextBox,
                                Label = QtyLabel,
                                ValidSymbols = SymbolCategory.FloatNumbers,
                                InputSource = InputSources.Keyboard,
                                SelectAll = true
                            };
            _qtyField.Inputted += BusinessControlLogger.WrapInputted(OnQtyInputted);
            _qtyField.AvailablePhases.Add(_qtyPhase);
            _qtyField.ResetPhases.Add(_barcodePhase);
            _qtyField.InputSinkPhases.Add(_qtyPhase);
            BusinessControls.Add(_qtyField);

            // Menu button, also reachable with F1 and available in every phase.
            _menuButton = new PushingButton("MenuButton")
                              {Button = MenuButton, HotKey = Keys.F1};
            _menuButton.AvailablePhases.Add(Phase.AnyPhase);
            _menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
            BusinessControls.Add(_menuButton);
        }

        /// <summary>
        /// Redraws the form from current state. It first sets the mode-dependent labels and rows,
        /// then either hides all line details when _line is null or fills them from the watched
        /// line. OnLineChanged also calls it, so every field it reads must already be set when a
        /// line change is reported.
        /// </summary>
        public override void Render()
        {
            base.Render();

            // The title carries the number of this form's own document.
            TitleControl.Text = string.Format("Инвентаризация {0}", _document.Number);
            UserNameLabel.Text = Program.Session.User.FullName;

            // The "(+1)" suffix marks single-piece mode on the barcode caption.
            BarcodeLabel.Text = _isSinglePieceEntry ? "Штрихкод (+1):" : "Штрихкод:";

            // The quantity row and the scanned-barcode row never show together: single-piece mode
            // hides the quantity input and shows the last barcode instead.
            _qtyRow.Visibility = _isSinglePieceEntry ? Visibility.Collapsed : Visibility.Visible;

            _barcodeInfoRow.Visibility = _isSinglePieceEntry ? Visibility.Visible : Visibility.Collapsed;

            // Cleared first so a product name does not remain after _line becomes null.
            NomenclatureNameLabel.Text = string.Empty;

            // All eight caption and value labels follow one flag: visible exactly when a line is
            // selected.
            bool headerLabelsVisible = (_line != null);
            BarcodeHeaderLabel.Visible = headerLabelsVisible;
            CharacteristicHeaderLabel.Visible = headerLabelsVisible;
            PackageHeaderLabel.Visible = headerLabelsVisible;
            FactPlanQtyHeaderLabel.Visible = headerLabelsVisible;

            BarcodeInfoLabel.Visible = headerLabelsVisible;
            CharacteristicLabel.Visible = headerLabelsVisible;
            PackageLabel.Visible = headerLabelsVisible;
            FactPlanQtyLabel.Visible = headerLabelsVisible;

            // With no line the detail labels stay hidden and empty, so there is nothing more to
            // fill.
            if (_line == null)
            {
                return;
            }

            NomenclatureNameLabel.Text = _line.Object.Nomenclature.Name;
            // Shows _barcode, the raw text of the last entry, not the barcode of the line.
            BarcodeInfoLabel.Text = _barcode;
            // Products without a characteristic show an empty string here.
            CharacteristicLabel.Text = _line.Object.Characteristic != null
                                           ? _line.Object.Characteristic.Name
                                           : string.Empty;
            // Shows the package used for entry, which can differ from the line's package in the
            // fact/plan text below.
            PackageLabel.Text = _inputtedPackage != null ? _inputtedPackage.Name : string.Empty;
            // Shows fact / planned quantity and the line's package, formatted with the invariant
            // culture so decimals use a dot. For example, FactQty 3.5, GivenQty 10 and package
            // "box" give "3.5 / 10 box"; with no package the text ends after the planned quantity
            // and a space.
            FactPlanQtyLabel.Text = string.Format("{0} / {1} {2}",
                                                  _line.Object.FactQty.ToString(
                                                      System.Globalization.CultureInfo.InvariantCulture),
                                                  _line.Object.GivenQty.ToString(
                                                      System.Globalization.CultureInfo.InvariantCulture),
                                                  _line.Object.Package != null
                                                      ? _line.Object.Package.Name
                                                      : string.Empty);
        }

        /// <summary>
        /// Only logs that the form is loading.
        /// </summary>
        private void OnFormLoading(object sender, EventArgs e)
        {
            Program.Log.InfoFormat("Загружается форма инвентаризации");
        }

        /// <summary>
        /// Handles a barcode entry in two passes. ProcessBarcode always runs first. Only when it
        /// returns false, in single-piece mode, with a line from an earlier scan still held, does
        /// this method query the server again and resolve the barcode itself. Unlike
        /// ProcessBarcode, this second pass carries the server's per-barcode quantity into
        /// AfterLineSelection, and when one barcode needs no characteristic it looks the line up
        /// with GetLine.
        /// </summary>
        private void OnBarcodeInputted(object sender, InputtedEventArgs e)
        {
            string barcodeText = e.Text;
            // Null or empty input is ignored, leaving _barcode and the current line unchanged.
            if (string.IsNullOrEmpty(barcodeText))
            {
                return;
            }

            // Поискать строку по штрихкоду
            _barcode = e.Text;
            // ProcessBarcode reads _barcode, so the field must be assigned before this call.
            bool barcodeProcessed = ProcessBarcode(barcodeText);

            // In single-piece mode ProcessQty keeps _line after an add, so a non-null _line here
            // means an earlier scan was resolved.
            if (_isSinglePieceEntry && !barcodeProcessed && _line != null)
            {
                using (var sa = new ServerAccess("запроса строки по документу"))
                {
                    // По штрихкоду не найдена строка - ищем номенклатуру по ШК
                    BarcodesOrSingleLine blr = sa.Service.GetBarcodesOrLine(Program.Session.SessionId, _barcode);
                    // A direct line hit. The package comes from the first barcode detail, and
                    // blr.Qty replaces the default of 1 in AfterLineSelection when it has a value.
                    if (blr.Line != null)
                    {
                        // пришла строка
                        AfterLineSelection(blr.Line, blr.BarcodeDetails.First().Barcode.Package, blr.Qty);
                    }
                    else
                    {
                        // Filled from one barcode detail below, either by the user's choice or
                        // because only one detail exists; both stay null if nothing is chosen.
                        BarcodeDto selectedBarcode = null;
                        decimal? detailedQty = null;

                        // For two or more details, each list column is shown only where its values
                        // differ. For example, two details with the same barcode text, product,
                        // characteristic and package but quantities 1 and 6 give a list with only
                        // the Qty column visible.
                        if (blr.BarcodeDetails != null && blr.BarcodeDetails.Count() > 1)
                        {
                            // если нашли 2 штрихкода+qty
                            IEnumerable<BarcodeWrapper> bwr = blr.BarcodeDetails.Select(b => new BarcodeWrapper(b));
                            bool showBarcodeText =
                                bwr.Select(x => x.Barcode.BarcodeText).Distinct().Count() > 1;
                            bool showNomenclatureName =
                                bwr.Select(x => x.Barcode.Nomenclature.Id).Distinct().Count() > 1;
                            // A missing characteristic maps to null, so all details without one
                            // count as a single distinct value.
                            bool showCharacteristicName =
                                bwr.Select(x =>
                                           x.Barcode.Characteristic == null ? null : x.Barcode.Characteristic.Id).
                                    Distinct().Count() > 1;
                            bool showPackageName =
                                bwr.Select(x => x.Barcode.Package.Id).Distinct().Count() > 1;
                            bool showQty =
                                bwr.Select(x => x.Qty).Distinct().Count() > 1;
                            if (_log != null)
                            {
                                _log.Debug("Пользователю показывается список для выбора товара");
                            }
                            using (
                                var selectBarcodeForm = new ListForm("Товар",
                                                                     "Выберите товар",
                                                                     bwr.OrderBy(x => x.NomenclatureName).ToList(),
                                                                     new DataSourceSetting
                                                                         {
                                                                             HideColumnsWoSettings = true
                                                                             ,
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
                                                                             IsHidden = !showNomenclatureName
                                                                         },
                                                                     new ColumnSetting("CharacteristicName")
                                                                         {
                                                                             ColumnHeader = "Хар-ка",
                                                                             AutoWidthOnHeaderText = true,
                                                                             IsHidden = !showCharacteristicName
                                                                         },
                                                                     new ColumnSetting("PackageName")
                                                                         {
                                                                             ColumnHeader = "Упаковка",
                                                                             AutoWidthOnHeaderText = true,
                                                                             IsHidden = !showPackageName
                                                                         },
                                                                     new ColumnSetting("Qty")
                                                                         {
                                                                             ColumnHeader = "Кол-во",
                                                                             AutoWidthOnHeaderText = true,
                                                                             IsHidden = !showQty
                                                                         }))
                            {
                                // Cancelling the product list abandons the scan with no message
                                // and no change to _line.
                                DialogResult selectBarcodeResult = selectBarcodeForm.ShowDialog();
                                if (selectBarcodeResult != DialogResult.OK)
                                {
                                    return;
                                }
                                // A selection that is not a BarcodeWrapper leaves selectedBarcode
                                // null. That leads to the barcode-binding question or the plain
                                // not-found message below.
                                var barcodeWrapper = (selectBarcodeForm.SelectedItem as BarcodeWrapper);
                                if (barcodeWrapper != null)
                                {
                                    selectedBarcode = barcodeWrapper.Barcode;
                                    detailedQty = barcodeWrapper.Qty;
                                }
                            }
                        }
                        else if (blr.BarcodeDetails != null && blr.BarcodeDetails.Count() == 1)
                        {
                            // нашли 1 штрихкод+qty
                            BarcodeWrapper selectedBarcodeWr = new BarcodeWrapper(blr.BarcodeDetails.Single());
                            // A single detail is taken without asking, together with its quantity.
                            selectedBarcode = selectedBarcodeWr.Barcode;
                            detailedQty = selectedBarcodeWr.Qty;
                        }

                        // The product uses characteristics but the barcode does not fix one, so
                        // the user picks one before the line can be looked up.
                        if ((selectedBarcode != null) && (selectedBarcode.Nomenclature.UseCharacteristics)
                            && (selectedBarcode.Characteristic == null))
                        {
                            // Получить варианты характеристик
                            NomenclatureOptions nomenclatureOptions =
                                sa.Service.GetNomenclatureOptions(
                                    Program.Session.SessionId, selectedBarcode.Nomenclature);

                            // A choice is offered if the server lists at least one characteristic
                            // or allows none. Otherwise nothing can be chosen and the scan ends as
                            // not found.
                            if (((nomenclatureOptions.Characteristics != null) &&
                                 (nomenclatureOptions.Characteristics.Any())) ||
                                (nomenclatureOptions.AllowNoCharacteristic))
                            {
                                // Показать их для выбора
                                var characteristicWrappers = new List<CharacteristicWrapper>();

                                if (nomenclatureOptions.Characteristics != null)
                                {
                                    // Characteristics are offered sorted by name.
                                    characteristicWrappers =
                                        nomenclatureOptions.Characteristics.Select(
                                            ch => new CharacteristicWrapper(ch))
                                            .OrderBy(cw => cw.Name)
                                            .ToList();
                                }

                                if (nomenclatureOptions.AllowNoCharacteristic)
                                {
                                    // When "no characteristic" is allowed, a wrapper built from
                                    // null goes first, ahead of the sorted names.
                                    characteristicWrappers.Insert(0, new CharacteristicWrapper(null));
                                }

                                if (_log != null)
                                {
                                    _log.Debug("Пользователю показывается список для выбора характеристики");
                                }
                                using (
                                    var selectCharacteristicForm = new ListForm("Характеристика",
                                                                                "Выберите характеристику",
                                                                                characteristicWrappers,
                                                                                new DataSourceSetting
                                                                                    {
                                                                                        HideColumnsWoSettings
                                                                                            =
                                                                                            true
                                                                                        ,
                                                                                        NullText =
                                                                                            string.Empty
                                                                                    },
                                                                                new ColumnSetting("Name")
                                                                                    {
                                                                                        ColumnHeader = "Наименование"
                                                                                    }))
                                {
                                    // Выбрать характеристику
                                    DialogResult selectCharacteristicResult =
                                        selectCharacteristicForm.ShowDialog();
                                    // Cancelling the characteristic list abandons the scan
                                    // silently.
                                    if (selectCharacteristicResult != DialogResult.OK)
                                    {
                                        return;
                                    }

                                    // Поискать строку по штрихкоду
                                    selectedBarcode.Characteristic = (selectCharacteristicForm.SelectedItem as
                                                                      CharacteristicWrapper).Characteristic;

                                    // Сервак вернет строку, если она есть
                                    LineInformation getLineResult =
                                        sa.Service.GetLine(Program.Session.SessionId, selectedBarcode.Nomenclature,
                                                           selectedBarcode.Characteristic, selectedBarcode.Package);
                                    // The chosen characteristic has been written into the server's
                                    // barcode DTO and sent to GetLine with the product and
                                    // package. A null result and a result with a null Line both
                                    // count as not found.
                                    if (getLineResult != null && getLineResult.Line != null)
                                    {
                                        // Found: the chosen detail's quantity is passed on, and a
                                        // null quantity falls back to 1 in AfterLineSelection.
                                        AfterLineSelection(getLineResult.Line, selectedBarcode.Package, detailedQty);
                                        return;
                                    }
                                    // The log records product, characteristic (empty when null)
                                    // and package; the user sees only the barcode.
                                    _log.Warn(
                                        string.Format(
                                            "Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}",
                                            selectedBarcode.Nomenclature.Name,
                                            selectedBarcode.Characteristic != null ? selectedBarcode.Characteristic.Name : string.Empty,
                                            selectedBarcode.Package.Name));
                                    Utils.ShowWarningMessage(
                                        string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                                }
                            }
                            else
                            {
                                // The server offers neither characteristics nor the
                                // no-characteristic option, so the product cannot be matched.
                                _log.Warn(
                                    string.Format("Для номенклатуры {0} отсутствуют характеристики",
                                                  selectedBarcode.Nomenclature.Name));
                                Utils.ShowWarningMessage(
                                    string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                            }
                        }
                        else if ((selectedBarcode == null) && Program.Session.User.CanAppendBarcode)
                        {
                            // спросить о привязке ШК
                            DialogResult result =
                                Utils.ShowQuestionMessage(
                                    string.Format("Товар по штрихкоду {0} не найден! Привязать штрихкод к номенклатуре?",
                                                  _barcode));
                            // Yes opens product search in binding mode. Its bool result is not
                            // used here; FindNomenclature selects the line itself when the server
                            // returns one.
                            if (result == DialogResult.Yes)
                            {
                                FindNomenclature(true);
                            }
                        }
                        else if (selectedBarcode != null)
                        {
                            // Сервак вернет строку, если она есть
                            LineInformation getLineResult =
                                sa.Service.GetLine(Program.Session.SessionId, selectedBarcode.Nomenclature,
                                                   selectedBarcode.Characteristic, selectedBarcode.Package);
                            // This barcode needs no characteristic choice, so the line is looked
                            // up directly by product, characteristic and package.
                            if (getLineResult != null && getLineResult.Line != null)
                            {
                                AfterLineSelection(getLineResult.Line, selectedBarcode.Package, detailedQty);
                            }
                            else
                            {
                                _log.Warn(
                                    string.Format(
                                        "Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}",
                                        selectedBarcode.Nomenclature.Name,
                                        selectedBarcode.Characteristic != null ? selectedBarcode.Characteristic.Name : string.Empty,
                                        selectedBarcode.Package.Name));
                                Utils.ShowWarningMessage(
                                    string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                            }
                        }
                        else
                        {
                            // Nothing was selected and the user may not bind barcodes.
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// F2 handler; the menu's discrepancies button reaches the same method.
        /// </summary>
        private void OnProcessDiscrepanciesHotKeyPressed(object sender, KeyEventArgs e)
        {
            ProcessDiscrepancies();
        }

        /// <summary>
        /// F4 handler; the menu's finish button reaches the same method.
        /// </summary>
        private void OnFinishDocumentHotKeyPressed(object sender, KeyEventArgs e)
        {
            FinishDocument();
        }

        /// <summary>
        /// F3 handler: plain search without barcode binding.
        /// </summary>
        private void OnFindNomenclatureHotKeyPressed(object sender, KeyEventArgs e)
        {
            FindNomenclature();
        }

        /// <summary>
        /// Overload without a quantity. In single-piece mode this means one piece is added.
        /// </summary>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage)
        {
            AfterLineSelection(line, inputtedPackage, null);
        }

        /// <summary>
        /// Makes line the current line and starts counting it. The previous wrapper is always
        /// disposed first, and a null line leaves _line null with the phase unchanged. Each call
        /// makes a new operation id. In single-piece mode the quantity is added at once and the
        /// form stays in the barcode phase; in quantity mode the line is watched, the quantity
        /// phase opens, and a known qty pre-fills the quantity box.
        /// </summary>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage, decimal? qty)
        {
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }

            if (line == null)
            {
                return;
            }

            // The wrapper gets OnLineChanged as its callback, and that callback re-renders the
            // form.
            _line = new ClientWatchableObject<DocumentLineDto>(line, OnLineChanged);
            _inputtedPackage = inputtedPackage;

            // A new id for each selected line, so two scans of the same product send different
            // ids.
            _operationId = Guid.NewGuid().ToString();

            if (_isSinglePieceEntry)
            {
                // For example, a server quantity of 6 adds 6, and no quantity adds 1.
                decimal incQty = qty.HasValue ? qty.Value : 1;

                // ProcessQty pauses watching and restarts it in its finally block, so watching is
                // not started before this call in single-piece mode.
                ProcessQty(incQty);
                CurrentPhase = _barcodePhase;
            }
            else
            {
                // Watching starts here, so OnLineChanged can fire while the user types a quantity.
                _line.StartWatch();
                CurrentPhase = _qtyPhase;

                if (qty.HasValue)
                {
                    // The pre-fill uses the current culture's formatting, unlike the
                    // invariant-culture text in Render.
                    QtyTextBox.Text = qty.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Quantity-phase handler. Text that Utils.SafeParseDecimal cannot parse shows an error,
        /// and the form stays in the quantity phase for another try; any parsed value goes to
        /// ProcessQty.
        /// </summary>
        private void OnQtyInputted(object sender, InputtedEventArgs e)
        {
            decimal? inputQty = Utils.SafeParseDecimal(e.Text);
            if (!inputQty.HasValue)
            {
                Utils.ShowErrorMessage("Некорректное число!");
                return;
            }
            // A value of 0 skips the server call in ProcessQty but still ends the line and returns
            // to the barcode phase.
            ProcessQty(inputQty.Value);
        }

        /// <summary>
        /// Shows Back plus four actions. Each action is enabled by IsControlEnabled for its hotkey
        /// in the current phase and labelled with that hotkey's combination. The chosen action runs
        /// through the same methods the hotkeys call.
        /// </summary>
        private void ShowMenu()
        {
            // The switch title names the opposite of the current mode: Consts.SwitchOffText in
            // single-piece mode, SwitchOnText otherwise.
            var switchText = _isSinglePieceEntry ? Consts.SwitchOffText : Consts.SwitchOnText;
            var switchActionTitle = string.Format("{0} поштучный ввод", switchText);

            using (var selectActionForm = new SelectActionForm(SelectActionForm.ActionButton.GetBackButton(),
                                                               new SelectActionForm.ActionButton("Расхождения",
                                                                                                 CustomAction.
                                                                                                     Discrepancies)
                                                                   {
                                                                       Enabled =
                                                                           IsControlEnabled(
                                                                               _processDiscrepanciesHotKey,
                                                                               CurrentPhase)
                                                                       ,
                                                                       HotKey = _processDiscrepanciesHotKey.Combination
                                                                   },
                                                               new SelectActionForm.ActionButton("Поиск",
                                                                                                 CustomAction.Search)
                                                                   {
                                                                       Enabled =
                                                                           IsControlEnabled(_findNomenclatureHotKey,
                                                                                            CurrentPhase),
                                                                       HotKey = _findNomenclatureHotKey.Combination
                                                                   },
                                                               new SelectActionForm.ActionButton("Завершить",
                                                                                                 CustomAction.Finish)
                                                                   {
                                                                       Enabled =
                                                                           IsControlEnabled(_finishDocumentHotKey,
                                                                                            CurrentPhase),
                                                                       HotKey = _finishDocumentHotKey.Combination
                                                                   },
                                                               new SelectActionForm.ActionButton(switchActionTitle,
                                                                                                 CustomAction.
                                                                                                     SwitchEntryType)
                                                                   {
                                                                       Enabled =
                                                                           IsControlEnabled(_switchEntryTypeHotKey,
                                                                                            CurrentPhase)
                                                                       ,
                                                                       HotKey = _switchEntryTypeHotKey.Combination
                                                                   }))
            {
                // Cancel or Back does nothing. SelectionResult is cast to CustomAction only after
                // this check.
                if (selectActionForm.ShowDialog() != DialogResult.OK ||
                    selectActionForm.SelectionResult == SelectActionForm.BackAction)
                {
                    return;
                }
                var action = (CustomAction) selectActionForm.SelectionResult;
                switch (action)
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

        /// <summary>
        /// Opens the discrepancy view for this document. An Abort result is copied into this form's
        /// DialogResult; any other result leaves this form as it was.
        /// </summary>
        private void ProcessDiscrepancies()
        {
            using (var diffForm = new DiffLinesForm(_document))
            {
                DialogResult dialogResult = diffForm.ShowDialog();
                if (dialogResult == DialogResult.Abort)
                {
                    DialogResult = DialogResult.Abort;
                }
            }
        }

        /// <summary>
        /// Plain search from F3 or the menu, without binding the scanned barcode.
        /// </summary>
        private void FindNomenclature()
        {
            FindNomenclature(false);
        }

        /// <summary>
        /// Lets the user pick a product, characteristic and package, optionally binds _barcode to
        /// that choice on the server, then asks for the matching document line and selects it.
        /// Returns true once the server calls finish, even if no line came back. Returns false on
        /// any cancel, a missing product or an exception. Exceptions are shown with the generic
        /// dialog and are not checked for an invalid session.
        /// </summary>
        private bool FindNomenclature(bool newBarcodeAdd)
        {
            try
            {
                NomenclatureDto nomenclature;
                CharacteristicDto characteristic;
                PackageDto package;

                using (var nomenclatureForm = new SelectNomenclatureForm())
                {
                    DialogResult selectNomenclatureResult = nomenclatureForm.ShowDialog();
                    // Abort from the search form is passed up as this form's DialogResult. The
                    // method then returns false below, because Abort is not OK.
                    if (selectNomenclatureResult == DialogResult.Abort)
                    {
                        DialogResult = DialogResult.Abort;
                    }

                    if (selectNomenclatureResult != DialogResult.OK)
                    {
                        return false;
                    }

                    nomenclature = nomenclatureForm.Nomenclature;
                    characteristic = nomenclatureForm.Characteristic;
                    package = nomenclatureForm.Package;

                    // A confirmed search without a product counts as cancelled.
                    if (nomenclature == null)
                    {
                        return false;
                    }
                    // Binding mode: the user confirms before the barcode is attached. For product
                    // "Tea", no characteristic, package "pcs" and barcode 123, the message has
                    // three lines: "Tea", "Упаковка: pcs" and "Штрихкод: 123". A characteristic
                    // line is inserted only when one was chosen.
                    if (newBarcodeAdd)
                    {
                        // спросить подтверждение о привязке нового ШК к номенклатуре
                        string charactName = characteristic == null
                                                 ? string.Empty
                                                 : string.Format("Характеристика: {0}\r\n", characteristic.Name);
                        string mess = string.Format("{0}\r\n{1}Упаковка: {2}\r\nШтрихкод: {3}",
                                                    nomenclature.Name, charactName, package.Name, _barcode);
                        Program.Log.InfoFormat("Показ окна подтверждения привязки штрихкода: \"{0}\"", mess);
                        // The two buttons return true for Привязать and false for Отменить.
                        using (var confirmForm = new SelectActionForm("Привязка штрихкода", mess
                                                                      , 96
                                                                      , new SelectActionForm.ActionButton("Привязать",
                                                                                                          true),
                                                                      new SelectActionForm.ActionButton("Отменить",
                                                                                                        false)))
                        {
                            // Cancel, Back or the false button stop before any server call.
                            // SelectionResult is cast to bool only after the Back check has
                            // failed.
                            if (confirmForm.ShowDialog() != DialogResult.OK ||
                                confirmForm.SelectionResult == SelectActionForm.BackAction ||
                                (bool) confirmForm.SelectionResult == false)
                            {
                                Program.Log.InfoFormat(
                                    "Привязка ШК отменена, выход из окна выбора номенклатуры");
                                return false;
                            }

                            Program.Log.InfoFormat(
                                "Привязка ШК произведена, продолжение работы с номенклатурой");
                        }
                    }
                }

                using (var sa = new ServerAccess("добавления строки по номенклатуре"))
                {
                    var createdBarcodeText = string.Empty;
                    // AddBarcode runs first, in the same ServerAccess as GetLine, and its returned
                    // text is kept for the barcode box.
                    if (newBarcodeAdd)
                    {
                        // добавить ШК к номенклатуре
                        BarcodeDto newBarcodeDto = sa.Service.AddBarcode(Program.Session.SessionId, _barcode,
                                                                         nomenclature, characteristic, package);
                        createdBarcodeText = newBarcodeDto.BarcodeText;
                    }

                    // Сервак вернет строку документа, если она есть
                    LineInformation getLineResult =
                        sa.Service.GetLine(Program.Session.SessionId, nomenclature, characteristic, package);
                    // With a result, the barcode box shows the newly bound barcode, else the
                    // line's barcode, else nothing. The line is then selected with the chosen
                    // package and no quantity. A result with a null Line clears _line in
                    // AfterLineSelection; a null result changes nothing but still returns true.
                    if (getLineResult != null)
                    {
                        if (!string.IsNullOrEmpty(createdBarcodeText))
                        {
                            BarcodeTextBox.Text = createdBarcodeText;
                        }
                        else if (getLineResult.Barcode != null)
                        {
                            BarcodeTextBox.Text = getLineResult.Barcode.BarcodeText;
                        }
                        else
                        {
                            BarcodeTextBox.Text = string.Empty;
                        }
                        AfterLineSelection(getLineResult.Line, package);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Utils.ShowUnhandledExceptionMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Asks how to end the document (write, hold or cancel), asks for confirmation, sends
        /// FinishDocument to the server and closes the form. The dictionary gives one caption per
        /// FinishType for both the buttons and the question. For Hold the question reads "Отложить
        /// документ &lt;number&gt; от &lt;date&gt;?".
        /// </summary>
        private void FinishDocument()
        {
// ReSharper disable SuggestUseVarKeywordEvident
            var finishTypeNames = new Dictionary<FinishType, string>();
// ReSharper restore SuggestUseVarKeywordEvident
            finishTypeNames[FinishType.Write] = "Завершить";
            finishTypeNames[FinishType.Hold] = "Отложить";
            finishTypeNames[FinishType.Cancel] = "Отменить";

            FinishType finishType;

            using (
                var actSelectForm = new SelectActionForm(SelectActionForm.ActionButton.GetBackButton(),
                                                         new SelectActionForm.ActionButton(
                                                             finishTypeNames[FinishType.Write],
                                                             FinishType.Write),
                                                         new SelectActionForm.ActionButton(
                                                             finishTypeNames[FinishType.Hold],
                                                             FinishType.Hold),
                                                         new SelectActionForm.ActionButton(
                                                             finishTypeNames[FinishType.Cancel],
                                                             FinishType.Cancel)))
            {
                // Cancel or Back leaves the document and the form untouched.
                if (actSelectForm.ShowDialog() != DialogResult.OK ||
                    actSelectForm.SelectionResult == SelectActionForm.BackAction)
                {
                    return;
                }

                finishType = (FinishType) actSelectForm.SelectionResult;
            }

            try
            {
                // The question uses the number and date of Program.Session.CurrentDocument, while
                // the server call below sends _document.
                string text = string.Format("{0} документ {1} от {2}?",
                                            finishTypeNames[finishType],
                                            Program.Session.CurrentDocument.Number,
                                            Program.Session.CurrentDocument.Date.ToString(
                                                Consts.DateShortTimeFormat));
                // Any answer other than Yes stops here without a server call.
                DialogResult result = Utils.ShowQuestionMessage(text);
                if (result != DialogResult.Yes)
                {
                    return;
                }

                using (var sa = new ServerAccess("завершения работы с документом"))
                {
                    sa.Service.FinishDocument(Program.Session.SessionId, _document, finishType, true);
                }

                // The form closes only after the server call returns. On an exception it stays
                // open.
                Close();
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при обработке нажатия на кнопку завершения", ex);
                // An invalid session gets its own message and ends the form with Abort; any other
                // error shows the generic dialog.
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(ex);
                }
            }
        }

        /// <summary>
        /// Callback of the watched line. When called off the UI thread (InvokeRequired), it posts
        /// itself again with BeginInvoke and returns, so logging and Render run only on the UI
        /// thread.
        /// </summary>
        private void OnLineChanged(object sender, EventArgs eventArgs)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnLineChanged), new[] {sender, eventArgs});
                return;
            }
            Program.Log.Info("Получено изменение строки на форме инвентаризации");
            Render();
        }

        /// <summary>
        /// Disposes the watched line as the form closes. It does not touch e, so closing is never
        /// cancelled here.
        /// </summary>
        private void OnFormTryClose(object sender, CancelEventArgs e)
        {
            Program.Log.Info("Закрывается форма инвентаризации");
            if (_line != null)
            {
                _line.Dispose();
            }
        }

        #region Event handlers

        private void OnMenuButtonPressed(object sender, EventArgs e)
        {
            ShowMenu();
        }

        private void OnMenuHotKeyPressed(object sender, KeyEventArgs e)
        {
            ShowMenu();
        }

        #endregion Event handlers

        /// <summary>
        /// First-pass barcode handling, run for every entry. It asks the server for a line or
        /// barcode candidates for _barcode, narrows several candidates with a product list, and
        /// asks for a characteristic when the product needs one. On success it selects the line
        /// without a quantity. Returns true only when a line was selected or binding through
        /// FindNomenclature succeeded. Cancels, not-found cases and exceptions return false, which
        /// OnBarcodeInputted uses to decide on its second pass.
        /// </summary>
        private bool ProcessBarcode(string barcode)
        {
            try
            {
                using (var sa = new ServerAccess("запроса строки по документу"))
                {
                    BarcodesOrSingleLine blr = sa.Service.GetBarcodesOrLine(Program.Session.SessionId, _barcode);
                    // A direct line match. The first barcode detail supplies the package.
                    if (blr.Line != null)
                    {
                        // пришла строка
                        AfterLineSelection(blr.Line, blr.BarcodeDetails.First().Barcode.Package);
                        return true;
                    }
                    BarcodeDto selectedBarcode = null;
                    var useCharacteristics = false;

                    // One candidate is taken as is; two or more go to a choice list. Unlike the
                    // second pass, this list has no barcode-text or quantity columns, and the
                    // quantity is not kept.
                    if (blr.BarcodeDetails != null && blr.BarcodeDetails.Count() == 1)
                    {
                        // нашли 1 ШК
                        selectedBarcode = blr.BarcodeDetails.Single().Barcode;
                    }
                    else if (blr.BarcodeDetails != null && blr.BarcodeDetails.Count() > 0)
                    {
                        // если нашли несколько штрихкодов
                        IEnumerable<BarcodeWrapper> bwr = blr.BarcodeDetails.Select(b => new BarcodeWrapper(b));
                        // Columns appear only where candidates differ. For example, two candidates
                        // for one product in packages "pcs" and "box" show only the package
                        // column.
                        bool showNomenclatureName = bwr.Select(x => x.Barcode.Nomenclature.Id).Distinct().Count() > 1;
                        bool showCharacteristicName =
                            bwr.Select(x => x.Barcode.Characteristic == null ? null : x.Barcode.Characteristic.Id).
                                Distinct().Count() > 1;
                        bool showPackageName = bwr.Select(x => x.Barcode.Package.Id).Distinct().Count() > 1;
                        if (_log != null)
                        {
                            _log.Debug("Пользователю показывается список для выбора товара");
                        }
                        using (
                            var selectBarcodeForm = new ListForm("Товар",
                                                                 "Выберите товар",
                                                                 bwr.OrderBy(x => x.NomenclatureName).ToList(),
                                                                 new DataSourceSetting
                                                                     {
                                                                         HideColumnsWoSettings = true,
                                                                         NullText = string.Empty
                                                                     },
                                                                 new ColumnSetting("NomenclatureName")
                                                                     {
                                                                         ColumnHeader = "Наименование",
                                                                         AutoWidthToFit = true,
                                                                         IsHidden = !showNomenclatureName
                                                                     },
                                                                 new ColumnSetting("CharacteristicName")
                                                                     {
                                                                         ColumnHeader = "Хар-ка",
                                                                         AutoWidthOnHeaderText = true,
                                                                         IsHidden = !showCharacteristicName
                                                                     },
                                                                 new ColumnSetting("PackageName")
                                                                     {
                                                                         ColumnHeader = "Упаковка",
                                                                         AutoWidthOnHeaderText = true,
                                                                         IsHidden = !showPackageName
                                                                     }))
                        {
                            DialogResult selectBarcodeResult = selectBarcodeForm.ShowDialog();
                            // Cancelling the list returns false with no message.
                            if (selectBarcodeResult != DialogResult.OK)
                            {
                                return false;
                            }
                            selectedBarcode = (selectBarcodeForm.SelectedItem as BarcodeWrapper).Barcode;
                        }
                    }
                    // The characteristic step is needed only when the product uses characteristics
                    // and the barcode does not fix one.
                    if (selectedBarcode != null && selectedBarcode.Nomenclature.UseCharacteristics &&
                        selectedBarcode.Characteristic == null)
                    {
                        useCharacteristics = true;
                    }

                    // Nothing is selected and the user may bind barcodes. Yes runs the search in
                    // binding mode and returns its result; No falls through to return false
                    // without a message.
                    if (selectedBarcode == null && Program.Session.User.CanAppendBarcode)
                    {
                        // спросить о привязке ШК
                        DialogResult result =
                            Utils.ShowQuestionMessage(
                                string.Format("Товар по штрихкоду {0} не найден! Привязать штрихкод к номенклатуре?",
                                              _barcode));
                        if (result == DialogResult.Yes)
                        {
                            return FindNomenclature(true);
                        }
                    }
                    else if (useCharacteristics)
                    {
                        // Получить варианты характеристик
                        NomenclatureOptions nomenclatureOptions =
                            sa.Service.GetNomenclatureOptions(Program.Session.SessionId, selectedBarcode.Nomenclature);

                        // Same rule as the second pass: offer a choice if characteristics exist or
                        // "none" is allowed; otherwise the scan is not found.
                        if (((nomenclatureOptions.Characteristics != null) &&
                             (nomenclatureOptions.Characteristics.Any())) ||
                            (nomenclatureOptions.AllowNoCharacteristic))
                        {
                            // Показать их для выбора
                            var characteristicWrappers = new List<CharacteristicWrapper>();

                            if (nomenclatureOptions.Characteristics != null)
                            {
                                characteristicWrappers =
                                    nomenclatureOptions.Characteristics.Select(
                                        ch => new CharacteristicWrapper(ch)).OrderBy(cw => cw.Name)
                                        .ToList();
                            }

                            if (nomenclatureOptions.AllowNoCharacteristic)
                            {
                                // The optional no-characteristic entry goes first, ahead of the
                                // sorted names.
                                characteristicWrappers.Insert(0, new CharacteristicWrapper(null));
                            }

                            if (_log != null)
                            {
                                _log.Debug("Пользователю показывается список для выбора характеристики");
                            }
                            using (
                                var selectCharacteristicForm = new ListForm("Характеристика",
                                                                            "Выберите характеристику",
                                                                            characteristicWrappers,
                                                                            new DataSourceSetting
                                                                                {
                                                                                    HideColumnsWoSettings = true,
                                                                                    NullText = string.Empty
                                                                                },
                                                                            new ColumnSetting("Name")
                                                                                {
                                                                                    ColumnHeader = "Наименование"
                                                                                }))
                            {
                                // Выбрать характеристику
                                DialogResult selectCharacteristicResult = selectCharacteristicForm.ShowDialog();
                                // Cancelling the characteristic list returns false silently.
                                if (selectCharacteristicResult != DialogResult.OK)
                                {
                                    return false;
                                }

                                selectedBarcode.Characteristic =
                                    (selectCharacteristicForm.SelectedItem as CharacteristicWrapper).Characteristic;

                                // Поискать строку по штрихкоду
                                LineInformation getLineResult1 =
                                    sa.Service.GetLine(Program.Session.SessionId, selectedBarcode.Nomenclature,
                                                       selectedBarcode.Characteristic, selectedBarcode.Package);
                                // A line exists for the chosen characteristic. It is selected
                                // without a quantity, which in single-piece mode adds 1.
                                if (getLineResult1 != null && getLineResult1.Line != null)
                                {
                                    AfterLineSelection(getLineResult1.Line, selectedBarcode.Package);
                                    return true;
                                }
                                _log.Warn(
                                    string.Format(
                                        "Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}",
                                        selectedBarcode.Nomenclature.Name,
                                        selectedBarcode.Characteristic != null ? selectedBarcode.Characteristic.Name : string.Empty,
                                        selectedBarcode.Package.Name));
                                Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                            }
                        }
                        else
                        {
                            // The log names the product that has no characteristic options; the
                            // user sees the not-found message.
                            _log.Warn(
                                string.Format("Для номенклатуры {0} отсутствуют характеристики",
                                              selectedBarcode.Nomenclature.Name));
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                        }
                    }
                    else
                    {
                        // Reached when nothing was selected and binding is not allowed, or when
                        // one barcode needing no characteristic was selected. In both cases the
                        // server sent no line, so the scan counts as not found.
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", _barcode));
                    }
                }
                // Every path that reaches this line has selected no line.
                return false;
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при обработке ШК", ex);
                // An invalid session gets its own message and aborts the form; other errors show
                // the generic dialog.
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Adds qty to the current line on the server and decides what happens to the line
        /// afterwards. Requires _line to be set. Watching is paused during the call, and a zero
        /// quantity skips the server but still counts as success. Then the line stays watched in
        /// single-piece mode, or is ended and disposed in quantity mode, before the barcode phase
        /// returns. After an error other than an invalid session, watching restarts and the phase
        /// stays, so a quantity-mode user can retry with the same operation id.
        /// </summary>
        private bool ProcessQty(decimal qty)
        {
            bool unhandledExceptionOccurred = false;
            try
            {
                // Paused before the server call and restarted or cancelled in finally, so the
                // wrapper does not stay paused whichever path runs.
                _line.PauseWatch();
                if (qty != 0)
                {
                    using (var sa = new ServerAccess("изменения количества по строке"))
                    {
                        // The package chosen at selection time and this line's operation id go
                        // with the quantity.
                        sa.Service.AddQtyToLine(Program.Session.SessionId, _line.Object, qty, true, _inputtedPackage,
                                                _operationId);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при обработке кол-ва", ex);
                // An invalid session leaves unhandledExceptionOccurred false, so finally still
                // clears the line and returns to the barcode phase while the form aborts.
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    unhandledExceptionOccurred = true;
                    Utils.ShowUnhandledExceptionMessage(ex);
                }
                return false;
            }
            finally
            {
                // Reached after success, a zero quantity or an invalid session.
                if (!unhandledExceptionOccurred)
                {
                    if (_isSinglePieceEntry)
                    {
                        // Single-piece mode keeps the line on screen and watched until the next
                        // scan replaces it.
                        _line.StartWatch();
                    }
                    else
                    {
                        // In quantity mode a line is finished after one entry. For example, typing
                        // 5 adds 5, the line is dropped, and the next scan selects a line anew.
                        _line.CancelWatch();
                        _line.Dispose();
                        _line = null;
                    }
                    CurrentPhase = _barcodePhase;
                }
                else
                {
                    // Unexpected error: the line is kept and watched again, and CurrentPhase is
                    // not changed.
                    _line.StartWatch();
                }
            }
        }

        /// <summary>
        /// Toggles the entry mode and saves it to Settings, so the next form built here starts in
        /// the same mode. Turning single-piece mode off disposes and clears the held line; turning
        /// it on keeps any line. The method neither calls Render nor changes the phase.
        /// </summary>
        private void SwitchEntryType()
        {
            _isSinglePieceEntry = !_isSinglePieceEntry;
            Settings.IsSinglePieceEntry = _isSinglePieceEntry;
            Settings.Save();

            if (!_isSinglePieceEntry && _line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        /// <summary>
        /// F5 handler, registered only for the barcode phase.
        /// </summary>
        private void OnSwitchEntryTypeHotKeyPressed(object sender, KeyEventArgs e)
        {
            SwitchEntryType();
        }
    }
}
