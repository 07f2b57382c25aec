using System;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.Exceptions
{
	/// <summary>
	/// Исключение, сообщающее о переданном устройстве с другим серийным номером.
	/// </summary>
	internal class WrongSerialNumberException : Exception
	{
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="deviceIdPassed">Серийный номер переданного на подключение устройства.</param>
        /// <param name="deviceIdOle">Серийный номер подключенного устройства.</param>
		public WrongSerialNumberException(string deviceIdPassed, string deviceIdOle) 
            : base(string.Format("Серийный номер подключенного устройства \"{0}\" отличается от требуемого серийного номера \"{1}\"", deviceIdOle, deviceIdPassed))
        {
		}
	}
}
