/*
 * Shows a list in a maximized grid, lets the user pick one row and reports it through SelectedItem
 * and DialogResult. The constructor stores the list and preselection, builds the designer
 * controls, wraps the grid and both buttons as business controls, lays them out, binds the list
 * and then enters the "SelectItem" phase. On Loading the grid moves to the preselected item or to
 * the first row. Double-click or the select button sets OK, and cancel sets Cancel. Read-only mode
 * hides the select button and leaves double-click unwired.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
  internal class ListForm : ApplicationForm
  {
    private readonly log4net.ILog _log = log4net.LogManager.GetLogger("Common.ListForm");

    /// <summary>
    /// Holds the preselection passed in, and after OK it holds the grid's selected item; Cancel
    /// leaves it as passed.
    /// </summary>
    public object SelectedItem { get; set; }

    public IList ItemList { get; private set; }

    #region Конструкторы формы

    /// <summary>
    /// Opens editable with no preselection, so the grid starts on the first row if there is one.
    /// </summary>
    public ListForm(
      string title, string hint,
      IList list,
      DataSourceSetting gridSettings,
      params ColumnSetting[] columnsSettings)
      : this(title, hint, list, null, gridSettings, columnsSettings)
    {
    }

    public ListForm(
      string title, string hint,
      IList list,
      object selectedItem,
      DataSourceSetting gridSettings,
      params ColumnSetting[] columnsSettings)
      : this(title, hint, list, selectedItem, false, gridSettings, columnsSettings)
    {
    }

    public ListForm(
      string title, string hint,
      IList list,
      object selectedItem,
      bool readOnly,
      DataSourceSetting gridSettings,
      params ColumnSetting[] columnsSettings)
    {
      _log.Info("Показываем форму выбора из списка");
      Phase phase = new Phase("SelectItem", hint);
      ItemList = list;
      SelectedItem = selectedItem;
      // This creates SelectButton, ItemsGrid and CancelButton, so every later line in the
      // constructor depends on it running first.
      InitializeComponent();
      Text = title;
      // Must be set before InitializeBusinessControls and AllocateControls, which both read it to
      // choose wiring and layout.
      _readOnly = readOnly;
      ItemsGrid.TabStop = true;
      WindowState = FormWindowState.Maximized;
      TranslationTools.TranslateForm(this, HintLabel, TitleLabel);
      InitializeBusinessControls();
      AllocateControls();
      // Reads HotKey, so it has to come after InitializeBusinessControls has created
      // _cancelButton.
      CancelButton.Text += String.Format(" ({0})", _cancelButton.HotKey);
      SelectButton.Text += String.Format(" ({0})", "Enter");
      _itemsGrid.SetDataSource(list, gridSettings, columnsSettings);
      ItemsGrid.DataSource = list;
      CurrentPhase = phase;
    }

    #endregion

    #region Компоновка элементов управления

    private void AllocateControls()
    {
      // строки формы
      ContentLayout.Rows.Add(SizeMode.Stretch, 1);
      // Second row has the fixed button height, and the grid's row stretches to fill the rest.
      ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

      // столбцы формы
      ContentLayout.Cols.Add(SizeMode.Stretch, 1);
      ContentLayout.Cols.Add(SizeMode.Stretch, 1);

      // Размещаем контролы формы
      ContentLayout.Content.Add(new ControlWrapper(ItemsGrid, 0, 0, 1, 2));
      ContentLayout.Content.Add(new ControlWrapper(SelectButton, 1, 0));
      // Render hides the select button in read-only mode, so cancel then spans both columns of the
      // button row; otherwise it takes column 1 beside select.
      if (_readOnly)
      {
        ContentLayout.Content.Add(new ControlWrapper(CancelButton, 1, 0, 1, 2));
      }
      else
      {
        ContentLayout.Content.Add(new ControlWrapper(CancelButton, 1, 1));
      }
      MainLayout.AllocateContent();
    }

    #endregion

    #region Дополнительная инициализация бизнес-контролов

    private void InitializeBusinessControls()
    {
      // Selection is deferred to Loading so that it runs on a grid that the constructor has
      // already bound to the list.
      Loading += OnLoad;

      // инициализируем грид
      _itemsGrid = new Grid("ItemsGrid", ItemsGrid)
                     {
                       ScrollMode = GridScrollMode.Selection
                     };
      _itemsGrid.AvailablePhases.Add(Phase.AnyPhase);
      // Double-click selection is only wired when editable, so a read-only list cannot return OK
      // this way.
      if (!_readOnly)
      {
        _itemsGrid.DoubleClicked += OnItemsGridDoubleClicked;
      }
      BusinessControls.Add(_itemsGrid);

      // инициализируем кнопку отмены
      _cancelButton = new PushingButton("CancelButton") {Button = CancelButton, HotKey = Keys.Escape};
      _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
      _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);
      BusinessControls.Add(_cancelButton);

      // инициализируем кнопку выбора
      _selectButton = new PushingButton("SelectButton") {Button = SelectButton, HotKey = Keys.Enter};
      // The select button's availability is tied to the condition !_readOnly.
      _selectButton.AvailablePhases.Add(Phase.AnyPhase, () => !_readOnly);
      _selectButton.Pressed += BusinessControlLogger.WrapPressed(OnSelectButtonPressed);
      BusinessControls.Add(_selectButton);
    }

    #endregion

    #region Отрисовка составляющих формы

    public override void Render()
    {
      base.Render();
      // Applied on each render, after the base rendering has run.
      SelectButton.Visible = !_readOnly;
    }

    #endregion

    #region Вспомогательные приватные методы

    private void SelectItem()
    {
      // Takes the grid's current item, so the result matches whatever row is highlighted when
      // select is triggered.
      SelectedItem = ItemsGrid.SelectedItem;
      DialogResult = DialogResult.OK;
    }

    private PushingButton _cancelButton;
    private PushingButton _selectButton;
    private Grid _itemsGrid;
    private bool _readOnly;

    #endregion

    #region Обработчики событий формы

    private void OnLoad(object sender, EventArgs e)
    {
      // A preselection wins; for example, with no preselection and three items, row 0 is selected,
      // and an empty list gets no selection.
      if (SelectedItem != null)
      {
        ItemsGrid.SelectedItem = SelectedItem;
      }
      else if (ItemList.Count>0)
      {
        ItemsGrid.SelectedRowIndex = 0;
      }
    }

    private void OnCancelButtonPressed(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }

    private void OnItemsGridDoubleClicked(object sender, EventArgs e)
    {
      SelectItem();
    }

    private void OnSelectButtonPressed(object sender, EventArgs e)
    {
      SelectItem();
    }

    #endregion

    #region Код генерируемый конструктором

    /// <summary>
    /// Освободить все используемые ресурсы.
    /// </summary>
    /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container only on explicit disposal, then always lets the base form
      // release its own resources.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Требуемый метод для поддержки конструктора — не изменяйте 
    /// содержимое этого метода с помощью редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
      this.SelectButton = new System.Windows.Forms.Button();
      this.ItemsGrid = new BraroLin.UI.Grid.FullRowSelectDataGrid();
      this.CancelButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.ItemsGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // HintLabel
      // 
      this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
      this.HintLabel.Location = new System.Drawing.Point(0, 300);
      this.HintLabel.Size = new System.Drawing.Size(240, 17);
      // 
      // TitleLabel
      // 
      this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
      this.TitleLabel.Size = new System.Drawing.Size(205, 17);
      this.TitleLabel.Text = "Выбор из списка";
      // 
      // BatteryPicture
      // 
      this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
      this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
      // 
      // UserNameLabel
      // 
      this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F);
      this.UserNameLabel.Size = new System.Drawing.Size(1600, 0);
      // 
      // SelectButton
      // 
      this.SelectButton.Location = new System.Drawing.Point(120, 243);
      this.SelectButton.Name = "SelectButton";
      this.SelectButton.Size = new System.Drawing.Size(115, 27);
      this.SelectButton.TabIndex = 2;
      this.SelectButton.Text = "Выбрать";
      // 
      // ItemsGrid
      // 
      this.ItemsGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
      this.ItemsGrid.FixSelection = false;
      this.ItemsGrid.Location = new System.Drawing.Point(3, 23);
      this.ItemsGrid.Name = "ItemsGrid";
      this.ItemsGrid.RowHeadersVisible = false;
      this.ItemsGrid.Size = new System.Drawing.Size(232, 214);
      this.ItemsGrid.TabIndex = 0;
      this.ItemsGrid.TabStop = false;
      // 
      // CancelButton
      // 
      this.CancelButton.Location = new System.Drawing.Point(3, 243);
      this.CancelButton.Name = "CancelButton";
      this.CancelButton.Size = new System.Drawing.Size(115, 27);
      this.CancelButton.TabIndex = 1;
      this.CancelButton.Text = "Отмена";
      // 
      // ListForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 320);
      this.Controls.Add(this.ItemsGrid);
      this.Controls.Add(this.SelectButton);
      this.Controls.Add(this.CancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "ListForm";
      this.Text = "Выбор из списка";
      this.WindowState = System.Windows.Forms.FormWindowState.Normal;
      this.Controls.SetChildIndex(this.CancelButton, 0);
      this.Controls.SetChildIndex(this.SelectButton, 0);
      this.Controls.SetChildIndex(this.ItemsGrid, 0);
      this.Controls.SetChildIndex(this.HintLabel, 0);
      this.Controls.SetChildIndex(this.BatteryPicture, 0);
      this.Controls.SetChildIndex(this.UserNameLabel, 0);
      ((System.ComponentModel.ISupportInitialize)(this.ItemsGrid)).EndInit();
      this.ResumeLayout(false);

    }

    private IContainer components;

    private Button SelectButton;
    private FullRowSelectDataGrid ItemsGrid;
    private Button CancelButton;

    #endregion
  }
}
