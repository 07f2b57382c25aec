/*
 * Wraps a characteristic for display and shows a fixed placeholder name when the characteristic is
 * null.
 */
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
  class CharacteristicWrapper
  {
    public CharacteristicDto Characteristic { get; private set; }
    public string Name { get { return Characteristic == null ? "<Без характеристики>" : Characteristic.Name; } }

    public CharacteristicWrapper(CharacteristicDto characteristic)
    {
      Characteristic = characteristic;
    }
  }
}
