using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Flat list of price kinds with no references to other providers.
  /// </summary>
  internal class PriceKindProvider : ReferencedProviderBase<PriceKind, PriceKindItem>
  {
    IExternalProcessor _processor;

    public PriceKindProvider(IExternalProcessor processor)
      : base("Типы цен")
    {
      _processor = processor;

    }

    protected override List<PriceKindItem> LoadItems()
    {
      // On Synchronize, price kinds missing from this list are dropped from memory.
      return _processor.GetPriceKinds();
    }

    protected override void CopyProperties(PriceKind item, PriceKindItem externalItem)
    {
      item.CopyFrom(externalItem);

    }

    protected override PriceKind CreateItem(PriceKindItem externalItem)
    {
      return new PriceKind(externalItem);
    }

    protected override Guid GetExternalId(PriceKindItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
