/*
 * Holds numeric codes for configuring a device port: identifiers for each port-related parameter,
 * and the values that some of those parameters take.
 */
namespace velrara.pdc
{
    public class PR_Parameters
    {
        /// <summary>
        /// Parameter identifiers share the 0x5000000 base and go up by one, from the preamble
        /// string at 0x5000000 to the read interval timeout at 0x5000007.
        /// </summary>
        public static System.UInt32 PR_PARAM_PREAMBLE_STRING = ((System.UInt32)0x5000000);
        public static System.UInt32 PR_PARAM_POSTAMBLE_STRING = ((System.UInt32)0x5000001);
        public static System.UInt32 PR_PARAM_PORT = ((System.UInt32)0x5000002);
        public static System.UInt32 PR_PARAM_PORT_BAUDRATE = ((System.UInt32)0x5000003);
        public static System.UInt32 PR_PARAM_PORT_FRAMEBITS = ((System.UInt32)0x5000004);
        public static System.UInt32 PR_PARAM_PORT_STOPBITS = ((System.UInt32)0x5000005);
        public static System.UInt32 PR_PARAM_PORT_PARITY = ((System.UInt32)0x5000006);
        public static System.UInt32 PR_PARAM_PORT_READ_INTERVAL_TIMEOUT = ((System.UInt32)0x5000007);

        /// <summary>
        /// Port kinds and parity settings both use 0, 1 and 2, so a value means something only next
        /// to the parameter it goes with, such as PR_PARAM_PORT or PR_PARAM_PORT_PARITY.
        /// </summary>
        public static System.UInt32 PR_PARAM_SERIAL_PORT = ((System.UInt32)0x0);
        public static System.UInt32 PR_PARAM_BLUETOOTH_PORT = ((System.UInt32)0x1);
        public static System.UInt32 PR_PARAM_CORDLESS_CARD = ((System.UInt32)0x2);
        public static System.UInt32 PR_PARAM_PORT_PARITY_NONE = ((System.UInt32)0x0);
        public static System.UInt32 PR_PARAM_PORT_PARITY_ODD = ((System.UInt32)0x1);
        public static System.UInt32 PR_PARAM_PORT_PARITY_EVEN = ((System.UInt32)0x2);
    }
}
