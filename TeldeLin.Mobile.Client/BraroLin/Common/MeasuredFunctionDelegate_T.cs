namespace BraroLin.Common {
    /// <summary>
    /// Represents a method without parameters.
    /// </summary>
    /// <returns>Method's return value.</returns>
    public delegate T MeasuredFunctionDelegate<T> ();
}
