/*
 * Runs the scanning screen for one sales document on a handheld terminal: a scanned or chosen item
 * is turned into a document line by the web service, and the quantity the user confirms is added
 * to that line on the server. The form switches between a barcode phase and a quantity phase, and
 * the input fields and hot keys are registered with the phases in which they work. In single-piece
 * mode each successful scan adds its quantity at once and stays in the barcode phase; otherwise
 * the form moves to the quantity phase and waits for a number. The current line, its package, the
 * operation id, the last barcode and the filter mode are shared fields read by Render. Render also
 * runs whenever the watched line changes.
 */
using System;
using System.Collections.Generic;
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
using log4net;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Realization
{
    /// <summary>
    /// Форма обработки документа реализации
    /// </summary>
    public class RealizationForm : ApplicationForm
    {
        #region [ Фоновые данные ]

        /// <summary>
        /// Named logger used only for the debug and warning messages of barcode processing; every
        /// other message in this form goes through Program.Log.
        /// </summary>
        private static ILog _log = LogManager.GetLogger("RealizationForm");

        /// <summary>
        /// Пользовательские команды
        /// </summary>
        private enum CustomAction
        {
            /// <summary>
            /// Each value travels as the payload of a menu button built in ShowMenu and is cast
            /// back from SelectionResult to choose which action to run.
            /// </summary>
            Discrepancies,
            Search,
            Finish,

            SwitchFilter,
            BarcodeInput,

            SwitchEntryType,
        }

        /// <summary>
        /// Документ, с которым работает форма
        /// </summary>
        private DocumentDto _document;

        /// <summary>
        /// Идентификатор текущей операции, чтобы обрабатывать ввод штрихкода с ТСД
        /// </summary>
        private string _operationId;

        /// <summary>
        /// Признак, что используется поштучный ввод
        /// </summary>
        private bool _isSinglePieceEntry;

        #endregion

        /// <summary>
        /// Выбранная строка
        /// </summary>
        private ClientWatchableObject<DocumentLineDto> _line;

        /// <summary>
        /// Упаковка, которая была введена в режиме поштучного ввода
        /// </summary>
        private PackageDto _inputtedPackage;

        /// <summary>
        /// Режим фильтрации строк
        /// </summary>
        private FilterMode _mode;

        #region [ Контролы ]

        /// <summary>
        /// Rows kept so Render can hide them: the barcode row collapses only in the quantity phase
        /// with an empty barcode box outside single-piece mode, the quantity row collapses in
        /// single-piece mode, and the barcode info row is shown only in single-piece mode.
        /// </summary>
        private GridRow _barcodeRow;
        private GridRow _qtyRow;
        private GridRow _barcodeInfoRow;

        #endregion

        #region [ Бизнес-контролы ]

        /// <summary>
        /// The hint of each phase is built by a lambda that reads _line, so with no selected line
        /// both phases tell the user to finish the document instead of asking for input.
        /// </summary>
        private readonly Phase _barcodePhase;
        private readonly Phase _qtyPhase;

        /// <summary>
        /// Считанный штрихкод
        /// </summary>
        private string _barcode;

        /// <summary>
        /// Wrappers that tie the designer controls to phases and input sources; they are created in
        /// InitializeBusinessControls, which the constructor calls after InitializeComponent has
        /// created the controls they wrap.
        /// </summary>
        private InputField _barcodeField;
        private InputField _qtyField;
        private PushingButton _menuButton;
        private HotKey _menuHotKey;

        /// <summary>
        /// Up and Down move between document lines, but both handlers do nothing while the quantity
        /// box holds text, so the arrows stay free for editing.
        /// </summary>
        private HotKey _prevLineHotKey;
        private HotKey _nextLineHotKey;

        /// <summary>
        /// F2 opens the discrepancy form; its key combination is also shown on the matching menu
        /// button.
        /// </summary>
        private HotKey _processDiscrepanciesHotKey;

        /// <summary>
        /// F3 and F4 are bound to nomenclature search and document finishing, and both are usable
        /// in any phase.
        /// </summary>
        private HotKey _findNomenclatureHotKey;
        private HotKey _finishDocumentHotKey;

        /// <summary>
        /// F5 toggles single-piece entry, F6 toggles between the barcode and quantity phases, and
        /// F7 toggles the line filter.
        /// </summary>
        private HotKey _switchEntryTypeHotKey;
        private HotKey _inputBarcodeHotKey;
        private HotKey _switchFilterModeHotKey;
        #endregion

        /// <summary>
        /// Признак отображения имени пользователя
        /// </summary>
        public override bool ShowUserName
        {
            // Render fills UserNameLabel with the session user's full name.
            get { return true; }
        }

        public RealizationForm(DocumentDto document)
        {
            // Both phases have to exist before the business controls are registered, because those
            // controls list the phases in which they are available.
            _barcodePhase = new Phase("BarcodePhase", () => TranslationTools.Translate(_line != null ? "Считайте ШК товара" : "Завершайте документ"));
            _qtyPhase = new Phase("QtyPhase", () => TranslationTools.Translate(_line != null ? "Введите кол-во" : "Завершайте документ"));

            _document = document;
            // Single-piece mode starts from the persisted setting; SwitchEntryType writes the
            // setting back whenever the user toggles it.
            _isSinglePieceEntry = Settings.IsSinglePieceEntry;

            // The controls must exist before AllocateControls places them and
            // InitializeBusinessControls binds them, and the starting phase is set last, after
            // every business control is registered: barcode phase in single-piece mode, quantity
            // phase otherwise.
            InitializeComponent();

            // окно на весь экран
            WindowState = FormWindowState.Maximized;

            // для плавающего старого ТСД разположим контролы вручную
            AllocateControls();

            // приведение опорных контролов формы к бизнес-контролам
            InitializeBusinessControls();

            // фаза для штучного ввода
            CurrentPhase = _isSinglePieceEntry ? _barcodePhase : _qtyPhase;
        }

        /// <summary>
        /// Сверстать контролы.
        /// </summary>
        private void AllocateControls()
        {
            // First throws if the base layout holds no wrapper for UserNameLabel; its bottom
            // margin is cleared so the content grid sits directly below the user name.
            MainLayout.Content.OfType<ControlWrapper>().First(x => x.Control == UserNameLabel).Margin.Bottom = 0;

            // Rows get their indexes in the order they are added: 0 filter, 1 barcode input, 2
            // quantity input, 3 item name, 4 to 7 the detail pairs, 8 a stretching spacer that
            // pushes the menu button in row 9 to the bottom.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight); // фильтрация

            _barcodeRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            _qtyRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);

            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 3 + 3); // номенклатура
            _barcodeInfoRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight); // штрихкод
            // Rows 3 to 5 together take LabelHeight times 6: 3 times plus 3, then once, then twice
            // minus 3, so the extra 3 units of the name row are taken back here.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 2 - 3); // нет данных
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);

            ContentLayout.Rows.Add(SizeMode.Stretch, 1); // отступ
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            // Column 0 has a fixed width of 100 for the captions and column 1 takes the rest of
            // the width; wrappers that pass Cols.Count span both columns.
            ContentLayout.Cols.Add(SizeMode.Exact, 100); // костыль, т.к. на TSD2 авторазмер столбца двигает элементы
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // фильтрация
            ContentLayout.Content.Add(new ControlWrapper(FilterModeLabel, 0, 0, 1, ContentLayout.Cols.Count) { Margin = Layouts.Margin.ZeroMargin });

            // строка штрихкода
            ContentLayout.Content.Add(new ControlWrapper(BarcodeLabel, 1, 0) { WidthMode = SizeMode.Stretch, HeightMode = SizeMode.Auto, HorizontalAlignment = HorizontalAlignment.Left });
            // The input boxes sit in column 1 next to their captions; Render later toggles whole
            // rows rather than these controls.
            ContentLayout.Content.Add(new ControlWrapper(BarcodeTextBox, 1, 1));

            // строка количества
            ContentLayout.Content.Add(new ControlWrapper(QtyLabel, 2, 0) { WidthMode = SizeMode.Auto, HeightMode = SizeMode.Auto, HorizontalAlignment = HorizontalAlignment.Left });
            // The quantity label is sized automatically, unlike the barcode label, which stretches
            // across its cell.
            ContentLayout.Content.Add(new ControlWrapper(QtyTextBox, 2, 1));

            // номенклатура
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 3, 0, 1, ContentLayout.Cols.Count));

            // штрихкод
            ContentLayout.Content.Add(new ControlWrapper(BarcodeHeaderLabel, 4, 0));

            // характеристика
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicHeaderLabel, 5, 0));

            // упаковка
            ContentLayout.Content.Add(new ControlWrapper(PackageHeaderLabel, 6, 0));

            // оборот
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyHeaderLabel, 7, 0));

            // штрихкод
            ContentLayout.Content.Add(new ControlWrapper(BarcodeInfoLabel, 4, 1));

            // характеристика
            ContentLayout.Content.Add(new ControlWrapper(CharacteristicLabel, 5, 1));

            // упаковка
            ContentLayout.Content.Add(new ControlWrapper(PackageLabel, 6, 1));

            // факт / план
            ContentLayout.Content.Add(new ControlWrapper(FactPlanQtyLabel, 7, 1));

            // кнопка "Меню"
            ContentLayout.Content.Add(new ControlWrapper(MenuButton, 9, 0, 1, ContentLayout.Cols.Count));

            // Layout is calculated once, after every row, column and wrapper has been added.
            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Инициализация бизнес-контролов
        /// </summary>
        private void InitializeBusinessControls()
        {
            #region [ Ввод штрихкода ]

            // Barcodes can come from the keyboard or from the scanner; the handler is wrapped by
            // BusinessControlLogger before it is attached.
            _barcodeField = new InputField("BarcodeField")
            {
                TextBox = BarcodeTextBox,
                Label = BarcodeLabel,

                InputSource = InputSources.Keyboard | InputSources.BarcodeScanner,
            };
            // OnBarcodeInputted stores the barcode only when processing succeeds.
            _barcodeField.Inputted += BusinessControlLogger.WrapInputted(OnBarcodeInputted);

            // The barcode field is registered only with the barcode phase in all three sets, so it
            // takes input only there.
            _barcodeField.AvailablePhases.Add(_barcodePhase);
            _barcodeField.ResetPhases.Add(_barcodePhase);
            _barcodeField.InputSinkPhases.Add(_barcodePhase);
            BusinessControls.Add(_barcodeField);

            #endregion

            #region [ Ввод количества ]

            // The quantity field accepts only number symbols and also listens to the scanner; a
            // scan that arrives here is handled by OnQtyInputted as the next barcode, not as a
            // number.
            _qtyField = new InputField("QtyField")
            {
                TextBox = QtyTextBox,
                Label = QtyLabel,

                ValidSymbols = SymbolCategory.FloatNumbers,
                InputSource = InputSources.Keyboard | InputSources.BarcodeScanner,
                PutBarcodeToField = false,
                SelectAll = true,
            };
            _qtyField.Inputted += BusinessControlLogger.WrapInputted(OnQtyInputted);

            // The quantity field is available in the quantity phase only while a line is selected,
            // so with no line there is nowhere to enter a number.
            _qtyField.AvailablePhases.Add(_qtyPhase, () => _line != null);
            _qtyField.ResetPhases.Add(_barcodePhase);
            _qtyField.InputSinkPhases.Add(_qtyPhase);
            BusinessControls.Add(_qtyField);

            #endregion

            #region [ Меню ]

            // Escape and the F1 menu button both lead to ShowMenu; only the button handler is
            // wrapped by the logger.
            _menuHotKey = new HotKey("MenuHotKey")
            {
                Combination = Keys.Escape,
            };
            // Every hot key is available in any phase; ShowMenu still asks IsControlEnabled with
            // the current phase to enable the matching menu item.
            _menuHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _menuHotKey.Pressed += OnMenuHotKeyPressed;
            BusinessControls.Add(_menuHotKey);

            _menuButton = new PushingButton("MenuButton")
            {
                Button = MenuButton,
                HotKey = Keys.F1,
            };
            _menuButton.AvailablePhases.Add(Phase.AnyPhase);
            // F1 is the button's own hot key, which matches the "(F1)" in its caption.
            _menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);

            BusinessControls.Add(_menuButton);

            #endregion

            #region [ Расхождения ]

            // Discrepancy processing is reachable at any time and does not depend on the selected
            // line.
            _processDiscrepanciesHotKey = new HotKey("ProcessDiscrepanciesHotKey")
            {
                Combination = Keys.F2,
            };

            _processDiscrepanciesHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _processDiscrepanciesHotKey.Pressed += OnProcessDiscrepanciesHotKeyPressed;
            BusinessControls.Add(_processDiscrepanciesHotKey);

            #endregion

            #region [ Поиск номенклатуры ]

            // F3 opens the item search with the last stored barcode, but without binding a new
            // barcode.
            _findNomenclatureHotKey = new HotKey("FindNomenclatureHotKey")
            {
                Combination = Keys.F3,
            };

            _findNomenclatureHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _findNomenclatureHotKey.Pressed += OnFindNomenclatureHotKeyPressed;
            BusinessControls.Add(_findNomenclatureHotKey);

            #endregion

            #region [ Завершение документа ]

            // Finishing asks for the kind of finish and for confirmation before any server call.
            _finishDocumentHotKey = new HotKey("FinishDocumentHotKey")
            {
                Combination = Keys.F4,
            };

            _finishDocumentHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _finishDocumentHotKey.Pressed += OnFinishDocumentHotKeyPressed;
            BusinessControls.Add(_finishDocumentHotKey);

            #endregion

            #region [ Переход к полю ввода ШК / кол-ва ]

            // F5 flips single-piece entry and also resets the phase to match the new mode.
            _switchEntryTypeHotKey = new HotKey("SwitchEntryTypeHotKey")
            {
                Combination = Keys.F5
            };

            _switchEntryTypeHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _switchEntryTypeHotKey.Pressed += OnSwitchEntryTypeHotKeyPressed;
            BusinessControls.Add(_switchEntryTypeHotKey);

            // F6 swaps the phase; the matching menu item is disabled in single-piece mode, but the
            // hot key itself is not.
            _inputBarcodeHotKey = new HotKey("InputBarcodeHotKey")
            {
                Combination = Keys.F6
            };

            _inputBarcodeHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _inputBarcodeHotKey.Pressed += OnInputBarcodeHotKeyPressed;
            BusinessControls.Add(_inputBarcodeHotKey);

            #endregion

            #region [ Режим фильтрации ]

            // F7 is ignored while the quantity box holds text, as are the arrow keys.
            _switchFilterModeHotKey = new HotKey("SwitchFilterModeHotKey")
            {
                Combination = Keys.F7
            };

            _switchFilterModeHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _switchFilterModeHotKey.Pressed += OnSwitchFilterModeHotKeyPressed;
            BusinessControls.Add(_switchFilterModeHotKey);

            #endregion

            #region [ Переходы между строками ]

            // Up asks the server for the previous line that matches the current filter.
            _prevLineHotKey = new HotKey("PrevLineHotKey")
            {
                Combination = Keys.Up
            };

            _prevLineHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _prevLineHotKey.Pressed += OnPrevLineHotKeyPressed;
            BusinessControls.Add(_prevLineHotKey);

            // Down asks the server for the next line that matches the current filter.
            _nextLineHotKey = new HotKey("NextLineHotKey")
            {
                Combination = Keys.Down
            };

            _nextLineHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _nextLineHotKey.Pressed += OnNextLineHotKeyPressed;
            BusinessControls.Add(_nextLineHotKey);

            #endregion
        }

        /// <summary>
        /// Отобразить объект на форме
        /// </summary>
        public override void Render()
        {
            // The base is drawn first, and the form then overwrites its own labels from the
            // current fields.
            base.Render();

            // название формы
            TitleControl.Text = string.Format("Реализация {0}", _document.Number);

            // имя пользователя
            UserNameLabel.Text = Program.Session.User.FullName;

            // признак фильтрации
            switch (_mode)
            {
                // Discrepancy mode is marked with a crimson background so the user sees that lines
                // are filtered.
                case FilterMode.All:
                    FilterModeLabel.Text = "Все строки";
                    FilterModeLabel.BackColor = System.Drawing.SystemColors.Control;
                    break;
                case FilterMode.Uncompleted:
                    FilterModeLabel.Text = "Расхождения";
                    FilterModeLabel.BackColor = System.Drawing.Color.Crimson;
                    break;
            }

            // штрихкод
            BarcodeLabel.Text = _isSinglePieceEntry ? "Штрихкод (+1):" : "Штрихкод:";

            // строки ввода
            _barcodeRow.Visibility = (CurrentPhase == _qtyPhase && string.IsNullOrEmpty(BarcodeTextBox.Text) && !_isSinglePieceEntry)
                ? Visibility.Collapsed : Visibility.Visible;
            // The barcode row above stays visible in single-piece mode and in the barcode phase;
            // in the quantity phase it is hidden only while the barcode box is empty, for example
            // after arrow navigation outside single-piece mode.
            _qtyRow.Visibility = _isSinglePieceEntry ? Visibility.Collapsed : Visibility.Visible;
            _barcodeInfoRow.Visibility = _isSinglePieceEntry ? Visibility.Visible : Visibility.Collapsed;

            #region [ Строка ]

            // The name is cleared first so nothing from an earlier line remains when no line is
            // selected.
            NomenclatureNameLabel.Text = string.Empty;

            // Header and value labels are shown only with a selected line; otherwise only
            // NoDataLabel is visible.
            bool isSelected = _line != null;
            BarcodeHeaderLabel.Visible = isSelected;
            CharacteristicHeaderLabel.Visible = isSelected;
            PackageHeaderLabel.Visible = isSelected;
            FactPlanQtyHeaderLabel.Visible = isSelected;

            BarcodeInfoLabel.Visible = isSelected;
            CharacteristicLabel.Visible = isSelected;
            PackageLabel.Visible = isSelected;
            FactPlanQtyLabel.Visible = isSelected;

            NoDataLabel.Visible = !isSelected;
            #endregion

            // Without a line the message depends on the filter, and the method returns before
            // reading _line.
            if (!isSelected)
            {
                switch (_mode)
                {
                    case FilterMode.All:
                        NoDataLabel.Text = "Нет данных";
                        break;
                    case FilterMode.Uncompleted:
                        NoDataLabel.Text = "Нет расхождений";
                        break;
                }
                return;
            }

            // The item name and the characteristic come from the watched line, so a change pushed
            // by the watcher shows up on the next Render.
            NomenclatureNameLabel.Text = _line.Object.Nomenclature.Name;
            // In single-piece mode this shows the last successfully processed barcode, or the
            // barcode returned with the line on navigation.
            BarcodeInfoLabel.Text = _barcode;
            CharacteristicLabel.Text = (_line.Object.Characteristic != null) ? _line.Object.Characteristic.Name : string.Empty;
            // The package shown is the one that was entered or scanned, while the fact/plan text
            // uses the line's own package.
            PackageLabel.Text = (_inputtedPackage != null) ? _inputtedPackage.Name : string.Empty;
            // Invariant culture keeps a dot as the separator: FactQty 2.5 and GivenQty 10 with
            // package "box" give "2.5 / 10 box".
            FactPlanQtyLabel.Text = string.Format("{0} / {1} {2}", _line.Object.FactQty.ToString(System.Globalization.CultureInfo.InvariantCulture),
                _line.Object.GivenQty.ToString(System.Globalization.CultureInfo.InvariantCulture), (_line.Object.Package != null) ? _line.Object.Package.Name : string.Empty);
        }

        #region [ Обработка событий формы ]

        /// <summary>
        /// Обработка загрузки формы.
        /// </summary>
        private void OnFormLoading(object sender, EventArgs e)
        {
            // Loading starts navigation from no line in the forward direction, which asks the
            // server for the first line that matches the filter.
            Program.Log.InfoFormat("Загружается форма реализации");
            GoToNextLine(null, Direction.Forward);
        }

        /// <summary>
        /// Обработка после выделения строки
        /// </summary>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage, bool selectedFromUpDown)
        {
            // With no quantity, the single-piece branch adds 1 and the quantity box is cleared.
            AfterLineSelection(line, inputtedPackage, selectedFromUpDown, null);
        }

        /// <summary>
        /// Обработка после выделения строки
        /// </summary>
        /// <param name="line">Строка, которая выделилась</param>
        /// <param name="inputtedPackage">Упаковка, которая введена, если задан штрихкод, иначе - null</param>
        /// <param name="selectedFromUpDown">Признак, что строка была выделена переходом сверху или снизу, иначе - введённым штрихкодом или руками, в случае - true и line != null после объекта остается только поставить фокус</param>
        /// <param name="qty">Количество для обработки</param>
        private void AfterLineSelection(DocumentLineDto line, PackageDto inputtedPackage, bool selectedFromUpDown, decimal? qty)
        {
            // The old watcher is disposed before anything else, even when the new line is null, so
            // at most one line is watched at a time.
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }

            // With a null line the form is left with no selection; _inputtedPackage, _operationId
            // and the phase keep their old values.
            if (line == null)
            {
                return;
            }

            // The watcher calls OnLineChanged when the server reports a change to this line.
            _line = new ClientWatchableObject<DocumentLineDto>(line, OnLineChanged);
            _inputtedPackage = inputtedPackage;
            // A new operation id is made for every selection and is sent with each AddQtyToLine
            // for that selection.
            _operationId = Guid.NewGuid().ToString();

            // A scan in single-piece mode adds its quantity at once: 1 by default, or the quantity
            // that came with the barcode, such as 10 for a box barcode. The form stays in the
            // barcode phase, and ProcessQty's finally block starts the watch.
            if (_isSinglePieceEntry && !selectedFromUpDown)
            {
                decimal barcodeQty = qty.HasValue ? qty.Value : 1;
                ProcessQty(barcodeQty);
                CurrentPhase = _barcodePhase;
                return;
            }
            else if (_isSinglePieceEntry && selectedFromUpDown)
            {
                // A line reached by arrows in single-piece mode is only watched; no quantity is
                // added.
                _line.StartWatch();
                CurrentPhase = _barcodePhase;
                return;
            }

            // In normal mode the watch starts and the form waits in the quantity phase for a
            // number.
            _line.StartWatch();
            CurrentPhase = _qtyPhase;
            if (qty.HasValue)
            {
                // The box is prefilled with the barcode's quantity using the current culture,
                // unlike the invariant text in Render.
                QtyTextBox.Text = qty.Value.ToString();
            }
            else
            {
                QtyTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Обработка ответа от слежения за строкой
        /// </summary>
        private void OnLineChanged(object sender, EventArgs eventArgs)
        {
            // The watcher may call back on another thread, so the call is re-posted with
            // BeginInvoke and Render runs on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnLineChanged), new object[] { sender, eventArgs });
                return;
            }

            Program.Log.Info("Получено изменение строки на форме реализации");
            Render();
        }

        /// <summary>
        /// Обработка события ввода штрихкода
        /// </summary>
        private void OnBarcodeInputted(object sender, InputtedEventArgs e)
        {
            // An empty input is ignored and the stored barcode stays as it was.
            string barcode = e.Text;
            if (string.IsNullOrEmpty(barcode))
            {
                return;
            }

            // в случае ошибки будет необходим кастомный ввод со считанным ШК
            bool processRes = ProcessBarcode(barcode);
            // _barcode is replaced only when ProcessBarcode returns true, so a failed or cancelled
            // scan keeps the previous barcode for display and for F3 search.
            if (!processRes)
            {
                return;
            }

            // только успешная обработка штрихкода
            _barcode = barcode;
        }

        /// <summary>
        /// Обработка события ввода количества
        /// </summary>
        private void OnQtyInputted(object sender, InputtedEventArgs e)
        {
            // Holds the parsed number for both branches below.
            decimal? qty;

            // если ввели кол-во и сразу проскакал ШК, нужно спросить, что делать дальше

            // получен ШК в кол-ве
            if (e.Source == InputSources.BarcodeScanner)
            {
                // A scan that arrives while the quantity field is active is treated as the next
                // barcode, not as a quantity.
                string barcodeNext = e.Text;

                // если строку обработали переходом по стрелкам и кол-во не задано, делаем как просили
                if (string.IsNullOrEmpty(QtyTextBox.Text))
                {
                    // An empty quantity box means there is nothing to save, so the scan is
                    // processed as a barcode right away.
                    ProcessBarcode(barcodeNext);
                    return;
                }

                // For example, typing 5 and then scanning asks whether to keep 5 for the current
                // item: Yes saves it and then processes the scan, and any other answer drops the
                // 5.
                DialogResult dlgRes = Utils.ShowQuestionMessage(string.Format("Сохранить введённое количество '{0}' для товара {1}?",
                    QtyTextBox.Text, _line.Object.Nomenclature.Name));

                // ответили нет, просто обрабатываем операцию дальше, при ошибке будет кастомный ввод
                if (dlgRes != DialogResult.Yes)
                {
                    ProcessBarcode(barcodeNext);
                    return;
                }

                // обработка введённого ранее кол-ва
                qty = Utils.SafeParseDecimal(QtyTextBox.Text);
                // An unparsable number stops here, and the scanned barcode is dropped along with
                // it.
                if (!qty.HasValue)
                {
                    Utils.ShowErrorMessage("Некорректное число!");
                    return;
                }

                // Saving the typed quantity moves the form to the next line in normal mode; if
                // saving fails, the scan is not processed.
                bool success = ProcessQty(qty.Value);
                if (!success)
                {
                    return;
                }

                // если отвечено да, то нужно показать кастомный ввод при неудаче обработки просканированного ШК
                ProcessBarcode(barcodeNext);
                return;
            }

            // обработка ввода кол-ва
            qty = Utils.SafeParseDecimal(e.Text);
            // Keyboard input of a quantity: the text is parsed and, when valid, added to the
            // current line.
            if (!qty.HasValue)
            {
                Utils.ShowErrorMessage("Некорректное число!");
                return;
            }

            // The result is not checked here: failures are reported inside ProcessQty, and a 0
            // adds nothing and does not move to another line.
            ProcessQty(qty.Value);
        }

        /// <summary>
        /// Обработка горячей клавиши перехода к предыдущей строке.
        /// </summary>
        private void OnPrevLineHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // не обрабатываем на форме "Ввода кол-ва", чтобы можно было стрелками пользоваться
            if (!string.IsNullOrEmpty(QtyTextBox.Text))
            {
                // While a quantity is being typed, arrows belong to the text box.
                return;
            }

            // With no selected line the server is asked from no line, just as on load.
            GoToNextLine((_line != null) ? _line.Object : null, Direction.Back);
        }

        /// <summary>
        /// Обработка горячей клавиши перехода к следующей строке.
        /// </summary>
        private void OnNextLineHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // не обрабатываем на форме "Ввода кол-ва", чтобы можно было стрелками пользоваться
            if (!string.IsNullOrEmpty(QtyTextBox.Text))
            {
                return;
            }

            // The forward case mirrors the Up handler, with the same rule about the quantity box.
            GoToNextLine((_line != null) ? _line.Object : null, Direction.Forward);
        }

        /// <summary>
        /// Обработка нажатия на кнопку "Меню".
        /// </summary>
        private void OnMenuButtonPressed(object sender, EventArgs e)
        {
            // The button and the Escape key share one menu routine.
            ShowMenu();
        }

        /// <summary>
        /// Обработка нажатия на клавишу меню.
        /// </summary>
        private void OnMenuHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Escape opens the same menu as the F1 button.
            ShowMenu();
        }
        
        /// <summary>
        /// Вызов формы-меню
        /// </summary>
        private void ShowMenu()
        {
            // The entry-mode item offers the opposite of the current mode.
            string swiitchPieceEntryText = (_isSinglePieceEntry) ? Consts.SwitchOffText : Consts.SwitchOnText;
            string swiitchPieceEntryDescription = string.Format("{0} поштучный ввод", swiitchPieceEntryText);

            // Each menu item is enabled by the same phase check as its hot key and shows that key.
            // The phase item is disabled in single-piece mode, and its caption names the phase it
            // would switch to.
            using (var menuForm = new SelectActionForm(
                SelectActionForm.ActionButton.GetBackButton(),

                new SelectActionForm.ActionButton("Расхождения", CustomAction.Discrepancies) { Enabled = IsControlEnabled(_processDiscrepanciesHotKey, CurrentPhase), HotKey = _processDiscrepanciesHotKey.Combination },
                new SelectActionForm.ActionButton("Поиск номенклатуры", CustomAction.Search) { Enabled = IsControlEnabled(_findNomenclatureHotKey, CurrentPhase), HotKey = _findNomenclatureHotKey.Combination },

                new SelectActionForm.ActionButton("Завершить", CustomAction.Finish) { Enabled = IsControlEnabled(_finishDocumentHotKey, CurrentPhase), HotKey = _finishDocumentHotKey.Combination },
                new SelectActionForm.ActionButton(swiitchPieceEntryDescription, CustomAction.SwitchEntryType) { Enabled = IsControlEnabled(_switchEntryTypeHotKey, CurrentPhase), HotKey = _switchEntryTypeHotKey.Combination, },
                new SelectActionForm.ActionButton(CurrentPhase == _barcodePhase ? "Ввод количества" : "Ввод штрихкода", CustomAction.BarcodeInput) { Enabled = !_isSinglePieceEntry && IsControlEnabled(_inputBarcodeHotKey, CurrentPhase), HotKey = _inputBarcodeHotKey.Combination, },

                new SelectActionForm.ActionButton((_mode == FilterMode.Uncompleted) ? "Отображать все" : "Отображать расхождения", CustomAction.SwitchFilter) { Enabled = IsControlEnabled(_switchFilterModeHotKey, CurrentPhase), HotKey = _switchFilterModeHotKey.Combination, }))
            {
                // при ошибке уходим в основную форму
                if (menuForm.ShowDialog() != DialogResult.OK || menuForm.SelectionResult == SelectActionForm.BackAction)
                {
                    // A cancelled dialog or the back button returns to the form without any
                    // action.
                    return;
                }
                // The payload given to the chosen ActionButton is cast back to pick the action.
                CustomAction command = (CustomAction)menuForm.SelectionResult;
                switch (command)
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
                    case CustomAction.BarcodeInput:
                        ProcessInputBarcode();
                        break;
                    case CustomAction.SwitchFilter:
                        ProcessSwitchFilter();
                        break;
                }
            }
        }

        /// <summary>
        /// Обработка переключения на форму корректировки расхождений.
        /// </summary>
        private void OnProcessDiscrepanciesHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // F2 runs the same discrepancy routine as the menu item.
            ProcessDiscrepancies();
        }

        /// <summary>
        /// Обработка ввода штрихкода
        /// </summary>
        /// <param name="barcode">Штрихкод</param>
        private bool ProcessBarcode(string barcode)
        {
            // The server is asked first for a finished line. Failing that, the barcode detail is
            // settled by a list if there are several, then the characteristic by a second list if
            // the item needs one but the barcode lacks it, and the line is then looked up by item,
            // characteristic and package. Returns true only when a line was selected, or with the
            // result of the binding flow.
            try
            {
                // All server calls of one scan share this access object, which is disposed when
                // the scan ends.
                using (ServerAccess wrapper = new ServerAccess("запроса строки по документу"))
                {
                    BarcodesOrSingleLine lineResult = wrapper.Service.GetBarcodesOrLine(Program.Session.SessionId, barcode);

                    // строка - выход
                    if (lineResult.Line != null)
                    {
                        // A direct hit takes the package from the first barcode detail and the
                        // quantity from the server's reply.
                        AfterLineSelection(lineResult.Line, lineResult.BarcodeDetails.First().Barcode.Package, false, lineResult.Qty);
                        return true;
                    }

                    // Both stay null when the server returns no barcode details, which leads to
                    // the not-found branches below.
                    BarcodeDto barcodeDto = null;
                    decimal? qty = null;

                    // сложный штрихкод, выберем детали какие выведем в список
                    if (lineResult.BarcodeDetails != null && lineResult.BarcodeDetails.Count() > 1)
                    {
                        var barcodeWrappers = lineResult.BarcodeDetails.Select(b => new BarcodeWrapper(b));

                        // A column is shown only when its values differ among the candidates: for
                        // two details with the same text and item but packages "piece" and "box"
                        // with quantities 1 and 10, only the Package and Qty columns are visible.
                        bool showBarcodeText = barcodeWrappers.Select(x => x.Barcode.BarcodeText).Distinct().Count() > 1;
                        bool showNomenclatureName = barcodeWrappers.Select(x => x.Barcode.Nomenclature.Id).Distinct().Count() > 1;
                        // A missing characteristic maps to a null key, so one detail without a
                        // characteristic and one with a characteristic count as two distinct
                        // values.
                        bool showCharacteristic = barcodeWrappers.Select(x => (x.Barcode.Characteristic != null ? x.Barcode.Characteristic.Id : null)).Distinct().Count() > 1;
                        bool showPackage = barcodeWrappers.Select(x => x.Barcode.Package.Id).Distinct().Count() > 1;
                        bool showQty = barcodeWrappers.Select(x => x.Qty).Distinct().Count() > 1;

                        _log.Debug("Пользователю показывается список для выбора товара");
                        using (var dialog = new ListForm("Товар", "Выберите товар", barcodeWrappers.OrderBy(x => x.NomenclatureName).ToList(), new DataSourceSetting() { HideColumnsWoSettings = true, NullText = string.Empty },
                            new ColumnSetting("BarcodeText") { ColumnHeader = "Штрихкод", AutoWidthToFit = true, IsHidden = !showBarcodeText },
                            new ColumnSetting("NomenclatureName") { ColumnHeader = "Наименование", AutoWidthToFit = true, IsHidden = !showNomenclatureName },
                            new ColumnSetting("CharacteristicName") { ColumnHeader = "Хар-ка", AutoWidthOnHeaderText = true, IsHidden = !showCharacteristic },
                            new ColumnSetting("PackageName") { ColumnHeader = "Упаковка", AutoWidthOnHeaderText = true, IsHidden = !showPackage },
                            new ColumnSetting("Qty") { ColumnHeader = "Кол-во", AutoWidthOnHeaderText = true, IsHidden = !showQty }))
                        {
                            // Cancelling the choice ends the scan without a selection.
                            DialogResult dlgRes = dialog.ShowDialog();
                            if (dlgRes != DialogResult.OK)
                            {
                                return false;
                            }

                            // The chosen wrapper provides both the barcode and its quantity.
                            barcodeDto = (dialog.SelectedItem as BarcodeWrapper).Barcode;
                            qty = (dialog.SelectedItem as BarcodeWrapper).Qty;
                        }
                    }
                    else if (lineResult.BarcodeDetails != null && lineResult.BarcodeDetails.Count() == 1)
                    {
                        // взяли единственный штрихкод
                        var barcodeWrapper = new BarcodeWrapper(lineResult.BarcodeDetails.Single());
                        // A single detail is used without asking the user.
                        barcodeDto = barcodeWrapper.Barcode;
                        qty = barcodeWrapper.Qty;
                    }

                    // по штрихкоду однозначно определилась номенклатура, остальное - описано в штрихкоде
                    if (barcodeDto != null && barcodeDto.Nomenclature.UseCharacteristics && barcodeDto.Characteristic == null)
                    {
                        // The item uses characteristics but the barcode names none, so the allowed
                        // characteristics are requested from the server.
                        NomenclatureOptions optionsResult = wrapper.Service.GetNomenclatureOptions(Program.Session.SessionId, barcodeDto.Nomenclature);

                        // The && binds tighter than ||, so the list is shown when there are
                        // characteristics or when leaving it empty is allowed.
                        if (optionsResult.Characteristics != null && optionsResult.Characteristics.Any() || optionsResult.AllowNoCharacteristic)
                        {
                            var characteristicsWrappers = new List<CharacteristicWrapper>();

                            if (optionsResult.Characteristics != null)
                            {
                                // Characteristics are sorted by name.
                                characteristicsWrappers = optionsResult.Characteristics.Select(ch => new CharacteristicWrapper(ch)).OrderBy(cw => cw.Name).ToList();
                            }

                            if (optionsResult.AllowNoCharacteristic)
                            {
                                // The empty choice is placed first and stands for "no
                                // characteristic".
                                characteristicsWrappers.Insert(0, new CharacteristicWrapper(null));
                            }

                            _log.Debug("Пользователю показывается список для выбора характеристики");
                            using (var frm = new ListForm("Характеристика", "Выберите характеристику", characteristicsWrappers, new DataSourceSetting() { HideColumnsWoSettings = true, NullText = string.Empty },
                                new ColumnSetting("Name") { ColumnHeader = "Наименование" }))
                            {
                                if (frm.ShowDialog() != DialogResult.OK)
                                {
                                    return false;
                                }

                                // The chosen characteristic is written into the barcode object,
                                // and the line lookup below uses that object.
                                barcodeDto.Characteristic = (frm.SelectedItem as CharacteristicWrapper).Characteristic;
                            }
                        }
                        else
                        {
                            // Neither characteristics nor an empty choice are available, so the
                            // scan is reported as not found.
                            _log.Warn(string.Format("Для номенклатуры {0} отсутствуют характеристики", barcodeDto.Nomenclature.Name));
                            Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", barcode));
                            return false;
                        }
                    }

                    // по штрихкоду не определилась номенклатура
                    if (barcodeDto == null && Program.Session.User.CanAppendBarcode)
                    {
                        // For an unknown barcode, a user with the append right is offered binding;
                        // answering No falls through to return false without a warning, while a
                        // user without the right only gets the warning in the last branch.
                        DialogResult res = Utils.ShowQuestionMessage(string.Format("Товар по штрихкоду {0} не найден! Привязать штрихкод к номенклатуре?", barcode));
                        if (res == DialogResult.Yes)
                        {
                            // The scanned barcode is passed explicitly because _barcode has not
                            // yet been updated for this scan.
                            return FindNomenclature(barcode, true);
                        }
                    }
                    else if (barcodeDto != null)
                    {
                        // The line is looked up by item, characteristic and package together.
                        LineInformation lineRes = wrapper.Service.GetLine(Program.Session.SessionId, barcodeDto.Nomenclature, barcodeDto.Characteristic, barcodeDto.Package);
                        if (lineRes != null && lineRes.Line != null)
                        {
                            AfterLineSelection(lineRes.Line, barcodeDto.Package, false, qty);
                            return true;
                        }
                        // The log records which combination had no line; the user only sees the
                        // not-found message.
                        _log.Warn(string.Format("Не найдена строка для параметров: номенклатура - {0}, характеристика - {1}, упаковка - {2}",
                            barcodeDto.Nomenclature.Name, (barcodeDto.Characteristic != null) ? barcodeDto.Characteristic.Name : string.Empty, barcodeDto.Package.Name));
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", barcode));
                    }
                    else
                    {
                        Utils.ShowWarningMessage(string.Format("Товар по штрихкоду {0} не найден!", barcode));
                    }
                    // Every path that selects no line ends here.
                    return false;
                }
            }
            catch (Exception exc)
            {
                // An invalid session sets the form's DialogResult to Abort, the same value it
                // passes on from child dialogs; any other error is shown and the scan fails.
                Program.Log.Error("Ошибка при обработке ШК", exc);
                if (FaultCodes.IsInvalidSession(exc))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(exc);
                }
                return false;
            }
        }

        /// <summary>
        /// Обработка ввода кол-ва
        /// </summary>
        /// <param name="qty">Кол-во</param>
        private bool ProcessQty(decimal qty)
        {
            // Flow: pause the watcher, send a nonzero quantity to the server, and in normal mode
            // advance to the next line; the finally block clears the barcode box and restarts
            // watching whatever line is then current.
            bool exceptionShown = false;
            try
            {
                // пауза для избежания всяческих задержек
                _line.PauseWatch();

                // A zero quantity sends nothing and does not advance, but still counts as success.
                if (qty != 0)
                {
                    using (ServerAccess wrapper = new ServerAccess("изменения количества по строке"))
                    {
                        // The operation id of the current selection goes with each addition, so
                        // additions made on one selection share it.
                        wrapper.Service.AddQtyToLine(Program.Session.SessionId, _line.Object, qty, true, _inputtedPackage, _operationId);
                    }

                    if (!_isSinglePieceEntry)
                    {
                        // Advancing replaces _line, so the finally block below restarts the watch
                        // on the new line.
                        GoToNextLine((_line != null) ? _line.Object : null, Direction.Forward);
                    }
                }
                // True is returned for zero as well as for a saved quantity.
                return true;
            }
            catch (Exception exc)
            {
                Program.Log.Error("Ошибка при обработке кол-ва", exc);
                if (FaultCodes.IsInvalidSession(exc))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    // After a general error the barcode box keeps its text; after an invalid
                    // session it is cleared.
                    exceptionShown = true;
                    Utils.ShowUnhandledExceptionMessage(exc);
                }
                return false;
            }
            finally
            {
                // On success, and on the invalid-session path, the barcode box is emptied.
                if (!exceptionShown)
                {
                    BarcodeTextBox.Text = string.Empty;
                }

                // _line can be null after advancing past the last matching line, so the watch
                // restarts only when a line exists.
                if (_line != null)
                {
                    _line.StartWatch();
                }
            }
        }

        /// <summary>
        /// Обработка нажатия на клавишу переключения режима фильтрации.
        /// </summary>
        private void OnSwitchFilterModeHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // F7 shares its routine with the menu item.
            ProcessSwitchFilter();
        }

        /// <summary>
        /// Обработка горячей клавиши перехода на форму поиска номенклатуры.
        /// </summary>
        private void OnFindNomenclatureHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Search without binding uses the last stored barcode.
            FindNomenclature();
        }

        /// <summary>
        /// Обработка нажатия на клавишу завершения документа.
        /// </summary>
        private void OnFinishDocumentHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // F4 runs the same finish routine as the menu item.
            FinishDocument();
        }

        private void OnInputBarcodeHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // F6 toggles the phase directly, with no check of single-piece mode.
            ProcessInputBarcode();
        }
        #endregion

        #region [ Внутренние методы ]

        /// <summary>
        /// Перейти к следующей строке
        /// </summary>
        private void GoToNextLine(DocumentLineDto currentLine, Direction direction)
        {
            // Asks the server for the line next to currentLine in the given direction under the
            // current filter. If none is returned, a second call starts from no line in the
            // opposite direction. The result is selected as arrow navigation, so no quantity is
            // added.
            try
            {
                using (ServerAccess wrapper = new ServerAccess("перехода к следующей строке"))
                {
                    LineInformation result = wrapper.Service.GetNextLine(Program.Session.SessionId, currentLine, direction, true, _mode, true);

                    // дошли до конца, идем с другой стороны
                    if (result.Line == null)
                    {
                        result = wrapper.Service.GetNextLine(Program.Session.SessionId, null, (direction == Direction.Forward) ? Direction.Back : Direction.Forward, true, _mode, true);
                    }

                    // The line's own package becomes the entered package, and the displayed
                    // barcode comes from the server or is cleared.
                    PackageDto inputtedPackage = (result.Line != null) ? result.Line.Package : null;
                    _barcode = (result.Barcode != null) ? result.Barcode.BarcodeText : string.Empty;
                    AfterLineSelection(result.Line, inputtedPackage, true);
                }
            }
            catch (Exception exc)
            {
                // Any error here closes the form, including during loading.
                Program.Log.Error("Ошибка при запуске документа", exc);
                Utils.ShowUnhandledExceptionMessage(exc);
                Close();
            }
        }

        /// <summary>
        /// Переключить фильтр
        /// </summary>
        private void ProcessSwitchFilter()
        {
            // не обрабатываем на форме "Ввода кол-ва", чтобы можно было стрелками пользоваться
            if (!string.IsNullOrEmpty(QtyTextBox.Text))
            {
                // The filter cannot be switched while a quantity is being typed.
                return;
            }

            // The two modes alternate: All becomes Uncompleted and Uncompleted becomes All.
            switch (_mode)
            {
                case FilterMode.All:
                    _mode = FilterMode.Uncompleted;
                    break;
                case FilterMode.Uncompleted:
                    _mode = FilterMode.All;
                    break;
            }

            // строка не подходит под фильтр, переходим к следующей
            if (_line == null || (_mode == FilterMode.Uncompleted && _line.Object.FactQty >= _line.Object.GivenQty))
            {
                // The form moves forward when no line is selected, or when discrepancy mode hides
                // the current line because it is complete, for example FactQty 10 of GivenQty 10;
                // switching back to All keeps the current line.
                GoToNextLine((_line != null) ? _line.Object : null, Direction.Forward);
            }
        }

        /// <summary>
        /// Обработка кнопки переключения фаз
        /// </summary>
        private void ProcessInputBarcode()
        {
            // Toggles between the two phases; this does not change the entry mode.
            if (CurrentPhase == _barcodePhase)
            {
                CurrentPhase = _qtyPhase;
                return;
            }
            CurrentPhase = _barcodePhase;
        }

        /// <summary>
        /// Перейти на форму выбора номенклатуры
        /// </summary>
        /// <returns>Признак, что удалось (true) / что не удалось (false) перейти к формам поиска и обработки</returns>
        private bool FindNomenclature()
        {
            // Search with the last stored barcode and without binding.
            return FindNomenclature(_barcode, false);
        }

        /// <summary>
        /// Перейти на форму выбора номенклатуры
        /// </summary>
        /// <returns>Признак, что удалось (true) / что не удалось (false) перейти к формам поиска и обработки</returns>
        private bool FindNomenclature(bool newBarcodeAdd)
        {
            // Search with the last stored barcode and with the binding choice given by the caller.
            return FindNomenclature(_barcode, newBarcodeAdd);
        }

        /// <summary>
        /// Перейти на форму выбора номенклатуры
        /// </summary>
        /// <returns>Признак, что удалось (true) / что не удалось (false) перейти к формам поиска и обработки</returns>
        private bool FindNomenclature(string barcode, bool newBarcodeAdd)
        {
            // Opens the item picker and, when binding, asks for confirmation and adds the barcode
            // on the server. It then fetches the line for the chosen item, characteristic and
            // package and selects it. Returns false when the user cancels at any step or an error
            // occurs.
            try
            {
                // если был выбран товар
                NomenclatureDto nomenclature;
                CharacteristicDto characteristic;
                PackageDto package;

                using (var frm = new SelectNomenclatureForm())
                {
                    DialogResult dlgRes = frm.ShowDialog();

                    if (dlgRes == DialogResult.Abort)
                    {
                        // Abort from the picker is passed on to this form's own result.
                        DialogResult = DialogResult.Abort;
                    }

                    // любой другой исход считаем нормальным и не обрабатываем
                    if (dlgRes != DialogResult.OK)
                    {
                        // Any other result that is not OK ends the search quietly.
                        return false;
                    }

                    nomenclature = frm.Nomenclature;
                    characteristic = frm.Characteristic;
                    package = frm.Package;

                    // признак кнопки обзор
                    if (nomenclature == null)
                    {
                        // A null item with an OK result also ends the search without selecting
                        // anything.
                        return false;
                    }

                    if (newBarcodeAdd)
                    {
                        // The confirmation lists the item, the characteristic only if one was
                        // chosen, the package and the barcode, one per line, for example "Milk",
                        // "Package: box", "Barcode: 123".
                        string characteristicInfo = (characteristic == null) ? string.Empty : string.Format("Характеристика: {0}\r\n", characteristic.Name);
                        string binaryInfo = string.Format("{0}\r\n{1}Упаковка: {2}\r\nШтрихкод: {3}", nomenclature.Name, characteristicInfo, package.Name, barcode);

                        Program.Log.InfoFormat("Показ окна подтверждения привязки штрихкода: \"{0}\"", binaryInfo);
                        using (SelectActionForm attachForm = new SelectActionForm("Привязка штрихкода", binaryInfo, 96,
                            new SelectActionForm.ActionButton("Привязать", true),
                            new SelectActionForm.ActionButton("Отменить", false)))
                        {
                            // Cancelling, going back or choosing "Отменить" (payload false) ends
                            // the search before anything is sent to the server.
                            if ((attachForm.ShowDialog() != DialogResult.OK) || (attachForm.SelectionResult == SelectActionForm.BackAction) || !(bool)attachForm.SelectionResult)
                            {
                                Program.Log.InfoFormat("Привязка ШК отменена, выход из окна выбора номенклатуры");
                                return false;
                            }
                            Program.Log.InfoFormat("Привязка ШК произведена, продолжение работы с номенклатурой");
                        }
                    }
                }

                // получим строку
                using (ServerAccess wrapper = new ServerAccess("добавления строки по номенклатуре"))
                {
                    // Stays empty unless a new barcode is bound, and decides which barcode text is
                    // shown below.
                    string barcodeText = string.Empty;
                    if (newBarcodeAdd)
                    {
                        // добавим ШК и найдем строку
                        BarcodeDto barcodeOut = wrapper.Service.AddBarcode(Program.Session.SessionId, barcode, nomenclature, characteristic, package);
                        // The text returned by the server for the new barcode is the one
                        // displayed.
                        barcodeText = barcodeOut.BarcodeText;
                    }

                    // обработаем результат запроса
                    LineInformation lineRes = wrapper.Service.GetLine(Program.Session.SessionId, nomenclature, characteristic, package);

                    // если найдены - выходим
                    if (lineRes != null)
                    {
                        // показываем без блокировки формы
                        if (!string.IsNullOrEmpty(barcodeText))
                        {
                            // A newly bound barcode is shown first, then the line's own barcode,
                            // and otherwise the box is cleared.
                            BarcodeTextBox.Text = barcodeText;
                        }
                        else
                        {
                            if (lineRes.Barcode != null)
                            {
                                BarcodeTextBox.Text = lineRes.Barcode.BarcodeText;
                            }
                            else
                            {
                                BarcodeTextBox.Text = string.Empty;
                            }
                        }

                        // A reply with no line clears the selection, and true is still returned.
                        AfterLineSelection(lineRes.Line, package, false);
                    }
                }
                // True means the picker and the server steps completed, not that a line was found.
                return true;
            }
            catch (Exception exc)
            {
                // Errors here are shown but not logged, and there is no invalid-session handling
                // as in the other server calls.
                Utils.ShowUnhandledExceptionMessage(exc);
                return false;
            }
        }

        /// <summary>
        /// Запустить обработку расхождений
        /// </summary>
        private void ProcessDiscrepancies()
        {
            // The discrepancy form works on the same document; an Abort result is passed on to
            // this form.
            using (var frm = new DiffLinesForm(_document))
            {
                DialogResult dlgRes = frm.ShowDialog();
                if (dlgRes == DialogResult.Abort)
                {
                    DialogResult = DialogResult.Abort;
                }
            }
        }

        /// <summary>
        /// Завершить документ
        /// </summary>
        private void FinishDocument()
        {
            // выбор варианта завершения документа
            FinishType finishType;

            // The same labels are used for the buttons and to begin the confirmation question, so
            // both show the same word.
            var finishActionLabels = new Dictionary<FinishType, string>();
            finishActionLabels[FinishType.Write] = "Завершить";
            finishActionLabels[FinishType.Hold] = "Отложить";
            finishActionLabels[FinishType.Cancel] = "Отменить";

            using (SelectActionForm frm = new SelectActionForm(
                SelectActionForm.ActionButton.GetBackButton(),
                new SelectActionForm.ActionButton(finishActionLabels[FinishType.Write], FinishType.Write),
                new SelectActionForm.ActionButton(finishActionLabels[FinishType.Hold], FinishType.Hold),
                new SelectActionForm.ActionButton(finishActionLabels[FinishType.Cancel], FinishType.Cancel)))
            {
                // при ошибке уходим в основную форму
                if (frm.ShowDialog() != DialogResult.OK || frm.SelectionResult == SelectActionForm.BackAction)
                {
                    // Back or a cancelled dialog leaves the document open.
                    return;
                }
                // The payload of the chosen button is the finish type.
                finishType = (FinishType)frm.SelectionResult;
            }

            try
            {
                // закрытие документа
                using (ServerAccess wrapper = new ServerAccess("завершения работы с документом"))
                {
                    // диалог подтверждения реализации документа
                    string forRealizationText = string.Format("{0} документ {1} от {2}?", finishActionLabels[finishType],
                        Program.Session.CurrentDocument.Number, Program.Session.CurrentDocument.Date.ToString(Consts.DateShortTimeFormat));

                    // Only a full finish checks the document state on the server first.
                    if (finishType == FinishType.Write)
                    {
                        DocumentState state;
                        bool stateRes;
                        // The state comes back through out parameters; a false flag stops the
                        // finish with an error message.
                        wrapper.Service.GetDocumentState(Program.Session.SessionId, out state, out stateRes);

                        if (!stateRes)
                        {
                            Utils.ShowErrorMessage("Серверная ошибка!");
                            return;
                        }

                        // An incomplete document gets a warning prefix, for example "Документ
                        // обработан не полностью! Завершить документ …?"; other states add no
                        // prefix.
                        switch (state)
                        {
                            case DocumentState.IncompleteLines:
                                forRealizationText = "Документ обработан не полностью! " + forRealizationText;
                                break;
                            case DocumentState.OverdeliveryLines:
                                forRealizationText = "В документе есть превышение! " + forRealizationText;
                                break;
                        }
                    }

                    // Any answer other than Yes leaves the document open.
                    DialogResult questionResult = Utils.ShowQuestionMessage(forRealizationText);
                    if (questionResult != DialogResult.Yes)
                    {
                        return;
                    }

                    // завершение работы
                    wrapper.Service.FinishDocument(Program.Session.SessionId, _document, finishType, true);
                }

                // The form closes only after the server call has succeeded.
                Close();
            }
            catch (Exception exc)
            {
                // An invalid session aborts the form; any other error is shown and the form stays
                // open.
                Program.Log.Error("Ошибка при обработке нажатия на кнопку завершения", exc);
                if (FaultCodes.IsInvalidSession(exc))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(exc);
                }
            }
        }

        /// <summary>
        /// Обработка случайного закрытия формы
        /// </summary>
        private void OnFormTryClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the line watcher is released, and closing is not cancelled.
            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }
        }

        /// <summary>
        /// Переключить поштучный ввод.
        /// </summary>
        private void SwitchEntryType()
        {
            // The phase follows the new mode: barcode phase for single-piece entry, quantity phase
            // otherwise.
            _isSinglePieceEntry = !_isSinglePieceEntry;
            CurrentPhase = _isSinglePieceEntry ? _barcodePhase : _qtyPhase;

            // The setting is saved at once, so the next form created starts in the same mode.
            Settings.IsSinglePieceEntry = _isSinglePieceEntry;
            Settings.Save();
        }

        /// <summary>
        /// Обработка нажатия на клавишу переключения поштучного ввода.
        /// </summary>
        private void OnSwitchEntryTypeHotKeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // F5 toggles the mode in the same way as the menu item.
            SwitchEntryType();
        }

        #endregion

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit dispose and only if it
            // exists; the base class is always disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [ Код, автоматически созданный конструктором форм ]

        /// <summary>
        /// Container for components; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Creates the controls for a 240 by 320 screen. The sample texts are replaced by Render
        /// for a selected line, and the label texts and visibility are set again on every render.
        /// TryClose and Loading are wired here to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.MenuButton = new System.Windows.Forms.Button();
            this.CharacteristicLabel = new System.Windows.Forms.Label();
            this.PackageLabel = new System.Windows.Forms.Label();
            this.PackageHeaderLabel = new System.Windows.Forms.Label();
            this.CharacteristicHeaderLabel = new System.Windows.Forms.Label();
            this.NomenclatureNameLabel = new System.Windows.Forms.Label();
            this.QtyLabel = new System.Windows.Forms.Label();
            this.BarcodeLabel = new System.Windows.Forms.Label();
            this.QtyTextBox = new System.Windows.Forms.TextBox();
            this.BarcodeTextBox = new System.Windows.Forms.TextBox();
            this.NoDataLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyHeaderLabel = new System.Windows.Forms.Label();
            this.FilterModeLabel = new System.Windows.Forms.Label();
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
            this.TitleLabel.Text = "Реализация";
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
            this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // MenuButton
            // 
            this.MenuButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.MenuButton.Location = new System.Drawing.Point(122, 262);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new System.Drawing.Size(115, 32);
            this.MenuButton.TabIndex = 2;
            this.MenuButton.Text = "Меню (F1)";
            // 
            // CharacteristicLabel
            // 
            this.CharacteristicLabel.Location = new System.Drawing.Point(125, 189);
            this.CharacteristicLabel.Name = "CharacteristicLabel";
            this.CharacteristicLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicLabel.Text = "норм";
            // 
            // PackageLabel
            // 
            this.PackageLabel.Location = new System.Drawing.Point(125, 208);
            this.PackageLabel.Name = "PackageLabel";
            this.PackageLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageLabel.Text = "ящик";
            // 
            // PackageHeaderLabel
            // 
            this.PackageHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.PackageHeaderLabel.Location = new System.Drawing.Point(3, 208);
            this.PackageHeaderLabel.Name = "PackageHeaderLabel";
            this.PackageHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageHeaderLabel.Text = "Упаковка:";
            // 
            // CharacteristicHeaderLabel
            // 
            this.CharacteristicHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CharacteristicHeaderLabel.Location = new System.Drawing.Point(3, 189);
            this.CharacteristicHeaderLabel.Name = "CharacteristicHeaderLabel";
            this.CharacteristicHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicHeaderLabel.Text = "Хар-ка:";
            // 
            // NomenclatureNameLabel
            // 
            this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 119);
            this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 52);
            this.NomenclatureNameLabel.Text = "Наименование";
            this.NomenclatureNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // QtyLabel
            // 
            this.QtyLabel.Location = new System.Drawing.Point(3, 93);
            this.QtyLabel.Name = "QtyLabel";
            this.QtyLabel.Size = new System.Drawing.Size(65, 15);
            this.QtyLabel.Text = "Кол-во:";
            // 
            // BarcodeLabel
            // 
            this.BarcodeLabel.Location = new System.Drawing.Point(3, 64);
            this.BarcodeLabel.Name = "BarcodeLabel";
            this.BarcodeLabel.Size = new System.Drawing.Size(86, 15);
            this.BarcodeLabel.Text = "Штрихкод:";
            // 
            // QtyTextBox
            // 
            this.QtyTextBox.Location = new System.Drawing.Point(95, 93);
            this.QtyTextBox.Name = "QtyTextBox";
            this.QtyTextBox.Size = new System.Drawing.Size(142, 23);
            this.QtyTextBox.TabIndex = 1;
            // 
            // BarcodeTextBox
            // 
            this.BarcodeTextBox.Location = new System.Drawing.Point(95, 64);
            this.BarcodeTextBox.Name = "BarcodeTextBox";
            this.BarcodeTextBox.Size = new System.Drawing.Size(142, 23);
            this.BarcodeTextBox.TabIndex = 0;
            // 
            // NoDataLabel
            // 
            this.NoDataLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.NoDataLabel.Location = new System.Drawing.Point(3, 145);
            this.NoDataLabel.Name = "NoDataLabel";
            this.NoDataLabel.Size = new System.Drawing.Size(234, 26);
            this.NoDataLabel.Text = "Нет несобранных данных";
            this.NoDataLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // FactPlanQtyLabel
            // 
            this.FactPlanQtyLabel.Location = new System.Drawing.Point(125, 227);
            this.FactPlanQtyLabel.Name = "FactPlanQtyLabel";
            this.FactPlanQtyLabel.Size = new System.Drawing.Size(86, 19);
            this.FactPlanQtyLabel.Text = "0 / 2 ";
            // 
            // FactPlanQtyHeaderLabel
            // 
            this.FactPlanQtyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.FactPlanQtyHeaderLabel.Location = new System.Drawing.Point(3, 227);
            this.FactPlanQtyHeaderLabel.Name = "FactPlanQtyHeaderLabel";
            this.FactPlanQtyHeaderLabel.Size = new System.Drawing.Size(102, 19);
            this.FactPlanQtyHeaderLabel.Text = "Факт / План:";
            // 
            // FilterModeLabel
            // 
            this.FilterModeLabel.Location = new System.Drawing.Point(3, 34);
            this.FilterModeLabel.Name = "FilterModeLabel";
            this.FilterModeLabel.Size = new System.Drawing.Size(234, 15);
            this.FilterModeLabel.Text = "Расхождения";
            this.FilterModeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // BarcodeInfoLabel
            // 
            this.BarcodeInfoLabel.Location = new System.Drawing.Point(125, 171);
            this.BarcodeInfoLabel.Name = "BarcodeInfoLabel";
            this.BarcodeInfoLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeInfoLabel.Text = "2100012345678";
            // 
            // BarcodeHeaderLabel
            // 
            this.BarcodeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.BarcodeHeaderLabel.Location = new System.Drawing.Point(3, 171);
            this.BarcodeHeaderLabel.Name = "BarcodeHeaderLabel";
            this.BarcodeHeaderLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeHeaderLabel.Text = "Штрихкод:";
            // 
            // RealizationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.BarcodeInfoLabel);
            this.Controls.Add(this.BarcodeHeaderLabel);
            this.Controls.Add(this.FilterModeLabel);
            this.Controls.Add(this.FactPlanQtyLabel);
            this.Controls.Add(this.FactPlanQtyHeaderLabel);
            this.Controls.Add(this.NoDataLabel);
            this.Controls.Add(this.MenuButton);
            this.Controls.Add(this.CharacteristicLabel);
            this.Controls.Add(this.PackageLabel);
            this.Controls.Add(this.PackageHeaderLabel);
            this.Controls.Add(this.CharacteristicHeaderLabel);
            this.Controls.Add(this.NomenclatureNameLabel);
            this.Controls.Add(this.QtyLabel);
            this.Controls.Add(this.BarcodeLabel);
            this.Controls.Add(this.QtyTextBox);
            this.Controls.Add(this.BarcodeTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "RealizationForm";
            this.Text = "Реализация";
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
            this.Controls.SetChildIndex(this.PackageLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicLabel, 0);
            this.Controls.SetChildIndex(this.MenuButton, 0);
            this.Controls.SetChildIndex(this.NoDataLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyHeaderLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyLabel, 0);
            this.Controls.SetChildIndex(this.FilterModeLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeHeaderLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeInfoLabel, 0);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Controls created in InitializeComponent and placed by AllocateControls;
        /// InitializeBusinessControls and Render use them only after both have run in the
        /// constructor.
        /// </summary>
        private System.Windows.Forms.Button MenuButton;
        private System.Windows.Forms.Label CharacteristicLabel;
        private System.Windows.Forms.Label PackageLabel;
        private System.Windows.Forms.Label PackageHeaderLabel;
        private System.Windows.Forms.Label CharacteristicHeaderLabel;
        private System.Windows.Forms.Label NomenclatureNameLabel;
        private System.Windows.Forms.Label QtyLabel;
        private System.Windows.Forms.Label BarcodeLabel;
        /// <summary>
        /// The text in the quantity box is also used as state: while it is not empty, arrow
        /// navigation and filter switching are ignored.
        /// </summary>
        private System.Windows.Forms.TextBox QtyTextBox;
        /// <summary>
        /// An empty barcode box in the quantity phase, outside single-piece mode, collapses the
        /// barcode row in Render.
        /// </summary>
        private System.Windows.Forms.TextBox BarcodeTextBox;
        /// <summary>
        /// Shown only when no line is selected, with text that depends on the filter mode.
        /// </summary>
        private System.Windows.Forms.Label NoDataLabel;
        private System.Windows.Forms.Label FactPlanQtyLabel;
        private System.Windows.Forms.Label FactPlanQtyHeaderLabel;
        /// <summary>
        /// Shows the current filter and is crimson in discrepancy mode.
        /// </summary>
        private System.Windows.Forms.Label FilterModeLabel;
        /// <summary>
        /// Shows _barcode, and its row is visible only in single-piece mode.
        /// </summary>
        private System.Windows.Forms.Label BarcodeInfoLabel;
        private System.Windows.Forms.Label BarcodeHeaderLabel;

        #endregion
    }
}
