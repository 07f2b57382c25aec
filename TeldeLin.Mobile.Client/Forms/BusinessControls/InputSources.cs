using System;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    /// <summary>
    /// Represents a source of the input.
    /// </summary>
    [Flags]
    public enum InputSources
    {
        None = 0,
        Keyboard = 1,
        /// <summary>
        /// Values are bits, so Keyboard | BarcodeScanner gives 3, while None means no source.
        /// </summary>
        BarcodeScanner = 2,
        KeyboardConfirmOnly = 4
    }
}
