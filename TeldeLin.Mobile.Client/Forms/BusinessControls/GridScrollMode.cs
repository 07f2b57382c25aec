namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    /// <summary>
    /// Represents grid scroll mode.
    /// </summary>
    public enum GridScrollMode
    {
        /// <summary>
        /// Selection is zero, so an unset GridScrollMode field means Selection.
        /// </summary>
        Selection,
        View
    }
}
