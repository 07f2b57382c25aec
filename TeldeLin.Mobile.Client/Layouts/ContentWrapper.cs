using System.Drawing;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Элемент содержимого сетки: занимает ячейки начиная с (Row, Col) на RowSpan строк и ColSpan столбцов.
    /// </summary>
    public abstract class ContentWrapper
    {
        /// <summary>
        /// Обычный отступ между элементами.
        /// </summary>
        public static readonly int CommonMargin = 2;

        protected ContentWrapper(int row, int col, int rowSpan, int colSpan)
        {
            Row = row;
            Col = col;
            // Spans below 1 are raised to 1, so an item always covers at least one cell. Row and
            // Col are not clamped here; Allocate trims spans that run past the grid.
            RowSpan = System.Math.Max(1, rowSpan);
            ColSpan = System.Math.Max(1, colSpan);
            // Each wrapper gets its own Margin instance, because Margin is mutable and a shared
            // instance would change every item at once.
            Margin = new Margin(CommonMargin);
            VerticalAlignment = VerticalAlignment.Top;
        }

        public int Row { get; private set; }
        public int Col { get; private set; }
        public int RowSpan { get; private set; }
        public int ColSpan { get; private set; }

        public Margin Margin { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Желаемый размер содержимого без отступов (для строк и столбцов Auto).
        /// </summary>
        internal abstract Size PreferredSize { get; }

        /// <summary>
        /// Размещает содержимое в прямоугольнике ячеек (уже без отступов) и скрывает или показывает его.
        /// </summary>
        internal abstract void Arrange(Rectangle rect, bool visible);
    }

    /// <summary>
    /// Элемент сетки, содержащий контрол.
    /// </summary>
    public class ControlWrapper : ContentWrapper
    {
        /// <summary>
        /// This is set only when Arrange itself hid the control. A control hidden by other code
        /// therefore stays hidden when the layout shows its cells again.
        /// </summary>
        private bool _hiddenByLayout;

        public ControlWrapper(Control control, int row, int col)
            : this(control, row, col, 1, 1)
        {
        }

        public ControlWrapper(Control control, int row, int col, int rowSpan, int colSpan)
            : base(row, col, rowSpan, colSpan)
        {
            Control = control;
            WidthMode = SizeMode.Stretch;
            HeightMode = SizeMode.Stretch;
            HorizontalAlignment = HorizontalAlignment.Left;
        }

        public Control Control { get; private set; }

        /// <summary>
        /// Stretch - во всю ячейку, Auto - по содержимому контрола, Exact - текущая ширина контрола.
        /// </summary>
        public SizeMode WidthMode { get; set; }

        public SizeMode HeightMode { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        internal override Size PreferredSize
        {
            get
            {
                // Stretch and Exact both report the control's current size. Only Auto asks the
                // control for its PreferredSize.
                var preferred = Control.PreferredSize;
                return new Size(WidthMode == SizeMode.Auto ? preferred.Width : Control.Width,
                                HeightMode == SizeMode.Auto ? preferred.Height : Control.Height);
            }
        }

        internal override void Arrange(Rectangle rect, bool visible)
        {
            var preferred = PreferredSize;
            // Sizes that are not stretched are capped by the cell. For example, a preferred width
            // of 120 in a 100-wide cell gives 100.
            int width = WidthMode == SizeMode.Stretch ? rect.Width : System.Math.Min(preferred.Width, rect.Width);
            int height = HeightMode == SizeMode.Stretch ? rect.Height : System.Math.Min(preferred.Height, rect.Height);

            int x = rect.X;
            if (HorizontalAlignment == HorizontalAlignment.Right)
                x = rect.Right - width;
            else if (HorizontalAlignment == HorizontalAlignment.Center)
                x = rect.X + (rect.Width - width) / 2;

            int y = rect.Y;
            if (VerticalAlignment == VerticalAlignment.Bottom)
                y = rect.Bottom - height;
            else if (VerticalAlignment == VerticalAlignment.Center)
                y = rect.Y + (rect.Height - height) / 2;

            // Bounds are set even when the item is being hidden, so the control is already in
            // place when it is shown.
            Control.Bounds = new Rectangle(x, y, width, height);

            if (!visible)
            {
                Control.Visible = false;
                _hiddenByLayout = true;
            }
            else if (_hiddenByLayout)
            {
                Control.Visible = true;
                _hiddenByLayout = false;
            }
        }
    }

    /// <summary>
    /// Элемент сетки, содержащий вложенную сетку.
    /// </summary>
    public class LayoutWrapper : ContentWrapper
    {
        public LayoutWrapper(GridLayout layout, int row, int col, int rowSpan, int colSpan)
            : base(row, col, rowSpan, colSpan)
        {
            Layout = layout;
        }

        public GridLayout Layout { get; private set; }

        internal override Size PreferredSize
        {
            get { return Layout.PreferredSize; }
        }

        internal override void Arrange(Rectangle rect, bool visible)
        {
            // The nested grid takes the cell rectangle as its own. The visibility flag passes
            // down, so a hidden cell hides all nested content.
            Layout.ActualRect = rect;
            Layout.Allocate(visible);
        }
    }
}
