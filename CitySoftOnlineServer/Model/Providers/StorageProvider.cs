using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal class StorageProvider : ReferencedProviderBase<Storage, StorageItem>
  {
    IExternalProcessor _processor;
    CompanyProvider _companyProvider;
    ShopProvider _shopProvider;
    public StorageProvider(IExternalProcessor processor, CompanyProvider companyProvider, ShopProvider shopProvider)
      : base("Склады")
    {
      _processor = processor;
      _companyProvider = companyProvider;
      _shopProvider = shopProvider;
    }

    protected override List<StorageItem> LoadItems()
    {
      // Both filters are null, so all storages are returned.
      return _processor.GetStorages(null, null);
    }

    protected override void CopyProperties(Storage item, StorageItem externalItem)
    {
      item.CopyFrom(externalItem);
      // No reload and no exception: if companies or shops are not loaded yet, these properties
      // stay null until the next storage sync.
      item.Company = _companyProvider.Get(externalItem.CompanyRef, false, false);
      item.Shop = _shopProvider.Get(externalItem.ShopRef, false, false);
    }

    protected override Storage CreateItem(StorageItem externalItem)
    {
      return new Storage(externalItem);
    }

    protected override Guid GetExternalId(StorageItem externalItem)
    {
      return ReferencedObject.GetId(externalItem.Reference);
    }
  }
}
