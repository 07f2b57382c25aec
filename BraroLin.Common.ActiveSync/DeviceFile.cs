using System;
using System.IO;

namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Сервисы файловой системы устройства
    /// </summary>
    public class DeviceFile
    {
        private Device mobjDevice;

        internal DeviceFile(Device Parent)
        {
            mobjDevice = Parent;
        }

        /// <summary>
        /// Существует ли файл или каталог на устройстве
        /// </summary>
        public bool Exists(string FileName)
        {
            // Any failure of the attribute call reads as false, not only a missing name. A
            // directory counts as existing.
            return mobjDevice.OpenSession().CeGetFileAttributes(FileName) != -1;
        }

        public FileAttributes GetAttributes(string FileName)
        {
            int attr = mobjDevice.OpenSession().CeGetFileAttributes(FileName);
            if (attr == -1)
            {
                mobjDevice.CheckLastError();
            }
            return (FileAttributes)attr;
        }

        public void SetAttributes(string FileName, FileAttributes Attributes)
        {
            if (!mobjDevice.OpenSession().CeSetFileAttributes(FileName, (int)Attributes))
            {
                mobjDevice.CheckLastError();
            }
        }

        public RapiFileStream Open(string FileName, FileMode Mode)
        {
            // The default is read-write access with no sharing, so other opens of the same file
            // are refused while this stream is open.
            return Open(FileName, Mode, FileAccess.ReadWrite, FileShare.None);
        }

        public RapiFileStream Open(string FileName, FileMode Mode, FileAccess Access, FileShare Sharing)
        {
            return new RapiFileStream(mobjDevice.OpenSession(), mobjDevice, FileName, Mode, Access, Sharing);
        }

        public byte[] ReadAllBytes(string FileName)
        {
            using (RapiFileStream fs = Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized once from the length at open. If a read returns 0 bytes
                // first, the loop stops and the rest of the buffer stays zero-filled.
                byte[] buff = new byte[fs.Length];
                int nRead = 0;
                while (nRead < buff.Length)
                {
                    int n = fs.Read(buff, nRead, buff.Length - nRead);
                    if (n == 0)
                        break;
                    nRead += n;
                }
                return buff;
            }
        }

        public void WriteAllBytes(string FileName, byte[] Data)
        {
            // FileMode.Create replaces the content of an existing file. An empty array leaves a
            // zero-length file.
            using (RapiFileStream fs = Open(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(Data, 0, Data.Length);
            }
        }

        public void Delete(string FileName)
        {
            Delete(FileName, true);
        }

        /// <summary>
        /// Удаляет файл на устройстве
        /// </summary>
        /// <param name="ThrowOnError">Выдавать ли исключение, если файл удалить не удалось</param>
        public void Delete(string FileName, bool ThrowOnError)
        {
            // With ThrowOnError false, a failed delete is ignored and the method returns normally.
            if (!mobjDevice.OpenSession().CeDeleteFile(FileName) && ThrowOnError)
            {
                mobjDevice.CheckLastError();
            }
        }
    }
}
