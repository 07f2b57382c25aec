/*
 * Flattens a tree of groups into a single item list for ReferencedProviderBase: subclasses say how
 * to read the items directly under a group and the subgroups of a group.
 */
using System.Collections.Generic;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  internal abstract class HierarchyProviderBase<T, TGroup, TExternal, TExternalGroup> : ReferencedProviderBase<T, TExternal>
    where T: ReferencedObject
    where TGroup: ReferencedObject
    where TExternal: class
    where TExternalGroup: class
  {
    ReferencedProviderBase<TGroup, TExternalGroup> _groupProvider;

    protected abstract List<TGroup> LoadGroups(TGroup parent);
    protected abstract List<TExternal> LoadGroupItems(TGroup parent);

    protected HierarchyProviderBase(string objectName, ReferencedProviderBase<TGroup, TExternalGroup> groupProvider)
      : base(objectName)
    {
      _groupProvider = groupProvider;
    }
    /// <summary>
    /// Sealed so that subclasses supply LoadGroups and LoadGroupItems instead of replacing the
    /// walk; a null parent stands for the root.
    /// </summary>
    protected sealed override List<TExternal> LoadItems()
    {
      return LoadItemsRecursively(null);
    }

    /// <summary>
    /// Depth-first: a group's own items come before those of its subgroups. For example, root items
    /// come first, then G1's items, then G1's subgroups' items, then G2's. Recursion depth equals
    /// tree depth.
    /// </summary>
    private List<TExternal> LoadItemsRecursively(TGroup parent)
    {
      var res = new List<TExternal>();
      res.AddRange(LoadGroupItems(parent));
      foreach (var child in LoadGroups(parent))
      {
        res.AddRange(LoadItemsRecursively(child));
      }
      return res;
    }
  }
}
