using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Discovery
{
	/// <summary>
	/// Служба обнаружения сервера терминалами по UDP на порту веб-сервиса терминалов.
	/// Запрос — датаграмма UTF-8 с текстом <see cref="Request"/>. Ответ отправляется только адресу,
	/// с которого пришёл запрос, — датаграмма UTF-8 из строк (разделитель \n):
	/// <c>CitySoftOnline.Server</c>, <c>HostName=имя компьютера</c>, <c>DataBaseType=название конфигурации 1С</c>.
	/// Адрес сервера терминал берёт из адреса отправителя ответа (порт в нём — порт веб-сервиса).
	/// </summary>
	internal class DiscoveryServer : IDisposable
	{
		public const string Request = "CitySoftOnline.Discover";
		public const string Response = "CitySoftOnline.Server";

		private readonly ILog _log;
		private readonly int _port;
		private readonly Settings _settings;
		private UdpClient _udp;
		private Thread _thread;

		public DiscoveryServer( int port, Settings settings )
		{
			_log = Program.GetLogger( GetType() );
			_port = port;
			_settings = settings;
		}

		public void Start()
		{
			var endPoint = new IPEndPoint( IPAddress.Parse( _settings.DiscoveryAddress ), _port );
			_udp = new UdpClient( endPoint );
			// A background thread does not keep the process alive on shutdown.
			_thread = new Thread( Listen ) { IsBackground = true, Name = "DiscoveryServer" };
			_thread.Start();
			_log.DebugFormat( "Служба обнаружения слушает UDP {0}", endPoint );
		}

		private void Listen()
		{
			// Taken once because Dispose sets _udp to null.
			var udp = _udp;
			while( true )
			{
				try
				{
					var sender = new IPEndPoint( IPAddress.Any, 0 );
					var data = udp.Receive( ref sender );
					// Trim accepts a trailing newline. Any other datagram is ignored without a
					// reply.
					if( Encoding.UTF8.GetString( data ).Trim() != Request )
						continue;

					var reply = Encoding.UTF8.GetBytes( string.Join( "\n",
						Response,
						"HostName=" + Dns.GetHostName(),
						"DataBaseType=" + _settings.OneEsConfigurationName ) );
					udp.Send( reply, reply.Length, sender );
					_log.DebugFormat( "Ответ на запрос обнаружения от {0}", sender );
				}
				catch( ObjectDisposedException )
				{
					// Close during Receive ends the loop with either this exception or a
					// SocketException.
					return;
				}
				catch( SocketException exc )
				{
					// _udp being null means Dispose ran, so stop. Otherwise log the error and keep
					// listening.
					if( _udp == null )
						return;
					_log.Warn( "Ошибка службы обнаружения", exc );
				}
			}
		}

		public void Dispose()
		{
			var udp = _udp;
			_udp = null;
			if( udp != null )
				udp.Close();
		}
	}
}
