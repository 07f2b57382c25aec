/*
 * Turns partner records from the external processor into Partner entities. LoadItems fetches them
 * all, GetExternalId keys each by its reference, CreateItem builds a new entity and CopyProperties
 * refreshes an existing one with CopyFrom alone, with no links to other providers.
 */
using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class PartnerProvider : ReferencedProviderBase<Partner, PartnerItem>
  {
    IExternalProcessor _processor;
    public PartnerProvider(IExternalProcessor processor)
      : base("Партнёры")
    {
      _processor = processor;
    }

    protected override List<PartnerItem> LoadItems()
    {
      return _processor.GetPartners();
    }

    protected override void CopyProperties(Partner item, PartnerItem externalItem)
    {
      item.CopyFrom(externalItem);
    }

    protected override Partner CreateItem(PartnerItem externalItem)
    {
      return new Partner(externalItem);
    }

    protected override Guid GetExternalId(PartnerItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
