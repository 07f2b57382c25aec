/*
 * Mirrors the weight mask table in a dictionary keyed by Id and reconciles it with masks from the
 * external system. Initialize replaces the dictionary with the database rows and logs each of
 * them. Synchronize matches masks by text: it drops masks marked From1C whose text no longer
 * arrives, adds arriving masks with an unknown text, then saves. Add, update and delete change
 * both the dictionary and the database context and save under the caller's write lock. The
 * provider takes no locks itself; callers supply the ReadLock or WriteLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
	class WeightMaskProvider
	{
		private ILog _log;

		/// <summary>
		/// Stays empty until Initialize replaces it with the database contents.
		/// </summary>
		private Dictionary<Guid, WeightMask> _weightMasks;
		
		/// <summary>
		/// Интерфейс к внешней системе
		/// </summary>
		IExternalProcessor _processor;

		/// <summary>
		/// Контекст БД
		/// </summary>
		OnlineDataContext _db;
		/// <summary>
		/// Модель данных
		/// </summary>
		OnlineModel _model;

		public WeightMaskProvider(IExternalProcessor processor, OnlineDataContext db, OnlineModel model)
		{
			_log = LogManager.GetLogger(this.GetType());
			_weightMasks = new Dictionary<Guid, WeightMask>();
			_processor = processor;
			_db = db;
			_model = model;
		}

		public void Initialize(ReadLock reader)
		{
			_weightMasks = _db.WeightMasks.ToDictionary(wm => wm.Id);

			_log.Debug(String.Format("Из БД загружены весовые маски {0} шт:", _weightMasks.Count));
			foreach (var kv in _weightMasks)
			{
				_log.Debug(String.Format("Наименование: \"{0}\" тип:\"{1}\" весовая маска:\"{2}\" регулярное выражение:\"{3}\"", kv.Value.Name, kv.Value.Type.Description(), kv.Value.MaskText, kv.Value.Regexp));
			}
			
		}

		public void Synchronize(WriteLock writer)
		{
			var oneEsWeightMasks = _processor.GetWeightMasks();
			_log.DebugFormat("Синхронизация весовых масок. 1C: {0} записей", oneEsWeightMasks.Count);
			// Удаление удаленных весовых масок
			// Внимание! Весовые маски удаляются только из справочника. В документах данные останутся
			var removed = _weightMasks.Values.Where(wm => wm.From1C).Where(wm => !oneEsWeightMasks.Exists(oewm => oewm.Mask == wm.MaskText)).Select(wm => _weightMasks[wm.Id]).ToList();
			// Only masks marked From1C are removal candidates, so masks created here stay even
			// when the external system lacks their text. Texts are compared with ==, which is
			// ordinal and case-sensitive.
			if(removed.Any())
			{
				_log.DebugFormat("Синхронизация весовых масок. К удалению: {0} записей", removed.Count);
				// Called once before the removals, and only when there is something to remove.
				_model.SyncData(writer);
				foreach(var wm in removed)
				{
					_weightMasks.Remove(wm.Id);
					_db.WeightMasks.Remove(wm);
				}
			}
			// Добавление новых весовых масок
			var inserted = 0;
			foreach (var oneEsWeightMask in oneEsWeightMasks)
			{
				// The check covers every cached mask, including ones created here, so a local mask
				// with the same text prevents the external one from being added.
				if(!_weightMasks.Any(wm => wm.Value.MaskText == oneEsWeightMask.Mask))
				{
					var wm = new WeightMask(oneEsWeightMask);
					_weightMasks.Add(wm.Id, wm);
					_db.WeightMasks.Add(wm);
					inserted++;
				}
			}
			_log.DebugFormat("Синхронизация весовых масок. Добавлено {0} записей", inserted);
			// Сохранение данных в БД
			_model.SaveData(writer);
		}

		internal WeightMask[] GetAll()
		{
			// Returns a snapshot array, so later changes to the dictionary do not affect it.
			return _weightMasks.Select(i => i.Value).ToArray();
		}

		internal void AddWeightMask(WriteLock writer, WeightMask weightMask)
		{
			_log.Info("Добавление весовой маски: " + weightMask.ToString());
			// Dictionary.Add throws on a duplicate Id before the mask reaches the database
			// context.
			_weightMasks.Add(weightMask.Id, weightMask);
			_db.WeightMasks.Add(weightMask);

			_model.SaveData(writer);
		}

		internal void UpdateWeightMask(WriteLock writer, WeightMask weightMask)
		{
			_log.Info("Обновление весовой маски:");
			// Single throws if no row, or more than one row, has this Id. Only Name, Type and
			// MaskText are copied from the argument.
			var existWeightMask = _db.WeightMasks.Single(wm => wm.Id == weightMask.Id);
			_log.Info("Старая: " + existWeightMask.ToString());
			_log.Info("Новая: " + weightMask.ToString());
			existWeightMask.Name = weightMask.Name;
			existWeightMask.Type = weightMask.Type;
			existWeightMask.MaskText = weightMask.MaskText;

			_model.SaveData(writer);
			// Rebuilt from the context after saving, so the cache holds the instances tracked by
			// the context.
			_weightMasks = _db.WeightMasks.ToDictionary(wm => wm.Id);
		}

		internal void DeleteWeightMask(WriteLock writer, Guid weightMaskId)
		{
			// Removed from the cache first; the tracked entity is then fetched and removed from
			// the context.
			_weightMasks.Remove(weightMaskId);
			var weightMask = _db.WeightMasks.Single(wm => wm.Id == weightMaskId);
			_log.Info("Удаление весовой маски: " + weightMask.ToString());
			_db.WeightMasks.Remove(weightMask);
			
			_model.SaveData(writer);
		}
	}
}
