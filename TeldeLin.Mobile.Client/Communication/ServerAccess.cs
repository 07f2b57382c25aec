using System;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Communication
{
  /// <summary>
  /// Доступ к веб-сервису сервера на время одной операции.
  /// </summary>
  internal class ServerAccess : IDisposable
  {
    /// <summary>
    /// Kept only for the closing log line.
    /// </summary>
    private readonly string _purpose;

    /// <summary>
    /// Подключение к текущему серверу (Settings.WebServiceAddress).
    /// </summary>
    /// <param name="purpose">Цель обращения (для журнала).</param>
    public ServerAccess(string purpose)
      : this(purpose, Settings.WebServiceAddress)
    {
    }

    /// <summary>
    /// url is the full web service address. The timeout applies to each call made through Service.
    /// </summary>
    public ServerAccess(string purpose, string url)
    {
      _purpose = purpose;
      Program.Log.DebugFormat("Обращение к серверу {0} для {1}", url, purpose);
      Service = new CitySoftOnlineService
                  {
                    Url = url,
                    Timeout = (int)Consts.WebServiceTimeout.TotalMilliseconds
                  };
    }

    /// <summary>
    /// Прокси веб-сервиса.
    /// </summary>
    public CitySoftOnlineService Service { get; private set; }

    /// <summary>
    /// Disposes the proxy; callers wrap one operation in a using block.
    /// </summary>
    public void Dispose()
    {
      Program.Log.DebugFormat("Завершено обращение к серверу для {0}", _purpose);
      Service.Dispose();
    }
  }
}
