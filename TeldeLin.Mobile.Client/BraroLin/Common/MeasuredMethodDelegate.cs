namespace BraroLin.Common {
    /// <summary>
    /// Represents a method without parameters.
    /// </summary>
    public delegate void MeasuredMethodDelegate ();
}
