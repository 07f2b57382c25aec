/*
 * Collects the header fields for a new document and asks the server to create and start it. Each
 * field is a PropertyLine that ties a Phase to its panel, label and picker button. OnFormLoading
 * asks the server whether shops and contracts are used, builds the lines, collapses the rows of
 * disabled lines and keeps only the enabled ones in _properties, which the Up/Down hot keys walk
 * and Render redraws. Picker handlers load lists through ServerAccess, store the chosen DTO in a
 * _current field and keep dependent fields consistent: changing the company or contractor can drop
 * the contract, and changing the company or shop re-runs AutoSelectStorage. The create button
 * sends the collected DTOs and sets DialogResult.OK, exposing the server's answer through
 * CreatedDocument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    ///   Допустимыми входными данными, требуемыми для создания документа,
    ///   являются команды для создания документа (типа DocumentType),
    ///   информация о компании, контрагенте, договоре, магазине, складе
    ///   (опционально)
    ///   и комментарий
    /// </summary>
    public class CreateDocumentCommonForm : ApplicationForm
    {
        #region Фазы работы с формой

        /// <summary>
        /// Each phase marks one field row as current; the second argument is the translated prompt
        /// for that phase. Render compares these instances with CurrentPhase by reference, so the
        /// same fields must be used in the PropertyLine list and for the initial CurrentPhase.
        /// </summary>
        readonly Phase _companyPhase = new Phase(
            "CompanyPhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Укажите организацию")
            );

        readonly Phase _contractorPhase = new Phase(
            "ContractorPhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Укажите контрагента")
            );

        readonly Phase _shopPhase = new Phase(
            "ShopPhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Укажите магазин")
            );

        readonly Phase _storagePhase = new Phase(
            "StoragePhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Укажите склад")
            );

        readonly Phase _contractPhase = new Phase(
            "ContractPhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Укажите договор")
            );

        readonly Phase _commentPhase = new Phase(
            "CommentPhase",
            BraroLin.Common.Translation.TranslationTools.Translate("Введите комментарий")
            );

        #endregion

        #region Управление формой

        #region Горячие клавиши для переключения строк

        /// <summary>
        /// Up and Down move the current phase between the visible field rows; both are registered
        /// for every phase in InitializeBusinessControls.
        /// </summary>
        HotKey _prevLineHotKey;
        HotKey _nextLineHotKey;

        void OnPrevLineHotKeyPressed(object sender, KeyEventArgs e)
        {
            // The index is taken in _properties, which holds only enabled lines, so hidden rows
            // such as the comment row are skipped. FindIndex returns -1 when CurrentPhase is not
            // in the list, and then this handler does nothing.
            var currentIndex = _properties.FindIndex(x => x.Phase == CurrentPhase);
            if (currentIndex > 0)
                CurrentPhase = _properties[currentIndex - 1].Phase;
        }

        void OnNextLineHotKeyPressed(object sender, KeyEventArgs e)
        {
            // With four enabled lines, Count - 1 is 3, so Down from index 3 stays put. If
            // CurrentPhase is not found, the index is -1 and Down jumps to the first line, index
            // 0.
            var currentIndex = _properties.FindIndex(x => x.Phase == CurrentPhase);
            if (currentIndex < _properties.Count - 1)
                CurrentPhase = _properties[currentIndex + 1].Phase;
        }

        #endregion

        #region Кнопки переключения режимов

        /// <summary>
        /// Wrappers that connect the designer buttons to the phase and hot-key machinery. Render
        /// reads them through PropertyLine.Button to change their text, width and F1 binding.
        /// </summary>
        PushingButton _changeCompanyButton;
        PushingButton _changeContractorButton;
        PushingButton _changeShopButton;
        PushingButton _changeStorageButton;
        PushingButton _changeContractButton;

        void OnChangeCompanyButtonPressed(object sender, EventArgs e)
        {
            // The list is filled inside the using block so the server connection is released
            // before the modal picker opens.
            List<CompanyGridLine> list;
            using (var server = new ServerAccess("запроса списка организаций"))
            {
                list = server.Service
                             .GetCompanies(Program.Session.SessionId)
                             .OrderBy(x => x.Name)
                             .Select(x => new CompanyGridLine(x))
                             .ToList();
            }

            // A shared empty line lets the user clear the company; picking it gives
            // selected.Company == null below.
            list.Insert(0, CompanyGridLine.EmptyLine);

            CompanyGridLine selectedLine = null;
            if (_currentCompany != null)
            {
                // The empty line is excluded by reference before its null Company is dereferenced.
                // Single throws if the current company is missing from the fresh server list or
                // appears twice.
                selectedLine = list.Single(c => c != CompanyGridLine.EmptyLine && c.Company.Id == _currentCompany.Id);
            }

            const string listTitle = "Организация";
            const string listPrompt = "Выберите организацию";
            // This second sort covers the empty line as well, so its place follows its text "<
            // Пусто >" under the default string comparison, not the Insert at index 0.
            var sortedList = list
                .OrderBy(x => x.Name)
                .ToList();
            using (var listForm = new ListForm(listTitle, listPrompt, sortedList, selectedLine,
                                               new DataSourceSetting
                                               {
                                                   HideColumnsWoSettings = true,
                                                   NullText = string.Empty,
                                               },
                                               new ColumnSetting("Name") { ColumnHeader = "Наименование" }
                                   ))
            {
                // Cancelling the picker, or returning something that is not a CompanyGridLine,
                // leaves every current value untouched.
                if (listForm.ShowDialog() != DialogResult.OK) return;

                var selected = listForm.SelectedItem as CompanyGridLine;
                if (selected == null) return;

                // The contract belongs to a company, so it is dropped unless the same company id
                // is picked again. Example: current id 5, picking 5 keeps the contract; picking 7,
                // the empty line, or picking anything while no company was set clears it.
                if (_currentCompany == null || selected.Company == null || selected.Company.Id != _currentCompany.Id)
                    _currentContract = null;
                _currentCompany = selected.Company;
                // Storages are filtered by company and shop, so the storage choice is checked
                // again against the new company.
                AutoSelectStorage();
            }
        }

        /// <summary>
        /// Contractor selection goes through its own form instead of the generic ListForm.
        /// </summary>
        void OnChangeContractorButtonPressed(object sender, EventArgs e)
        {
            using (var changeContractorForm = new SelectContractorForm())
            {
                var change = changeContractorForm.ShowDialog();
                // Abort from the child form is passed on to this form's DialogResult, and the next
                // check then returns because Abort is not OK.
                if (change == DialogResult.Abort)
                    DialogResult = DialogResult.Abort;
                if (change != DialogResult.OK) return;

                // Same rule as for the company: the contract is kept only when the contractor id
                // is unchanged.
                if (_currentContractor == null || changeContractorForm.Contractor == null || changeContractorForm.Contractor.Id != _currentContractor.Id)
                    _currentContract = null;
                _currentContractor = changeContractorForm.Contractor;
            }
        }

        void OnChangeShopButtonPressed(object sender, EventArgs e)
        {
            List<ShopGridLine> list;
            using (var server = new ServerAccess("запроса списка магазинов"))
            {
                var result = server.Service.GetShops(Program.Session.SessionId);
                // The usage flag is refreshed from every call. When shops are turned off, the
                // handler returns before a list is shown, and the server access is still disposed
                // by the using block.
                _useShops = result.UseShops;
                if (!_useShops) return;

                // A null Shops array is treated as empty, so the picker then offers only the empty
                // line.
                list = (result.Shops ?? new ShopDto[0])
                    .OrderBy(x => x.Name)
                    .Select(x => new ShopGridLine(x))
                    .ToList();
            }

            list.Insert(0, ShopGridLine.EmptyLine);

            ShopGridLine selectedLine = null;
            if (_currentShop != null)
            {
                // Throws if the current shop is not in the returned list, the same as for
                // companies.
                selectedLine = list.Single(s => s != ShopGridLine.EmptyLine && s.Shop.Id == _currentShop.Id);
            }

            const string listTitle = "Магазин";
            const string listPrompt = "Выберите магазин";
            var sortedList = list
                .OrderBy(x => x.Name)
                .ToList();
            using (var listForm = new ListForm(listTitle, listPrompt, sortedList, selectedLine,
                                               new DataSourceSetting
                                               {
                                                   HideColumnsWoSettings = true,
                                                   NullText = string.Empty,
                                               },
                                               new ColumnSetting("Name") { ColumnHeader = "Наименование" }
                                   ))
            {
                if (listForm.ShowDialog() != DialogResult.OK) return;

                var selected = listForm.SelectedItem as ShopGridLine;
                if (selected == null) return;

                // Changing the shop does not touch the contract, but it does re-check the storage,
                // which depends on the shop.
                _currentShop = selected.Shop;
                AutoSelectStorage();
            }
        }

        void OnChangeStorageButtonPressed(object sender, EventArgs e)
        {
            List<StorageGridLine> list;
            using (var server = new ServerAccess("запроса списка складов"))
            {
                // The current company and shop, either of which may be null, are sent as filters,
                // so the list matches the one AutoSelectStorage checks.
                list = server.Service
                             .GetStorages(Program.Session.SessionId, _currentCompany, _currentShop)
                             .OrderBy(x => x.Name)
                             .Select(x => new StorageGridLine(x))
                             .ToList();
            }

            list.Insert(0, StorageGridLine.EmptyLine);

            StorageGridLine selectedLine = null;
            if (_currentStorage != null)
            {
                selectedLine = list.Single(s => s != StorageGridLine.EmptyLine && s.Storage.Id == _currentStorage.Id);
            }

            const string listTitle = "Склад";
            const string listPrompt = "Выберите склад";
            var sortedList = list
                .OrderBy(x => x.Name)
                .ToList();
            using (var listForm = new ListForm(listTitle, listPrompt, sortedList, selectedLine,
                                               new DataSourceSetting
                                               {
                                                   HideColumnsWoSettings = true,
                                                   NullText = string.Empty,
                                               },
                                               new ColumnSetting("Name") { ColumnHeader = "Наименование" }
                                   ))
            {
                if (listForm.ShowDialog() != DialogResult.OK) return;

                var selected = listForm.SelectedItem as StorageGridLine;
                if (selected == null) return;

                // Picking the empty line sets the storage to null.
                _currentStorage = selected.Storage;
            }
        }

        void OnChangeContractButtonPressed(object sender, EventArgs e)
        {
            List<ContractGridLine> list;
            using (var server = new ServerAccess("запроса списка договоров"))
            {
                // Contracts are requested for the current company and contractor pair, both
                // possibly null.
                var result = server.Service.GetContracts(Program.Session.SessionId, _currentCompany, _currentContractor);
                _useContracts = result.UseContracts;
                if (!_useContracts) return;

                // A null Contracts array becomes an empty list, leaving only the empty line to
                // pick.
                list = (result.Contracts ?? new ContractDto[0])
                    .OrderBy(x => x.Name)
                    .Select(x => new ContractGridLine(x))
                    .ToList();
            }

            list.Insert(0, ContractGridLine.EmptyLine);

            ContractGridLine selectedLine = null;
            if (_currentContract != null)
            {
                // Throws if the stored contract is not among the contracts returned for the
                // current company and contractor.
                selectedLine = list.Single(c => c != ContractGridLine.EmptyLine && c.Contract.Id == _currentContract.Id);
            }

            const string listTitle = "Договор";
            const string listPrompt = "Выберите договор";
            var sortedList = list
                .OrderBy(x => x.Name)
                .ToList();
            using (var listForm = new ListForm(listTitle, listPrompt, sortedList, selectedLine,
                                               new DataSourceSetting
                                               {
                                                   HideColumnsWoSettings = true,
                                                   NullText = string.Empty,
                                               },
                                               new ColumnSetting("Name") { ColumnHeader = "Наименование" }
                                   ))
            {
                if (listForm.ShowDialog() != DialogResult.OK) return;

                var selected = listForm.SelectedItem as ContractGridLine;
                if (selected == null) return;

                _currentContract = selected.Contract;
            }
        }

        #endregion

        #region Кнопки окончания работы

        PushingButton _createButton;
        PushingButton _cancelButton;

        /// <summary>
        /// Builds the document header from the current selections and asks the server to create and
        /// start the document in one call.
        /// </summary>
        void OnCreateButtonPressed(object sender, EventArgs e)
        {
            using (var server = new ServerAccess("создания документа"))
            {
                DocumentHeaderDto dto = null;
                // Only the Acceptance type gets a header built here; for any other type dto stays
                // null and is passed to the server like that.
                if (_documentType == DocumentType.Acceptance)
                {
                    dto = new AcceptanceDocumentHeaderDto
                    {
                        Company = _currentCompany,
                        Shop = _currentShop,
                        Storage = _currentStorage,
                        Contractor = _currentContractor,
                        Contract = _currentContract,
                    };
                }


                // If the call throws, CreatedDocument and DialogResult below are not set.
                var createResult = server.Service
                                         .CreateAndStartDocument(Program.Session.SessionId, dto);
                CreatedDocument = createResult;
                // The caller reads CreatedDocument after seeing DialogResult.OK.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Close is used instead of a DialogResult, so CreatedDocument stays null.
        /// </summary>
        void OnCancelButtonPressed(object sender, EventArgs _)
        {
            Close();
        }

        #endregion

        /// <summary>
        ///   Если выбранный склад не входит в обновленный список складов для
        ///   организации и магазина, и вариант выбора лишь один, то
        ///   он выбирается автоматически
        /// </summary>
        void AutoSelectStorage()
        {
            // Runs after a company or shop change. The current storage is kept if the new list
            // still contains its id; otherwise the only storage is taken, or the field is cleared.
            // Example: 1 storage returned means it is selected; 0 or 3 returned means null.
            using (var server = new ServerAccess("запроса списка складов"))
            {
                var list = server.Service.GetStorages(Program.Session.SessionId, _currentCompany, _currentShop);
                if (_currentStorage != null && list.Any(x => x.Id == _currentStorage.Id))
                    return;

                if (list.Length == 1)
                    _currentStorage = list[0];
                else
                    _currentStorage = null;
            }
        }

        #endregion

        #region Ресурсы и их текущие значения

        /// <summary>
        /// Button captions, widths and colors for Render. The hot-key captions go on the current
        /// row and the short captions on rows that already hold a value.
        /// </summary>
        static class Consts
        {
            internal static string FullChangeTextHotKey = "Выбрать (F1)";
            internal static string FullChangeText = "Выбрать";
            internal static string ShortChangeTextHotKey = "(F1)";
            internal static string ShortChangeText = "...";

            /// <summary>
            /// Widths in pixels for an empty row and a filled row; Render keeps the right edge
            /// fixed when switching between them.
            /// </summary>
            internal static readonly int FullChangeWidth = 100;
            internal static readonly int ShortChangeWidth = 40;

            internal static readonly System.Drawing.Color DefaultBackColor = System.Drawing.SystemColors.Control;
            internal static readonly System.Drawing.Color SelectBackColor = System.Drawing.Color.CornflowerBlue;
            /// <summary>
            /// Only the button of the current row is bound to this key, so F1 always opens the
            /// picker of the highlighted row.
            /// </summary>
            internal static readonly Keys ChangeHotKey = Keys.F1;
        }

        #endregion

        #region Реквизиты

        InputField _commentInputField;
        /// <summary>
        /// The selections that Render shows and OnCreateButtonPressed sends; null means not chosen.
        /// Changing one can reset another (contract, storage).
        /// </summary>
        BraroLin.TeldeLin.Mobile.Client.WebService.CompanyDto _currentCompany;
        BraroLin.TeldeLin.Mobile.Client.WebService.ContractorDto _currentContractor;
        BraroLin.TeldeLin.Mobile.Client.WebService.ShopDto _currentShop;
        BraroLin.TeldeLin.Mobile.Client.WebService.StorageDto _currentStorage;
        BraroLin.TeldeLin.Mobile.Client.WebService.ContractDto _currentContract;
        DocumentType _documentType;

        /// <summary>
        /// Server flags that decide at load time whether the shop and contract rows are shown and
        /// can be navigated to.
        /// </summary>
        bool _useShops;
        bool _useContracts;

        /// <summary>
        /// Empty until OnFormLoading runs; until then Render styles no rows and the Up/Down
        /// handlers do nothing.
        /// </summary>
        List<PropertyLine> _properties = new List<PropertyLine>();

        #endregion

        #region Инициализация формы

        /// <summary>
        /// The controls must exist before InitializeBusinessControls binds them, so
        /// InitializeComponent runs first.
        /// </summary>
        public CreateDocumentCommonForm(DocumentType documentType)
        {
            _documentType = documentType;

            InitializeComponent();

            WindowState = FormWindowState.Maximized;

            // т.к. формат наименования полей в дизайнере ячеек только двухстрочный,
            // чтобы поле комментария было однострочное, после загрузки формы
            // приведем текст комментария к однострочному
            CommentTextBox.Text = string.Empty;

            InitializeBusinessControls();

            // Company is the first row, so editing starts there.
            CurrentPhase = _companyPhase;
        }

        /// <summary>
        /// Six stretched rows for the field panels and one fixed-height row for the Create/Cancel
        /// pair. The row order must match the order of lines in OnFormLoading, because there a
        /// line's list index is used as its ContentLayout row.
        /// </summary>
        void AllocateControls()
        {
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Stretch, 1);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            int gridRow = 0;
            // gridRow++ places each panel on its own row, spanning both columns through
            // ContentLayout.Cols.Count.
            ContentLayout.Content.Add(new ControlWrapper(CompanyPanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );
            ContentLayout.Content.Add(new ControlWrapper(ContractorPanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );
            ContentLayout.Content.Add(new ControlWrapper(ShopPanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );
            ContentLayout.Content.Add(new ControlWrapper(StoragePanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );
            ContentLayout.Content.Add(new ControlWrapper(ContractPanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );
            ContentLayout.Content.Add(new ControlWrapper(CommentPanel, gridRow++, 0, 1, ContentLayout.Cols.Count)
                                          {
                                              Margin = Layouts.Margin.ZeroMargin,
                                          }
                );

            // After the six increments gridRow is 6, the fixed button row; Create goes in column 0
            // and Cancel in column 1.
            ContentLayout.Content.Add(new ControlWrapper(CreateButton, gridRow, 0));
            ContentLayout.Content.Add(new ControlWrapper(CancelButton, gridRow, 1));

            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Registers every hot key, button and input field with BusinessControls. Each is available
        /// in all phases; only the comment field is limited, taking input only in the comment
        /// phase.
        /// </summary>
        void InitializeBusinessControls()
        {
            _prevLineHotKey = new HotKey("PrevLineHotKey") { Combination = Keys.Up };
            _prevLineHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _prevLineHotKey.Pressed += OnPrevLineHotKeyPressed;
            BusinessControls.Add(_prevLineHotKey);

            _nextLineHotKey = new HotKey("NextLineHotKey") { Combination = Keys.Down };
            _nextLineHotKey.AvailablePhases.Add(Phase.AnyPhase);
            _nextLineHotKey.Pressed += OnNextLineHotKeyPressed;
            BusinessControls.Add(_nextLineHotKey);

            _changeCompanyButton = new PushingButton("ChangeCompanyButton") {Button = ChangeCompanyButton};
            _changeCompanyButton.AvailablePhases.Add(Phase.AnyPhase);
            // Button handlers are wrapped by BusinessControlLogger.WrapPressed; the Up/Down hot
            // keys are attached directly.
            _changeCompanyButton.Pressed += BusinessControlLogger.WrapPressed(OnChangeCompanyButtonPressed);
            BusinessControls.Add(_changeCompanyButton);

            _changeContractorButton = new PushingButton("ChangeContractorButton") {Button = ChangeContractorButton};
            _changeContractorButton.AvailablePhases.Add(Phase.AnyPhase);
            _changeContractorButton.Pressed += BusinessControlLogger.WrapPressed(OnChangeContractorButtonPressed);
            BusinessControls.Add(_changeContractorButton);

            _changeShopButton = new PushingButton("ChangeShopButton") {Button = ChangeShopButton};
            _changeShopButton.AvailablePhases.Add(Phase.AnyPhase);
            _changeShopButton.Pressed += BusinessControlLogger.WrapPressed(OnChangeShopButtonPressed);
            BusinessControls.Add(_changeShopButton);

            _changeStorageButton = new PushingButton("ChangeStorageButton") {Button = ChangeStorageButton};
            _changeStorageButton.AvailablePhases.Add(Phase.AnyPhase);
            _changeStorageButton.Pressed += BusinessControlLogger.WrapPressed(OnChangeStorageButtonPressed);
            BusinessControls.Add(_changeStorageButton);

            _changeContractButton = new PushingButton("ChangeContractButton") {Button = ChangeContractButton};
            _changeContractButton.AvailablePhases.Add(Phase.AnyPhase);
            _changeContractButton.Pressed += BusinessControlLogger.WrapPressed(OnChangeContractButtonPressed);
            BusinessControls.Add(_changeContractButton);

            // The comment box accepts both typed text and barcode-scanner input.
            _commentInputField = new InputField("CommentInputField")
                                     {
                                         TextBox = CommentTextBox,
                                         InputSource = InputSources.Keyboard |
                                                       InputSources.BarcodeScanner,
                                     };
            _commentInputField.AvailablePhases.Add(Phase.AnyPhase);
            _commentInputField.InputSinkPhases.Add(_commentPhase);
            BusinessControls.Add(_commentInputField);

            // F2 and Escape are fixed keys, unlike the F1 binding that Render moves between the
            // change buttons.
            _createButton = new PushingButton("CreateButton")
                                {
                                    Button = CreateButton,
                                    HotKey = Keys.F2,
                                };
            _createButton.AvailablePhases.Add(Phase.AnyPhase);
            _createButton.Pressed += BusinessControlLogger.WrapPressed(OnCreateButtonPressed);
            BusinessControls.Add(_createButton);

            _cancelButton = new PushingButton("CancelButton")
                                {
                                    Button = CancelButton,
                                    HotKey = Keys.Escape,
                                };
            _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
            _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);
            BusinessControls.Add(_cancelButton);
        }

        /// <summary>
        /// Redraws labels from the current selections, then styles each enabled row: a highlight,
        /// F1 binding and focus for the current phase, and a caption and width that depend on
        /// whether the row is filled.
        /// </summary>
        public override void Render()
        {
            base.Render();

            TitleControl.Text = "Создание документа";
            UserNameLabel.Text = Program.Session.User.FullName;

            CompanyLabel.Text = _currentCompany != null
                                    ? _currentCompany.Name
                                    : string.Empty;

            ContractorLabel.Text = _currentContractor != null
                                       ? _currentContractor.Name
                                       : string.Empty;

            ShopLabel.Text = _currentShop != null
                                 ? _currentShop.Name
                                 : string.Empty;

            StorageLabel.Text = _currentStorage != null
                                    ? _currentStorage.Name
                                    : string.Empty;

            ContractLabel.Text = _currentContract != null
                                     ? _currentContract.Name
                                     : string.Empty;

            foreach (var property in _properties)
            {
                bool isFilled = property.IsFilled;
                // Here "enabled" means the row is the current phase, not PropertyLine.IsEnabled.
                bool isEnabled = property.Phase == CurrentPhase;

                if (property.Button != null)
                {
                    if (isFilled)
                        property.Button.Button.Text = isEnabled
                                                          ? Consts.ShortChangeTextHotKey
                                                          : Consts.ShortChangeText;
                    else
                        property.Button.Button.Text = isEnabled
                                                          ? Consts.FullChangeTextHotKey
                                                          : Consts.FullChangeText;
                    // F1 is cleared on the other rows so that only one button reacts to it.
                    property.Button.HotKey = isEnabled ? Consts.ChangeHotKey : Keys.None;

                    // The old right edge is kept so the button stays right-aligned while its width
                    // changes. Example: Right 231 and a filled row give width 40 and Left 191; an
                    // empty row gives width 100 and Left 131.
                    int right = property.Button.Button.Right;
                    property.Button.Button.Width = isFilled
                                                       ? Consts.ShortChangeWidth
                                                       : Consts.FullChangeWidth;
                    property.Button.Button.Left = right - property.Button.Button.Width;
                }

                property.Panel.BackColor = isEnabled
                                             ? Consts.SelectBackColor
                                             : Consts.DefaultBackColor;

                // Focus goes to the current row's button, or to the input field of a row without
                // one.
                if (isEnabled)
                {
                    if (property.Button != null)
                        property.Button.Button.Focus();
                    else if (property.InputField != null)
                        property.InputField.TextBox.Focus();
                }
            }
        }

        /// <summary>
        /// Runs on the form's Loading event, subscribed in InitializeComponent. It reads the shop
        /// and contract flags, lays out the grid, and decides which rows are visible and navigable.
        /// </summary>
        void OnFormLoading(object sender, EventArgs e)
        {
            using (var server = new ServerAccess("начала работы с документом"))
            {
                var shopsResult = server.Service.GetShops(Program.Session.SessionId);
                // Null company and contractor are passed only to read UseContracts here; the
                // contract list itself is not used.
                var contractsResult = server.Service.GetContracts(Program.Session.SessionId, null, null);
                _useShops = shopsResult.UseShops;
                _useContracts = contractsResult.UseContracts;

                // The layout rows must exist before the loop below sets their visibility by index.
                AllocateControls();

                var lines = new List<PropertyLine>();
                lines.Add(new PropertyLine
                              {
                                  Phase = _companyPhase,
                                  Button = _changeCompanyButton,
                                  Label = CompanyLabel,
                                  Panel = CompanyPanel,
                                  IsFilledDelegate = () => _currentCompany != null,
                              });
                lines.Add(new PropertyLine
                              {
                                  Phase = _contractorPhase,
                                  Button = _changeContractorButton,
                                  Label = ContractorLabel,
                                  Panel = ContractorPanel,
                                  IsFilledDelegate = () => _currentContractor != null,
                              });
                lines.Add(new PropertyLine
                              {
                                  Phase = _shopPhase,
                                  Button = _changeShopButton,
                                  Label = ShopLabel,
                                  Panel = ShopPanel,
                                  IsFilledDelegate = () => _currentShop != null,
                                  IsEnabled = _useShops,
                              });
                lines.Add(new PropertyLine
                              {
                                  Phase = _storagePhase,
                                  Button = _changeStorageButton,
                                  Label = StorageLabel,
                                  Panel = StoragePanel,
                                  IsFilledDelegate = () => _currentStorage != null,
                              });
                lines.Add(new PropertyLine
                              {
                                  Phase = _contractPhase,
                                  Button = _changeContractButton,
                                  Label = ContractLabel,
                                  Panel = ContractPanel,
                                  IsFilledDelegate = () => _currentContract != null,
                                  IsEnabled = _useContracts,
                              });
                // The comment line is created with IsEnabled false, so its row is collapsed and it
                // never enters _properties.
                lines.Add(new PropertyLine
                              {
                                  Phase = _commentPhase,
                                  InputField = _commentInputField,
                                  Panel = CommentPanel,
                                  IsEnabled = false,
                              });

                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    // The list index doubles as the grid row, which depends on the order in
                    // AllocateControls. Example: the shop line is index 2 and the third panel
                    // added there is ShopPanel.
                    line.GridRowIndex = i;
                    ContentLayout.Rows[line.GridRowIndex].Visibility = line.IsEnabled ?
                        Visibility.Visible :
                        Visibility.Collapsed;
                }

                // Only enabled lines are kept. Example: shops off and contracts on leaves company,
                // contractor, storage and contract, so Down from contractor goes straight to
                // storage.
                _properties = lines.FindAll(x => x.IsEnabled);
            }
        }

        public override bool ShowUserName
        {
            get { return true; }
        }

        /// <summary>
        /// Set only after a successful create; null after a cancel.
        /// </summary>
        public DocumentDto CreatedDocument { get; protected set; }

        #endregion

        #region Код, созданный конструктором форм

        private IContainer components;
        private Button CreateButton;
        private Button CancelButton;
        private Panel CompanyPanel;
        private Panel ContractorPanel;
        private Label CompanyHeaderLabel;
        private Label ContractorHeaderLabel;
        private Panel StoragePanel;
        private Label StorageHeaderLabel;
        private Panel ShopPanel;
        private Label ShopHeaderLabel;
        private Panel ContractPanel;
        private Label ContractHeaderLabel;
        private Button ChangeCompanyButton;
        private Label CompanyLabel;
        private Button ChangeContractorButton;
        private Label ContractorLabel;
        private Button ChangeStorageButton;
        private Button ChangeShopButton;
        private Button ChangeContractButton;
        private Label ShopLabel;
        private Label StorageLabel;
        private Label ContractLabel;
        private Panel CommentPanel;
        private Label CommentHeaderLabel;
        private TextBox CommentTextBox;

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Positions, sizes and the two-line sample texts serve the designer only;
        /// the label texts are replaced in Render, the comment text in the constructor, and the
        /// layout by ContentLayout. This method also subscribes OnFormLoading to the Loading event.
        /// </summary>
        private void InitializeComponent()
        {
            this.CreateButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.CompanyPanel = new System.Windows.Forms.Panel();
            this.ChangeCompanyButton = new System.Windows.Forms.Button();
            this.CompanyHeaderLabel = new System.Windows.Forms.Label();
            this.CompanyLabel = new System.Windows.Forms.Label();
            this.ContractorPanel = new System.Windows.Forms.Panel();
            this.ChangeContractorButton = new System.Windows.Forms.Button();
            this.ContractorHeaderLabel = new System.Windows.Forms.Label();
            this.ContractorLabel = new System.Windows.Forms.Label();
            this.StoragePanel = new System.Windows.Forms.Panel();
            this.ChangeStorageButton = new System.Windows.Forms.Button();
            this.StorageHeaderLabel = new System.Windows.Forms.Label();
            this.StorageLabel = new System.Windows.Forms.Label();
            this.ShopPanel = new System.Windows.Forms.Panel();
            this.ChangeShopButton = new System.Windows.Forms.Button();
            this.ShopHeaderLabel = new System.Windows.Forms.Label();
            this.ShopLabel = new System.Windows.Forms.Label();
            this.ContractPanel = new System.Windows.Forms.Panel();
            this.ChangeContractButton = new System.Windows.Forms.Button();
            this.ContractHeaderLabel = new System.Windows.Forms.Label();
            this.ContractLabel = new System.Windows.Forms.Label();
            this.CommentPanel = new System.Windows.Forms.Panel();
            this.CommentTextBox = new System.Windows.Forms.TextBox();
            this.CommentHeaderLabel = new System.Windows.Forms.Label();
            this.CompanyPanel.SuspendLayout();
            this.ContractorPanel.SuspendLayout();
            this.StoragePanel.SuspendLayout();
            this.ShopPanel.SuspendLayout();
            this.ContractPanel.SuspendLayout();
            this.CommentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 400);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
            this.BatteryPicture.Location = new System.Drawing.Point(202, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 365);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(116, 32);
            this.CreateButton.TabIndex = 0;
            this.CreateButton.Text = "Создать (F2)";
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(121, 365);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(116, 32);
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "Отменить (Esc)";
            // 
            // CompanyPanel
            // 
            this.CompanyPanel.Controls.Add(this.ChangeCompanyButton);
            this.CompanyPanel.Controls.Add(this.CompanyHeaderLabel);
            this.CompanyPanel.Controls.Add(this.CompanyLabel);
            this.CompanyPanel.Location = new System.Drawing.Point(3, 37);
            this.CompanyPanel.Name = "CompanyPanel";
            this.CompanyPanel.Size = new System.Drawing.Size(234, 52);
            // 
            // ChangeCompanyButton
            // 
            this.ChangeCompanyButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ChangeCompanyButton.Location = new System.Drawing.Point(131, 5);
            this.ChangeCompanyButton.Name = "ChangeCompanyButton";
            this.ChangeCompanyButton.Size = new System.Drawing.Size(100, 42);
            this.ChangeCompanyButton.TabIndex = 0;
            this.ChangeCompanyButton.Text = "Выбрать (F1)";
            // 
            // CompanyHeaderLabel
            // 
            this.CompanyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CompanyHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.CompanyHeaderLabel.Name = "CompanyHeaderLabel";
            this.CompanyHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.CompanyHeaderLabel.Text = "Организация";
            // 
            // CompanyLabel
            // 
            this.CompanyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CompanyLabel.Location = new System.Drawing.Point(3, 17);
            this.CompanyLabel.Name = "CompanyLabel";
            this.CompanyLabel.Size = new System.Drawing.Size(182, 34);
            this.CompanyLabel.Text = "Наименование\r\nв две строки\r\n";
            // 
            // ContractorPanel
            // 
            this.ContractorPanel.Controls.Add(this.ChangeContractorButton);
            this.ContractorPanel.Controls.Add(this.ContractorHeaderLabel);
            this.ContractorPanel.Controls.Add(this.ContractorLabel);
            this.ContractorPanel.Location = new System.Drawing.Point(3, 88);
            this.ContractorPanel.Name = "ContractorPanel";
            this.ContractorPanel.Size = new System.Drawing.Size(234, 52);
            // 
            // ChangeContractorButton
            // 
            this.ChangeContractorButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ChangeContractorButton.Location = new System.Drawing.Point(131, 5);
            this.ChangeContractorButton.Name = "ChangeContractorButton";
            this.ChangeContractorButton.Size = new System.Drawing.Size(100, 42);
            this.ChangeContractorButton.TabIndex = 0;
            this.ChangeContractorButton.Text = "Выбрать (F1)";
            // 
            // ContractorHeaderLabel
            // 
            this.ContractorHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ContractorHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.ContractorHeaderLabel.Name = "ContractorHeaderLabel";
            this.ContractorHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.ContractorHeaderLabel.Text = "Контрагент";
            // 
            // ContractorLabel
            // 
            this.ContractorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ContractorLabel.Location = new System.Drawing.Point(3, 17);
            this.ContractorLabel.Name = "ContractorLabel";
            this.ContractorLabel.Size = new System.Drawing.Size(182, 34);
            this.ContractorLabel.Text = "Наименование\r\nв две строки\r\n";
            // 
            // StoragePanel
            // 
            this.StoragePanel.Controls.Add(this.ChangeStorageButton);
            this.StoragePanel.Controls.Add(this.StorageHeaderLabel);
            this.StoragePanel.Controls.Add(this.StorageLabel);
            this.StoragePanel.Location = new System.Drawing.Point(3, 190);
            this.StoragePanel.Name = "StoragePanel";
            this.StoragePanel.Size = new System.Drawing.Size(234, 52);
            // 
            // ChangeStorageButton
            // 
            this.ChangeStorageButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ChangeStorageButton.Location = new System.Drawing.Point(131, 5);
            this.ChangeStorageButton.Name = "ChangeStorageButton";
            this.ChangeStorageButton.Size = new System.Drawing.Size(100, 42);
            this.ChangeStorageButton.TabIndex = 0;
            this.ChangeStorageButton.Text = "Выбрать (F1)";
            // 
            // StorageHeaderLabel
            // 
            this.StorageHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.StorageHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.StorageHeaderLabel.Name = "StorageHeaderLabel";
            this.StorageHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.StorageHeaderLabel.Text = "Склад";
            // 
            // StorageLabel
            // 
            this.StorageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.StorageLabel.Location = new System.Drawing.Point(3, 17);
            this.StorageLabel.Name = "StorageLabel";
            this.StorageLabel.Size = new System.Drawing.Size(182, 34);
            this.StorageLabel.Text = "Наименование\r\nв две строки\r\n";
            // 
            // ShopPanel
            // 
            this.ShopPanel.Controls.Add(this.ChangeShopButton);
            this.ShopPanel.Controls.Add(this.ShopHeaderLabel);
            this.ShopPanel.Controls.Add(this.ShopLabel);
            this.ShopPanel.Location = new System.Drawing.Point(3, 139);
            this.ShopPanel.Name = "ShopPanel";
            this.ShopPanel.Size = new System.Drawing.Size(234, 52);
            // 
            // ChangeShopButton
            // 
            this.ChangeShopButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ChangeShopButton.Location = new System.Drawing.Point(131, 5);
            this.ChangeShopButton.Name = "ChangeShopButton";
            this.ChangeShopButton.Size = new System.Drawing.Size(100, 42);
            this.ChangeShopButton.TabIndex = 0;
            this.ChangeShopButton.Text = "Выбрать (F1)";
            // 
            // ShopHeaderLabel
            // 
            this.ShopHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ShopHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.ShopHeaderLabel.Name = "ShopHeaderLabel";
            this.ShopHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.ShopHeaderLabel.Text = "Магазин";
            // 
            // ShopLabel
            // 
            this.ShopLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ShopLabel.Location = new System.Drawing.Point(3, 17);
            this.ShopLabel.Name = "ShopLabel";
            this.ShopLabel.Size = new System.Drawing.Size(182, 34);
            this.ShopLabel.Text = "Наименование\r\nв две строки\r\n";
            // 
            // ContractPanel
            // 
            this.ContractPanel.Controls.Add(this.ChangeContractButton);
            this.ContractPanel.Controls.Add(this.ContractHeaderLabel);
            this.ContractPanel.Controls.Add(this.ContractLabel);
            this.ContractPanel.Location = new System.Drawing.Point(3, 241);
            this.ContractPanel.Name = "ContractPanel";
            this.ContractPanel.Size = new System.Drawing.Size(234, 52);
            // 
            // ChangeContractButton
            // 
            this.ChangeContractButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ChangeContractButton.Location = new System.Drawing.Point(191, 5);
            this.ChangeContractButton.Name = "ChangeContractButton";
            this.ChangeContractButton.Size = new System.Drawing.Size(40, 42);
            this.ChangeContractButton.TabIndex = 0;
            this.ChangeContractButton.Text = "(F1)";
            // 
            // ContractHeaderLabel
            // 
            this.ContractHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ContractHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.ContractHeaderLabel.Name = "ContractHeaderLabel";
            this.ContractHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.ContractHeaderLabel.Text = "Договор";
            // 
            // ContractLabel
            // 
            this.ContractLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ContractLabel.Location = new System.Drawing.Point(3, 17);
            this.ContractLabel.Name = "ContractLabel";
            this.ContractLabel.Size = new System.Drawing.Size(182, 34);
            this.ContractLabel.Text = "Наименование\r\nв две строки\r\n";
            // 
            // CommentPanel
            // 
            this.CommentPanel.Controls.Add(this.CommentTextBox);
            this.CommentPanel.Controls.Add(this.CommentHeaderLabel);
            this.CommentPanel.Location = new System.Drawing.Point(3, 295);
            this.CommentPanel.Name = "CommentPanel";
            this.CommentPanel.Size = new System.Drawing.Size(234, 56);
            // 
            // CommentTextBox
            // 
            this.CommentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CommentTextBox.Location = new System.Drawing.Point(3, 17);
            this.CommentTextBox.Multiline = true;
            this.CommentTextBox.Name = "CommentTextBox";
            this.CommentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.CommentTextBox.Size = new System.Drawing.Size(228, 36);
            this.CommentTextBox.TabIndex = 2;
            this.CommentTextBox.Text = "текст комментария\r\nв две строки";
            // 
            // CommentHeaderLabel
            // 
            this.CommentHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CommentHeaderLabel.Location = new System.Drawing.Point(3, 1);
            this.CommentHeaderLabel.Name = "CommentHeaderLabel";
            this.CommentHeaderLabel.Size = new System.Drawing.Size(104, 17);
            this.CommentHeaderLabel.Text = "Комментарий:";
            // 
            // CreateDocumentCommonForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 419);
            this.Controls.Add(this.CompanyPanel);
            this.Controls.Add(this.ContractorPanel);
            this.Controls.Add(this.ShopPanel);
            this.Controls.Add(this.StoragePanel);
            this.Controls.Add(this.CommentPanel);
            this.Controls.Add(this.CreateButton);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.ContractPanel);
            this.Name = "CreateDocumentCommonForm";
            this.Text = "CreateDocumentCommonForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Loading += new System.EventHandler(this.OnFormLoading);
            this.Controls.SetChildIndex(this.ContractPanel, 0);
            this.Controls.SetChildIndex(this.CancelButton, 0);
            this.Controls.SetChildIndex(this.CreateButton, 0);
            this.Controls.SetChildIndex(this.CommentPanel, 0);
            this.Controls.SetChildIndex(this.StoragePanel, 0);
            this.Controls.SetChildIndex(this.ShopPanel, 0);
            this.Controls.SetChildIndex(this.ContractorPanel, 0);
            this.Controls.SetChildIndex(this.CompanyPanel, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.CompanyPanel.ResumeLayout(false);
            this.ContractorPanel.ResumeLayout(false);
            this.StoragePanel.ResumeLayout(false);
            this.ShopPanel.ResumeLayout(false);
            this.ContractPanel.ResumeLayout(false);
            this.CommentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// One field row: its phase, controls, visibility flag and a test for whether a value is
        /// chosen.
        /// </summary>
        class PropertyLine
        {
            public Phase Phase {get; set;}
            public PushingButton Button {get; set;}
            public Panel Panel {get; set;}
            public Label Label {get; set;}
            public InputField InputField {get; set;}
            public bool IsEnabled { get; set;}
            /// <summary>
            /// Assigned in OnFormLoading as the line's index, which is also its ContentLayout row.
            /// </summary>
            public int GridRowIndex { get; set; }

            /// <summary>
            /// Reads the current field each time, so IsFilled reflects later changes without
            /// rebuilding the line.
            /// </summary>
            public Func<bool> IsFilledDelegate;
            public bool IsFilled
            {
                // A line with no delegate, such as the comment line, always counts as not filled.
                get { return IsFilledDelegate != null && IsFilledDelegate(); } 
            }

            public PropertyLine()
            {
                // Lines are visible unless the loader sets this to false, as it does for the
                // comment line and for disabled shops or contracts.
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Wraps a company for ListForm, which shows only the Name column; a null company stands
        /// for the empty choice.
        /// </summary>
        class CompanyGridLine
        {
            public CompanyDto Company { get; private set; }
            public CompanyGridLine(CompanyDto company)
            {
                Company = company;
            }

            public string Name
            {
                // The empty line shows a placeholder instead of a name.
                get { return Company == null ? "< Пусто >" : Company.Name; }
            }

            /// <summary>
            /// A single shared instance, so handlers can find it by reference comparison.
            /// </summary>
            public static readonly CompanyGridLine EmptyLine = new CompanyGridLine(null);
        }

        /// <summary>
        /// Shop counterpart of CompanyGridLine, with the same null-means-empty rule.
        /// </summary>
        class ShopGridLine
        {
            public ShopDto Shop { get; private set; }
            public ShopGridLine(ShopDto shop)
            {
                Shop = shop;
            }

            public string Name
            {
                get { return Shop == null ? "< Пусто >" : Shop.Name; }
            }

            /// <summary>
            /// Compared by reference in OnChangeShopButtonPressed to skip the empty entry.
            /// </summary>
            public static readonly ShopGridLine EmptyLine = new ShopGridLine(null);
        }

        /// <summary>
        /// Storage counterpart of CompanyGridLine; choosing its empty line clears the storage.
        /// </summary>
        class StorageGridLine
        {
            public StorageDto Storage { get; private set; }
            public StorageGridLine(StorageDto storage)
            {
                Storage = storage;
            }

            public string Name
            {
                get { return Storage == null ? "< Пусто >" : Storage.Name; }
            }

            /// <summary>
            /// Compared by reference in OnChangeStorageButtonPressed before Storage.Id is read.
            /// </summary>
            public static readonly StorageGridLine EmptyLine = new StorageGridLine(null);
        }

        /// <summary>
        /// Contract counterpart of CompanyGridLine; choosing its empty line clears the contract.
        /// </summary>
        class ContractGridLine
        {
            public ContractDto Contract { get; private set; }
            public ContractGridLine(ContractDto contract)
            {
                Contract = contract;
            }

            public string Name
            {
                get { return Contract == null ? "< Пусто >" : Contract.Name; }
            }

            /// <summary>
            /// Compared by reference in OnChangeContractButtonPressed before Contract.Id is read.
            /// </summary>
            public static readonly ContractGridLine EmptyLine = new ContractGridLine(null);
        }
    }
}
