/*
 * Lets the user pick a contractor, either by browsing the server's contractor-group tree or by a
 * text search within the current group. The groups the user has entered are kept as a path in
 * _parentGroups, and the last one is the current group. LoadGroupContent fetches that group's
 * children from the server, rebuilds _lines and binds them to the grid. Enter or a double-click
 * goes through ProcessLineSelection, which steps back, goes into a group, or sets Contractor and
 * DialogResult.OK. F3 switches the search mode and the active phase, and Render shows the search
 * row only in full-text mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.IxbeNiaOnline.Common.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public class SelectContractorForm: ApplicationForm
    {
        #region Types

        /// <summary>
        /// Render uses this to show or hide the search row, and GetBack uses it to pick between
        /// leaving a search and going up one group.
        /// </summary>
        private enum SearchMode
        {
            FullText,
            GroupsHierarchy
        }

        /// <summary>
        /// Gives navigation rows and data rows one shared type so that a single list can hold them
        /// all; the grid shows only Name.
        /// </summary>
        private interface IGridLine
        {
            string Name { get; }
        }

        /// <summary>
        /// A single shared instance that LoadGroupContent puts first whenever the path is not
        /// empty; ProcessLineSelection finds it by its type and calls GetBack.
        /// </summary>
        private class BackLine: IGridLine
        {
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
                get { return ".."; }
            }         
        }

        /// <summary>
        /// Added to every group listing; choosing it finishes the form with Contractor set to null.
        /// </summary>
        private class EmptySelectionLine: IGridLine
        {
            private static EmptySelectionLine _instance;

            public static EmptySelectionLine Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new EmptySelectionLine();
                    }
                    return _instance;
                }
            }

            public string Name
            {
                get { return "< Пусто >"; }
            }
        }
        
        /// <summary>
        /// Choosing this row goes down into the wrapped group through ProcessGroupSelection.
        /// </summary>
        private class GroupLine: IGridLine
        {
            public ContractorGroupDto Group { get; private set; }

            public string Name
            {
                get { return Group.Name; }
            }

            public GroupLine(ContractorGroupDto @group)
            {
                Group = @group;
            }
        }
        
        /// <summary>
        /// Choosing this row finishes the form with the wrapped contractor.
        /// </summary>
        private class ContractorLine: IGridLine
        {
            public ContractorDto Contractor { get; private set; }

            public string Name
            {
                get { return Contractor.Name; }
            }            

            public ContractorLine(ContractorDto contractor)
            {
                Contractor = contractor;
            }
        }

        #endregion

        #region Form controls

        /// <summary>
        /// The layout row that holds the search label and text box; Render sets it to Gone in
        /// hierarchy mode so the grid gets that height.
        /// </summary>
        GridRow _searchRow;        

        private System.ComponentModel.IContainer components;
        private FullRowSelectDataGrid Grid;
        private System.Windows.Forms.Label TextToSearchLabel;
        private System.Windows.Forms.TextBox TextToSearchTextBox;
        private System.Windows.Forms.Label NomenclatureNameLabel;

        #endregion

        #region Business controls

        private InputField _textToSearchField;        
        private Grid _grid;
        private HotKey _selectHotKey;
        private HotKey _switchModeHotKey;
        private HotKey _backHotKey;
        
        #endregion

        #region BusinessControl phases

        /// <summary>
        /// In the text phase only the search field and F3 are active; the hint has two lines, which
        /// is why AllocateControls makes the hint row double height.
        /// </summary>
        private readonly Phase _textPhase =
            new Phase("TextPhase", TranslationTools.Translate("Введите текст для поиска\n(F3) - Поиск по тексту"));

        /// <summary>
        /// In the selection phase the grid, Enter, Backspace and F3 are active, so Backspace means
        /// "back" here and is not a text edit.
        /// </summary>
        private readonly Phase _selectionPhase =
            new Phase("SelectionPhase", TranslationTools.Translate("(F3) - Поиск по тексту"));

        #endregion      

        #region Instance fields

        /// <summary>
        /// The form starts by browsing the tree; OnFormLoading loads the root group.
        /// </summary>
        private SearchMode _searchMode = SearchMode.GroupsHierarchy;
        /// <summary>
        /// Holds the rows bound to the grid. OnGridNeedColors indexes it by grid row, so it must be
        /// the same list last passed to SetDataSource; each load or search replaces it completely.
        /// </summary>
        private List<IGridLine> _lines = new List<IGridLine>();
        /// <summary>
        /// The path of groups entered from the root, which is not stored in it; it is empty at the
        /// root.
        /// </summary>
        private readonly List<ContractorGroupDto> _parentGroups = new List<ContractorGroupDto>();

        #endregion

        #region Properties

        /// <summary>
        /// The result; ProcessContractorSelection sets it just before DialogResult.OK, and it is
        /// null when the empty line was chosen.
        /// </summary>
        public ContractorDto Contractor { get; set; }

        #endregion

        /// <summary>
        /// InitializeComponent has to create the controls before AllocateControls places them and
        /// the business controls bind to them; grid data is loaded later, in the Loading event.
        /// </summary>
        public SelectContractorForm()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            AllocateControls();                        

            InitializeBusinessControls();            
            CurrentPhase = _selectionPhase;
        }

        /// <summary>
        /// Three rows (the fixed-height search row, the stretching grid and the name label) and two
        /// columns (auto-width label, stretching text box); the grid and the name label span both
        /// columns.
        /// </summary>
        private void AllocateControls()
        {            
            _searchRow = ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, NomenclatureNameLabel.Height);

            HintRow.Height.Mode = SizeMode.Exact;
            HintRow.Height.Value = GridLayout.Sizes.DoubleLineHintHeight;

            ContentLayout.Cols.Add(SizeMode.Auto, 0);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            ContentLayout.Content.Add(new ControlWrapper(TextToSearchLabel, 0, 0)
                                           {
                                               WidthMode = SizeMode.Auto,
                                               HeightMode = SizeMode.Auto,
                                               HorizontalAlignment = HorizontalAlignment.Left,
                                               VerticalAlignment = VerticalAlignment.Center,
                                           });
            ContentLayout.Content.Add( new ControlWrapper(TextToSearchTextBox, 0, 1) );
            ContentLayout.Content.Add(new ControlWrapper(Grid, 1, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 2, 0, 1, 2));
            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            CloseKey = Keys.Escape;            

            // Accepts text from the keyboard or the barcode scanner; its Inputted event runs the
            // contractor search.
            _textToSearchField = new InputField("TextToSearchField")
                                     {
                                         TextBox = TextToSearchTextBox,
                                         Label = TextToSearchLabel,
                                         InputSource = InputSources.Keyboard | InputSources.BarcodeScanner
                                     };
            _textToSearchField.Inputted += BusinessControlLogger.WrapInputted((sender, e) => OnTextToSearchInputted(sender, e));            
            _textToSearchField.AvailablePhases.Add(_textPhase);
            _textToSearchField.ResetPhases.Add(_textPhase);
            _textToSearchField.InputSinkPhases.Add(_textPhase);            
            BusinessControls.Add(_textToSearchField);

            // Colours come from OnGridNeedColors, and a double-click acts like Enter.
            _grid = new Grid("Grid", Grid) {ScrollMode = GridScrollMode.Selection};
            _grid.AvailablePhases.Add(_selectionPhase);
            _grid.NeedColors += OnGridNeedColors;
            _grid.DoubleClicked += OnGridDoubleClicked;
            BusinessControls.Add(_grid);

            _selectHotKey = new HotKey("SelectHotKey") {Combination = Keys.Enter};
            _selectHotKey.Pressed += (sender, e) => OnSelectHotKeyPressed(sender, e);            
            _selectHotKey.AvailablePhases.Add(_selectionPhase);            
            BusinessControls.Add(_selectHotKey);

            _switchModeHotKey = new HotKey("SwitchModeHotKey") {Combination = Keys.F3};
            _switchModeHotKey.Pressed += (sender, e) => OnSwitchModeHotKeyPressed(sender, e);            
            _switchModeHotKey.AvailablePhases.Add(_textPhase);
            _switchModeHotKey.AvailablePhases.Add(_selectionPhase);
            BusinessControls.Add(_switchModeHotKey);

            // Only in the selection phase, so in the text phase Backspace still edits the search
            // text.
            _backHotKey = new HotKey("BackHotKey") {Combination = Keys.Back};
            _backHotKey.Pressed += (sender, e) => OnBackHotKeyPressed(sender, e);            
            _backHotKey.AvailablePhases.Add(_selectionPhase);
            BusinessControls.Add(_backHotKey);
        }

        /// <summary>
        /// The label under the grid shows the full name of the selected group or contractor, in
        /// case the column cuts it short; for the back and empty rows it is cleared.
        /// </summary>
        public override void Render()
        {
            base.Render();
            NomenclatureNameLabel.Text = Grid.SelectedItem is ContractorLine || Grid.SelectedItem is GroupLine
                                             ? (Grid.SelectedItem as IGridLine).Name
                                             : string.Empty;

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

        /// <summary>
        /// Loads the root (null group). Row 0 is selected, which at the root is the empty line,
        /// because there is no back row at the root.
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
        /// The selected row keeps the grid's selection colours. Back rows are white, groups
        /// BlanchedAlmond and contractors DarkSeaGreen; the empty line gets no brush, so it keeps
        /// the default colour.
        /// </summary>
        private void OnGridNeedColors(object sender, NeedColorsEventArgs args)
        {
            var line = _lines[args.Row];

            if (_grid.DataGrid.SelectedItem == line)
            {
                return;
            }

            var backLine = line as BackLine;
            if (backLine != null)
            {
                args.BackColorBrush = new SolidBrush(Color.White);
                return;
            }

            var groupLine = line as GroupLine;
            if (groupLine != null)
            {
                args.BackColorBrush = new SolidBrush(Color.BlanchedAlmond);
                return;
            }

            var contractorLine = line as ContractorLine;
            if (contractorLine != null)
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
        /// Only the mode and the phase change here; _lines is not reloaded. Search results
        /// therefore stay shown until GetBack reloads the group.
        /// </summary>
        private void OnSwitchModeHotKeyPressed(object sender, KeyEventArgs e)
        {
            switch (_searchMode)
            {
                case SearchMode.FullText:
                    _searchMode = SearchMode.GroupsHierarchy;                    
                    CurrentPhase = _selectionPhase;
                    break;
                case SearchMode.GroupsHierarchy:
                    _searchMode = SearchMode.FullText;
                    CurrentPhase = _textPhase;
                    break;
            }
        }

        /// <summary>
        /// Searches only within CurrentGroup (null at the root). The results replace _lines with
        /// contractor rows alone, without back or empty rows. _searchMode stays FullText, so
        /// Backspace goes through GetBack's full-text branch. If nothing is found, a message is
        /// shown and the text phase stays active.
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

                ContractorDto[] contractors;
                using (var serverAccess = new ServerAccess("поиска контрагента"))
                {
                    contractors = serverAccess.Service.FindContractors(
                        Program.Session.SessionId, CurrentGroup, null, text);
                }
                if (contractors == null || !contractors.Any())                
                {
                    Utils.ShowErrorMessage("Контрагент не найден!");
                    return;
                }
        
                _lines = contractors.Select(x => (IGridLine) new ContractorLine(x)).ToList();
                SetDataSource(_lines);                

                _grid.DataGrid.SelectedRowIndex = 0;
                CurrentPhase = _selectionPhase;
            }
            catch (Exception ex)
            {
                // A dead session ends the form with Abort; any other error is passed on to the
                // caller.
                if (FaultCodes.IsInvalidSession(ex))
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

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            ProcessLineSelection();
        }

        private void OnSelectHotKeyPressed(object sender, KeyEventArgs e)
        {
            ProcessLineSelection();
        }

        /// <summary>
        /// Acts on the row's runtime type; if no row is selected, none of the casts match and
        /// nothing happens.
        /// </summary>
        private void ProcessLineSelection()
        {
            object selectedItem = Grid.SelectedItem;

            var backLine = selectedItem as BackLine;
            if (backLine != null)
            {
                GetBack();
                return;
            }
            var emptySelectionLine = selectedItem as EmptySelectionLine;
            if (emptySelectionLine != null)
            {
                ProcessContractorSelection(null);
                return;
            }
            var groupLine = selectedItem as GroupLine;
            if (groupLine != null)
            {
                ProcessGroupSelection(groupLine.Group);
                return;
            }
            var contractorLine = selectedItem as ContractorLine;
            if (contractorLine != null)
            {
                ProcessContractorSelection(contractorLine.Contractor);
            }
        }

        private void OnSelectedGridRowChanged(object sender, SelectedRowIndexChangedEventArgs e)
        {
            Render();
        }

        /// <summary>
        /// The last group on the path, or null at the root, which the server calls take as the root
        /// group.
        /// </summary>
        private ContractorGroupDto CurrentGroup
        {
            get { return _parentGroups.LastOrDefault(); }
        }

        /// <summary>
        /// The group is added to the path before loading, so LoadGroupContent sees a non-empty path
        /// and adds the back row. Rows 0 and 1 are then back and empty, so index 2 is the first
        /// child. For example, a group with no children has 2 rows, so Math.Min(2, 1) selects the
        /// empty line.
        /// </summary>
        private void ProcessGroupSelection(ContractorGroupDto group)
        {
            _parentGroups.Add(group);
            LoadGroupContent(group);

            _grid.DataGrid.SelectedRowIndex = Math.Min(2, _lines.Count - 1);
        }

        private void ProcessContractorSelection(ContractorDto contractor)
        {
            Contractor = contractor;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// In hierarchy mode at the root it does nothing; otherwise it drops the last group. In
        /// full-text mode it clears the search and returns to the tree while keeping the path, so
        /// the group the search ran in is shown again.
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
        /// Both requests share one ServerAccess. The rows are: a back row if the path is not empty,
        /// then the empty line, then the subgroups. Contractors are fetched only when the group has
        /// no subgroups, so a group never lists both. For example, the root with 3 subgroups gives
        /// [empty, g1, g2, g3]. The caller must update _parentGroups first, because this method
        /// reads it.
        /// </summary>
        private void LoadGroupContent(ContractorGroupDto group)
        {            
            using (var serverAccess = new ServerAccess("запроса содержимого группы"))
            {
                ContractorGroupDto[] subGroups = serverAccess.Service.GetContractorGroups(Program.Session.SessionId, group);                     
                var groupLines = subGroups
                    .Select(x => (IGridLine) new GroupLine(x))                    
                    .ToList();                
                
                _lines = new List<IGridLine>();
                
                if (_parentGroups.Any())
                {
                    _lines.Add(BackLine.Instance);                    
                }
                _lines.Add(EmptySelectionLine.Instance);

                if (groupLines.Any())
                {
                    _lines.AddRange(groupLines);
                }
                else
                {
                    ContractorDto[] contractors = serverAccess.Service.GetContractors(
                        Program.Session.SessionId, group, null);
                    var contractorLines = contractors
                        .Select(x => (IGridLine)new ContractorLine(x))
                        .ToList();
                    _lines.AddRange(contractorLines);
                }

                SetDataSource(_lines);                
            }
        }

        /// <summary>
        /// Columns without a setting are hidden, so only Name is shown, sized to fit its content
        /// and not to its header.
        /// </summary>
        private void SetDataSource(List<IGridLine> lines)
        {
            _grid.SetDataSource(
                lines,
                new DataSourceSetting
                    {
                        HideColumnsWoSettings = true,
                        NullText = string.Empty,
                        IgnoreHeaderWidthAsMin = false
                    },
                new ColumnSetting("Name")
                    {
                        ColumnHeader = "Наименование",
                        AutoWidthToFit = true,
                        IgnoreHeaderWidthAsMin = true,
                    }                            
                );
        }

        /// <summary>
        /// Frees the designer's component container, then lets the base form free the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout for a 240×320 screen; it wires row changes to Render and the Loading
        /// event to OnFormLoading. The Normal window state set here is then replaced by Maximized
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new FullRowSelectDataGrid();
            this.TextToSearchLabel = new System.Windows.Forms.Label();
            this.TextToSearchTextBox = new System.Windows.Forms.TextBox();
            this.NomenclatureNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 300);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
            this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Location = new System.Drawing.Point(14, 0);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // Grid
            // 
            this.Grid.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.Grid.FixSelection = false;
            this.Grid.Location = new System.Drawing.Point(3, 56);
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersVisible = false;
            this.Grid.Size = new System.Drawing.Size(234, 201);
            this.Grid.TabIndex = 2;
            this.Grid.TabStop = false;
            this.Grid.SelectedRowIndexPropertyChanged += new System.EventHandler<SelectedRowIndexChangedEventArgs>(this.OnSelectedGridRowChanged);
            // 
            // TextToSearchLabel
            // 
            this.TextToSearchLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.TextToSearchLabel.Location = new System.Drawing.Point(3, 32);
            this.TextToSearchLabel.Name = "TextToSearchLabel";
            this.TextToSearchLabel.Size = new System.Drawing.Size(98, 13);
            this.TextToSearchLabel.Text = "Текст для поиска:";
            // 
            // TextToSearchTextBox
            // 
            this.TextToSearchTextBox.Location = new System.Drawing.Point(107, 27);
            this.TextToSearchTextBox.Name = "TextToSearchTextBox";
            this.TextToSearchTextBox.Size = new System.Drawing.Size(130, 23);
            this.TextToSearchTextBox.TabIndex = 4;
            // 
            // NomenclatureNameLabel
            // 
            this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 265);
            this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 30);
            this.NomenclatureNameLabel.Text = "Наименование выделенной позиции документа, длинное, в две строки";
            // 
            // SelectContractorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.NomenclatureNameLabel);
            this.Controls.Add(this.TextToSearchLabel);
            this.Controls.Add(this.TextToSearchTextBox);
            this.Controls.Add(this.Grid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectContractorForm";
            this.Text = "Выбор контрагента";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Loading += new System.EventHandler(this.OnFormLoading);
            this.Controls.SetChildIndex(this.Grid, 0);
            this.Controls.SetChildIndex(this.TextToSearchTextBox, 0);
            this.Controls.SetChildIndex(this.TextToSearchLabel, 0);
            this.Controls.SetChildIndex(this.NomenclatureNameLabel, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
