/*
 * Shows one page of a document's discrepancy lines in a grid, with the selected line's
 * nomenclature name in a label below, and keeps that page live. On load, LoadLines fetches the
 * page at _offset from the server, wraps each line in a LineView and starts watching the result.
 * The Left and Right hot keys move _offset by Consts.LineLimit and call LoadLines again. Change
 * notifications either replace the whole page and call Render, or patch lines by Id and repaint.
 * Both are posted to the form's thread with BeginInvoke. The watch is disposed before each reload
 * and when the form tries to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
using Grid=BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
  /// <summary>
  /// Форма просмотра расхождений
  /// </summary>
  public class DiffLinesForm : ApplicationForm
  {
    private readonly DocumentDto _document;
    /// <summary>
    /// The grid and both hot keys are available only in this phase, which the constructor makes
    /// current.
    /// </summary>
    private readonly Phase _mainPhase = new Phase("MainPhase", "Нажмите Escape для выхода".Translate());
    private List<LineView> _lines;
    /// <summary>
    /// Index of the first line on the current page, starting at 0 and moved in steps of
    /// Consts.LineLimit by the hot key handlers.
    /// </summary>
    private int _offset;
    /// <summary>
    /// Watch over the last fetched result; its TotalDiscrepancyLineCount drives the title in Render
    /// and the upper bound in OnNextHotKeyPressed.
    /// </summary>
    private ClientWatchableObject<DiscrepancyLines> _linesWatch;
    private HotKey _prevHotKey, _nextHotKey;
    private Grid _grid;
    private IContainer components;
    private FullRowSelectDataGrid DiffLinesGrid;
    private Label NomenclatureNameLabel;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="document">В рамках какого документа выполняется просмотр</param>
    public DiffLinesForm(DocumentDto document)
    {
      InitializeComponent();
      WindowState = FormWindowState.Maximized;
      CloseKey = Keys.Escape;
      AllocateControls();
      InitializeBusinessControls();
      // Render reads _document.Number for the window title.
      _document = document;
      CurrentPhase = _mainPhase;
    }

    private void AllocateControls()
    {
      // The grid row stretches to fill the space, the label row keeps the label's designed height,
      // and a single column stretches across.
      ContentLayout.Rows.Add(SizeMode.Stretch, 1);
      ContentLayout.Rows.Add(SizeMode.Exact, NomenclatureNameLabel.Height);
      ContentLayout.Cols.Add(SizeMode.Stretch, 1);
      ContentLayout.Content.Add(new ControlWrapper(DiffLinesGrid, 0, 0));
      ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 1, 0));
      MainLayout.AllocateContent();
    }

    private void InitializeBusinessControls()
    {
      CloseKey = Keys.Escape;
      _grid = new Grid("Grid", DiffLinesGrid) { ScrollMode = GridScrollMode.Selection };
      _grid.AvailablePhases.Add(_mainPhase);
      _grid.InputSinkPhases.Add(_mainPhase);
      BusinessControls.Add(_grid);
      _prevHotKey = new HotKey("PrevLeftHotKey") { Combination = Keys.Left };
      _prevHotKey.AvailablePhases.Add(_mainPhase);
      _prevHotKey.Pressed += OnPrevHotKeyPressed;
      BusinessControls.Add(_prevHotKey);
      _nextHotKey = new HotKey("NextHotKey") { Combination = Keys.Right };
      _nextHotKey.AvailablePhases.Add(_mainPhase);
      _nextHotKey.Pressed += OnNextHotKeyPressed;
      BusinessControls.Add(_nextHotKey);
    }

    private void OnFormLoading(object sender, EventArgs e)
    {
      Program.Log.InfoFormat("Загружаются строки расхождений...");
      LoadLines();
    }

    /// <summary>
    /// Отобразить данные
    /// </summary>
    public override void Render()
    {
      // With a page size of 20, offset 20 and 35 lines in total, the title reads (21-35/35); with
      // no lines, both bounds are 0, giving (0-0/0).
      Text = string.Format("Расх-я {0} ({1}-{2}/{3})", _document.Number,
                           _linesWatch.Object.TotalDiscrepancyLineCount > 0 ? _offset + 1 : 0,
                           Math.Min(_offset + Consts.LineLimit, _linesWatch.Object.TotalDiscrepancyLineCount),
                           _linesWatch.Object.TotalDiscrepancyLineCount);
      base.Render();
      // HideColumnsWoSettings keeps only the four configured columns, whose names match LineView's
      // properties.
      _grid.SetDataSource(_lines, new DataSourceSetting
                                    {
                                      HideColumnsWoSettings = true,
                                      NullText = string.Empty,
                                      IgnoreHeaderWidthAsMin = false,
                                    },
                          new ColumnSetting("NomenclatureName")
                            {
                              ColumnHeader = "Номенклатура".Translate(),
                              AutoWidthToFit = true,
                              IgnoreHeaderWidthAsMin = true
                            },
                          new ColumnSetting("NomenclatureArticle")
                            {
                              ColumnHeader = "Артикул".Translate(),
                              AutoWidthOnContent = true
                            },
                          new ColumnSetting("FactQty")
                            {
                              ColumnHeader = "Факт".Translate(),
                              AutoWidthOnContent = true
                            },
                          new ColumnSetting("GivenQty")
                            {
                              ColumnHeader = "Учёт".Translate(),
                              AutoWidthOnContent = true
                            });
      // Selects the first row when nothing is selected, so the label below has a line to show; an
      // empty list leaves the selection null.
      if (DiffLinesGrid.SelectedItem == null && _lines != null)
      {
        DiffLinesGrid.SelectedItem = _lines.FirstOrDefault();
      }
      RefreshInfo();
    }

    private void LoadLines()
    {
      try
      {
        using (var serverAccess = new ServerAccess("запроса изменённых строк"))
        {
          var result = serverAccess.Service.GetDiscrepancyLines(Program.Session.SessionId, _offset, true,
                                                                Consts.LineLimit, true);
          _lines = result.Lines.Select(x => new LineView { Line = x }).ToList();
          // The page lines now live in _lines, so they are cleared from the result before it is
          // handed to the watch.
          result.Lines = null;
          if (_linesWatch != null)
          {
            // The previous page's watch is disposed before it is replaced, so the form holds only
            // one watch.
            _linesWatch.Dispose();
          }
          _linesWatch = new ClientWatchableObject<DiscrepancyLines>(result, OnLinesChanged);
          _linesWatch.StartWatch();
        }
        Program.Log.InfoFormat("Получено {0} строк документа", _lines.Count);
      }
      catch (Exception exc)
      {
        Program.Log.Error("Ошибка при получении документов", exc);
        // An invalid session shows a message and aborts the form; any other error is rethrown to
        // the load or hot key handler that called LoadLines.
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

    private void OnDiffLinesGridSelectedRowIndexPropertyChanged(object sender, SelectedRowIndexChangedEventArgs e)
    {
      RefreshInfo();
    }

    private void OnPrevHotKeyPressed(object sender, KeyEventArgs e)
    {
      // The offset is clamped at 0: offset 10 with a page of 20 gives -10, then 0, and the first
      // page is reloaded.
      _offset -= Consts.LineLimit;
      if (_offset < 0)
      {
        _offset = 0;
      }
      LoadLines();
      DiffLinesGrid.SelectedRowIndex = 0;
    }

    private void OnNextHotKeyPressed(object sender, KeyEventArgs e)
    {
      _offset += Consts.LineLimit;
      // Stepping past the last line steps back, so the last page is reloaded: with 35 total and a
      // page of 20, offset 20 becomes 40, which is at least 35, so it returns to 20.
      if (_offset >= _linesWatch.Object.TotalDiscrepancyLineCount)
      {
        _offset -= Consts.LineLimit;
      }
      LoadLines();
      DiffLinesGrid.SelectedRowIndex = 0;
    }

    private void OnLinesChanged(object sender, EventArgs e)
    {
      // Reset means the notification carries a whole new page, so the list is rebuilt and fully
      // rendered; otherwise only the listed lines changed.
      if (_linesWatch.Object.Reset)
      {
        _lines = _linesWatch.Object.Lines.Select(x => new LineView { Line = x }).ToList();
        // Grid updates are posted through BeginInvoke so they run on the form's thread instead of
        // directly in the watch callback.
        BeginInvoke((Action<bool>)RefreshGrid, true);
      }
      else
      {
        foreach (var changedLine in _linesWatch.Object.Lines)
        {
          // Changed lines whose Id is not on the current page are ignored.
          LineView documentLine = _lines.FirstOrDefault(x => x.Line.Id == changedLine.Id);
          if (documentLine != null)
          {
            // LineView reads every displayed value through Line, so swapping Line is enough for a
            // plain grid Refresh to show the new values.
            documentLine.Line = changedLine;
          }
        }
        BeginInvoke((Action<bool>)RefreshGrid, false);
      }
      // Lines are cleared once consumed, as after the initial load.
      _linesWatch.Object.Lines = null;
    }

    private void RefreshGrid(bool totalRefresh)
    {
      try
      {
        if (totalRefresh)
        {
          Render();
        }
        else
        {
          DiffLinesGrid.Refresh();
        }
      }
      catch (Exception exc)
      {
        // Failures are logged as warnings and swallowed, so an error in this posted call goes no
        // further.
        Program.Log.Warn("Ошибка обновления грида", exc);
      }
    }

    private void OnFormTryClose(object sender, CancelEventArgs e)
    {
      // Stops watching when the form closes; the watch may still be null if loading failed.
      if (_linesWatch != null)
      {
        _linesWatch.Dispose();
      }
    }

    private void RefreshInfo()
    {
      var line = DiffLinesGrid.SelectedItem as LineView;
      // Shows the selected line's full nomenclature name, or nothing when no LineView is selected.
      NomenclatureNameLabel.Text = line != null ? line.NomenclatureName : string.Empty;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      DiffLinesGrid = new FullRowSelectDataGrid();
      NomenclatureNameLabel = new Label();
      ((ISupportInitialize)DiffLinesGrid).BeginInit();
      SuspendLayout();
      // 
      // HintLabel
      // 
      HintLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
      HintLabel.Location = new Point(0, 303);
      HintLabel.Size = new Size(240, 17);
      // 
      // TitleLabel
      // 
      TitleLabel.Font = new Font("Tahoma", 8F, FontStyle.Bold);
      TitleLabel.Size = new Size(200, 17);
      TitleLabel.Text = "Расхождения";
      // 
      // BatteryPicture
      // 
      BatteryPicture.BackColor = Color.FromArgb(192, 192, 192);
      BatteryPicture.Location = new Point(205, 0);
      // 
      // UserNameLabel
      // 
      UserNameLabel.Font = new Font("Tahoma", 10F, FontStyle.Regular);
      UserNameLabel.Size = new Size(1600, 0);
      // 
      // DiffLinesGrid
      // 
      DiffLinesGrid.BackgroundColor = Color.FromArgb(128, 128, 128);
      DiffLinesGrid.FixSelection = false;
      DiffLinesGrid.Location = new Point(3, 41);
      DiffLinesGrid.Name = "DiffLinesGrid";
      DiffLinesGrid.RowHeadersVisible = false;
      DiffLinesGrid.Size = new Size(234, 212);
      DiffLinesGrid.TabIndex = 4;
      DiffLinesGrid.TabStop = false;
      DiffLinesGrid.SelectedRowIndexPropertyChanged += OnDiffLinesGridSelectedRowIndexPropertyChanged;
      // 
      // NomenclatureNameLabel
      // 
      NomenclatureNameLabel.Font = new Font("Tahoma", 9F, FontStyle.Regular);
      NomenclatureNameLabel.Location = new Point(3, 257);
      NomenclatureNameLabel.Name = "NomenclatureNameLabel";
      NomenclatureNameLabel.Size = new Size(232, 30);
      NomenclatureNameLabel.Text = "Наименование выделенной позиции документа, длинное, в две строки";
      // 
      // DiffLinesForm
      // 
      AutoScaleDimensions = new SizeF(96F, 96F);
      AutoScaleMode = AutoScaleMode.Dpi;
      ClientSize = new Size(640, 480);
      Controls.Add(NomenclatureNameLabel);
      Controls.Add(DiffLinesGrid);
      FormBorderStyle = FormBorderStyle.None;
      Name = "DiffLinesForm";
      Text = "Расхождения";
      TryClose += OnFormTryClose;
      Loading += OnFormLoading;
      Controls.SetChildIndex(UserNameLabel, 0);
      Controls.SetChildIndex(DiffLinesGrid, 0);
      Controls.SetChildIndex(NomenclatureNameLabel, 0);
      Controls.SetChildIndex(HintLabel, 0);
      Controls.SetChildIndex(TitleLabel, 0);
      Controls.SetChildIndex(BatteryPicture, 0);
      ((ISupportInitialize)DiffLinesGrid).EndInit();
      ResumeLayout(false);
    }

    /// <summary>
    /// Flattens a DocumentLineDto into the properties the grid columns bind to, and keeps Line
    /// replaceable so updates need no new list.
    /// </summary>
    private class LineView
    {
      public DocumentLineDto Line { get; set; }
      public string NomenclatureName { get { return Line.Nomenclature.Name; } }
      public string NomenclatureArticle { get { return Line.Nomenclature.VendorCode; } }
      public decimal FactQty { get { return Line.FactQty; } }
      public decimal GivenQty { get { return Line.GivenQty; } }
    }
  }
}
