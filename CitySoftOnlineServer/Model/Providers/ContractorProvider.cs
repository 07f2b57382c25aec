using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Контрагенты, загружаемые по группам: корень и все группы иерархии.
  /// </summary>
  internal class ContractorProvider : HierarchyProviderBase<Contractor, ContractorGroup, ContragentItem, ContragentGroup>
  {
    IExternalProcessor _processor;
    ContractorGroupProvider _groupProvider;
    PartnerProvider _partnerProvider;

    public ContractorProvider(IExternalProcessor processor, ContractorGroupProvider groupProvider, PartnerProvider partnerProvider)
      : base("Контрагенты", groupProvider)
    {
      _processor = processor;
      _groupProvider = groupProvider;
      _partnerProvider = partnerProvider;
    }

    protected override List<ContractorGroup> LoadGroups(ContractorGroup parent)
    {
      // Groups are taken from the group provider's memory, not from 1C. A null parent selects the
      // groups whose Parent is null, which are the root-level groups.
      return _groupProvider.FindAll(x => x.Parent == parent);
    }

    protected override List<ContragentItem> LoadGroupItems(ContractorGroup parent)
    {
      // A null parent asks 1C for contractors at the root. The second filter is always passed as
      // null.
      return _processor.GetContragents(parent?.Reference, null);
    }

    protected override void CopyProperties(Contractor item, ContragentItem externalItem)
    {
      item.CopyFrom(externalItem);
      // Lookups pass false, false: an unknown group or partner leaves the property null instead of
      // throwing or reloading.
      item.Group = _groupProvider.Get(externalItem.GroupRef, false, false);
      item.Partner = _partnerProvider.Get(externalItem.PartnerRef, false, false);
    }

    protected override Contractor CreateItem(ContragentItem externalItem)
    {
      return new Contractor(externalItem);
    }

    protected override Guid GetExternalId(ContragentItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
