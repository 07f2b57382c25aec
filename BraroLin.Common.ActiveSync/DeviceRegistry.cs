using System;
using System.Text;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Сервисы системного реестра устройства
    /// </summary>
    public class DeviceRegistry
    {
        private Device mobjDevice;

        internal DeviceRegistry(Device Parent)
        {
            mobjDevice = Parent;
        }

        /// <summary>
        /// Открывает раздел реестра. Если раздел не найден, возвращается закрытый (IsDisposed) раздел.
        /// </summary>
        /// <param name="Create">Создать раздел, если его нет</param>
        /// <param name="Writable">Открыть для записи</param>
        public RapiRegistryKey OpenKey(RegistryRootKeys Root, string KeyPath, bool Create, bool Writable)
        {
            // The root wrapper is created with OwnsHandle false, so disposing it never closes the
            // predefined handle. The unchecked cast lets enum values above int.MaxValue wrap to a
            // negative int instead of failing.
            return new RapiRegistryKey(mobjDevice, new IntPtr(unchecked((int)Root)), false).OpenSubKey(KeyPath, Create, Writable);
        }

        public object GetValue(RegistryRootKeys Root, string KeyPath, string ValueName, object DefaultValue)
        {
            using (RapiRegistryKey key = OpenKey(Root, KeyPath, false, false))
            {
                // A key that is absent gives DefaultValue without querying the value.
                return key.IsDisposed ? DefaultValue : key.GetValue(ValueName, DefaultValue);
            }
        }

        public void SetValue(RegistryRootKeys Root, string KeyPath, string ValueName, object Value)
        {
            // Create and Writable are both set, so the whole key path is created when it is
            // missing.
            using (RapiRegistryKey key = OpenKey(Root, KeyPath, true, true))
            {
                key.SetValue(ValueName, Value);
            }
        }
    }

    /// <summary>
    /// Раздел реестра устройства
    /// </summary>
    public class RapiRegistryKey : IDisposable
    {
        private const int ERROR_SUCCESS = 0;
        private Device mobjDevice;
        private IntPtr hKey;
        private bool mbolOwnsHandle;

        internal RapiRegistryKey(Device Parent, IntPtr Key, bool OwnsHandle)
        {
            mobjDevice = Parent;
            hKey = Key;
            mbolOwnsHandle = OwnsHandle;
        }

        /// <summary>
        /// Закрыт ли раздел (или не был открыт)
        /// </summary>
        public bool IsDisposed
        {
            // A zero handle means the key was closed, or the open in OpenSubKey failed.
            get { return hKey == IntPtr.Zero; }
        }

        public RapiRegistryKey OpenSubKey(string Name, bool Create, bool Writable)
        {
            IRAPISession session = mobjDevice.OpenSession();
            IntPtr hSubKey = IntPtr.Zero;
            int samDesired = Writable ? 0x2001F : 0x20019; // KEY_WRITE|KEY_READ : KEY_READ
            int res;
            // Failures are handled differently. A failed create goes to CheckLastError with the
            // returned code. A failed open is swallowed and yields a key with a zero handle, which
            // callers test through IsDisposed.
            if (Create)
            {
                CreateKeyDisposition disposition = CreateKeyDisposition.REG_OPENED_EXISTING_KEY;
                res = session.CeRegCreateKeyEx(hKey, Name, 0, IntPtr.Zero, 0, samDesired, IntPtr.Zero, ref hSubKey, ref disposition);
                if (res != ERROR_SUCCESS)
                    mobjDevice.CheckLastError(res);
            }
            else
            {
                res = session.CeRegOpenKeyEx(hKey, Name, 0, samDesired, ref hSubKey);
                if (res != ERROR_SUCCESS)
                    hSubKey = IntPtr.Zero;
            }
            // The returned key owns its handle, so the caller must dispose it. A zero handle is
            // wrapped too.
            return new RapiRegistryKey(mobjDevice, hSubKey, true);
        }

        /// <summary>
        /// Читает значение: REG_DWORD как Int32, REG_SZ как string, прочие как byte[]
        /// </summary>
        public object GetValue(string Name, object DefaultValue)
        {
            IRAPISession session = mobjDevice.OpenSession();
            RegType type = RegType.REG_NONE;
            int cbData = 0;
            // The first call passes no buffer and only asks for the data size in cbData. Any
            // failure, including a missing value, returns DefaultValue.
            if (session.CeRegQueryValueEx(hKey, Name, IntPtr.Zero, ref type, null, ref cbData) != ERROR_SUCCESS)
                return DefaultValue;
            byte[] data = new byte[cbData];
            // The second call fills a buffer of exactly the reported size. cbData is then updated
            // to the number of bytes written.
            if (session.CeRegQueryValueEx(hKey, Name, IntPtr.Zero, ref type, data, ref cbData) != ERROR_SUCCESS)
                return DefaultValue;
            switch (type)
            {
                case RegType.REG_DWORD:
                    // Four bytes are read in host byte order. For example, 2A 00 00 00 gives 42 on
                    // a little-endian host.
                    return BitConverter.ToInt32(data, 0);
                case RegType.REG_SZ:
                    // The stored text is UTF-16 with its terminator, so "ab" arrives as 6 bytes.
                    // The trailing nulls are trimmed off.
                    return Encoding.Unicode.GetString(data, 0, cbData).TrimEnd('\0');
                default:
                    // Every other type, including multi-string and expandable string, is returned
                    // as the raw bytes.
                    return data;
            }
        }

        /// <summary>
        /// Записывает значение: Int32 как REG_DWORD, byte[] как REG_BINARY, прочие как REG_SZ
        /// </summary>
        public void SetValue(string Name, object Value)
        {
            RegType type;
            byte[] data;
            // Only a boxed Int32 becomes REG_DWORD. Long, uint, short and the like fall through to
            // the string branch.
            if (Value is int)
            {
                type = RegType.REG_DWORD;
                data = BitConverter.GetBytes((int)Value);
            }
            else if (Value is byte[])
            {
                type = RegType.REG_BINARY;
                data = (byte[])Value;
            }
            else
            {
                type = RegType.REG_SZ;
                // The terminator is stored as part of the data: "ab" is written as 6 bytes. A null
                // Value becomes an empty string, stored as 2 bytes.
                data = Encoding.Unicode.GetBytes(Convert.ToString(Value) + "\0");
            }
            int res = mobjDevice.OpenSession().CeRegSetValueEx(hKey, Name, IntPtr.Zero, type, data, data.Length);
            if (res != ERROR_SUCCESS)
                mobjDevice.CheckLastError(res);
        }

        public void Dispose()
        {
            // Only handles this wrapper owns are closed, so a predefined root is never closed.
            // Zeroing hKey makes a second Dispose a no-op.
            if (hKey != IntPtr.Zero && mbolOwnsHandle)
            {
                mobjDevice.OpenSession().CeRegCloseKey(hKey);
            }
            hKey = IntPtr.Zero;
        }
    }
}
