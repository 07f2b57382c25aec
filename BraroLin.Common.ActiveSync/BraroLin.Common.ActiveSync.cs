/*
 * Tracks devices connected through the RAPI desktop COM object and raises .NET events when they
 * connect or disconnect. The constructor creates the desktop object and registers a SinkStub.
 * SinkStub passes each COM callback through a hidden form onto the creating thread, where it
 * reaches OnDeviceConnected or OnDeviceDisconnected. Device wrappers are cached in a dictionary
 * keyed by device ID, so callbacks and ConnectedDevices return the same Device instance for the
 * same device. Most entry points require the creating thread, and the lock on SyncRoot guards the
 * cache and the disposed flag.
 */
using System;
using System.Collections.Generic;
using BraroLin.Common.ActiveSync.Interop;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BraroLin.Common.ActiveSync
{
    public class ActiveSyncDesktop : IDisposable
    {
        IRAPIDesktop mcomDesktop;
        IRAPISink mcomSink;
        /// <summary>
        /// Context returned by Advise; Dispose passes it to UnAdvise and then zeroes it.
        /// </summary>
        IntPtr hSinkContext;

        /// <summary>
        /// Cache of Device wrappers keyed by the DeviceId from GetDeviceInfo;
        /// GetDeviceFromComDevice adds entries and RemoveDevice removes them.
        /// </summary>
        Dictionary<Guid, Device> mdicDevices = new Dictionary<Guid, Device>();

        private object SyncRoot = new object();

        bool mbolDisposed;


        /// <summary>
        /// Managed ID of the constructing thread, compared by CheckCrossThreadCalls.
        /// </summary>
        int nCreatedThreadID;

        public ActiveSyncDesktop()
        {
            nCreatedThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            mcomDesktop = RapiComFactory.CreateDesktop();
            mcomSink = new SinkStub(this);
            // Advise runs last, once mcomSink exists; from here on the sink may forward callbacks
            // to this instance.
            hSinkContext = mcomDesktop.Advise(mcomSink);
        }

        /// <summary>
        /// Throws InvalidOperationException when called from any thread other than the one that ran
        /// the constructor.
        /// </summary>
        internal void CheckCrossThreadCalls()
        {
            if (nCreatedThreadID != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                throw new InvalidOperationException("Межпоточные вызовы не разрешены: обращения к ActiveSyncDesktop, Device и дочерним объектам разрешены только из того потока, в котором они были созданы.");
            }
        }

        public void Dispose()
        {
            CheckCrossThreadCalls();
            lock (SyncRoot)
            {
                // A second Dispose returns here, so UnAdvise runs only once.
                if (mbolDisposed)
                    return;

                mbolDisposed = true;
                mcomDesktop.UnAdvise(hSinkContext);
                hSinkContext = IntPtr.Zero;
            }
            // The values are copied into a new list first, so the loop is unaffected if disposing
            // a device changes mdicDevices.
            foreach (Device dev in new List<Device>(mdicDevices.Values))
            {
                dev.Dispose();
            }
        }

        public event EventHandler<DeviceConnectedEventArgs> DeviceConnected;
        public event EventHandler<DeviceConnectedEventArgs> DeviceDisconnected;

        /// <summary>
        /// Runs on the creating thread through SinkStub. The Device wrapper is built only when a
        /// handler is subscribed. Any exception, including a cross-thread one, is swallowed here,
        /// so nothing propagates back to the COM caller.
        /// </summary>
        internal void OnDeviceConnected(IntPtr pComDevice)
        {
            try
            {
                CheckCrossThreadCalls();
                if (DeviceConnected != null)
                {
                    IRAPIDevice comDevice = (IRAPIDevice)Marshal.GetObjectForIUnknown(pComDevice);
                    Device dev = GetDeviceFromComDevice(comDevice);
                    DeviceConnected(this, new DeviceConnectedEventArgs(dev));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the connect path, the wrapper is looked up or created and then disposed even with
        /// no subscriber, so handlers receive an already disposed Device.
        /// </summary>
        internal void OnDeviceDisconnected(IntPtr pComDevice)
        {
            try
            {
                CheckCrossThreadCalls();
                IRAPIDevice comDevice = (IRAPIDevice)Marshal.GetObjectForIUnknown(pComDevice);
                Device dev = GetDeviceFromComDevice(comDevice);
                dev.Dispose();

                if (DeviceDisconnected != null)
                {
                    DeviceDisconnected(this, new DeviceConnectedEventArgs(dev));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the cached wrapper for the device's ID, creating and storing one the first time
        /// that ID is seen; GetDeviceInfo is called outside the lock.
        /// </summary>
        private Device GetDeviceFromComDevice(IRAPIDevice ComDevice)
        {
            Device dev = null;
            Guid DevID = ComDevice.GetDeviceInfo().DeviceId;
            lock (SyncRoot)
            {
                if (!mdicDevices.TryGetValue(DevID, out dev))
                {
                    dev = new Device(ComDevice, this);
                    mdicDevices.Add(DevID, dev);
                }
            }
            return dev;
        }

        public IList<Device> ConnectedDevices
        {
            get
            {
                lock (SyncRoot)
                {
                    // The disposed flag is checked under the lock, but the enumeration below runs
                    // outside it.
                    if (mbolDisposed)
                        throw new ObjectDisposedException("ActiveSyncDesktop");
                }
                CheckCrossThreadCalls();
                List<Device> devices = new List<Device>();
                IRAPIEnumDevices comDevices = mcomDesktop.EnumDevices();
                int count = comDevices.GetCount();
                try
                {
                    // Calls Next once per device reported by GetCount; for example, a count of 2
                    // yields at most two devices.
                    while (count-- > 0)
                    {
                        IRAPIDevice comDevice = comDevices.Next();
                        devices.Add(GetDeviceFromComDevice(comDevice));
                    }
                }
                catch (COMException ex)
                {
                    // Any other COM error is rethrown; with this code the loop stops and the
                    // devices gathered so far are returned.
                    if (ex.ErrorCode != unchecked((int)0x80070490))
                        throw;
                }
                // Releases the enumerator's runtime callable wrapper right away rather than
                // leaving it to finalization.
                if (Marshal.IsComObject(comDevices)) Marshal.ReleaseComObject(comDevices);
                return devices;
            }
        }

        /// <summary>
        /// Drops the cache entry for dev's ID; an ID that is not present is ignored.
        /// </summary>
        internal void RemoveDevice(Device dev)
        {
            lock (SyncRoot)
            {
                if (mdicDevices.ContainsKey(dev.DeviceID))
                {
                    mdicDevices.Remove(dev.DeviceID);
                }
            }
        }
    }


    public class DeviceConnectedEventArgs : EventArgs
    {
        Device mDev;
        internal DeviceConnectedEventArgs(Device device)
        {
            mDev = device;
        }

        public Device Device
        {
            get { return mDev; }
        }
    }
    

    class SinkStub : BraroLin.Common.ActiveSync.Interop.IRAPISink
    {
        ActiveSyncDesktop mDesktop;
        /// <summary>
        /// Hidden form used only as a target for Invoke; it belongs to the thread that builds the
        /// SinkStub, which is the thread running the ActiveSyncDesktop constructor.
        /// </summary>
        Form mobjInvokeForm;

        internal SinkStub(ActiveSyncDesktop Owner)
        {
            mDesktop = Owner;
            mobjInvokeForm = new Form();
            mobjInvokeForm.Name = "InvokeForm";
            // Calls the non-public Control.CreateHandle through reflection so the form gets a
            // window handle without being shown; Invoke needs that handle.
            System.Reflection.MethodInfo mi = mobjInvokeForm.GetType().GetMethod("CreateHandle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            mi.Invoke(mobjInvokeForm, new object[] { });
        }

        void IRAPISink.OnDeviceConnected(IntPtr pDevice)
        {
            // Invoke blocks the COM thread until the desktop's handler has run on the form's
            // thread.
            mobjInvokeForm.Invoke(new DeviceConnEventDelegate(mDesktop.OnDeviceConnected), pDevice);
        }

        void IRAPISink.OnDeviceDisconnected(IntPtr pDevice)
        {
            mobjInvokeForm.Invoke(new DeviceConnEventDelegate(mDesktop.OnDeviceDisconnected), pDevice);
        }
    }

    delegate void DeviceConnEventDelegate(IntPtr Device);

    /// <summary>
    /// Values 1, 2, 4 and 8 are distinct bits; WindowsCE is an alias of WindowsCE5, so both have
    /// the value 8.
    /// </summary>
    public enum Platform
    {
        PocketPC = 1,
        WindowsCE4 = 2,
        WindowsMobile5 = 4,
        WindowsCE5 = 8,
        WindowsCE = WindowsCE5,
        Unknown = 0
    }

    /// <summary>
    /// Values are not in declaration order, and SymbolMotorola shares the value 6 with Symbol.
    /// </summary>
    public enum TerminalManufacturer
    {
        Unknown = 0,
        VirtualScanner = 1,
        CipherLab = 2,
        Unitech = 3,
        Velrara = 4,
        Metrologic = 5,
        Symbol = 6,
        SymbolMotorola = Symbol,
        Opticon = 15,
        PSC = 16,
        Sii = 17,
        Psion_Teklogix = 18,
        Honeywell = 7,
        HHP = 13,
        Intermec = 14,
        Bluebird = 8,
        Casio = 9,
        PointMobile = 10,
        M3Mobile = 11,
        MobileBase = 12
    }


    /// <summary>
    /// Backed by uint because the predefined root key handles have the top bit set; LocalMachine is
    /// an alias of HKEY_LOCAL_MACHINE.
    /// </summary>
    public enum RegistryRootKeys : uint
    {
        HKEY_CLASSES_ROOT = 0x80000000,
        HKEY_CURRENT_USER = 0x80000001,
        HKEY_LOCAL_MACHINE = 0x80000002,
        LocalMachine = HKEY_LOCAL_MACHINE,
        HKEY_USERS = 0x80000003,
    }
}
