namespace BraroLin.UI.Grid
{
    /// <summary>
    /// Общие настройки отображения источника данных в таблице.
    /// </summary>
    public class DataSourceSetting
    {
        /// <summary>
        /// Скрывать свойства, для которых не задан ColumnSetting.
        /// </summary>
        public bool HideColumnsWoSettings { get; set; }

        /// <summary>
        /// Текст пустого значения.
        /// </summary>
        public string NullText { get; set; }

        /// <summary>
        /// Не расширять столбцы до ширины заголовка.
        /// </summary>
        public bool IgnoreHeaderWidthAsMin { get; set; }
    }

    /// <summary>
    /// Настройки столбца таблицы для свойства PropertyName элементов источника.
    /// </summary>
    public class ColumnSetting
    {
        /// <summary>
        /// PropertyName must equal the property descriptor name exactly, since it is matched with
        /// ordinal ==.
        /// </summary>
        public ColumnSetting(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        public string ColumnHeader { get; set; }

        /// <summary>
        /// Precedence is IsHidden, then AutoWidthOnHeaderText, then the content and fit flags. A
        /// hidden column stays in the style with width 0.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Столбец занимает ширину, оставшуюся от остальных столбцов.
        /// </summary>
        public bool AutoWidthToFit { get; set; }

        /// <summary>
        /// Ширина по самому длинному значению.
        /// </summary>
        public bool AutoWidthOnContent { get; set; }

        /// <summary>
        /// Ширина по тексту заголовка.
        /// </summary>
        public bool AutoWidthOnHeaderText { get; set; }

        /// <summary>
        /// Either this flag or the source-wide flag applies, and only to content-based widths.
        /// </summary>
        public bool IgnoreHeaderWidthAsMin { get; set; }
    }
}
