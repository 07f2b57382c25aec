using System.Collections.Generic;
using System.Linq;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Весовые коды товаров (код узла + код товара весового штрихкода).
  /// </summary>
  internal class WeightCodeProvider : ProviderBase
  {
    IExternalProcessor _processor;
    List<WeightCodeItem> _weightCodes = new List<WeightCodeItem>();

    public WeightCodeProvider(IExternalProcessor processor)
    {
      _processor = processor;
    }

    /// <summary>
    /// The whole list is replaced on each call.
    /// </summary>
    public override void Synchronize()
    {
      var weightCodes = _processor.GetWeightGoodsCodeList();
      Log.DebugFormat("Весовые коды: получено {0} записей", weightCodes.Count);
      lock (this)
      {
        // Swapped under the lock, so readers see either the old list or the new one.
        _weightCodes = weightCodes;
      }
    }

    public List<WeightCodeItem> GetAll()
    {
      lock (this)
      {
        // Returns a copy, so callers can iterate outside the lock.
        return _weightCodes.ToList();
      }
    }
  }
}
