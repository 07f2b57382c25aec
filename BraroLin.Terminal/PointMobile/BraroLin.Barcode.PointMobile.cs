namespace BraroLin.Barcode.PointMobile
{
    /// <summary>Провайдер объекта "Symbologies".</summary>
    internal class PointMobileSymbologies : ISymbologies
    {
        /// <summary>
        /// Passed to every symbology object the indexer creates.
        /// </summary>
        PM _owner;

        /// <summary>Загружает свойства объекта "Symbologies" - список кодов.</summary>
        /// <param name="owner">Класс Pm.</param>
        internal PointMobileSymbologies(PM owner)
        {
            _owner = owner;
        }

        /// <summary>Возвращает объект с информацией о конкретном коде.</summary>
        /// <param name="index">Код.</param>
        public ISymbology this[Symbology index]
        {
            // Each read builds a new PointMobileSymbology, so repeated reads of one index give
            // distinct objects.
            get { return new PointMobileSymbology(_owner, index); }
        }
    }
}
