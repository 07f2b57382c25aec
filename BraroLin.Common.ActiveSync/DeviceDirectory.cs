using System;
using System.Collections.Generic;
using System.IO;
using BraroLin.Common.ActiveSync.Interop;

namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Сервисы работы с каталогами устройства
    /// </summary>
    public class DeviceDirectory
    {
        private Device mobjDevice;

        internal DeviceDirectory(Device Parent)
        {
            mobjDevice = Parent;
        }

        /// <summary>
        /// Создает каталог со всеми недостающими родительскими каталогами
        /// </summary>
        public void CreateDirectory(string PathName)
        {
            IRAPISession session = mobjDevice.OpenSession();
            string path = string.Empty;
            // Both separators are accepted and empty parts are dropped, so "a//b/" and "\a\b" both
            // build "\a" and then "\a\b". Every prefix starts with a backslash, so the path is
            // always taken from the root.
            foreach (string part in PathName.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path += @"\" + part;
                // A level that already exists is skipped, and only a failed create goes to error
                // handling. A file with the same name also counts as existing, so no error is
                // raised here for it.
                if (session.CeGetFileAttributes(path) == -1 && !session.CeCreateDirectory(path, IntPtr.Zero))
                {
                    mobjDevice.CheckLastError();
                }
            }
        }

        public string[] GetDirectories(string PathName)
        {
            return Find(PathName, true);
        }

        public string[] GetFiles(string PathName)
        {
            return Find(PathName, false);
        }

        private string[] Find(string PathName, bool Folders)
        {
            IRAPISession session = mobjDevice.OpenSession();
            string dir = PathName.TrimEnd('\\', '/');
            List<string> result = new List<string>();
            CE_FIND_DATA findData = new CE_FIND_DATA();
            // The trailing separators were trimmed so that exactly one "\*" is appended: "\Temp\"
            // gives "\Temp\*".
            IntPtr hFind = session.CeFindFirstFile(dir + @"\*", ref findData);
            // A -1 handle, whether from no match or a failed search, returns an empty array and
            // raises no error.
            if (hFind == new IntPtr(-1))
            {
                return result.ToArray();
            }
            do
            {
                bool isFolder = (findData.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory;
                // The "." and ".." entries that a search returns are never listed.
                if (isFolder == Folders && findData.FileName != "." && findData.FileName != "..")
                {
                    result.Add(dir + @"\" + findData.FileName);
                }
            } while (session.CeFindNextFile(hFind, ref findData));
            session.CeFindClose(hFind);
            return result.ToArray();
        }
    }
}
