using System;
using System.Collections.Generic;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;
using NomenclatureGroup = BraroLin.IxbeNiaOnline.Server.Model.Entities.NomenclatureGroup;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Номенклатура, загружаемая по группам: корень и все группы иерархии.
  /// </summary>
  internal class NomenclatureProvider : HierarchyProviderBase<Nomenclature, NomenclatureGroup, NomenclatureItem, BraroLin.TeldeLin.Server.OneEsInterop.NomenclatureGroup>
  {
    IExternalProcessor _processor;
    Settings _settings;
    NomenclatureGroupProvider _groupProvider;
    PackageProvider _packageProvider;

    public NomenclatureProvider(IExternalProcessor processor, Settings settings, NomenclatureGroupProvider groupProvider, PackageProvider packageProvider)
      : base("Номенклатура", groupProvider)
    {
      _processor = processor;
      _settings = settings;
      _groupProvider = groupProvider;
      _packageProvider = packageProvider;
    }

    protected override List<NomenclatureGroup> LoadGroups(NomenclatureGroup parent)
    {
      return _groupProvider.FindAll(x => x.Parent == parent);
    }

    protected override List<NomenclatureItem> LoadGroupItems(NomenclatureGroup parent)
    {
      // Items with the deletion mark are skipped and never reach this provider.
      return _processor.GetNomenclatures(parent?.Reference)
        .Where(x => !x.DeletionMark)
        .ToList();
    }

    protected override void CopyProperties(Nomenclature item, NomenclatureItem externalItem)
    {
      item.CopyFrom(externalItem);
      // An unknown group leaves Group null without a reload.
      item.Group = _groupProvider.Get(externalItem.GroupRef, false, false);
      // An unknown unit triggers one package reload, then gives null rather than throwing.
      item.Unit = _packageProvider.Get(externalItem.UnitRef, false, true);
    }

    protected override Nomenclature CreateItem(NomenclatureItem externalItem)
    {
      return new Nomenclature(externalItem);
    }

    protected override Guid GetExternalId(NomenclatureItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
