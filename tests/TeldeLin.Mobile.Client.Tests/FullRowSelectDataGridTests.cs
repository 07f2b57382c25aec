using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BraroLin.UI.Grid;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    public class FullRowSelectDataGridTests
    {
        public class Item
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public string Comment { get; set; }
        }

        /// <summary>
        /// Showing the form gives the grid a window handle and its real size before any data is
        /// bound.
        /// </summary>
        private static FullRowSelectDataGrid CreateGrid(Form form)
        {
            var grid = new FullRowSelectDataGrid { FixSelection = false, Width = 200, Height = 150 };
            form.Controls.Add(grid);
            form.Show();
            return grid;
        }

        [Fact]
        public void KeepsSelectedItemWhenDataChangesAndMovesWithinBounds()
        {
            using (var form = new Form())
            {
                var grid = CreateGrid(form);
                var items = Enumerable.Range(0, 4).Select(i => new Item { Name = "N" + i }).ToList();
                grid.DataSource = items;
                var changes = new List<int>();
                grid.SelectedRowIndexPropertyChanged += (s, e) => changes.Add(e.NewIndex);

                grid.SelectedRowIndex = 2;
                var selected = grid.SelectedItem;
                Assert.Same(items[2], selected);

                // Selection follows the item, not the row. After the reversed list is bound, the
                // item from row 2 sits at row 1. Clearing DataSource in between raises no change
                // event.
                var reordered = new List<Item> { items[3], items[2], items[1], items[0] };
                grid.DataSource = null;
                grid.DataSource = reordered;
                Assert.Same(selected, grid.SelectedItem);
                Assert.Equal(1, grid.SelectedRowIndex);

                // Moves stop at the ends. The second up and the last two downs change nothing, so
                // the event log holds only real changes: 2, 1, 0, 1, 2, 3.
                grid.MoveSelectionUp();
                grid.MoveSelectionUp();
                Assert.Equal(0, grid.SelectedRowIndex);
                for (int i = 0; i < 5; i++)
                    grid.MoveSelectionDown();
                Assert.Equal(3, grid.SelectedRowIndex);
                Assert.Same(items[0], grid.SelectedItem);
                Assert.Equal(new[] { 2, 1, 0, 1, 2, 3 }, changes);

                // The new 40-row list holds none of the old items, yet row 3 stays selected, and
                // scrolling does not move it.
                grid.DataSource = Enumerable.Range(0, 40).Select(i => new Item { Name = "N" + i }).ToList();
                grid.Scroll(5);
                Assert.Equal(3, grid.SelectedRowIndex);
            }
        }

        [Fact]
        public void StyleShowsConfiguredColumnsWithHeadersAndHidesTheRest()
        {
            using (var form = new Form())
            {
                var grid = CreateGrid(form);
                var items = new List<Item> { new Item { Name = "Очень длинное наименование товара", Code = "1" } };

                // Columns come in setting order, and Comment, which has no setting, is dropped.
                // Hidden Code stays in the style with width 0. Name is sized to its long content,
                // so it is wider than its header.
                var style = FullRowSelectDataGrid.GetDataGridStyle(items, grid,
                    new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
                    new ColumnSetting("Code") { ColumnHeader = "Код", IsHidden = true },
                    new ColumnSetting("Name") { ColumnHeader = "Наименование", AutoWidthOnContent = true });

                var columns = style.GridColumnStyles.Cast<DataGridColumnStyle>().ToList();
                Assert.Equal(new[] { "Code", "Name" }, columns.Select(c => c.MappingName));
                Assert.Equal(new[] { "Код", "Наименование" }, columns.Select(c => c.HeaderText));
                Assert.Equal(0, columns[0].Width);
                Assert.True(columns[1].Width > TextRenderer.MeasureText("Наименование", grid.Font).Width);
                Assert.Equal(items.GetType().Name, style.MappingName);
            }
        }
    }
}
