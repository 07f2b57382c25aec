using System.Windows.Forms;
using velrara.pdc;

namespace velrara.datacapture
{
    /// <summary>
    /// Imager: A ScannerEngine for imager
    /// </summary>
    public class Imager : ScannerEngine
    {
        private Control control = null;

        /// <summary>
        /// In design mode no DLIMAGER is created, so scanner stays unset and the designer can host
        /// the component without a device.
        /// </summary>
        protected override void initScannerObject()
        {
            if (!myDesignMode)
            {
                scanner = new DLIMAGER();
            }
        }

        protected override int[] getHiddenItems()
        {
            int[] hidden = new int[1];
            hidden[0] = (int)(SCAN_Parameters.SCAN_PARAM_TIMEOUT);//disabled for imager, but existing for barcode
            return hidden;
        }

        protected override string getScannerType()
        {
            return "IMAGER";
        }   

#region user operations
        
        ///<summary>
        /// Get/Set Capture Window
        ///</summary>    
        public Control Control
        {
            get
            {
                return control;
            }
            set
            {
                // init() runs before the cast below so that scanner can be in place when
                // CaptureWindow is assigned.
                init();

                control = value;
                // In design mode only the field keeps the window.
                if (!myDesignMode)
                {
                    ((DLIMAGER)scanner).CaptureWindow = value;
                }
            }
        }

#endregion

#region private operations

        /// <summary>
        /// Is the "scanner" an DLIMAGER type
        /// </summary>
        /// <returns> the DLIMAGER object even if null </returns>
        private DLIMAGER getImager()
        {
            return scanner as DLIMAGER;
        }

        /// <summary>
        /// shortcut for underlying pdc.DLIMAGER
        /// </summary>
        public velrara.pdc.DLIMAGER DLIMAGER
        {
            get
            {
                // "as" yields null instead of throwing when scanner is unset or not a DLIMAGER.
                return scanner as DLIMAGER;
            }
        }

#endregion
    }

}
