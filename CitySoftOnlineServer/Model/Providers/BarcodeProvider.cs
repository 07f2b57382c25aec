/*
 * Keeps barcodes from the external system in memory, indexed twice: by barcode text and by
 * nomenclature. Synchronize reloads every barcode page by page and replaces both indexes. Get
 * answers from the cache and, on a miss, asks the external system for that single barcode and
 * merges the answer in. ApplyItems links each record to its nomenclature, characteristic and
 * package through the three other providers, so those must resolve the references. Dictionary
 * access happens under a lock on the instance, while external calls and entity building run
 * outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
	/// <summary>
	/// Провайдер штрихкодов
	/// </summary>
	class BarcodeProvider : ProviderBase
	{
		/// <summary>
		/// Интерфейс внешней системы
		/// </summary>
		private IExternalProcessor _processor;

		/// <summary>
		/// Used only by ApplyItems to turn the references carried by each record into entities.
		/// </summary>
		private NomenclatureProvider _nomenclatureProvider;
		private CharacteristicProvider _characteristicProvider;
		private PackageProvider _packageProvider;

		/// <summary>
		/// Компаратор строк
		/// </summary>
		private StringComparer _comparer;

		/// <summary>
		/// Словарь штрихкодов по текстовому представлению
		/// </summary>
		private Dictionary<string, List<Barcode>> _barcodes;

		/// <summary>
		/// Holds the same Barcode instances as _barcodes, grouped by nomenclature; it is emptied
		/// only by a full load.
		/// </summary>
		private Dictionary<Nomenclature, List<Barcode>> _barcodesByNomenclature;

		/// <summary>
		/// Получение элемента по индексатору - тексту штрихкода
		/// </summary>
		/// <param name="barcode">Текст штрихкода</param>
		/// <returns>Список найденных штрихкодов</returns>
		/// <remarks>Если штрихкод не найден, то возвращается пустой список</remarks>
		public List<Barcode> this[String barcode]
		{
			get
			{
				// Always allows synchronization, so a miss through the indexer queries the
				// external system.
				return Get(barcode);
			}
		}

		/// <summary>
		/// Конструктор класса
		/// </summary>
		public BarcodeProvider(IExternalProcessor processor, NomenclatureProvider nomenclatureProvider, CharacteristicProvider characteristicProvider, PackageProvider packageProvider)
		{
			_processor = processor;
			_nomenclatureProvider = nomenclatureProvider;
			_characteristicProvider = characteristicProvider;
			_packageProvider = packageProvider;
			_comparer = StringComparer.CurrentCultureIgnoreCase;
			// The dictionary and the GroupBy in ApplyItems share this comparer, so "abc" and "ABC"
			// fall under one key.
			_barcodes = new Dictionary<string, List<Barcode>>(_comparer);
			_barcodesByNomenclature = new Dictionary<Nomenclature, List<Barcode>>();
		}
		public override void Synchronize()
		{
			LoadBarcodes();
		}
		/// <summary>
		/// Синхронизация штрихкодов
		/// </summary>
		private List<Barcode> LoadBarcodes(String barcode = null)
		{
			// A null or empty text means a full reload, and ApplyItems then clears both indexes
			// before filling them.
			var loadAll = String.IsNullOrEmpty(barcode);
			this.Log.DebugFormat("Штрихкоды: запрос данных по {0}", loadAll ? "всем штрихкодам" : "штрихкоду " + barcode);
			var oneEsBarcodes = loadAll ? LoadBarcodesPaged() : _processor.GetBarcodes(barcode);
			this.Log.DebugFormat("Штрихкоды: получено {0} записей", oneEsBarcodes.Count);

			var result = ApplyItems(oneEsBarcodes, loadAll);
			this.Log.DebugFormat("Штрихкоды: импортировано {0} записей", result.Count);

			return result;
		}

		/// <summary>
		/// Функция, возвращающая штрихкоды по тексту штрихкода
		/// </summary>
		/// <param name="barcode">Штрихкод</param>
		/// <returns>Найденные штрихкоды либо пустой список, если штрихкоды не найдены</returns>
		public List<Barcode> Get(String barcode, Boolean synchronizeDependencies = true)
		{
			List<Barcode> result;
			lock (this)
			{
				if(!_barcodes.TryGetValue(barcode, out result))
				{
					result = new List<Barcode>();
				}
			}
			// The non-short-circuit & evaluates both sides. On a hit, the list stored in the cache
			// is returned itself, not a copy.
			if (!result.Any() & synchronizeDependencies)
			{
				// Empty answers are not cached, so each repeated miss on the same text queries the
				// external system again.
				result = LoadBarcodes(barcode);
			}
			return result;
		}

		/// <summary>
		/// Получение всех штрихкодов
		/// </summary>
		/// <param name="filter">Фильтр для штрихкодов</param>
		/// <returns>Штрихкоды</returns>
		public List<Barcode> FindAll(Predicate<Barcode> filter)
		{
			lock (this)
			{
				// The filter runs while the lock is held, across the lists of every key.
				return _barcodes.Values.SelectMany(x => x).Where(x => filter(x)).ToList();
			}
		}

		/// <summary>
		/// Получение всех штрихкодов
		/// </summary>
		/// <param name="nomenclature">Номенклатура</param>
		/// <param name="filter">Фильтр для штрихкодов</param>
		/// <returns>Штрихкоды</returns>
		public List<Barcode> FindAll(Nomenclature nomenclature, Predicate<Barcode> filter = null)
		{
			List<Barcode> result;
			lock (this)
			{
				if (_barcodesByNomenclature.TryGetValue(nomenclature, out result))
				{
					if (filter != null)
					{
						result = result.FindAll(x => filter(x));
					}
					else
					{
						// Copied so that callers cannot change the cached list; the filtered
						// branch already yields a new list.
						result = new List<Barcode>(result);
					}
				}
				else
				{
					result = new List<Barcode>();
				}
			}
			return result;
		}

		private List<Barcode> ApplyItems(IEnumerable<BarcodeRecord> oneEsBarcodes, Boolean clear)
		{
			// Создание новых экземпляров штрихкодов
			var items = new List<Barcode>();
			foreach (var oneEsBarcodeGroup in oneEsBarcodes)
			{
				var item = new Barcode(oneEsBarcodeGroup);

				item.Nomenclature = _nomenclatureProvider[oneEsBarcodeGroup.NomenclatureRef];
				item.Characteristic = _characteristicProvider[oneEsBarcodeGroup.CharacteristicRef];
				// When the package reference does not resolve, the nomenclature's own unit is
				// used.
				item.Package = _packageProvider[oneEsBarcodeGroup.PackageRef] ?? item.Nomenclature.Unit;

				items.Add(item);
			}
			// Grouped with the dictionary's comparer, so records differing only in letter case
			// form one group.
			var groups = items.GroupBy(x => x.BarcodeText, _barcodes.Comparer).ToList();

			lock (this)
			{
				if (clear)
				{
					_barcodes.Clear();
					_barcodesByNomenclature.Clear();
				}
				foreach (var group in groups)
				{
					// Each group replaces the whole list under its key rather than merging with
					// it.
					_barcodes[group.Key] = group.ToList();
				}
				foreach (var item in items)
				{
					List<Barcode> barcodesByNomenclature;
					if (!_barcodesByNomenclature.TryGetValue(item.Nomenclature, out barcodesByNomenclature))
					{
						barcodesByNomenclature = new List<Barcode>();
						_barcodesByNomenclature.Add(item.Nomenclature, barcodesByNomenclature);
					}
					barcodesByNomenclature.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// Загрузка штрихкодов постранично
		/// </summary>
		/// <returns>Все штрихкоды</returns>
		private List<BarcodeRecord> LoadBarcodesPaged()
		{
			var allBarcodes = new List<BarcodeRecord>();

			String lastBarcode = null;
			do
			{
				// Key-based paging: the first call passes null, and each later call passes the
				// last barcode of the previous page. For example, pages ending in "C" and then
				// "F", followed by an empty page, stop the loop after three calls.
				var barcodes = _processor.GetBarcodesPage(lastBarcode, Consts.OneEs.BarcodesPageSize);
				allBarcodes.AddRange(barcodes);
				lastBarcode = barcodes.LastOrDefault()?.Barcode;
			}
			while (!String.IsNullOrEmpty(lastBarcode));

			return allBarcodes;
		}
	}
}
