using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Flat list of shops with no references to other providers.
  /// </summary>
  internal class ShopProvider : ReferencedProviderBase<Shop, ShopItem>
  {
    IExternalProcessor _processor;

    public ShopProvider(IExternalProcessor processor)
      : base("Торговые точки")
    {
      _processor = processor;

    }

    protected override List<ShopItem> LoadItems()
    {
      // On Synchronize, shops missing from this list are dropped from memory.
      return _processor.GetShops();
    }

    protected override void CopyProperties(Shop item, ShopItem externalItem)
    {
      item.CopyFrom(externalItem);

    }

    protected override Shop CreateItem(ShopItem externalItem)
    {
      return new Shop(externalItem);
    }

    protected override Guid GetExternalId(ShopItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
