/*
 * Adapts EGAIS company records from the external processor into EgaisCompany entities for
 * ReferencedProviderBase. LoadItems fetches the whole list, GetExternalId keys each record by its
 * reference, CreateItem builds a new entity and CopyProperties refreshes an existing one. Unlike
 * the contract provider, it resolves no links to other providers.
 */
using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class EgaisCompanyProvider : ReferencedProviderBase<EgaisCompany, EGAISCompanyItem>
  {
    IExternalProcessor _processor;
    public EgaisCompanyProvider(IExternalProcessor processor)
      : base("ЕГАИС компании")
    {
      _processor = processor;
    }

    protected override List<EGAISCompanyItem> LoadItems()
    {
      return _processor.GetEgaisCompanies();
    }

    protected override void CopyProperties(EgaisCompany item, EGAISCompanyItem externalItem)
    {
      item.CopyFrom(externalItem);
    }

    protected override EgaisCompany CreateItem(EGAISCompanyItem externalItem)
    {
      return new EgaisCompany(externalItem);
    }

    protected override Guid GetExternalId(EGAISCompanyItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
