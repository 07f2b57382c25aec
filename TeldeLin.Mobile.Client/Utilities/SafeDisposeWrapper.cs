/*
 * Disposes the wrapped object and logs any exception from its Dispose as a warning instead of
 * passing it on. A null object is skipped.
 */
using System;
using log4net;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
  class SafeDisposeWrapper : IDisposable
  {
    private IDisposable _object;

    public SafeDisposeWrapper(IDisposable obj)
    {
      _object = obj;
    }

    public void Dispose()
    {
      if (_object != null)
      {
        try
        {
          _object.Dispose();
        }
        catch (Exception exception)
        {
          Program.Log.Warn("Ошибка в " + this._object.GetType().FullName + ".Dispose", exception); 
        }
      }
    }
  }
}
