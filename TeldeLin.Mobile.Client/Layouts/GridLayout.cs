using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Сетка размещения контролов формы: строки и столбцы Exact получают свой размер, Auto - размер содержимого,
    /// Stretch делят остаток пропорционально значениям. Gone (Collapsed) не занимают места.
    /// </summary>
    public class GridLayout
    {
        /// <summary>
        /// Типовые высоты строк (с отступами).
        /// </summary>
        public static class Sizes
        {
            public static readonly int LabelHeight = 19;
            /// <summary>
            /// Example: 23 + 2 * 2 = 27. Textbox and button heights include both margins, while
            /// hint heights add only one.
            /// </summary>
            public static readonly int TextboxHeight = 23 + 2 * ContentWrapper.CommonMargin;
            public static readonly int ButtonHeight = 32 + 2 * ContentWrapper.CommonMargin;
            public static readonly int TitleHeight = 17;
            public static readonly int SingleLineHintHeight = 17 + ContentWrapper.CommonMargin;
            public static readonly int DoubleLineHintHeight = 2 * 17 + ContentWrapper.CommonMargin;
        }

        public GridLayout()
        {
            Rows = new GridLineCollection<GridRow>(this);
            Cols = new GridLineCollection<GridColumn>(this);
            Content = new List<ContentWrapper>();
        }

        public GridLineCollection<GridRow> Rows { get; private set; }

        public GridLineCollection<GridColumn> Cols { get; private set; }

        public List<ContentWrapper> Content { get; private set; }

        /// <summary>
        /// Прямоугольник, который занимает сетка.
        /// </summary>
        public Rectangle ActualRect { get; set; }

        internal bool IsAllocated { get; private set; }

        /// <summary>
        /// This holds the last visibility passed in by a parent grid. AllocateContent reuses it, so
        /// a line visibility change does not re-show a grid that its parent hid.
        /// </summary>
        private bool _visible = true;

        /// <summary>
        /// Размещает содержимое в ActualRect.
        /// </summary>
        public void AllocateContent()
        {
            Allocate(_visible);
        }

        internal void Allocate(bool visible)
        {
            _visible = visible;
            // Once this is set, every later Visibility change on a row or column re-runs
            // allocation.
            IsAllocated = true;

            var rowSizes = Measure(Rows.Cast<GridLine>().ToList(), ActualRect.Height, x => x.Row, x => x.RowSpan, x => x.Margin.Top + x.Margin.Bottom, x => x.PreferredSize.Height);
            var colSizes = Measure(Cols.Cast<GridLine>().ToList(), ActualRect.Width, x => x.Col, x => x.ColSpan, x => x.Margin.Left + x.Margin.Right, x => x.PreferredSize.Width);

            foreach (var item in Content)
            {
                // Spans past the last line are trimmed. An item starting beyond the grid gets a
                // zero-sized rectangle and is hidden by the check below.
                int lastRow = Math.Min(item.Row + item.RowSpan, Rows.Count);
                int lastCol = Math.Min(item.Col + item.ColSpan, Cols.Count);
                var rect = new Rectangle(
                    ActualRect.X + colSizes.Take(item.Col).Sum(),
                    ActualRect.Y + rowSizes.Take(item.Row).Sum(),
                    colSizes.Skip(item.Col).Take(lastCol - item.Col).Sum(),
                    rowSizes.Skip(item.Row).Take(lastRow - item.Row).Sum());

                // An item is visible only if its parent is visible, it lies at least partly inside
                // the grid, and every line it covers is Visible. Gone lines have size 0 but still
                // hide their items.
                bool itemVisible = visible && lastRow > item.Row && lastCol > item.Col;
                for (int i = item.Row; i < lastRow; i++)
                    itemVisible &= Rows[i].Visibility == Visibility.Visible;
                for (int i = item.Col; i < lastCol; i++)
                    itemVisible &= Cols[i].Visibility == Visibility.Visible;

                // The margin is taken out of the cell rectangle, so it lies inside the cell.
                item.Arrange(item.Margin.Deflate(rect), itemVisible);
            }
        }

        /// <summary>
        /// Размер, нужный строкам и столбцам Exact и Auto (Stretch не добавляют ничего).
        /// </summary>
        internal Size PreferredSize
        {
            get
            {
                // Passing a total of 0 gives Stretch lines nothing, so only Exact and Auto lines
                // count.
                return new Size(
                    Measure(Cols.Cast<GridLine>().ToList(), 0, x => x.Col, x => x.ColSpan, x => x.Margin.Left + x.Margin.Right, x => x.PreferredSize.Width).Sum(),
                    Measure(Rows.Cast<GridLine>().ToList(), 0, x => x.Row, x => x.RowSpan, x => x.Margin.Top + x.Margin.Bottom, x => x.PreferredSize.Height).Sum());
            }
        }

        private int[] Measure(IList<GridLine> lines, int total, Func<ContentWrapper, int> index, Func<ContentWrapper, int> span,
            Func<ContentWrapper, int> margin, Func<ContentWrapper, int> preferred)
        {
            var sizes = new int[lines.Count];
            int stretchSum = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // Gone lines keep size 0 and are skipped in both passes.
                if (line.Visibility == Visibility.Gone)
                    continue;
                switch (line.Size.Mode)
                {
                    case SizeMode.Exact:
                        sizes[i] = line.Size.Value;
                        break;
                    case SizeMode.Auto:
                        // For Auto, Value is a minimum. Only items spanning exactly this one line
                        // can widen it; multi-line items never affect Auto sizes.
                        sizes[i] = line.Size.Value;
                        foreach (var item in Content)
                            if (index(item) == i && span(item) == 1)
                                sizes[i] = Math.Max(sizes[i], preferred(item) + margin(item));
                        break;
                    case SizeMode.Stretch:
                        stretchSum += line.Size.Value;
                        break;
                }
            }

            // Stretch lines share only what Exact and Auto lines leave. If those already exceed
            // the total, Stretch lines get 0.
            int rest = Math.Max(0, total - sizes.Sum());
            // The loop stops when no weight is left, so the division never uses 0 and zero-weight
            // lines keep 0.
            for (int i = 0; i < lines.Count && stretchSum > 0; i++)
            {
                var line = lines[i];
                if (line.Visibility == Visibility.Gone || line.Size.Mode != SizeMode.Stretch)
                    continue;
                // Each share is taken from what remains, so the shares always add up to rest.
                // Example: rest 100 with weights 1, 1, 1 gives 33, 33, 34.
                sizes[i] = rest * line.Size.Value / stretchSum;
                rest -= sizes[i];
                stretchSum -= line.Size.Value;
            }
            return sizes;
        }
    }
}
