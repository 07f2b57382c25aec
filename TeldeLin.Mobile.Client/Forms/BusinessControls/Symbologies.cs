/*
 * Pairs a barcode symbology with an enabled flag that is either fixed or a callback evaluated on
 * every read.
 */
using System;

using BraroLin.Barcode;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    public class SymbologyEnabled
    {
        /// <summary>
        /// Wraps the fixed value in a lambda so both constructors store the same way.
        /// </summary>
        public SymbologyEnabled(Symbology symbology, bool enabled)
            : this(symbology, () => enabled)
        { }

        public SymbologyEnabled(Symbology symbology, Func<bool> enabledFunc)
        {
            Symbology = symbology;
            _enabledFunc = enabledFunc;
        }

        public Symbology Symbology { get; private set; }

        public bool Enabled
        {
            get { return _enabledFunc(); }
        }

        private Func<bool> _enabledFunc;
    }
}
