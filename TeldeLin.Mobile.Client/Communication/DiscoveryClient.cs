// Протокол обнаружения серверов (клиент - DiscoveryClient, сервер - DiscoveryServer), UDP, текст в UTF-8:
//  1. Клиент каждые interval посылает на <DiscoveryAddress>:<port> датаграмму "CitySoftOnline.Discover".
//     port - порт веб-сервиса (из адреса по умолчанию), DiscoveryAddress - настройка в .config клиента
//     (без неё - широковещательный адрес); сервер слушает UDP на порту своего веб-сервиса.
//  2. Сервер отвечает отправителю (на адрес и порт, с которых пришёл запрос) датаграммой из строк через '\n':
//     "CitySoftOnline.Server", "HostName=<имя компьютера сервера>", "DataBaseType=<конфигурация 1С>".
//  3. Адрес сервера (DiscoveryServiceHost.Address) - адрес и порт, с которых пришёл ответ.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Communication
{
  /// <summary>
  /// Сервер, ответивший на запрос обнаружения.
  /// </summary>
  internal class DiscoveryServiceHost
  {
    public DiscoveryServiceHost(string hostName, IPEndPoint address, string dataBaseType)
    {
      HostName = hostName;
      Address = address;
      DataBaseType = dataBaseType;
    }

    /// <summary>
    /// HostName and DataBaseType are null when the reply has no line with their key.
    /// </summary>
    public string HostName { get; private set; }

    /// <summary>
    /// This is the endpoint the reply came from, with its port, as filled in by UdpClient.Receive.
    /// </summary>
    public IPEndPoint Address { get; private set; }

    public string DataBaseType { get; private set; }
  }

  internal class ServerFoundEventArgs : EventArgs
  {
    public ServerFoundEventArgs(DiscoveryServiceHost host)
    {
      Host = host;
    }

    public DiscoveryServiceHost Host { get; private set; }
  }

  /// <summary>
  /// Клиент обнаружения серверов в сети.
  /// </summary>
  internal class DiscoveryClient : IDisposable
  {
    internal static class Consts
    {
      internal static readonly string Request = "CitySoftOnline.Discover";
      internal static readonly string Reply = "CitySoftOnline.Server";
      internal static readonly string HostNameKey = "HostName=";
      internal static readonly string DataBaseTypeKey = "DataBaseType=";
    }

    private UdpClient _udpClient;
    private Timer _timer;
    private IPEndPoint _target;
    /// <summary>
    /// Volatile because the receive thread and the timer callbacks read it while Stop writes it
    /// from another thread.
    /// </summary>
    private volatile bool _running;

    /// <summary>
    /// Найден сервер (вызывается в потоке приёма).
    /// </summary>
    public event EventHandler<ServerFoundEventArgs> ServerFound;

    /// <summary>
    /// Начинает периодически опрашивать серверы на порту port.
    /// </summary>
    public void Start(int port, TimeSpan interval)
    {
      var address = string.IsNullOrEmpty(Settings.DiscoveryAddress)
                      ? IPAddress.Broadcast
                      : IPAddress.Parse(Settings.DiscoveryAddress);
      _target = new IPEndPoint(address, port);
      // Port 0 lets the system choose a local port. Replies come back to that port, so the same
      // client both sends and receives.
      _udpClient = new UdpClient(0);
      // Sending to IPAddress.Broadcast needs this option. It is set even when a unicast
      // DiscoveryAddress is configured.
      _udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
      // Must be set before the receive thread starts, or its loop would exit at once.
      _running = true;

      new Thread(Receive) { IsBackground = true }.Start();
      // Due time zero sends the first request immediately, then once per interval.
      _timer = new Timer(SendRequest, null, TimeSpan.Zero, interval);
    }

    private void SendRequest(object state)
    {
      try
      {
        var request = Encoding.UTF8.GetBytes(Consts.Request);
        _udpClient.Send(request, request.Length, _target);
      }
      catch (Exception ex)
      {
        // After Stop the closed socket makes pending sends throw; with _running cleared those
        // expected errors are not logged.
        if (_running)
          Program.Log.Error("Ошибка отправки запроса обнаружения на " + _target, ex);
      }
    }

    private void Receive()
    {
      while (_running)
      {
        try
        {
          // Receive overwrites this with the sender, which becomes the server address.
          var from = new IPEndPoint(IPAddress.Any, 0);
          var data = _udpClient.Receive(ref from);
          var lines = Encoding.UTF8.GetString(data, 0, data.Length).Split('\n');
          // Datagrams whose first line is not the reply marker are dropped silently.
          if (lines[0] == Consts.Reply)
            ServerFound.Raise(this, new ServerFoundEventArgs(
              new DiscoveryServiceHost(GetValue(lines, Consts.HostNameKey), from, GetValue(lines, Consts.DataBaseTypeKey))));
        }
        catch (Exception ex)
        {
          if (_running)
            Program.Log.Error("Ошибка приёма ответа обнаружения", ex);
        }
      }
    }

    /// <summary>
    /// Returns the rest of the first line starting with key, trimmed, which also strips a trailing
    /// '\r'. Returns null if no line has the key.
    /// </summary>
    private static string GetValue(string[] lines, string key)
    {
      foreach (var line in lines)
        if (line.StartsWith(key))
          return line.Substring(key.Length).Trim();
      return null;
    }

    public void Stop()
    {
      // Cleared before the socket is closed, so the receive loop ends and the errors caused by
      // closing are not logged.
      _running = false;
      if (_timer != null)
      {
        _timer.Dispose();
        _timer = null;
      }
      if (_udpClient != null)
      {
        _udpClient.Close();
        _udpClient = null;
      }
    }

    public void Dispose()
    {
      Stop();
    }
  }
}
