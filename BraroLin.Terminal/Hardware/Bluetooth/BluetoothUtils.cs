/*
 * Manages one Bluetooth virtual serial port kept in a static field, finds an unused COM number
 * from the registry, and discovers nearby Bluetooth devices through Winsock name-space lookups.
 * Device discovery starts Winsock, builds a query set whose blob carries an inquiry request, and
 * begins a lookup. It then pulls results one at a time into a fixed buffer and reads each device's
 * name and address through pointers at fixed offsets in that buffer. The port calls and the device
 * search do not depend on each other.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System;
using BraroLin.Terminal.Hardware.Bluetooth.Runtime.InteropServices;
using BraroLin.Terminal.Hardware.Bluetooth.Series240;

namespace BraroLin.Terminal.Hardware.Bluetooth
{
    public static class BluetoothUtils
    {
        const string InvalidDeviceIdMessage = "Неверный идентификатор устройства!";
        /// <summary>
        /// The single port held by this class; CreateVirtualPort replaces it and DeletePort
        /// disposes and clears it.
        /// </summary>
        private static BluetoothComPort _port;

        [DllImport("ws2.dll", SetLastError = true)]
        private static extern int WSAStartup(
           short wVersionRequested,
           ref WSAData wsaData
           );

        [DllImport("ws2.dll", SetLastError = true)]
        private static extern int WSALookupServiceBegin(
            byte[] pQuerySet,
            LookupFlags dwFlags,
            out int lphLookup
            );

        [DllImport("ws2.dll", SetLastError = true)]
        private static extern int WSALookupServiceBegin(
            ref WSAQUERYSET pQuerySet,
            LookupFlags dwFlags,
            out int lphLookup
            );

        [DllImport("ws2.dll", SetLastError = true)]
        private static extern int WSALookupServiceNext(
            int hLookup,             
            LookupFlags dwFlags,
            ref int lpdwBufferLength,  
            byte[] pResults    
            );

        [DllImport("ws2.dll", SetLastError = true)]
        private static extern int WSALookupServiceEnd(
            int hLookup
            );


        /// <summary>
        /// Bit values passed as dwFlags to the lookup calls; they combine with bitwise OR.
        /// </summary>
        [Flags]
        internal enum LookupFlags : uint
        {
            Containers = 0x00000002,
            ReturnName = 0x00000010,
            ReturnAddr = 0x00000100,
            ReturnBlob = 0x00000200,
            FlushCache = 0x00001000,
            ResService = 0x00008000
        }

        /// <summary>
        /// Any earlier port is disposed first, so only one port object is held at a time. A
        /// deviceId that BluetoothAddress.Parse rejects ends the method with that exception;
        /// otherwise it returns true.
        /// </summary>
        public static bool CreateVirtualPort(int portIndex, string deviceId)
        {
            DeletePort();
            _port = BluetoothComPort.Create(BluetoothAddress.Parse(deviceId), false, portIndex);

            return true;
        }

        /// <summary>
        /// Удаление последовательного порта.
        /// </summary>
        public static void DeletePort()
        {
            if (_port != null)
            {
                _port.Dispose();
            }
             // The field is cleared whether or not a port existed, so a repeat call does nothing.
             _port = null;
        }

        /// <summary>
        /// Возвращает номер свободного COM-порта.
        /// </summary>
        /// <returns></returns>
        public static int GetFreeCOMPort()
        {
            // Collects the COM numbers named under the active-driver registry keys numbered 01 to
            // 254.
            List<int> idsUsed = new List<int>();
            
            for (int i = 1; i < 255; i++)
            {
                // The D2 format pads the number, so i = 5 reads key ...\Drivers\Active\05. A
                // missing value yields the empty-string default and a missing key yields null, and
                // the check below skips both.
                string driver =
                    (string)Registry.GetValue(string.Format(Registry.LocalMachine.Name + "\\Drivers\\Active\\{0:D2}", i), "Name", string.Empty);
                if ((!string.IsNullOrEmpty(driver)) && (driver.Length > 3))
                {
                    string prefix = driver.Substring(0, 3);
                    if (prefix == "COM")
                    {
                        // The "COM" prefix and the final character are dropped: "COM3:" has length
                        // 5, so Substring(3, 1) gives "3".
                        idsUsed.Add(int.Parse(driver.Substring(3, driver.Length - 3 - 1)));
                    }
                }
            }

            // Returns the lowest number from 1 to 254 not found above, or 0 when all of them are
            // taken.
            for (int i = 1; i < 255; i++)
            {
                if (!idsUsed.Contains(i))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Defaults are up to 255 devices and a 10-second inquiry.
        /// </summary>
        public static IEnumerable<BT_DEV_INFO> FindDevices()
        {
            return FindDevices(255, new TimeSpan(0, 0, 10));
        }

        public static IEnumerable<BT_DEV_INFO> FindDevices(int maxDevices, TimeSpan inquiryLength)
        {
            List<BT_DEV_INFO> list = new List<BT_DEV_INFO>();
            int count = 0;
            int retval = 0;
            int queryHandle = 0;

            // Zero, negative and over-60-second spans are rejected before any native call is made.
            if ((inquiryLength.TotalSeconds <= 0) || (inquiryLength.TotalSeconds > 60))
            {
                throw new ArgumentOutOfRangeException("inquiryLength",
                    "QueryLength must be a positive timespan between 0 and 60 seconds.");
            }

            //To find bluetooth devices, we need to make a name space discovery using bluetooth name space and query the HCI manager
            //We use WSALookupServiceBegin to initiate a name space search
            //ANd we use WSALookupServiceNext to get a first/next device.

            //Initiate the WSA library user mode section
            WSAData wd = new WSAData();
            WSAStartup(1, ref wd);

            //Create the Query
            byte[] buffer = new byte[1024];
            WSAQUERYSET qs = new WSAQUERYSET();
            // dwSize is set to the query-set length given by WqsOffset.
            qs.dwSize = WqsOffset.StructLength_60;
            qs.dwNameSpace = 0x00000010;

            int buflen = buffer.Length;

            //Set the blob to a BTH_QUERY_INQUIRY request, search for all classic devices
            BTHNS_INQUIRYBLOB iblob = new BTHNS_INQUIRYBLOB();
            iblob.LAP = 0x9e8b33;
            // The inquiry length is counted in units of 1.28 s. For 10 s, 10 / 1.28 = 7.8125,
            // which Convert.ToInt16 rounds to 8. For 60 s the result is 46.875, which rounds to
            // 47.
            iblob.length = Convert.ToInt16(inquiryLength.TotalSeconds / 1.28); // timeout * 1.28 Seconds
            // Convert.ToInt16 throws OverflowException for a maxDevices above 32767.
            iblob.num_responses = Convert.ToInt16(maxDevices); // Inquiry Can return a max of 255 devices

            //Marshal the blob (pinning it from GC)
            GCHandle pinn = GCHandle.Alloc(iblob, GCHandleType.Pinned);
            IntPtr pNativeQuery = pinn.AddrOfPinnedObject();

            //Marshal the BLOB
            BLOB blob = new BLOB(8, pNativeQuery);

            // Both the inquiry struct and the BLOB are pinned so their addresses stay fixed while
            // the query set points at them.
            GCHandle pinned = GCHandle.Alloc(blob, GCHandleType.Pinned);
            qs.lpBlob = pinned.AddrOfPinnedObject();


            LookupFlags flags = LookupFlags.Containers;
            

            //Start the lookup service
            retval = WSALookupServiceBegin(ref qs,
                                           flags,
                                           out queryHandle);

            // The pinned handles are released once the begin call returns. The loop below reads
            // only from the results buffer.
            pinned.Free();
            pinn.Free();

            //Long operation
            while (count < maxDevices && retval != -1)
            {
                // Every result overwrites the same 1024-byte buffer. buflen is passed by reference
                // and is shared across calls.
                retval = WSALookupServiceNext((int)queryHandle,
                                              LookupFlags.ReturnName | LookupFlags.ReturnAddr |
                                              LookupFlags.ReturnBlob,
                                              ref buflen,
                                              buffer);
                if (retval != -1)
                {
                    count++;
                    //We have found a device
                    //Parse the data using predefined offsets:
                    //lpBlob
                    //lpszServiceInstanceName
                    IntPtr addr = (IntPtr)BitConverter.ToInt32(buffer, WqsOffset.lpBlob_56);
                    BLOB blb =
                        (BLOB)Marshal.PtrToStructure(addr, typeof (BLOB));

                    
                    BthInquiryResult result =
                        (BthInquiryResult)Marshal.PtrToStructure(blb.pBlobData, typeof(BthInquiryResult));
                    BluetoothAddress address = new BluetoothAddress(result.ba);
                    // The instance-name pointer at offset 4 is read as a Unicode string.
                    IntPtr strPtr = Marshal32.ReadIntPtr(buffer, WqsOffset.lpszServiceInstanceName_4);
                    
                    string name = Marshal.PtrToStringUni(strPtr);

                    list.Add(new BT_DEV_INFO(name, address));
                }
            }

            // The lookup is ended only if the begin call produced a handle.
            if (queryHandle != 0)
            {
                retval = WSALookupServiceEnd((int)queryHandle);
            }
            // The list is empty when no device answered.
            return list;
        }

    }
}
