using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AutoDownloaderWin.Tests")]
