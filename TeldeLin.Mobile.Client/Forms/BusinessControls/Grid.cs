/*
 * Wraps a FullRowSelectDataGrid as a business control. It rebinds data with a generated table
 * style and passes each cell-colour request to every custom text column. It turns grid clicks and
 * double-clicks into single-subscriber events that run under an optional waiting window, and it
 * moves the selection or scrolls on Up and Down keys. The stored colour handler is re-attached
 * after every SetDataSource, because that method rebuilds the column styles. Lock saves the grid's
 * enabled state so Unlock can restore it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using BraroLin.UI.Grid;
using System.Reflection;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    internal class Grid : BusinessControl
    {
        /// <summary>
        /// Set to Selection by the constructor. ProcessKey uses it to choose between moving the
        /// selected row and scrolling the view.
        /// </summary>
        public GridScrollMode ScrollMode { get; set; }

        #region Создание экземпляра класса

        /// <summary>
        /// Создаёт экземпляр класса Grid, ассоциированный с указанной таблицей.
        /// </summary>
        /// <param name="name">Имя бизнес-контрола.</param>
        /// <param name="grid">Таблица, которая будет обслуживаться данным бизнес-контролом.
        /// Поддерживается только таблица FullRowSelectDataGrid.</param>
        public Grid(string name, FullRowSelectDataGrid grid)
            : base(name)
        {
            _grid = grid;
            this.ScrollMode = GridScrollMode.Selection;
        }

        #endregion

        #region Реализация событий

        /// <summary>
        /// Событие запроса цветов ячеек таблицы.
        /// </summary>
        /// <remarks>Подписка передаётся всем столбцам DataGridCustomTextBoxColumn таблицы.</remarks>
        public event EventHandler<NeedColorsEventArgs> NeedColors
        {
            // Attaches the handler to the columns that exist now and also keeps it in
            // _needColorsHandler. SetDataSource can then attach it again to the columns it builds
            // later.
            add
            {
                AddNeedColorsHandle(value);
                _needColorsHandler += value;
            }
            remove
            {
                RemoveNeedColorsHandler(value);
                _needColorsHandler -= value;
            }
        }

        /// <summary>
        /// Walks every table style and every column style, and attaches only to
        /// DataGridCustomTextBoxColumn. Other column types never receive colour requests.
        /// </summary>
        private void AddNeedColorsHandle(EventHandler<NeedColorsEventArgs> value)
        {
            foreach(DataGridTableStyle grid in _grid.TableStyles)
            {
                foreach (DataGridColumnStyle dc in grid.GridColumnStyles)
                {
                    if (dc is DataGridCustomTextBoxColumn)
                        ((DataGridCustomTextBoxColumn)dc).NeedColors += value;
                }
            }
        }

        private void RemoveNeedColorsHandler(EventHandler<NeedColorsEventArgs> value)
        {
            foreach (DataGridTableStyle grid in _grid.TableStyles)
            {
                foreach (DataGridColumnStyle dc in grid.GridColumnStyles)
                {
                    if (dc is DataGridCustomTextBoxColumn)
                        ((DataGridCustomTextBoxColumn)dc).NeedColors -= value;
                }
            }
        }

        /// <summary>
        /// Событие нажатия на таблице.
        /// </summary>
        /// <remarks>Если имеются подписчики на это событие, то сбрасывает подписку на событие
        /// DataGrid.Clicked, если DataGrid=null, выбрасывает исключение.</remarks>
        public event EventHandler Clicked
        {
            add
            {
                // DataGrid returns the grid passed to the constructor, so this throws only when
                // the constructor received null.
                if (DataGrid == null)
                    throw new NullReferenceException("При подписке на событие Clicked свойство " +
                        "DataGrid должно быть заполнено!");

                // A second subscription throws instead of combining handlers. Remove clears the
                // slot whatever handler it is given.
                if (_onClickedDelegate != null)
                    throw new InvalidOperationException("У события Clicked возможен только один подписчик!");

                _onClickedDelegate = value;

                // The grid's Click is hooked only after both checks pass, so a rejected
                // subscription leaves the grid unchanged.
                DataGrid.Click += OnGridClicked;
            }
            remove
            {
                _onClickedDelegate = null;

                DataGrid.Click -= OnGridClicked;
            }
        }

        /// <summary>
        /// Событие двойного нажатия на таблице.
        /// </summary>
        /// <remarks>Если имеются подписчики на это событие, то сбрасывает подписку на событие
        /// DataGrid.DoubleClicked, если DataGrid=null, выбрасывает исключение.</remarks>
        public event EventHandler DoubleClicked
        {
            add
            {
                if (DataGrid == null)
                    throw new NullReferenceException("При подписке на событие DoubleClicked свойство " +
                        "DataGrid должно быть заполнено!");

                // Applies the same single-subscriber rule as Clicked, here to the grid's
                // DoubleClick.
                if (_onDoubleClickedDelegate != null)
                    throw new InvalidOperationException("У события DoubleClicked возможен только один подписчик!");

                _onDoubleClickedDelegate = value;

                DataGrid.DoubleClick += OnGridDoubleClicked;
            }
            remove
            {
                _onDoubleClickedDelegate = null;

                DataGrid.DoubleClick -= OnGridDoubleClicked;
            }
        }

        #region Обработчики событий

        private void OnGridClicked(object sender, EventArgs e)
        {
            // Both grid events end up here. The grid's own sender and arguments are dropped, and
            // the consumer receives this business control as sender with EventArgs.Empty.
            RaiseConsumerNotification(_onClickedDelegate);
        }

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            RaiseConsumerNotification(_onDoubleClickedDelegate);
        }

        #endregion

        #region События, связанные с перехватом ввода с клавиатуры и сканера

        /// <summary>
        /// Does nothing while the business control is disabled. Otherwise it finds the owning form,
        /// shows a waiting window when locking is on, and calls the delegate, reporting its
        /// exceptions instead of rethrowing them. The window is disposed and the form redrawn in
        /// finally, so both happen even when the handler fails.
        /// </summary>
        protected void RaiseConsumerNotification(EventHandler onEventDelegate)
        {
            // Если активным является табличный контрол, то и обработка может быть
            if (this.Enabled)
            {
                // FindForm runs before the try, so its InvalidCastException reaches the grid's
                // event source instead of being reported.
                ApplicationForm form = FindForm();
                WaitingWindow window = null;
                try
                {
                    if (_lockFormWhileInputHandling)
                        window = new WaitingWindow(form);
                    try
                    {
                        if (onEventDelegate != null)
                            onEventDelegate(this, EventArgs.Empty);
                    }
                    catch (Exception exc)
                    {
                        Utilities.Utils.ShowUnhandledExceptionMessage(exc);
                    }
                }
                finally
                {
                    if (window != null)
                    {
                        window.Dispose();
                    }

                    form.Render();
                }
            }
        }

        /// <summary>
        /// Climbs Parent links to the root of the control tree and requires that root to be an
        /// ApplicationForm. A grid that is not yet placed on a form is its own root and fails the
        /// check.
        /// </summary>
        private ApplicationForm FindForm()
        {
            Control ctrl = DataGrid;
            while (ctrl.Parent != null)
            {
                ctrl = ctrl.Parent;
            }

            ApplicationForm result = ctrl as ApplicationForm;
            if (result == null)
            {
                throw new InvalidCastException("Форма обязательно должна наследоваться от ApplicationForm!");
            }

            return result;
        }

        #endregion

        #endregion

        #region Кастомизация свойств таблицы

        /// <summary>
        /// The order matters. The colour handler is detached from the old columns, the binding and
        /// styles are cleared, and a new style is generated from the data source and settings. The
        /// data is then bound, and only after that is the handler attached to the new columns. With
        /// a null data source the grid ends with no table styles and no data.
        /// </summary>
        public void SetDataSource<T>(T dataSource, DataSourceSetting dataSourceCommonSettings, params ColumnSetting[] dataSourceColumnSettings)
        {
            if (_needColorsHandler != null)
                RemoveNeedColorsHandler(_needColorsHandler);
            _grid.DataSource = null;
            _grid.TableStyles.Clear();
            if (dataSource != null)
                _grid.TableStyles.Add(FullRowSelectDataGrid.GetDataGridStyle(dataSource, _grid, dataSourceCommonSettings, dataSourceColumnSettings));
            _grid.DataSource = dataSource;
            if(_needColorsHandler != null)
                AddNeedColorsHandle(_needColorsHandler);
        }

        /// <summary>
        /// Ассоциированная с бизнес-контролом таблица.
        /// </summary>
        public FullRowSelectDataGrid DataGrid
        {
            get
            {
                return _grid;
            }
        }

        /// <summary>
        /// Получает или задаёт значение, определяющее, следует ли принудительно
        /// блокировать форму на время обработки событий таблицы.
        /// </summary>
        public bool LockFormWhileInputHandling
        {
            get
            {
                return _lockFormWhileInputHandling;
            }
            set
            {
                _lockFormWhileInputHandling = value;
            }
        }

        /// <summary>
        /// Acts only when the grid is enabled and visible and has a data source. Up moves the
        /// selection one row up or scrolls by -1; Down moves it one row down or scrolls by +1. The
        /// key is then marked handled, even when ScrollMode is neither value and nothing moves.
        /// Other keys pass through untouched.
        /// </summary>
        public void ProcessKey(KeyEventArgs e)
        {
            if (_grid.Enabled && _grid.Visible)
            {
                if (e.KeyCode == Keys.Up && this._grid.DataSource != null)
                {
                    if (this.ScrollMode == GridScrollMode.Selection)
                        _grid.MoveSelectionUp();
                    else if (ScrollMode == GridScrollMode.View)
                        _grid.Scroll(-1);

                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Down && this._grid.DataSource != null)
                {
                    if (this.ScrollMode == GridScrollMode.Selection)
                        _grid.MoveSelectionDown();
                    else if (ScrollMode == GridScrollMode.View)
                        _grid.Scroll(1);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The setter writes the grid first and the base flag second. The getter reads only the
        /// base flag, so enabling the grid directly does not change Enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                this.DataGrid.Enabled = value;
                base.Enabled = value;
            }
        }

        public override string ToString()
        {
            return string.Format("DataGrid");
        }

        #endregion

        #region Методы, связанные с командами, исполняемыми над контролом

        public override void Lock()
        {
            base.Lock();

            // Saves the grid's own enabled state, not the base flag, so Unlock restores what the
            // grid actually had.
            _enabledBeforeLock = DataGrid.Enabled;
            Enabled = false;
        }

        public override void Unlock()
        {
            base.Unlock();

            Enabled = _enabledBeforeLock;
        }

        /// <summary>
        /// Uses reflection to list every non-public static and instance field of the grid's runtime
        /// type, one per line, with its type and current value.
        /// </summary>
        private string GetDataGridFields(DataGrid dg)
        {
            StringBuilder builder = new StringBuilder();
            foreach (FieldInfo fi in dg.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Instance))
            {
                builder.AppendLine(string.Format("{0}\t\t\t {1} = {2}", fi.Name, fi.FieldType, fi.GetValue(dg)));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns null both when the field does not exist and when its value is null, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        private object GetDataGridField(DataGrid dg, string fieldName)
        {
            FieldInfo fi = dg.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Instance);
            if (fi != null)
                return fi.GetValue(dg);
            return null;
        }

        #endregion

        #region Поля

        private bool _enabledBeforeLock;
        private FullRowSelectDataGrid _grid;
        private EventHandler _onClickedDelegate;
        private EventHandler _onDoubleClickedDelegate;
        private EventHandler<NeedColorsEventArgs> _needColorsHandler;
        /// <summary>
        /// Defaults to true, so click handling shows a waiting window unless this is turned off.
        /// </summary>
        private bool _lockFormWhileInputHandling = true;

        #endregion
    }
}
