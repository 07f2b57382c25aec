using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;
using NomenclatureGroup = BraroLin.IxbeNiaOnline.Server.Model.Entities.NomenclatureGroup;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class NomenclatureGroupProvider : ReferencedProviderBase<NomenclatureGroup, BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup>
  {
    IExternalProcessor _processor;

    public NomenclatureGroupProvider(IExternalProcessor processor)
      : base("Группы номенклатуры")
    {
      _processor = processor;

    }

    protected override List<BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup> LoadItems()
    {
      var groups = new List<BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup>();
      // Loading starts at the root (null parent). The set of loaded references stops a group from
      // being added twice, so a cycle in parent references cannot recurse forever.
      LoadGroups(null, groups, new HashSet<string>());
      // Parents must come before their children, because CopyProperties resolves ParentRef from
      // items already applied in the same batch.
      return SortHierarchy(groups, x => x.Reference, x => x.ParentRef);
    }

    /// <summary>
    /// Загружает группы и все вложенные в них группы.
    /// </summary>
    private void LoadGroups(string parentRef, List<BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup> groups, HashSet<string> loaded)
    {
      foreach (var group in _processor.GetNomenclatureGroups(parentRef))
      {
        if (loaded.Add(group.Reference))
        {
          groups.Add(group);
          // Depth-first, so there is one 1C call per group.
          LoadGroups(group.Reference, groups, loaded);
        }
      }
    }

    protected override void CopyProperties(NomenclatureGroup item, BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup externalItem)
    {
      item.CopyFrom(externalItem);
      // No reload and no exception here: a parent not yet applied leaves Parent null.
      item.Parent = Get(externalItem.ParentRef, false, false);
    }

    protected override NomenclatureGroup CreateItem(BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup externalItem)
    {
      return new NomenclatureGroup(externalItem);
    }

    protected override Guid GetExternalId(BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
