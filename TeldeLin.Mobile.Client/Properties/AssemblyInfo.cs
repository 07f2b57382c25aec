using System.Reflection;

[assembly: AssemblyTitle("TeldeLin.Mobile.Client")]
[assembly: AssemblyProduct("CitySoft Online")]
[assembly: AssemblyVersion(VersionConsts.VersionString)]
[assembly: AssemblyFileVersion(VersionConsts.VersionString)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TeldeLin.Mobile.Client.Tests")]
