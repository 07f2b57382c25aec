using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class CompanyProvider : ReferencedProviderBase<Company, CompanyItem>
  {
    IExternalProcessor _processor;

    public CompanyProvider(IExternalProcessor processor)
      : base("Организации")
    {
      _processor = processor;

    }

    /// <summary>
    /// Organizations are fetched in a single unfiltered request.
    /// </summary>
    protected override List<CompanyItem> LoadItems()
    {
      return _processor.GetCompanies();
    }

    protected override void CopyProperties(Company item, CompanyItem externalItem)
    {
      item.CopyFrom(externalItem);

    }

    protected override Company CreateItem(CompanyItem externalItem)
    {
      return new Company(externalItem);
    }

    /// <summary>
    /// The Guid from the external Reference matches an organization with its stored item.
    /// </summary>
    protected override Guid GetExternalId(CompanyItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
