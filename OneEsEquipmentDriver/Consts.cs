/*
 * Holds fixed settings for the driver: the registry key under the current user, default server
 * address and table clearing, and one parameter name.
 */
namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver
{
	internal static class Consts
	{
		/// <summary>
		/// Global reads and writes the saved certificate thumbprint and common name as values under
		/// this key.
		/// </summary>
		internal static readonly string RegistryPath = @"HKEY_CURRENT_USER\Software\BraroLin\QuareRix";

		internal static class Defaults
		{
			internal static readonly string ServerAddress = "127.0.0.1";
			internal static readonly bool ClearTablesAfterDownload = false;
		}

		internal static class ParameterNames
		{
			internal static readonly string EqupimentType = "EqupimentType";
		}
	}
}
