using System;
using System.Collections.Generic;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Представление объектов 1С со ссылкой (<see cref="ReferencedObject"/>), хранимых в памяти по идентификатору.
  /// Объекты сохраняют свои экземпляры между синхронизациями: на них ссылаются документы в работе.
  /// </summary>
  internal abstract class ReferencedProviderBase<T, TExternal> : ProviderBase
    where T : ReferencedObject
    where TExternal : class
  {
    /// <summary>
    /// Keyed by GetExternalId and guarded by lock(this).
    /// </summary>
    private Dictionary<Guid, T> _items = new Dictionary<Guid, T>();

    protected string ObjectName { get; private set; }

    protected ReferencedProviderBase(string objectName)
    {
      ObjectName = objectName;
    }

    protected abstract List<TExternal> LoadItems();
    protected abstract void CopyProperties(T item, TExternal externalItem);
    protected abstract T CreateItem(TExternal externalItem);
    protected abstract Guid GetExternalId(TExternal externalItem);

    /// <summary>
    /// Объект по ссылке 1С; пустая ссылка — <see langword="null"/>. Ненайденный объект догружается синхронизацией.
    /// </summary>
    public T this[string reference]
    {
      get { return Get(reference, false, true); }
    }

    /// <summary>
    /// Объект по идентификатору. Ненайденный объект догружается синхронизацией.
    /// </summary>
    public T this[Guid id]
    {
      get { return Get(id, false, true); }
    }

    public T Get(string reference, bool throwIfNotFound = true, bool synchronizeDependencies = true)
    {
      // The 1C empty-reference constant counts as no reference, just like null or "".
      if (string.IsNullOrEmpty(reference) || reference == Consts.OneEs.EmptyReference)
      {
        return null;
      }
      return Get(ReferencedObject.GetId(reference), throwIfNotFound, synchronizeDependencies);
    }

    public T Get(Guid? id, bool throwIfNotFound = true, bool synchronizeDependencies = true)
    {
      if (id == null)
      {
        return null;
      }

      T result;
      // Only the lookup is locked. Synchronize below runs outside the lock.
      lock (this)
      {
        _items.TryGetValue(id.Value, out result);
      }
      // A miss triggers one full reload, and the retry passes false, so there is at most one
      // reload per call.
      if (result == null && synchronizeDependencies)
      {
        Log.DebugFormat("{0}: объект {1} не найден, повторная загрузка", ObjectName, id);
        Synchronize();
        result = Get(id, throwIfNotFound, false);
      }
      if (result == null && throwIfNotFound)
      {
        throw new KeyNotFoundException(string.Format("{0}: объект {1} не найден.", ObjectName, id));
      }
      return result;
    }

    public List<T> GetAll()
    {
      lock (this)
      {
        // Returns a copy, so callers can iterate outside the lock.
        return _items.Values.ToList();
      }
    }

    public List<T> FindAll(Predicate<T> filter)
    {
      lock (this)
      {
        // The filter runs while the lock is held.
        return _items.Values.Where(x => filter(x)).ToList();
      }
    }

    public override void Synchronize()
    {
      Log.DebugFormat("{0}: запрос данных", ObjectName);
      var externalItems = LoadItems();
      Log.DebugFormat("{0}: получено {1} записей", ObjectName, externalItems.Count);
      // A full apply: objects missing from 1C are removed, and existing ones are updated in place.
      var items = ApplyItems(externalItems, false);
      Log.DebugFormat("{0}: загружено {1} записей", ObjectName, items.Count);
    }

    /// <summary>
    /// Создаёт или обновляет объекты по данным 1С.
    /// </summary>
    /// <param name="externalItems">Данные 1С.</param>
    /// <param name="partial">Если <see langword="false"/>, объекты, отсутствующие в <paramref name="externalItems"/>, удаляются.</param>
    protected List<T> ApplyItems(List<TExternal> externalItems, bool partial)
    {
      var result = new List<T>();
      lock (this)
      {
        var ids = new HashSet<Guid>();
        foreach (var externalItem in externalItems)
        {
          var id = GetExternalId(externalItem);
          T item;
          // Existing instances are reused, so references held by documents stay valid.
          if (!_items.TryGetValue(id, out item))
          {
            item = CreateItem(externalItem);
            // The item is added before CopyProperties, so later items in the batch can resolve it.
            // If CopyProperties throws, the item stays and the rest of the batch is not applied.
            _items.Add(id, item);
          }
          CopyProperties(item, externalItem);
          // A duplicate id is copied again (the last one wins) but listed in the result only once.
          if (ids.Add(id))
          {
            result.Add(item);
          }
        }
        if (!partial)
        {
          // ToList takes a snapshot, because removing while enumerating Keys would throw.
          foreach (var id in _items.Keys.Where(x => !ids.Contains(x)).ToList())
          {
            _items.Remove(id);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Упорядочивает данные 1С так, чтобы объекты, на которые ссылаются другие (родители), шли раньше ссылающихся.
    /// </summary>
    protected static List<TExternal> SortHierarchy(List<TExternal> items, Func<TExternal, string> getId, params Func<TExternal, string>[] getParentIds)
    {
      var byId = new Dictionary<string, TExternal>();
      foreach (var item in items)
      {
        // For duplicate ids, the last item wins as a parent target.
        byId[getId(item)] = item;
      }
      var result = new List<TExternal>();
      var visited = new HashSet<string>();
      Action<TExternal> visit = null;
      visit = item =>
      {
        // An item is marked before its parents are visited, so a cycle ends. Example: A→B→A,
        // visiting A, yields B, then A.
        if (!visited.Add(getId(item)))
        {
          return;
        }
        foreach (var getParentId in getParentIds)
        {
          TExternal parent;
          var parentId = getParentId(item);
          // Parents that are absent from the list are ignored.
          if (!string.IsNullOrEmpty(parentId) && byId.TryGetValue(parentId, out parent))
          {
            visit(parent);
          }
        }
        result.Add(item);
      };
      foreach (var item in items)
      {
        visit(item);
      }
      return result;
    }
  }
}
