using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class ContractorGroupProvider : ReferencedProviderBase<ContractorGroup, ContragentGroup>
  {
    IExternalProcessor _processor;

    public ContractorGroupProvider(IExternalProcessor processor)
      : base("Группы контрагентов")
    {
      _processor = processor;

    }

    protected override List<ContragentGroup> LoadItems()
    {
      var groups = new List<ContragentGroup>();
      // The walk starts from the root (null parent). The set skips references already seen, which
      // prevents duplicates and endless recursion on cyclic parent links.
      LoadGroups(null, groups, new HashSet<string>());
      // The flat list is ordered by the Reference/ParentRef hierarchy before it is applied.
      return SortHierarchy(groups, x => x.Reference, x => x.ParentRef);
    }

    /// <summary>
    /// Загружает группы и все вложенные в них группы.
    /// </summary>
    private void LoadGroups(string parentRef, List<ContragentGroup> groups, HashSet<string> loaded)
    {
      foreach (var group in _processor.GetContragentGroups(parentRef))
      {
        if (loaded.Add(group.Reference))
        {
          groups.Add(group);
          LoadGroups(group.Reference, groups, loaded);
        }
      }
    }

    protected override void CopyProperties(ContractorGroup item, ContragentGroup externalItem)
    {
      item.CopyFrom(externalItem);
      // The parent is looked up among this provider's own groups, not fetched from the external
      // system.
      item.Parent = Get(externalItem.ParentRef, false, false);
    }

    protected override ContractorGroup CreateItem(ContragentGroup externalItem)
    {
      return new ContractorGroup(externalItem);
    }

    protected override Guid GetExternalId(ContragentGroup externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
