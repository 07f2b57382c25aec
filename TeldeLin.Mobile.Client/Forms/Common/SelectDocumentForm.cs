using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Common.Translation;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Выбор документа 1С заданного типа: список за период с поиском по номеру или отправителю,
    /// создание нового документа, если разрешено.
    /// </summary>
    internal class SelectDocumentForm : ApplicationForm
    {
        /// <summary>
        /// Условия отбора документов, из которых строится запрос GetDocuments.
        /// </summary>
        internal class DocumentFilter
        {
            public DocumentFilter(DateRange range)
            {
                Range = range;
                Text = string.Empty;
            }

            public DateRange Range { get; set; }

            /// <summary>
            /// Искомый текст: номер документа или наименование/код отправителя.
            /// </summary>
            public string Text { get; set; }

            public bool ByCargoSender { get; set; }

            /// <summary>
            /// Only one of NumberText and CargoSenderText is ever non-empty, depending on
            /// ByCargoSender. Null text counts as empty and is trimmed; for example, "  123 " with
            /// ByCargoSender off gives NumberText "123" and CargoSenderText "".
            /// </summary>
            public string NumberText
            {
                get { return ByCargoSender ? string.Empty : (Text ?? string.Empty).Trim(); }
            }

            public string CargoSenderText
            {
                get { return ByCargoSender ? (Text ?? string.Empty).Trim() : string.Empty; }
            }

            /// <summary>
            /// Запрос GetDocuments по этим условиям.
            /// </summary>
            public DocumentsResult GetDocuments(CitySoftOnlineService service, string sessionId, DocumentType type, DocumentTypeNameDto typeName)
            {
                // Both search texts are always sent, and one of them is always empty, so the
                // server filters by number or by sender but never by both.
                return service.GetDocuments(sessionId, type, true, Range.DateFrom, true, Range.DateTo, true,
                                            NumberText, CargoSenderText, typeName);
            }
        }

        /// <summary>
        /// Строка списка документов.
        /// </summary>
        private class DocumentLine
        {
            public DocumentLine(DocumentDto document)
            {
                Document = document;
            }

            public DocumentDto Document { get; private set; }

            public string Number
            {
                get { return Document.Number; }
            }

            public string DateText
            {
                // The date shows as two-digit day, month and year separated by dots.
                get { return Document.Date.ToString("dd.MM.yy"); }
            }

            public string CargoSenderName
            {
                // A missing sender gives an empty string rather than null.
                get { return Document.CargoSender != null ? Document.CargoSender.Name : string.Empty; }
            }

            public int LineCount
            {
                get { return Document.LineCount; }
            }
        }

        private readonly DocumentType _documentType;
        private readonly bool _allowCreation;
        private readonly DocumentTypeNameDto _documentTypeName;
        private readonly DocumentFilter _filter = new DocumentFilter(new DateRange(Consts.DefaultDateRangeType));
        private List<DocumentLine> _lines = new List<DocumentLine>();

        private readonly Phase _selectPhase = new Phase("SelectPhase",
            TranslationTools.Translate("Выберите документ или введите текст для поиска"));

        private Grid _grid;
        private InputField _searchField;
        private PushingButton _selectButton;
        private PushingButton _cancelButton;
        private PushingButton _createButton;
        private HotKey _periodHotKey;
        private HotKey _customPeriodHotKey;
        private HotKey _searchModeHotKey;

        public SelectDocumentForm(DocumentType documentType, bool allowCreation)
            : this(documentType, allowCreation, null)
        {
        }

        public SelectDocumentForm(DocumentType documentType, DocumentTypeNameDto documentTypeName)
            : this(documentType, documentTypeName != null && documentTypeName.CanCreate, documentTypeName)
        {
        }

        private SelectDocumentForm(DocumentType documentType, bool allowCreation, DocumentTypeNameDto documentTypeName)
        {
            _documentType = documentType;
            _allowCreation = allowCreation;
            // Creation is allowed only for the second public constructor with a non-null type name
            // whose CanCreate is set; the first constructor always passes a null type name.
            _documentTypeName = documentTypeName;

            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            // Falls back to the generic title when there is no type name or its display name is
            // empty.
            Text = documentTypeName != null && !string.IsNullOrEmpty(documentTypeName.DisplayName)
                       ? documentTypeName.DisplayName
                       : TranslationTools.Translate("Выбор документа");

            // Business controls are set up after InitializeComponent because they wrap the
            // designer controls. The phase is set last, once all controls are registered.
            InitializeBusinessControls();
            AllocateControls();
            CurrentPhase = _selectPhase;
        }

        /// <summary>
        /// Выбранный или созданный документ.
        /// </summary>
        public DocumentDto SelectedDocument { get; private set; }

        public override bool ShowUserName
        {
            get { return true; }
        }

        private void AllocateControls()
        {
            HintRow.Height.Value = GridLayout.Sizes.DoubleLineHintHeight;

            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Exact, 60);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            ContentLayout.Content.Add(new ControlWrapper(PeriodLabel, 0, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(SearchLabel, 1, 0) { VerticalAlignment = VerticalAlignment.Center, HeightMode = SizeMode.Auto });
            ContentLayout.Content.Add(new ControlWrapper(SearchTextBox, 1, 1));
            ContentLayout.Content.Add(new ControlWrapper(DocumentsGrid, 2, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(InfoLabel, 3, 0, 1, 2));

            var buttonLayout = new GridLayout();
            buttonLayout.Rows.Add(SizeMode.Stretch, 1);
            buttonLayout.Cols.Add(SizeMode.Stretch, 1);
            buttonLayout.Cols.Add(SizeMode.Stretch, 1);
            buttonLayout.Content.Add(new ControlWrapper(CancelButton, 0, 0));
            buttonLayout.Content.Add(new ControlWrapper(SelectButton, 0, 1));
            // The Create button gets its own third column only when creation is allowed. Otherwise
            // Cancel and Select share the width in halves.
            if (_allowCreation)
            {
                buttonLayout.Cols.Add(SizeMode.Stretch, 1);
                buttonLayout.Content.Add(new ControlWrapper(CreateButton, 0, 2));
            }
            ContentLayout.Content.Add(new LayoutWrapper(buttonLayout, 4, 0, 1, 2) { Margin = Layouts.Margin.ZeroMargin });

            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            // The first document request happens when the form loads, not in the constructor.
            Loading += OnFormLoading;

            _grid = new Grid("DocumentsGrid", DocumentsGrid) { ScrollMode = GridScrollMode.Selection };
            _grid.AvailablePhases.Add(Phase.AnyPhase);
            _grid.DoubleClicked += OnGridDoubleClicked;
            BusinessControls.Add(_grid);

            _searchField = new InputField("SearchField")
                {
                    TextBox = SearchTextBox,
                    Label = SearchLabel,
                    InputSource = InputSources.Keyboard | InputSources.BarcodeScanner,
                    SelectAll = true
                };
            _searchField.AvailablePhases.Add(_selectPhase);
            _searchField.InputSinkPhases.Add(_selectPhase);
            _searchField.Inputted += BusinessControlLogger.WrapInputted(OnSearchInputted);
            BusinessControls.Add(_searchField);

            _selectButton = new PushingButton("SelectButton") { Button = SelectButton, HotKey = Keys.F1 };
            // Select is available only while a grid row is selected.
            _selectButton.AvailablePhases.Add(_selectPhase, () => DocumentsGrid.SelectedItem != null);
            _selectButton.Pressed += BusinessControlLogger.WrapPressed(OnSelectButtonPressed);
            BusinessControls.Add(_selectButton);

            _cancelButton = new PushingButton("CancelButton") { Button = CancelButton, HotKey = Keys.Escape };
            _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
            _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);
            BusinessControls.Add(_cancelButton);

            _createButton = new PushingButton("CreateButton") { Button = CreateButton, HotKey = Keys.F4 };
            // Create is kept unavailable by the hotkey as well, not just hidden by Render.
            _createButton.AvailablePhases.Add(_selectPhase, () => _allowCreation);
            _createButton.Pressed += BusinessControlLogger.WrapPressed(OnCreateButtonPressed);
            BusinessControls.Add(_createButton);

            _periodHotKey = new HotKey("PeriodHotKey") { Combination = Keys.F2 };
            _periodHotKey.AvailablePhases.Add(_selectPhase);
            _periodHotKey.Pressed += OnPeriodHotKeyPressed;
            BusinessControls.Add(_periodHotKey);

            _customPeriodHotKey = new HotKey("CustomPeriodHotKey") { Combination = Keys.F5 };
            _customPeriodHotKey.AvailablePhases.Add(_selectPhase);
            _customPeriodHotKey.Pressed += OnCustomPeriodHotKeyPressed;
            BusinessControls.Add(_customPeriodHotKey);

            _searchModeHotKey = new HotKey("SearchModeHotKey") { Combination = Keys.F3 };
            _searchModeHotKey.AvailablePhases.Add(_selectPhase);
            _searchModeHotKey.Pressed += OnSearchModeHotKeyPressed;
            BusinessControls.Add(_searchModeHotKey);

            // The hotkey is appended to the button captions once, so this must not run twice.
            SelectButton.Text += string.Format(" ({0})", _selectButton.HotKey);
            CancelButton.Text += " (Esc)";
            CreateButton.Text += string.Format(" ({0})", _createButton.HotKey);
        }

        public override void Render()
        {
            base.Render();
            PeriodLabel.Text = string.Format(TranslationTools.Translate("Период: {0} (F2, F5)"), _filter.Range);
            SearchLabel.Text = _filter.ByCargoSender
                                   ? TranslationTools.Translate("Отпр.:")
                                   : TranslationTools.Translate("Номер:");
            CreateButton.Visible = _allowCreation;
        }

        /// <summary>
        /// Запрашивает у сервера документы по текущим условиям отбора.
        /// </summary>
        private void LoadDocuments()
        {
            try
            {
                DocumentsResult result;
                using (var server = new ServerAccess("запроса списка документов"))
                {
                    result = _filter.GetDocuments(server.Service, Program.Session.SessionId, _documentType, _documentTypeName);
                }

                // A null TopDocuments gives an empty list. The server may return fewer documents
                // than match, which is why the info label shows both counts, for example "50 of
                // 230".
                _lines = (result.TopDocuments ?? new DocumentDto[0]).Select(x => new DocumentLine(x)).ToList();
                _grid.SetDataSource(_lines,
                                    new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
                                    new ColumnSetting("Number") { ColumnHeader = "Номер", AutoWidthOnContent = true },
                                    new ColumnSetting("DateText") { ColumnHeader = "Дата", AutoWidthOnContent = true },
                                    new ColumnSetting("LineCount") { ColumnHeader = "Строк", AutoWidthOnHeaderText = true },
                                    new ColumnSetting("CargoSenderName")
                                        {
                                            ColumnHeader = "Отправитель",
                                            AutoWidthToFit = true,
                                            IsHidden = _lines.All(x => x.Document.CargoSender == null)
                                        });
                // The first row is selected so the Select button, which needs a selected item, is
                // available at once.
                if (_lines.Count > 0)
                    DocumentsGrid.SelectedRowIndex = 0;
                InfoLabel.Text = string.Format(TranslationTools.Translate("Документов: {0} из {1}"), _lines.Count, result.TotalDocumentCount);
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при получении списка документов", ex);
                // An invalid session closes the form with Abort. Any other error is shown and the
                // form stays open with the previous lines still in the grid.
                if (FaultCodes.IsInvalidSession(ex))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                    return;
                }
                Utils.ShowUnhandledExceptionMessage(ex);
            }
        }

        private void SelectDocument()
        {
            var line = DocumentsGrid.SelectedItem as DocumentLine;
            // With no row selected, nothing happens and the form stays open.
            if (line == null)
                return;
            Program.Log.InfoFormat("Выбран документ {0}", line.Document);
            SelectedDocument = line.Document;
            DialogResult = DialogResult.OK;
        }

        #region Обработчики событий

        private void OnFormLoading(object sender, EventArgs e)
        {
            LoadDocuments();
        }

        private void OnSearchInputted(object sender, InputtedEventArgs e)
        {
            _filter.Text = e.Text;
            // The list is cleared before loading, so a failed request leaves zero lines and a scan
            // cannot auto-select a result left over from the previous search.
            _lines = new List<DocumentLine>();
            LoadDocuments();
            // A document is picked automatically only when it was scanned and exactly one matched.
            // Keyboard input always leaves the choice to the user.
            if (_lines.Count == 1 && e.Source == InputSources.BarcodeScanner)
                SelectDocument();
        }

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            SelectDocument();
        }

        private void OnSelectButtonPressed(object sender, EventArgs e)
        {
            SelectDocument();
        }

        private void OnCancelButtonPressed(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OnCreateButtonPressed(object sender, EventArgs e)
        {
            // With a type name, the barcode collection document is created and started on the
            // server right away, and the form closes with it.
            if (_documentTypeName != null)
            {
                // Документ сбора штрихкодов: в шапке только тип, табличную часть выбирает главное меню
                using (var server = new ServerAccess("создания документа"))
                    SelectedDocument = server.Service.CreateAndStartDocument(Program.Session.SessionId,
                        new BarcodeCollectionDocumentHeaderDto { TypeName = _documentTypeName });
                Program.Log.InfoFormat("Создан документ {0}", SelectedDocument);
                DialogResult = DialogResult.OK;
                return;
            }
            // Without a type name, the general creation form is used. This form stays open if
            // creation was cancelled or returned no document.
            using (var form = new CreateDocumentCommonForm(_documentType))
            {
                if (form.ShowDialog() == DialogResult.OK && form.CreatedDocument != null)
                {
                    Program.Log.InfoFormat("Создан документ {0}", form.CreatedDocument);
                    SelectedDocument = form.CreatedDocument;
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void OnPeriodHotKeyPressed(object sender, KeyEventArgs e)
        {
            // Steps to the next predefined range, computed relative to today.
            _filter.Range = _filter.Range.Next(DateTime.Today);
            LoadDocuments();
        }

        private void OnCustomPeriodHotKeyPressed(object sender, KeyEventArgs e)
        {
            using (var form = new SelectDateRangeForm())
            {
                // On cancel the range stays unchanged and nothing is reloaded.
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                _filter.Range = new DateRange(form.DateFrom, form.DateTo);
            }
            LoadDocuments();
        }

        private void OnSearchModeHotKeyPressed(object sender, KeyEventArgs e)
        {
            _filter.ByCargoSender = !_filter.ByCargoSender;
            // Empty text gives the same request in both modes, so a reload is needed only when
            // there is text to reinterpret.
            if (!string.IsNullOrEmpty(_filter.Text))
                LoadDocuments();
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private Label PeriodLabel;
        private Label SearchLabel;
        private TextBox SearchTextBox;
        private FullRowSelectDataGrid DocumentsGrid;
        private Label InfoLabel;
        private Button SelectButton;
        private Button CancelButton;
        private Button CreateButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            PeriodLabel = new Label();
            SearchLabel = new Label();
            SearchTextBox = new TextBox();
            DocumentsGrid = new FullRowSelectDataGrid();
            InfoLabel = new Label();
            SelectButton = new Button();
            CancelButton = new Button();
            CreateButton = new Button();
            SuspendLayout();
            // 
            // PeriodLabel
            // 
            PeriodLabel.Name = "PeriodLabel";
            PeriodLabel.Size = new Size(234, 19);
            // 
            // SearchLabel
            // 
            SearchLabel.Name = "SearchLabel";
            SearchLabel.Size = new Size(56, 19);
            SearchLabel.Text = "Номер:";
            // 
            // SearchTextBox
            // 
            SearchTextBox.Name = "SearchTextBox";
            SearchTextBox.Size = new Size(170, 23);
            SearchTextBox.TabIndex = 0;
            // 
            // DocumentsGrid
            // 
            DocumentsGrid.BackgroundColor = Color.FromArgb(128, 128, 128);
            DocumentsGrid.FixSelection = false;
            DocumentsGrid.Name = "DocumentsGrid";
            DocumentsGrid.RowHeadersVisible = false;
            DocumentsGrid.Size = new Size(234, 150);
            DocumentsGrid.TabStop = false;
            // 
            // InfoLabel
            // 
            InfoLabel.Name = "InfoLabel";
            InfoLabel.Size = new Size(234, 19);
            // 
            // SelectButton
            // 
            SelectButton.Name = "SelectButton";
            SelectButton.Size = new Size(110, 32);
            SelectButton.TabStop = false;
            SelectButton.Text = "Выбрать";
            // 
            // CancelButton
            // 
            CancelButton.Name = "CancelButton";
            CancelButton.Size = new Size(110, 32);
            CancelButton.TabStop = false;
            CancelButton.Text = "Отмена";
            // 
            // CreateButton
            // 
            CreateButton.Name = "CreateButton";
            CreateButton.Size = new Size(110, 32);
            CreateButton.TabStop = false;
            CreateButton.Text = "Создать";
            // 
            // SelectDocumentForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(240, 320);
            Controls.Add(PeriodLabel);
            Controls.Add(SearchLabel);
            Controls.Add(SearchTextBox);
            Controls.Add(DocumentsGrid);
            Controls.Add(InfoLabel);
            Controls.Add(SelectButton);
            Controls.Add(CancelButton);
            Controls.Add(CreateButton);
            Name = "SelectDocumentForm";
            ResumeLayout(false);
        }

        #endregion
    }
}
