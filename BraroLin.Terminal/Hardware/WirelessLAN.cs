namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Class to discribe WLAN that found during available networks query.
    /// </summary>
    public class WLANAvailableNet
    {
        /// <summary>
        /// SSID of available network
        /// </summary>
        public string SSID 
        {
            // Null until set; the setter stores any value, including null or empty.
            get { return wlans; }
            set { wlans = value; }
        }
        private string wlans;

        /// <summary>
        /// Is this network secured
        /// </summary>
        public bool Secured 
        { 
            get { return secs; }
            set { secs = value; } 
        }
        private bool secs;
        
        /// <summary>
        /// Signal strength
        /// </summary>
        public int SignalStrength 
        {
            // No range or unit is checked; the value is stored exactly as assigned.
            get { return strs; } 
            set { strs = value; }
        }
        private int strs;
    }
}
