/*
 * Loads packages and units of measure from the external system into the cache of the
 * referenced-provider base. LoadItems fetches them all and orders them with SortHierarchy using
 * the unit and parent references. CopyProperties then links each package to its unit and parent
 * package. LoadForNomenclature reloads only the packages of one nomenclature.
 */
using System;
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
	/// <summary>
	/// Провайдер упаковок
	/// </summary>
	class PackageProvider : ReferencedProviderBase<Package, PackageItem>
	{
		/// <summary>
		/// Интерфейс внешней системы
		/// </summary>
		private IExternalProcessor _processor;

		/// <summary>
		/// Конструктор класса
		/// </summary>
		public PackageProvider(IExternalProcessor processor)
			: base("Упаковки")
		{
			_processor = processor;
		}

		/// <summary>
		/// Загрузка единиц измерения для номенклатуры
		/// </summary>
		/// <param name="item">Номенклатура</param>
		public List<Package> LoadForNomenclature(Nomenclature item)
		{
			var oneEsItems = _processor.GetPackages(item.Reference);
			return ApplyItems(oneEsItems, true);
		}

		protected override List<PackageItem> LoadItems()
		{
			var oneEsItems = _processor.GetPackages(null);
			Func<PackageItem, String> getId = x => x.Reference;
			return SortHierarchy(oneEsItems, getId, x => x.UnitRef, x => x.ParentRef);
		}

		protected override void CopyProperties(Package item, PackageItem externalItem)
		{
			item.CopyFrom(externalItem);
			// A base unit must have an empty parent reference; a reference to itself is rejected.
			if (externalItem.ParentRef == externalItem.Reference)
			{
				throw new Exception("У базовой единицы измерения поле PackageItem.ParentRef должно быть заполнено не ссылкой на себя, а пустым значением.");
			}
			item.Unit = Get(externalItem.UnitRef, true, false);
			item.ParentPackage = Get(externalItem.ParentRef, true, false);
			// With no unit and no parent, the package is a base unit and serves as its own unit.
			// With no unit but a parent, an exception is thrown.
			if (item.Unit == null)
			{
				if (item.ParentPackage == null)
				{
					// Базовая единица не имеет родительской упаковки
					item.Unit = item;
				}
				else
				{
					throw new Exception(String.Format("Не заполнена ссылка на единицу измерения у упаковки {0}", item));
				}
			}
		}

		protected override Package CreateItem(PackageItem externalItem)
		{
			return new Package(externalItem);
		}

		protected override Guid GetExternalId(PackageItem externalItem)
		{
			// The cache key is derived from the record's Reference string.
			return ReferencedObject.GetId(externalItem.Reference);
		}
	}
}
