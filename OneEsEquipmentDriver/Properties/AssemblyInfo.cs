using System.Reflection;
using System.Runtime.CompilerServices;

// Версия драйвера, которую GetVersion отдаёт 1С.
[assembly: AssemblyVersion(VersionConsts.VersionString)]
[assembly: InternalsVisibleTo("OneEsEquipmentDriver.Tests")]
