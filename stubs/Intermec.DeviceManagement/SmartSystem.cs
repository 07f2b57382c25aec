// Заглушка SDK Intermec.DeviceManagement (SmartSystem): настройки устройства недоступны,
// запрос отвечает кодом ошибки, как на терминале без службы SmartSystem.
using System.Text;

namespace Intermec.DeviceManagement.SmartSystem
{
	public static class ITCSSErrors
	{
		public const uint E_SS_SUCCESS = 0;
		public const uint E_SS_NOT_AVAILABLE = 0x80000001;
	}

	public class ITCSSApi
	{
		/// <summary>
		/// Always fails, whereas the real SmartSystem service answers the query.
		/// </summary>
		public uint Get(string query, StringBuilder result, ref int resultSize, int timeout)
		{
			resultSize = 0;
			return ITCSSErrors.E_SS_NOT_AVAILABLE;
		}
	}
}
