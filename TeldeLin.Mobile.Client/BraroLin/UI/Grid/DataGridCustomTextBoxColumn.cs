using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraroLin.UI.Grid
{
    /// <summary>
    /// Аргументы запроса цветов строки Row.
    /// </summary>
    public class NeedColorsEventArgs : EventArgs
    {
        public NeedColorsEventArgs(int row)
        {
            Row = row;
        }

        public int Row { get; private set; }

        public Brush BackColorBrush { get; set; }

        public Brush ForeColorBrush { get; set; }
    }

    /// <summary>
    /// Текстовый столбец, цвета ячеек которого запрашиваются событием NeedColors.
    /// </summary>
    public class DataGridCustomTextBoxColumn : DataGridTextBoxColumn
    {
        public event EventHandler<NeedColorsEventArgs> NeedColors;

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The delegate is copied once, so a handler removed between the null check and the
            // call cannot cause a call on null.
            var handler = NeedColors;
            if (handler != null)
            {
                var args = new NeedColorsEventArgs(rowNum);
                handler(this, args);
                // A brush the handler leaves null keeps the grid's own brush, so a subscriber may
                // override only one of the two colours.
                if (args.BackColorBrush != null)
                    backBrush = args.BackColorBrush;
                if (args.ForeColorBrush != null)
                    foreBrush = args.ForeColorBrush;
            }
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        }
    }
}
