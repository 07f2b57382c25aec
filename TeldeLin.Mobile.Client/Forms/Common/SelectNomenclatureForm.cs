/*
 * Lets the user pick a nomenclature item, then a characteristic and a package where the server
 * offers them, either by walking the group hierarchy or by full-text search, and leaves the result
 * in the public Nomenclature, Characteristic and Package properties with DialogResult OK. The grid
 * always shows _lines, a mixed list of back, group and nomenclature rows that LoadGroupContent or
 * the search handler rebuilds and passes through SetDataSource. _parentGroups is the navigation
 * stack: its last entry is the current group, which both the group listing and the text search
 * use. The text phase enables the search field; the selection phase enables the grid, Enter and
 * Backspace. Choosing a row dispatches on its line type to go back, descend into a group, or fetch
 * options and finish.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public partial class SelectNomenclatureForm : ApplicationForm
    {
        /// <summary>
        /// Controls whether Render shows the search row and which branch GetBack takes; the form
        /// starts in GroupsHierarchy.
        /// </summary>
        private enum SearchMode
        {
            FullText,
            GroupsHierarchy
        }

        /// <summary>
        /// Common shape of every grid row; the property names Name and Vendor are the ones the
        /// entries in _columns refer to.
        /// </summary>
        private interface IGridLine
        {
            string Name { get; }
            string Vendor { get; }
        }

        /// <summary>
        /// The ".." row that leads one level up. LoadGroupContent puts it first, and only when
        /// _parentGroups is not empty, so in any list it can only sit at index 0.
        /// </summary>
        private class BackLine : IGridLine
        {
            #region properties

            /// <summary>
            /// Created lazily on first access and shared, so every list holds the same BackLine
            /// object.
            /// </summary>
            private static BackLine _instance;
            public static BackLine Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new BackLine();
                    }
                    return _instance;
                }
            }
            public string Name
            {
                get { return "..";}
            }
            public string Vendor
            {
                get { return string.Empty;}
            }

            #endregion
        }

        /// <summary>
        /// Row for a subgroup; its Vendor is empty, and choosing it pushes the group onto
        /// _parentGroups and lists its content.
        /// </summary>
        private class GroupLine : IGridLine
        {
            #region properties

            public NomenclatureGroupDto Group { get; private set; }

            public string Name
            {
                get { return Group.Name; }
            }
            public string Vendor
            {
                get { return string.Empty; }
            }

            #endregion

            public GroupLine(NomenclatureGroupDto group)
            {
                Group = group;
            }
        }

        /// <summary>
        /// Row for a nomenclature item together with its barcode; Barcode may be null, which
        /// OnSelectedGridRowChanged checks before showing it.
        /// </summary>
        private class NomenclatureLine : IGridLine
        {
            #region properties

            public NomenclatureDto Nomenclature { get; private set; }
            public BarcodeDto Barcode { get; private set; }
            public string Name
            {
                get { return Nomenclature.Name; }
            }
            public string Vendor
            {
                get { return Nomenclature.VendorCode; }
            }

            #endregion

            public NomenclatureLine(NomenclatureDto nomenclature, BarcodeDto barcode)
            {
                Nomenclature = nomenclature;
                Barcode = barcode;
            }
        }

        #region properties

        /// <summary>
        /// Null when the stack is empty, i.e. at the top level, which is the same value
        /// OnFormLoading passes to LoadGroupContent.
        /// </summary>
        private NomenclatureGroupDto CurrentGroup
        {
            get { return _parentGroups.LastOrDefault(); }
        }

        /// <summary>
        /// Results of the form. Nomenclature is assigned before the options are fetched, so it can
        /// hold a value even when a later dialog is cancelled and DialogResult never becomes OK.
        /// </summary>
        public NomenclatureDto Nomenclature { get; set; }
        public CharacteristicDto Characteristic { get; set; }
        public PackageDto Package { get; set; }

        #endregion
        #region fields

        /// <summary>
        /// Layout rows created in AllocateControls; Render and SetDataSource switch their
        /// visibility instead of moving controls.
        /// </summary>
        private GridRow _searchRow;
        private GridRow _nomenclatureNameRow;

        /// <summary>
        /// The form opens in _selectionPhase; F3 moves to _textPhase, and a successful search moves
        /// back to _selectionPhase.
        /// </summary>
        private readonly Phase _textPhase = new Phase("TextPhase", TranslationTools.Translate("Введите текст для поиска\n(F3) - Поиск по тексту"));
        private readonly Phase _selectionPhase = new Phase("SelectionPhase", TranslationTools.Translate("(F1) - Предпросмотр\n(F3) - Поиск по тексту"));

        private SearchMode _searchMode = SearchMode.GroupsHierarchy;
        private InputField _textToSearchField;
        private Grid _grid;

        /// <summary>
        /// Name stretches to the free width and Vendor is sized to its content; SetDataSource drops
        /// the Vendor entry when the list holds no nomenclature rows.
        /// </summary>
        private readonly ColumnSetting[] _columns = new[]
        {
            new ColumnSetting("Name")
            {
                ColumnHeader = "Наименование",
                AutoWidthToFit = true,
                IgnoreHeaderWidthAsMin = true
            },
            new ColumnSetting("Vendor")
            {
                ColumnHeader = "Артикул",
                AutoWidthOnContent = true,
                IgnoreHeaderWidthAsMin = true
            }
        };

        /// <summary>
        /// Replaced as a whole on each load or search, never edited in place, so a row index from
        /// the grid maps directly into it, as OnGridNeedColors relies on.
        /// </summary>
        private List<IGridLine> _lines = new List<IGridLine>();
        /// <summary>
        /// Navigation stack from the top level down to the current group.
        /// </summary>
        private readonly List<NomenclatureGroupDto> _parentGroups = new List<NomenclatureGroupDto>();

        private HotKey _showImageHotKey;
        private HotKey _selectHotKey;
        private HotKey _switchModeHotKey;
        private HotKey _backHotKey;

        #endregion

        /// <summary>
        /// AllocateControls reads NomenclatureInfoLabel.Height and places the designer controls, so
        /// it has to run after InitializeComponent.
        /// </summary>
        public SelectNomenclatureForm()
        {
            InitializeComponent();

            WindowState = FormWindowState.Maximized;

            AllocateControls();
            InitializeBusinessControls();

            CurrentPhase = _selectionPhase;
        }

        #region override methods

        public override void Render()
        {
            base.Render();

            // The search row takes up space only in FullText mode; in GroupsHierarchy it is Gone
            // and the grid gets the room.
            switch (_searchMode)
            {
                case SearchMode.FullText:
                    _searchRow.Visibility = Visibility.Visible;
                    break;
                
                case SearchMode.GroupsHierarchy:
                    _searchRow.Visibility = Visibility.Gone;
                    break;
            }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// At load time the stack is empty, so the top-level list has no back line and row 0 is the
        /// first group or item.
        /// </summary>
        private void OnFormLoading(object sender, EventArgs e)
        {
            LoadGroupContent(null);

            if (_lines.Any())
            {
                _grid.DataGrid.SelectedRowIndex = 0;
            }
        }

        /// <summary>
        /// The selected row keeps the grid's own highlight; other rows are coloured by type: white
        /// for "..", almond for groups, green for items.
        /// </summary>
        private void OnGridNeedColors(object sender, NeedColorsEventArgs args)
        {
            var line = _lines[args.Row];
            if (_grid.DataGrid.SelectedItem == line)
            {
                return;
            }

            if (line is BackLine)
            {
                args.BackColorBrush = new SolidBrush(Color.White);
                return;
            }

            if (line is GroupLine)
            {
                args.BackColorBrush = new SolidBrush(Color.BlanchedAlmond);
                return;
            }

            if (line is NomenclatureLine)
            {
                args.BackColorBrush = new SolidBrush(Color.DarkSeaGreen);
                return;
            }
        }

        private void OnBackHotKeyPressed(object sender, KeyEventArgs e)
        {
            GetBack();
        }

        /// <summary>
        /// Leaving FullText reloads the current group, replacing any search results. Entering
        /// FullText only changes the phase, so the grid keeps the group content until a search
        /// returns results.
        /// </summary>
        private void OnSwitchModeHotKeyPressed(object sender, KeyEventArgs e)
        {
            switch (_searchMode)
            {
                case SearchMode.FullText:
                    _searchMode = SearchMode.GroupsHierarchy;

                    CurrentPhase = _selectionPhase;
                    LoadGroupContent(CurrentGroup);
                    break;

                case SearchMode.GroupsHierarchy:
                    _searchMode = SearchMode.FullText;

                    CurrentPhase = _textPhase;
                    break;
            }
        }

        /// <summary>
        /// Opens a preview over every nomenclature row currently in the grid, starting at the
        /// selected one when it is an item. OK finishes through ProcessNomenclatureSelection, Abort
        /// closes this form with Abort too, and Cancel moves the grid selection to the item last
        /// viewed in the preview.
        /// </summary>
        private void OnShowImageHotKeyPressed(object sender, KeyEventArgs e)
        {
            NomenclatureDto selectedNomenclature = null;
            var lines = _lines.Where(x => x is NomenclatureLine)
                              .Select(x => (x as NomenclatureLine).Nomenclature)
                              .ToList();
            // Groups and the back line have nothing to preview, so a list without items does
            // nothing.
            if (!lines.Any())
            {
                return;
            }

            // ищем текущую строку — она будет "активной"
            NomenclatureDto currentValue = null;
            var nomenclaturePosition = Grid.SelectedItem as NomenclatureLine;
            if (nomenclaturePosition != null)
            {
                currentValue = nomenclaturePosition.Nomenclature;
            }

            // показываем просмотр
            using (var form = new NomenclaturePreviewForm(lines, currentValue))
            {
                // Any result other than the three handled ones leaves selectedNomenclature null
                // and ends at the check below.
                switch (form.ShowDialog())
                {
                    case DialogResult.OK:
                        // выбрали позицию для выхода из формы
                        selectedNomenclature = form.SelectedNomenclature;
                        break;
                    
                    case DialogResult.Abort:
                        // вышли из главной формы (с маленькой кнопки в углу)
                        DialogResult = DialogResult.Abort;
                        return;
                    
                    // The match is by reference, so it works only when the preview returns one of
                    // the objects from the list it was given; with no match the selection is set
                    // to null.
                    case DialogResult.Cancel:
                        // вышли без выбора позиции, переставляем указатель на просмотренную позицию
                        Grid.SelectedItem = _lines.Where(x => x is NomenclatureLine)
                                                  .Cast<NomenclatureLine>()
                                                  .FirstOrDefault(x => ReferenceEquals(x.Nomenclature, form.SelectedNomenclature));
                        return;
                }
            }

            if (selectedNomenclature == null)
            {
                return;
            }

            // когда позиция выбрана из просмотра, её надо обработать в общем порядке
            ProcessNomenclatureSelection(selectedNomenclature);
        }

        /// <summary>
        /// Runs when the search field reports input from the keyboard or the barcode scanner. Empty
        /// text is ignored, and a search with no results shows an error and leaves the grid and
        /// phase as they were.
        /// </summary>
        private void OnTextToSearchInputted(object sender, InputtedEventArgs e)
        {
            try
            {
                string text = e.Text;

                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                NomenclatureAndBarcode[] nomenclature;
                using (var serverAccess = new ServerAccess("поиска номенклатуры"))
                {
                    // The search is limited to CurrentGroup, so a search started inside a group
                    // stays within that group.
                    nomenclature = serverAccess.Service.FindNomenclature(Program.Session.SessionId, CurrentGroup, text, false, true);
                }

                if (nomenclature == null || !nomenclature.Any())
                {
                    Utils.ShowErrorMessage("Номенклатура не найдена!");
                    return;
                }

                // Search results contain no back line; Backspace leaves search through the
                // FullText branch of GetBack instead.
                _lines = nomenclature.Select(x => ((IGridLine)new NomenclatureLine( x.Nomenclature, x.Barcode))).ToList();
                SetDataSource(_lines);
                _grid.DataGrid.SelectedRowIndex = 0;

                CurrentPhase = _selectionPhase;
            }
            catch (Exception exc)
            {
                // An expired session shows the session error and closes the form with Abort; any
                // other exception is rethrown to the caller.
                if (FaultCodes.IsInvalidSession(exc))
                {
                    Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    throw;
                }
            }
        }

        private void OnSelectHotKeyPressed(object sender, KeyEventArgs e)
        {
            ProcessLineSelection();
        }

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            ProcessLineSelection();
        }

        /// <summary>
        /// Shared by Enter and double click. Each line type has its own action, and a null
        /// selection matches none of the casts and does nothing.
        /// </summary>
        private void ProcessLineSelection()
        {
            var selectedLine = Grid.SelectedItem;

            var backLine = selectedLine as BackLine;
            if (backLine != null)
            {
                GetBack();
                return;
            }

            var groupLine = selectedLine as GroupLine;
            if (groupLine != null)
            {
                ProcessGroupSelection(groupLine.Group);
                return;
            }

            var nomenclatureLine = selectedLine as NomenclatureLine;
            if (nomenclatureLine != null)
            {
                ProcessNomenclatureSelection(nomenclatureLine.Nomenclature);
            }
        }

        /// <summary>
        /// Fills the two-line info label for item rows, e.g. a barcode of 123 and name Bolt give
        /// "Штрихкод: 123\nBolt"; for groups, the back line or no selection it is cleared.
        /// </summary>
        private void OnSelectedGridRowChanged(object sender, SelectedRowIndexChangedEventArgs e)
        {
            var line = Grid.SelectedItem as NomenclatureLine;

            string text = string.Empty;
            if (line != null)
            {
                if (line.Barcode != null)
                {
                    text += string.Format("Штрихкод: {0}\n", line.Barcode.BarcodeText);
                }

                text += line.Name;
            }

            NomenclatureInfoLabel.Text = text;
        }

        /// <summary>
        /// The group is pushed before loading so that LoadGroupContent sees a non-empty stack and
        /// adds the back line.
        /// </summary>
        private void ProcessGroupSelection(NomenclatureGroupDto group)
        {
            _parentGroups.Add(group);
            LoadGroupContent(group);
            // Skips the ".." at index 0 and selects the first real row; an empty group has only
            // the back line, so Count is 1 and Math.Min(1, 0) selects index 0.
            _grid.DataGrid.SelectedRowIndex = Math.Min(1, _lines.Count - 1);
        }

        /// <summary>
        /// Asks the server which characteristics and packages apply, shows a list dialog for each
        /// choice that is needed, and sets DialogResult OK only when every dialog shown was
        /// confirmed. Cancelling a dialog returns and leaves this form open.
        /// </summary>
        private void ProcessNomenclatureSelection(NomenclatureDto nomenclature)
        {
            Nomenclature = nomenclature;

            NomenclatureOptions options = null;
            using (var serverAccess = new ServerAccess("поиска номенклатуры"))
            {
                options = serverAccess.Service.GetNomenclatureOptions(Program.Session.SessionId, Nomenclature);
            }

            Characteristic = null;
            // && binds tighter than ||, so the dialog appears when the item has at least one
            // characteristic, or when choosing none is allowed even with an empty list.
            if (options.Characteristics != null && options.Characteristics.Any() || options.AllowNoCharacteristic)
            {
                var rawData = new List<CharacteristicWrapper>();
                if (options.Characteristics != null)
                {
                    // Characteristics are listed sorted by name; the wrapper gives the list a Name
                    // column to show.
                    rawData = options.Characteristics.Select(ch => new CharacteristicWrapper(ch)).OrderBy(cw => cw.Name).ToList();
                }

                if (options.AllowNoCharacteristic)
                {
                    // The entry for "no characteristic" is put at the top, before the sorted
                    // names.
                    rawData.Insert(0, new CharacteristicWrapper(null));
                }

                using (var list = new ListForm("Характеристика",
                               "Выберите характеристику",
                               rawData,
                               new DataSourceSetting() { HideColumnsWoSettings = true, NullText = string.Empty },
                               new ColumnSetting("Name") { ColumnHeader = "Наименование" }))
                {
                    if (list.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    Characteristic = (list.SelectedItem as CharacteristicWrapper).Characteristic;
                }
            }

            // Reset so that a package from an earlier, unfinished selection does not stay set.
            Package= null;
            if (options.Packages != null && options.Packages.Any())
            {
                // A single package is taken without asking only when the item does not use
                // packages; e.g. one package with UsePackages true, or two packages either way,
                // still opens the list.
                if (!nomenclature.UsePackages && options.Packages.Length == 1)
                {
                    Package = options.Packages[0];
                }
                else
                {
                    using (var list = new ListForm("Упаковка",
                                  "Выберите упаковку",
                                  options.Packages.OrderBy(x => x.Name).ToList(),
                                  new DataSourceSetting() { HideColumnsWoSettings = true, NullText = string.Empty },
                                  new ColumnSetting("Name") { ColumnHeader = "Наименование" }))
                    {
                        if (list.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        Package = list.SelectedItem as PackageDto;
                    }
                }
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// In GroupsHierarchy it pops one level, and does nothing at all at the top level. In
        /// FullText it clears the search text and returns to the hierarchy, keeping the stack, so
        /// the user lands in the group where the search began. Either way the list is reloaded and
        /// row 0 selected.
        /// </summary>
        private void GetBack()
        {
            switch (_searchMode)
            {
                case SearchMode.GroupsHierarchy:
                    if (!_parentGroups.Any())
                    {
                        return;
                    }
                    _parentGroups.Remove(_parentGroups.Last());
                    break;

                case SearchMode.FullText:
                    TextToSearchTextBox.Text = string.Empty;
                    _searchMode = SearchMode.GroupsHierarchy;
                    break;
            }

            LoadGroupContent(CurrentGroup);

            if (_lines.Any())
            {
                _grid.DataGrid.SelectedRowIndex = 0;
            }
        }

        /// <summary>
        /// Builds the list as the back line (only if the stack is non-empty), then subgroups, then
        /// items. The back line depends on _parentGroups, not on the group argument, so callers
        /// must update the stack before calling.
        /// </summary>
        private void LoadGroupContent(NomenclatureGroupDto group)
        {
            using (var serverAccess = new ServerAccess("запроса содержимого группы"))
            {
                var samples = serverAccess.Service.GetNomenclatureGroupContent(Program.Session.SessionId, group, false, true);

                var groupsToShow = samples.Groups.Select(x => ((IGridLine)new GroupLine(x))).ToList();
                var nomenclatureToShow = samples.Nomenclatures.Select(x => ((IGridLine)new NomenclatureLine(x.Nomenclature, x.Barcode))).ToList();

                _lines = new List<IGridLine>();
                if (_parentGroups.Any())
                {
                    _lines.Add(BackLine.Instance);
                }
                _lines.AddRange(groupsToShow);
                _lines.AddRange(nomenclatureToShow);

                SetDataSource(_lines);
            }
        }

        /// <summary>
        /// When the list has no item rows, the Vendor column and the info label row are both
        /// hidden; any item row brings both back.
        /// </summary>
        private void SetDataSource(List<IGridLine> lines)
        {
            var columns = _columns;

            var showNomenclatureNameColumn = lines.Any(x => x is NomenclatureLine);

            if (!showNomenclatureNameColumn)
            {
                columns = _columns.Where(x => x.PropertyName != "Vendor").ToArray();
            }

            _nomenclatureNameRow.Visibility = (showNomenclatureNameColumn ? Visibility.Visible : Visibility.Gone); 

            _grid.SetDataSource(lines, new DataSourceSetting
                                             {
                                                 HideColumnsWoSettings = true,
                                                 NullText = string.Empty,
                                                 IgnoreHeaderWidthAsMin = false
                                             }, columns);
        }

        #endregion

        #region layout and control initialization

        /// <summary>
        /// Rows are, in order, search (index 0), grid (1) and info label (2); columns are the
        /// auto-sized label and the stretching text box. The grid and the info label span both
        /// columns.
        /// </summary>
        private void AllocateControls()
        {
            // разметка строк
            _searchRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);

            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            
            // Sized from the designer height of the label plus a 3-pixel margin, so it fits the
            // two-line text.
            _nomenclatureNameRow = ContentLayout.Rows.Add(SizeMode.Exact, NomenclatureInfoLabel.Height + 3);

            // доступное место для подсказок
            HintRow.Height.Mode = SizeMode.Exact;
            HintRow.Height.Value = GridLayout.Sizes.DoubleLineHintHeight;

            // разметка столбцов
            ContentLayout.Cols.Add(SizeMode.Auto, 0);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // строка поиска текста
            ContentLayout.Content.Add(new ControlWrapper(TextToSearchLabel, 0, 0)
                                          {
                                              WidthMode = SizeMode.Auto, 
                                              HeightMode = SizeMode.Auto,
                                              HorizontalAlignment = HorizontalAlignment.Left, 
                                              VerticalAlignment = VerticalAlignment.Center
                                          });
            ContentLayout.Content.Add(new ControlWrapper(TextToSearchTextBox, 0, 1));

            // остальные контролы
            ContentLayout.Content.Add(new ControlWrapper(Grid, 1, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureInfoLabel, 2, 0, 1 , 2));

            // Runs after all rows, columns and wrappers are added, so the layout is computed once
            // over the full set.
            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Registers each input with the phases it is active in: the search field only in the text
        /// phase, the grid, Enter and Backspace only in the selection phase, F3 in both, and F1 in
        /// any phase. Escape closes the form.
        /// </summary>
        private void InitializeBusinessControls()
        {
            CloseKey = Keys.Escape;

            _textToSearchField = new InputField("TextToSearchField")
            {
                TextBox = TextToSearchTextBox,
                Label = TextToSearchLabel,
                InputSource = InputSources.Keyboard | InputSources.BarcodeScanner
            };
            // The handler is passed through BusinessControlLogger.WrapInputted rather than
            // attached directly.
            _textToSearchField.Inputted += BusinessControlLogger.WrapInputted(OnTextToSearchInputted);
            _textToSearchField.AvailablePhases.Add(_textPhase);
            _textToSearchField.ResetPhases.Add(_textPhase);
            _textToSearchField.InputSinkPhases.Add(_textPhase);
            BusinessControls.Add(_textToSearchField);

            _grid = new Grid("Grid", Grid) { ScrollMode = GridScrollMode.Selection };
            _grid.AvailablePhases.Add(_selectionPhase);
            _grid.NeedColors += OnGridNeedColors;
            _grid.DoubleClicked += OnGridDoubleClicked;
            BusinessControls.Add(_grid);

            _showImageHotKey = new HotKey("ShowImageHotKey") { Combination = Keys.F1 };
            _showImageHotKey.Pressed += OnShowImageHotKeyPressed;
            _showImageHotKey.AvailablePhases.Add(Phase.AnyPhase);
            BusinessControls.Add(_showImageHotKey);

            _selectHotKey = new HotKey("SelectHotKey") { Combination = Keys.Enter };
            _selectHotKey.Pressed += OnSelectHotKeyPressed;
            _selectHotKey.AvailablePhases.Add(_selectionPhase);
            BusinessControls.Add(_selectHotKey);

            _switchModeHotKey = new HotKey("SwitchModeHotKey") { Combination = Keys.F3 };
            _switchModeHotKey.Pressed += OnSwitchModeHotKeyPressed;
            _switchModeHotKey.AvailablePhases.Add(_textPhase);
            _switchModeHotKey.AvailablePhases.Add(_selectionPhase);
            BusinessControls.Add(_switchModeHotKey);

            _backHotKey = new HotKey("BackHotKey") { Combination = Keys.Back };
            _backHotKey.Pressed += OnBackHotKeyPressed;
            _backHotKey.AvailablePhases.Add(_selectionPhase);
            BusinessControls.Add(_backHotKey);
        }
        #endregion
    }
}
