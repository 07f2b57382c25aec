/*
 * Records a template source file's full path and last write time, read from the FileInfo when
 * constructed.
 */
using System;
using System.IO;

namespace BraroLin.TeldeLin.Common.MobilePrinting.Templates
{
    public sealed class TemplateSourceProperties
    {
        public string FileName { get; private set; }
        public DateTime LastModified { get; private set; }

        public TemplateSourceProperties(FileInfo info)
        {
            FileName = info.FullName;
            LastModified = info.LastWriteTime;
        }
    }
}
