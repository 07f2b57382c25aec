namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Defines visibility changing ways.
    /// </summary>
    public enum Visibility
    {
        Visible,
        Invisible,
        Gone,
        /// <summary>
        /// Normal and Collapsed are aliases with the same values as Visible and Gone, and they
        /// compare equal to them.
        /// </summary>
        Normal = Visible,
        Collapsed = Gone
    }
}
