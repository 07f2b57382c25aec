using System;
using System.Runtime.CompilerServices;
using log4net;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;


namespace BraroLin.TeldeLin.Mobile.Client.Communication
{
  /// <summary>
  /// Объект, отслеживающий изменения состояния и генерирующий соответствующие события.
  /// </summary>
  /// <typeparam name="T">Тип отслеживаемого объекта. Наследник WatchableObject.</typeparam>
  public class ClientWatchableObject<T> : IDisposable where T : WatchableObject
  {
    /// <summary>
    /// Был ли отправлен запрос на получение изменений.
    /// </summary>
    private bool _requestSent;

    /// <summary>
    /// Был ли приостановлен прием изменений.
    /// </summary>
    private bool _paused = true;

    /// <summary>
    /// Канал взаимодействия с сервером.
    /// </summary>
    private ServerAccess _server;

    /// <summary>
    /// Канал взаимодействия с сервером.
    /// </summary>
    private ServerAccess Server
    {
      get
      {
        // Server and Object are reached from both the caller's thread and the async callback
        // thread.
        lock (this)
        {
          return _server;
        }
      }
      set
      {
        lock (this)
        {
          _server = value;
        }
      }
    }

    private T _object;
    /// <summary>
    /// Текущее состояние отслеживаемого объекта.
    /// </summary>
    public T Object
    {
      get
      {
        lock (this)
        {
          return _object;
        }
      }
      private set
      {
        lock (this)
        {
          _object = value;
        }
      }
    }

    /// <summary>
    /// Событие, возникающее при изменении объекта.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// Создает экземпляр класса.
    /// </summary>
    /// <param name="watchableObject">Отслеживаемый объект (начальное состояние).</param>
    /// <param name="onChanged">Событие, возникающее при изменении объекта.</param>
    public ClientWatchableObject(T watchableObject, EventHandler onChanged)
    {
      Object = watchableObject;
      if (onChanged != null)
      {
        Changed += onChanged;
      }
    }

    /// <summary>
    /// Запускает отслеживание изменений.
    /// </summary>
    public void StartWatch()
    {
      // A request is sent only if none is pending. Resuming after PauseWatch while a request is
      // outstanding reuses it.
      Program.Log.InfoFormat("Начинаем отслеживание изменений объекта {0}", Object.Id);
      _paused = false;
      if (!_requestSent)
      {
        SendRequest();
      }
    }

    /// <summary>
    /// Отсылает запрос на проверку объекта.
    /// </summary>
    private void SendRequest()
    {
      try
      {
        if (Server == null)
          Server = new ServerAccess("отслеживания объекта");

        // The server holds this request up to WatchTimeout. OnGotObjectChange receives the result.
        Server.Service.BeginGetObjectChange(Program.Session.SessionId,  
          Object, 
          Consts.WatchTimeout.TotalSeconds, 
          true, 
          OnGotObjectChange, 
          this);

        // This is set only after Begin succeeds. If Begin throws, the flag stays false and the
        // next StartWatch retries.
        _requestSent = true;
      }
      catch (Exception ex)
      {
        Program.Log.Error("ClientWatchableObject.SendRequest", ex);
      }
    }

    /// <summary>
    /// Выполняется по получении обновления.
    /// </summary>
    /// <param name="ar">Контекст асинхронной операции.</param>
    private void OnGotObjectChange(IAsyncResult ar)
    {
      Program.Log.InfoFormat("Получили изменение объекта {0}", Object.Id);
      try
      {
        // A null Server means Dispose has run, so the callback stops without ending the call or
        // sending another.
        if (Server == null)
          return;

        // This is cleared before End, so a throwing End still lets a new request be sent.
        _requestSent = false;
        var newObject = (T)Server.Service.EndGetObjectChange(ar);
        
        // Changes that arrive while paused are dropped and Object keeps its old state.
        if (newObject != null && !_paused)
        {
          Object = newObject;
          Changed.Raise(this, EventArgs.Empty);
        }
      }
      catch (Exception ex)
      {
        Program.Log.Error("ClientWatchableObject.OnGotObjectChange", ex);

        // An invalid session disposes the watcher and ends the loop. Other errors fall through to
        // a re-send.
        if (FaultCodes.IsInvalidSession(ex))
        {
          Dispose();
          return;
        }
      }

      // Each response sends the next request until paused. Once paused, no request is pending, so
      // StartWatch sends anew.
      if (!_paused)
      {
        SendRequest();
      }
    }

    /// <summary>
    /// Отменяет отслеживание изменений.
    /// </summary>
    public void CancelWatch()
    {
      Program.Log.InfoFormat("Отменяем отслеживание изменений объекта {0}", Object.Id);
      // The server is told to cancel only while a request is outstanding.
      if (_requestSent && Server != null)
      {
        try
        {
          Server.Service.CancelObjectChangeWatch(Program.Session.SessionId, Object);
        }
        catch (Exception ex)
        {
          Program.Log.Error("Ошибка при отмене отслеживания объекта", ex);
        }
      }
    }
    /// <summary>
    /// Останавливает отслеживание изменений.
    /// </summary>
    public void PauseWatch()
    {
      Program.Log.InfoFormat("Приостанавливаем отслеживание изменений объекта {0}", Object.Id);
      _paused = true;
    }

    /// <summary>
    /// Корректно освобождает все зарезервированные системой ресурсы.
    /// </summary>
    public void Dispose()
    {
      lock (this)
      {
        if (this.Server != null)
        {
          // CancelWatch runs before the channel is disposed because it still uses Server. Nulling
          // Server afterwards makes a late callback return early.
          CancelWatch();
          this.Server.Dispose();
          this.Server = null;
        }

      }
    }
  }
}
