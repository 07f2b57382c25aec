using System;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Communication
{
  /// <summary>
  /// Адреса веб-сервиса: адрес по умолчанию из настроек с подставленным хостом сервера.
  /// </summary>
  internal static class ConnectionManager
  {
    /// <summary>
    /// Адрес веб-сервиса на сервере host ("адрес" или "адрес:порт"; без порта - порт адреса по умолчанию).
    /// </summary>
    public static string GetServerUrl(string host)
    {
      var builder = new UriBuilder(Settings.DefaultWebServiceAddress);
      var parts = host.Split(':');
      builder.Host = parts[0];
      if (parts.Length > 1)
        builder.Port = int.Parse(parts[1]);
      return builder.Uri.ToString();
    }

    /// <summary>
    /// Хост сервера из адреса веб-сервиса.
    /// </summary>
    public static string GetServerHost(string url)
    {
      // A null or empty url gives an empty host instead of an exception from Uri.
      if (string.IsNullOrEmpty(url))
        return string.Empty;
      return new Uri(url).Host;
    }
  }
}
