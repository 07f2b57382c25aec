// Реестр устройства-замены (stubs/ActiveSync): дерево разделов в памяти.
using System;
using System.Collections.Generic;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Stubs.ActiveSync
{
	internal class StubRegistry
	{
		internal class Key
		{
			internal readonly Dictionary<string, Key> SubKeys = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase);
			internal readonly Dictionary<string, KeyValuePair<RegType, byte[]>> Values = new Dictionary<string, KeyValuePair<RegType, byte[]>>(StringComparer.OrdinalIgnoreCase);
		}

		private readonly Dictionary<uint, Key> _roots = new Dictionary<uint, Key>();
		private readonly Dictionary<long, Key> _handles = new Dictionary<long, Key>();
		private long _nextHandle = 0x1000;

		internal Key Resolve(IntPtr hKey)
		{
			Key key;
			if (_handles.TryGetValue(hKey.ToInt64(), out key))
				return key;
			uint root = unchecked((uint)hKey.ToInt64());
			if (root < 0x80000000 || root > 0x80000003)
				return null;
			if (!_roots.TryGetValue(root, out key))
			{
				key = new Key();
				_roots.Add(root, key);
			}
			return key;
		}

		internal Key Find(Key key, string path, bool create)
		{
			foreach (string part in (path ?? string.Empty).Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Key sub;
				if (!key.SubKeys.TryGetValue(part, out sub))
				{
					if (!create)
						return null;
					sub = new Key();
					key.SubKeys.Add(part, sub);
				}
				key = sub;
			}
			return key;
		}

		internal IntPtr Open(Key key)
		{
			long handle = _nextHandle++;
			_handles.Add(handle, key);
			return new IntPtr(handle);
		}

		internal bool Close(IntPtr hKey)
		{
			return _handles.Remove(hKey.ToInt64());
		}
	}
}
