using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware.Bluetooth
{
    /// <summary>
    /// Адрес Bluetooth-устройства (48 бит).
    /// </summary>
    public sealed class BluetoothAddress
    {
        private readonly long _address;

        public BluetoothAddress(long address)
        {
            // Only the low 48 bits are kept, and higher bits are dropped without error. For
            // example, 0x1001122334455 becomes 0x001122334455.
            _address = address & 0xFFFFFFFFFFFFL;
        }

        /// <summary>
        /// Адрес в виде числа (BT_ADDR).
        /// </summary>
        public long ToInt64()
        {
            return _address;
        }

        /// <summary>
        /// Разбирает адрес вида "00:11:22:33:44:55", "00-11-22-33-44-55" или "001122334455".
        /// </summary>
        public static BluetoothAddress Parse(string address)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            // Separators are removed wherever they appear, so mixed or misplaced ':' and '-' are
            // accepted as long as 12 hex digits remain.
            string hex = address.Replace(":", string.Empty).Replace("-", string.Empty);
            long value;
            // Exactly 12 hex digits is 48 bits, so the parsed value is always non-negative and
            // fits in a long.
            if (hex.Length != 12 || !long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                throw new FormatException("Неверный идентификатор устройства!");
            return new BluetoothAddress(value);
        }
    }

    /// <summary>
    /// Найденное Bluetooth-устройство.
    /// </summary>
    public struct BT_DEV_INFO
    {
        public readonly string Name;
        public readonly BluetoothAddress Address;

        /// <summary>
        /// A default instance has a null Name and a null Address.
        /// </summary>
        public BT_DEV_INFO(string name, BluetoothAddress address)
        {
            Name = name;
            Address = address;
        }
    }

    /// <summary>
    /// Field order and the ByValArray sizes must match the native WSADATA layout, or the fields
    /// after the arrays are read from the wrong offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WSAData
    {
        public short wVersion;
        public short wHighVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 257)]
        public byte[] szDescription;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] szSystemStatus;
        public short iMaxSockets;
        public short iMaxUdpDg;
        public IntPtr lpVendorInfo;
    }

    /// <summary>
    /// WSAQUERYSET (см. смещения WqsOffset).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WSAQUERYSET
    {
        public int dwSize;
        public IntPtr lpszServiceInstanceName;
        public IntPtr lpServiceClassId;
        public IntPtr lpVersion;
        public IntPtr lpszComment;
        public int dwNameSpace;
        public IntPtr lpNSProviderId;
        public IntPtr lpszContext;
        public int dwNumberOfProtocols;
        public IntPtr lpafpProtocols;
        public IntPtr lpszQueryString;
        public int dwNumberOfCsAddrs;
        public IntPtr lpcsaBuffer;
        public int dwOutputFlags;
        public IntPtr lpBlob;
    }

    /// <summary>
    /// Запрос поиска устройств (BTHNS_INQUIRYBLOB).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BTHNS_INQUIRYBLOB
    {
        public int LAP;
        public short length;
        public short num_responses;
    }

    /// <summary>
    /// Результат поиска устройства (BthInquiryResult).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BthInquiryResult
    {
        /// <summary>
        /// The 48-bit device address is held in a 64-bit field, which matches the value
        /// BluetoothAddress.ToInt64 produces.
        /// </summary>
        public long ba;
        public int cod;
        public short clock_offset;
        public byte page_scan_mode;
        public byte page_scan_period_mode;
        public byte page_scan_repetition_mode;
    }
}
