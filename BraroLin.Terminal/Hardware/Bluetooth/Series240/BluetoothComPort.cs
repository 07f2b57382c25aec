using System;
using System.Runtime.InteropServices;

namespace BraroLin.Terminal.Hardware.Bluetooth.Series240
{
    /// <summary>
    /// Виртуальный последовательный порт COMn: к удалённому Bluetooth-устройству (профиль SPP, драйвер btd.dll).
    /// </summary>
    internal sealed class BluetoothComPort : IDisposable
    {
        private const int RFCOMM_PORT_FLAGS_AUTHENTICATE = 0x0004;
        /// <summary>
        /// Serial Port Profile service class UUID, which is the Bluetooth base UUID with the short
        /// id 0x1101.
        /// </summary>
        private static readonly Guid SerialPortServiceClass = new Guid("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// This is passed to btd.dll as raw memory, so field order and sizes must match what the
        /// driver reads. Fields not set in Create stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PORTEMUPortParams
        {
            public int channel;
            public int flocal;
            public long device;
            public int imtu;
            public int iminmtu;
            public int imaxmtu;
            public int isendquota;
            public int irecvquota;
            public Guid uuidService;
            public int uiportflags;
        }

        [DllImport("coredll.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr RegisterDevice(string lpszType, int dwIndex, string lpszLib, IntPtr dwInfo);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool DeregisterDevice(IntPtr hDevice);

        private IntPtr _handle;
        /// <summary>
        /// This unmanaged copy of the parameters lives as long as the port. Dispose deregisters the
        /// device before freeing it.
        /// </summary>
        private IntPtr _params;

        private BluetoothComPort(IntPtr handle, IntPtr portParams)
        {
            _handle = handle;
            _params = portParams;
        }

        /// <summary>
        /// Создаёт порт COM{portIndex}: к устройству с указанным адресом.
        /// </summary>
        public static BluetoothComPort Create(BluetoothAddress address, bool authenticate, int portIndex)
        {
            PORTEMUPortParams pp = new PORTEMUPortParams();
            pp.device = address.ToInt64();
            pp.uuidService = SerialPortServiceClass;
            pp.uiportflags = authenticate ? RFCOMM_PORT_FLAGS_AUTHENTICATE : 0;
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PORTEMUPortParams)));
            // fDeleteOld is false because the block was just allocated and holds no previous
            // structure to release.
            Marshal.StructureToPtr(pp, ptr, false);
            IntPtr handle = RegisterDevice("COM", portIndex, "btd.dll", ptr);
            if (handle == IntPtr.Zero)
            {
                // The error code is taken before anything else runs. The buffer is freed here
                // because no object will own it after the throw.
                int error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(ptr);
                throw new System.ComponentModel.Win32Exception(error, "Не удалось создать порт COM" + portIndex + ":");
            }
            return new BluetoothComPort(handle, ptr);
        }

        /// <summary>
        /// Calling Dispose more than once is harmless because both fields are zeroed. There is no
        /// finalizer, so a port that is never disposed stays registered.
        /// </summary>
        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                DeregisterDevice(_handle);
                _handle = IntPtr.Zero;
            }
            if (_params != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_params);
                _params = IntPtr.Zero;
            }
        }
    }
}
