using System.Collections;
using System.Collections.Generic;

namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Размер строки или столбца: способ и значение (пиксели для Exact, наименьший размер для Auto, доля для Stretch).
    /// </summary>
    public class GridLength
    {
        public SizeMode Mode { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Строка или столбец сетки.
    /// </summary>
    public abstract class GridLine
    {
        private Visibility _visibility = Visibility.Visible;

        /// <summary>
        /// This is set only by GridLineCollection.Add. A line without an Owner stores visibility
        /// changes but never triggers relayout.
        /// </summary>
        internal GridLayout Owner { get; set; }

        /// <summary>
        /// This object is never replaced, and Height and Width return it. Changing Mode or Value
        /// does not re-run allocation; only Visibility does.
        /// </summary>
        internal GridLength Size { get; private set; }

        protected GridLine()
        {
            Size = new GridLength();
        }

        /// <summary>
        /// Видимость. Gone (Collapsed) не занимает места, Invisible занимает, но содержимое скрыто.
        /// Изменение пересчитывает уже размещённую сетку.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                // Assigning the same value returns early, which avoids a needless relayout.
                if (_visibility == value)
                    return;
                _visibility = value;
                // Changes made before the first allocation are only stored.
                if (Owner != null && Owner.IsAllocated)
                    Owner.AllocateContent();
            }
        }
    }

    public class GridRow : GridLine
    {
        public GridLength Height
        {
            get { return Size; }
        }
    }

    public class GridColumn : GridLine
    {
        public GridLength Width
        {
            get { return Size; }
        }
    }

    /// <summary>
    /// Строки или столбцы сетки.
    /// </summary>
    public class GridLineCollection<T> : IEnumerable<T> where T : GridLine, new()
    {
        private readonly List<T> _lines = new List<T>();
        private readonly GridLayout _owner;

        internal GridLineCollection(GridLayout owner)
        {
            _owner = owner;
        }

        public T Add(SizeMode mode)
        {
            // The default value of 1 means weight 1 for Stretch, a 1-pixel minimum for Auto, and 1
            // pixel for Exact.
            return Add(mode, 1);
        }

        public T Add(SizeMode mode, int value)
        {
            // The new() constraint lets the collection create the line itself and bind it to its
            // grid.
            var line = new T { Owner = _owner };
            line.Size.Mode = mode;
            line.Size.Value = value;
            _lines.Add(line);
            return line;
        }

        public int Count
        {
            get { return _lines.Count; }
        }

        public T this[int index]
        {
            get { return _lines[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _lines.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
