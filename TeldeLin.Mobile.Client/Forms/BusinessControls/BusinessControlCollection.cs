/*
 * Holds business controls in a dictionary keyed by each control's Name, so adding, removing,
 * membership checks and the indexer all work by name, not by object identity. Names must be
 * unique, because the dictionary rejects a second control with an existing name. Enumeration
 * yields the controls themselves through a small wrapper around the dictionary's enumerator.
 * ToString builds a readable dump of the entries.
 */
using System.Collections.Generic;
using System.Text;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    public sealed class BusinessControlCollection : IEnumerable<BusinessControl>
    {
        #region Fields

        /// <summary>
        /// Коллекция, к которой проксируются методы данного класса.
        /// Предоставляет типизированный индексатор по имени элемента.
        /// </summary>
        private readonly Dictionary<string, BusinessControl> _businessControlCollection =
            new Dictionary<string, BusinessControl>();

        #endregion

        #region Methods

        /// <summary>
        /// Добавляет в коллекцию указанный объект
        /// </summary>
        /// <param name="businessControl">Объект для добавления в коллекцию</param>
        public void Add(BusinessControl businessControl)
        {
            // Dictionary.Add throws ArgumentException when a control with the same Name is already
            // present, and ArgumentNullException when Name is null.
            _businessControlCollection.Add(businessControl.Name, businessControl);
        }

        /// <summary>
        /// Удаляет все элементы коллекции
        /// </summary>
        public void Clear()
        {
            _businessControlCollection.Clear();
        }

        /// <summary>
        /// Matches on name only and scans every entry, so a different control object with the same
        /// name counts as present. The answer is the same as a key lookup but costs a linear pass.
        /// </summary>
        public bool Contains(BusinessControl control)
        {
            foreach (KeyValuePair<string, BusinessControl> item in _businessControlCollection)
            {
                if (item.Key == control.Name)
                    return true;
            }
            return false;
        }

        public bool Remove(BusinessControl control)
        {
            // Removes whatever entry has this control's name, even if it is a different object.
            // Returns false when no entry has that name.
            return _businessControlCollection.Remove(control.Name);
        }

        #endregion

        #region Properties

        public int Count
        {
            get
            {
                return _businessControlCollection.Count;
            }
        }

        #endregion

        #region Предоставление перечислителя

        public IEnumerator<BusinessControl> GetEnumerator()
        {
            // The dictionary enumerator is a struct, so the wrapper keeps its own copy in a
            // non-readonly field, and MoveNext advances that copy.
            return new Enumerator(_businessControlCollection.GetEnumerator());
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adapts the key/value enumerator so it yields only the values. The order is the
        /// dictionary's order, and changing the collection during enumeration makes MoveNext throw.
        /// </summary>
        private class Enumerator : IEnumerator<BusinessControl>
        {
            private Dictionary<string, BusinessControl>.Enumerator _enumerator;

            public Enumerator(Dictionary<string, BusinessControl>.Enumerator enumerator)
            {
                _enumerator = enumerator;
            }

            #region IEnumerator<BusinessControl> Members

            public void Dispose()
            {
                _enumerator.Dispose();
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                ((System.Collections.IEnumerator)_enumerator).Reset();
            }

            public BusinessControl Current
            {
                get
                {
                    return _enumerator.Current.Value;
                }
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            #endregion
        }

        #endregion

        #region Предоставление индексатора

        /// <summary>
        /// Throws KeyNotFoundException when no control has that name. There is no setter, so
        /// entries change only through Add, Remove and Clear.
        /// </summary>
        public BusinessControl this[string name]
        {
            get
            {
                return _businessControlCollection[name];
            }
        }

        #endregion

        public override string ToString()
        {
            // An empty collection returns a fixed message instead of the header followed by a
            // period.
            if (_businessControlCollection.Count == 0)
            {
                return "Колекция не содержит элементов!";
            }

            StringBuilder builder = new StringBuilder("Элементы коллекции:\n");
            foreach (var kvp in _businessControlCollection)
            {
                // Each pair prints through KeyValuePair.ToString as "[name, control]", with no
                // separator between entries. One period closes the list, for example "[a, X][b,
                // Y]." after the header line.
                builder.Append(kvp.ToString());
            }
            builder.Append(".");
            return builder.ToString();
        }
    }
}
