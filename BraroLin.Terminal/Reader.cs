namespace BraroLin.Barcode
{
    /// <summary>
    /// Считыватель и его тип
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// Runs once, before the type is first used, so DefaultReader is never null.
        /// </summary>
        static Reader()
        {
            DefaultReader = new Reader(ReaderType.Default, "Сканер");
        }

        public Reader(ReaderType type, string name)
        {
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Settable, so changing DefaultReader's Type or Name affects every user of that shared
        /// instance.
        /// </summary>
        public ReaderType Type { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Считыватель по умолчанию
        /// </summary>
        public static Reader DefaultReader { get; private set; }
    }
}
