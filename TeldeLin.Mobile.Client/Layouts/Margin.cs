using System.Drawing;

namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Отступы содержимого от границ ячейки.
    /// </summary>
    public class Margin
    {
        public Margin(int all)
            : this(all, all, all, all)
        {
        }

        public Margin(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Нулевые отступы (каждый раз новый экземпляр: отступы изменяемы).
        /// </summary>
        public static Margin ZeroMargin
        {
            get { return new Margin(0); }
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        internal Rectangle Deflate(Rectangle rect)
        {
            // X and Y always move by Left and Top, but width and height never go below 0. Example:
            // a 3-wide rectangle with margins 2 and 2 gives width 0.
            return new Rectangle(rect.X + Left, rect.Y + Top,
                                 System.Math.Max(0, rect.Width - Left - Right),
                                 System.Math.Max(0, rect.Height - Top - Bottom));
        }
    }
}
