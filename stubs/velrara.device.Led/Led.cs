// Заглушка velrara.device.Led (светодиод терминалов Velrara): состояние хранится в объекте.
namespace velrara.device
{
	public class Led
	{
		public bool IsOn { get; private set; }

		public void SetLed(bool isOn)
		{
			IsOn = isOn;
		}
	}
}
