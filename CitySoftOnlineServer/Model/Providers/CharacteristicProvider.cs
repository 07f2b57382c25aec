using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class CharacteristicProvider : ReferencedProviderBase<Characteristic, CharacteristicItem>
  {
    IExternalProcessor _processor;

    public CharacteristicProvider(IExternalProcessor processor)
      : base("Характеристики")
    {
      _processor = processor;
    }

    /// <summary>
    /// Загружает характеристики номенклатуры.
    /// </summary>
    public List<Characteristic> LoadForNomenclature(Nomenclature item)
    {
      // Only this nomenclature's characteristics are requested, and they are applied to this
      // provider's items.
      return ApplyItems(_processor.GetCharacteristics(item.Reference), true);
    }

    protected override List<CharacteristicItem> LoadItems()
    {
      // Unlike LoadForNomenclature, no nomenclature reference is passed.
      return _processor.GetCharacteristics(null);
    }

    protected override void CopyProperties(Characteristic item, CharacteristicItem externalItem)
    {
      item.CopyFrom(externalItem);
    }

    protected override Characteristic CreateItem(CharacteristicItem externalItem)
    {
      return new Characteristic(externalItem);
    }

    protected override Guid GetExternalId(CharacteristicItem externalItem)
    {
      // The internal id comes from the external Reference through ReferencedObject.GetId, as in
      // the other providers.
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
