using System;
using System.Runtime.InteropServices;

namespace velrara.device
{
	/// <summary>
	/// Registry helper: keys are handed out as handles (IntPtr) as in the native registry API.
	/// </summary>
	internal class Registry
	{
		/// <summary>
		/// Root handles are allocated once per HKey and never freed, so they must never be passed
		/// to CloseKey.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<HKey, IntPtr> rootKeys = new System.Collections.Generic.Dictionary<HKey, IntPtr>();

		public enum HKey : int
		{
			CLASSES_ROOT = 0,
			CURRENT_USER = 1,
			LOCAL_MACHINE = 2,
			USERS = 3
		}

		/// <summary>
		/// Any value other than the four listed falls through to LocalMachine.
		/// </summary>
		public static IntPtr GetRootKey(HKey hKey)
		{
			Microsoft.Win32.RegistryKey key;
			switch (hKey)
			{
				case HKey.CLASSES_ROOT: key = Microsoft.Win32.Registry.ClassesRoot; break;
				case HKey.CURRENT_USER: key = Microsoft.Win32.Registry.CurrentUser; break;
				case HKey.USERS: key = Microsoft.Win32.Registry.Users; break;
				default: key = Microsoft.Win32.Registry.LocalMachine; break;
			}
			if (!rootKeys.ContainsKey(hKey))
				rootKeys[hKey] = GCHandle.ToIntPtr(GCHandle.Alloc(key));
			return rootKeys[hKey];
		}

		/// <summary>
		/// Opens the subkey if it exists, otherwise creates it. Each call allocates a new handle
		/// that the caller must release with CloseKey.
		/// </summary>
		public static IntPtr CreateKey(IntPtr parent, string subKey)
		{
			Microsoft.Win32.RegistryKey key = FromHandle(parent).CreateSubKey(subKey);
			return GCHandle.ToIntPtr(GCHandle.Alloc(key));
		}

		public static void SetValue(IntPtr hKey, string name, int value)
		{
			FromHandle(hKey).SetValue(name, value, Microsoft.Win32.RegistryValueKind.DWord);
		}

		public static void CloseKey(IntPtr hKey)
		{
			GCHandle handle = GCHandle.FromIntPtr(hKey);
			((Microsoft.Win32.RegistryKey)handle.Target).Close();
			handle.Free();
		}

		private static Microsoft.Win32.RegistryKey FromHandle(IntPtr hKey)
		{
			return (Microsoft.Win32.RegistryKey)GCHandle.FromIntPtr(hKey).Target;
		}
	}
}
