namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    /// <summary>
    /// Defines the positions of objects in vertical axis.
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>
        /// Top is zero, so an unset alignment means Top.
        /// </summary>
        Top,
        Center,
        Bottom
    }
}
