/*
 * Fetches every contract from the external processor and maps each record onto a Contract entity,
 * linking its company and counterparty through the two providers passed in. The overrides supply
 * ReferencedProviderBase with loading, keying, construction and property copying.
 */
using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class ContractProvider : ReferencedProviderBase<Contract, ContractItem>
  {
    IExternalProcessor _processor;
    CompanyProvider _companyProvider;
    ContractorProvider _contractorProvider;
    public ContractProvider(IExternalProcessor processor, CompanyProvider companyProvider, ContractorProvider contractorProvider)
      : base("Договоры контрагентов")
    {
      _processor = processor;
      _companyProvider = companyProvider;
      _contractorProvider = contractorProvider;
    }

    protected override List<ContractItem> LoadItems()
    {
      return _processor.GetContracts(null, null);
    }

    protected override void CopyProperties(Contract item, ContractItem externalItem)
    {
      item.CopyFrom(externalItem);
      // The links are looked up by reference in the sibling providers after CopyFrom, so the
      // entity points at entities those providers hold rather than at raw references.
      item.Company = _companyProvider[externalItem.CompanyRef];
      item.Contractor = _contractorProvider[externalItem.ContragentRef];
    }

    protected override Contract CreateItem(ContractItem externalItem)
    {
      return new Contract(externalItem);
    }

    protected override Guid GetExternalId(ContractItem externalItem)
    {
      // Keyed the same way as the other providers here, by converting the record's reference
      // through ReferencedObject.GetId.
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
