using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace BraroLin.UI.Grid
{
    public class SelectedRowIndexChangedEventArgs : EventArgs
    {
        public SelectedRowIndexChangedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; private set; }

        public int NewIndex { get; private set; }
    }

    /// <summary>
    /// Таблица, выделяющая строку целиком.
    /// </summary>
    public class FullRowSelectDataGrid : DataGrid
    {
        private int _selectedRowIndex = -1;
        private object _selectedItem;

        public FullRowSelectDataGrid()
        {
            FixSelection = true;
            DataSourceChanged += OnDataSourceChanged;
            CurrentCellChanged += OnCurrentCellChanged;
        }

        public event EventHandler<SelectedRowIndexChangedEventArgs> SelectedRowIndexPropertyChanged;

        /// <summary>
        /// True - при смене данных выделение остаётся на той же строке;
        /// false - выделение следует за выбранным элементом, пока он есть в данных.
        /// </summary>
        public bool FixSelection { get; set; }

        private IList Items
        {
            get
            {
                var list = DataSource as IList;
                if (list == null && DataSource is IListSource)
                    list = ((IListSource)DataSource).GetList();
                return list;
            }
        }

        private int RowCount
        {
            get { return Items != null ? Items.Count : 0; }
        }

        public int SelectedRowIndex
        {
            get { return _selectedRowIndex; }
            set
            {
                // The value is clamped into 0..RowCount-1, and an empty source gives -1. Example:
                // with 5 rows, 7 becomes 4 and -3 becomes 0.
                int index = RowCount == 0 ? -1 : Math.Max(0, Math.Min(value, RowCount - 1));
                int oldIndex = _selectedRowIndex;
                // The old index is unselected only if it still exists in the current data, because
                // a shrunk source may no longer have that row.
                if (oldIndex >= 0 && oldIndex < RowCount)
                    UnSelect(oldIndex);
                // The field is assigned before CurrentRowIndex changes. If CurrentCellChanged
                // fires from that assignment, OnCurrentCellChanged sees equal indices and does
                // nothing.
                _selectedRowIndex = index;
                // The item is kept so that OnDataSourceChanged can find it again in new data when
                // FixSelection is false.
                _selectedItem = index >= 0 ? Items[index] : null;
                if (index >= 0)
                {
                    if (IsHandleCreated && CurrentRowIndex != index)
                        CurrentRowIndex = index;
                    Select(index);
                }
                // The event fires only when the index differs. Selecting the same row again does
                // not raise it.
                if (oldIndex != index && SelectedRowIndexPropertyChanged != null)
                    SelectedRowIndexPropertyChanged(this, new SelectedRowIndexChangedEventArgs(oldIndex, index));
            }
        }

        /// <summary>
        /// Выбранный элемент источника; присваивание выбирает его строку, если элемент есть в источнике.
        /// </summary>
        public object SelectedItem
        {
            // The item is read from the current data at the stored index, not from the remembered
            // item, so after a data change it reflects the new row.
            get { return _selectedRowIndex >= 0 && _selectedRowIndex < RowCount ? Items[_selectedRowIndex] : null; }
            set
            {
                // An item absent from the source leaves the selection unchanged and raises no
                // event.
                int index = Items != null ? Items.IndexOf(value) : -1;
                if (index >= 0)
                    SelectedRowIndex = index;
            }
        }

        public void MoveSelectionUp()
        {
            if (_selectedRowIndex > 0)
                SelectedRowIndex = _selectedRowIndex - 1;
        }

        public void MoveSelectionDown()
        {
            // With no rows RowCount-1 is -1, so nothing moves.
            if (_selectedRowIndex < RowCount - 1)
                SelectedRowIndex = _selectedRowIndex + 1;
        }

        /// <summary>
        /// Прокручивает таблицу на rows строк, не меняя выделения.
        /// </summary>
        public new void Scroll(int rows)
        {
            var bar = VertScrollBar;
            // The upper bound Maximum - LargeChange + 1 is the last position a full page can start
            // at. Example: Minimum 0, Maximum 99, LargeChange 10, Value 20 and rows 100 give 90.
            int value = Math.Max(bar.Minimum, Math.Min(bar.Maximum - bar.LargeChange + 1, bar.Value + rows));
            // Calling GridVScrolled directly moves the view without touching the current cell.
            GridVScrolled(bar, new ScrollEventArgs(ScrollEventType.ThumbPosition, value));
        }

        private void OnDataSourceChanged(object sender, EventArgs e)
        {
            // On a null source the selection fields stay as they were.
            if (DataSource == null)
                return;
            // With FixSelection set, or with no item remembered, the old row position is kept.
            // Otherwise the remembered item is looked up in the new data.
            int index = FixSelection || _selectedItem == null ? -1 : Items.IndexOf(_selectedItem);
            int oldIndex = _selectedRowIndex;
            // Resetting first keeps the setter from unselecting the old index in the new data. It
            // also makes the event report OldIndex -1.
            _selectedRowIndex = -1;
            // Example: the old row was 8 and the item is not in the new 5-row source, so the
            // setter clamps the selection to row 4.
            SelectedRowIndex = index >= 0 ? index : Math.Max(oldIndex, 0);
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            if (CurrentRowIndex != _selectedRowIndex)
                SelectedRowIndex = CurrentRowIndex;
        }

        /// <summary>
        /// Создаёт стиль таблицы для источника данных: столбцы по свойствам его элементов согласно настройкам.
        /// </summary>
        public static DataGridTableStyle GetDataGridStyle(object dataSource, DataGrid grid, DataSourceSetting dataSourceSetting,
            params ColumnSetting[] columnSettings)
        {
            var style = new DataGridTableStyle { MappingName = dataSource.GetType().Name };
            // The list is used only to measure content. A source that is not a list gives no rows,
            // so its content width is 0.
            var list = dataSource as IList ?? (dataSource is IListSource ? ((IListSource)dataSource).GetList() : null) ?? new object[0];
            var properties = ListBindingHelper.GetListItemProperties(dataSource).Cast<PropertyDescriptor>().ToList();
            var settings = columnSettings ?? new ColumnSetting[0];

            // Columns come first in settings order, and settings naming no property are dropped.
            // The remaining properties follow in descriptor order unless HideColumnsWoSettings is
            // set.
            var ordered = settings.Select(s => properties.FirstOrDefault(p => p.Name == s.PropertyName)).Where(p => p != null)
                .Concat(dataSourceSetting.HideColumnsWoSettings ? new PropertyDescriptor[0]
                    : properties.Where(p => settings.All(s => s.PropertyName != p.Name)).ToArray());

            DataGridCustomTextBoxColumn fitColumn = null;
            int usedWidth = 0;
            foreach (var property in ordered)
            {
                // A property without a setting gets a default one and keeps the grid's preferred
                // width.
                var setting = settings.FirstOrDefault(s => s.PropertyName == property.Name) ?? new ColumnSetting(property.Name);
                var column = new DataGridCustomTextBoxColumn
                    {
                        MappingName = property.Name,
                        HeaderText = setting.ColumnHeader ?? property.Name,
                        NullText = dataSourceSetting.NullText ?? string.Empty,
                        Width = grid.PreferredColumnWidth
                    };
                // Either the column flag or the source flag lets content narrower than the header
                // stay narrow.
                bool ignoreHeader = setting.IgnoreHeaderWidthAsMin || dataSourceSetting.IgnoreHeaderWidthAsMin;
                int headerWidth = MeasureWidth(column.HeaderText, grid);

                if (setting.IsHidden)
                    column.Width = 0;
                else if (setting.AutoWidthOnHeaderText)
                    column.Width = headerWidth;
                else if (setting.AutoWidthOnContent || setting.AutoWidthToFit)
                {
                    int contentWidth = 0;
                    foreach (var item in list)
                        contentWidth = Math.Max(contentWidth, MeasureWidth(Convert.ToString(property.GetValue(item)), grid));
                    column.Width = ignoreHeader ? contentWidth : Math.Max(contentWidth, headerWidth);
                    if (setting.AutoWidthToFit)
                        fitColumn = column;
                }
                // The fit column is left out of the used width because its width is taken from the
                // remaining space.
                if (column != fitColumn)
                    usedWidth += column.Width;
                style.GridColumnStyles.Add(column);
            }

            if (fitColumn != null)
            {
                // The remaining space is the client width minus the other columns, the row header,
                // the vertical scrollbar and a 4 px margin. Example: 240 - 150 - 20 - 13 - 4 = 53.
                int rest = grid.ClientSize.Width - usedWidth - (grid.RowHeadersVisible ? grid.RowHeaderWidth : 0) - SystemInformation.VerticalScrollBarWidth - 4;
                // The fit column never gets narrower than its own content width.
                fitColumn.Width = Math.Max(fitColumn.Width, rest);
            }
            return style;
        }

        private static int MeasureWidth(string text, DataGrid grid)
        {
            // The 4 px is padding added to the measured text width.
            return TextRenderer.MeasureText(text ?? string.Empty, grid.Font).Width + 4;
        }
    }
}
