/******************************************************************************
 * Реализация BarcodeReader для тестового сканера штрихкодов
 * (используется на PC для отладки)
 *
 * Сканер работает по TCP. При старте соединяется с хостом и читает штрихкоды
 * в формате аналогичном формату, отображаемому в эмуляторе в демке (без
 * таймстампов).
 *
 * Адрес хоста берется из конфигурации:
 * [HKEY_LOCAL_MACHINE\Software\BraroLin\WinBarcodeLib\Virtual]
 * "HostName" - имя или IP-адрес хоста
 * 
 * Или можно изменить код, если возможности разместить конфигурац. reg файл
 * нет.
 * 
******************************************************************************/
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using BraroLin.Common.ActiveSync;


namespace BraroLin.Barcode.Virtual
{
	/// <summary>
	/// Driver for a TCP-fed test scanner, used as a single instance and listed first among the
	/// probed drivers.
	/// </summary>
	internal class VirtualScanner : ReaderBase
	{
		private static VirtualScanner mobjInstance;
		private ImpSymbologiesVirtual mobjSymbologies;
		/// <summary>
		/// Per-symbology enabled flags; a symbology that was never set counts as enabled.
		/// </summary>
		private Dictionary<Symbology, bool> mdicSymbologies = new Dictionary<Symbology, bool>();

		/// <summary>
		/// EnableTrigger(false) clears this so incoming reads are dropped without closing the
		/// connection.
		/// </summary>
		private bool _triggerEnabled = true;

		private Socket _socket;
		private NetworkStream _networkStream;
		private StreamReader _streamReader;
		private Thread _readBarcodeThread;
		private string _serialNumber = string.Empty;
		/// <summary>
		/// Set from "^FLASH " lines and stays "\" until the server sends one.
		/// </summary>
		private string _flashDir = @"\";
		/// <summary>
		/// Loop flag for the reader thread; Terminate clears it to stop both reading and reconnect
		/// attempts.
		/// </summary>
		private bool _initialized = false;

		private class Consts
		{
			// порт, к которому подключается сканер
			internal static readonly int VirtualHostPort = 17343;
			// таймаут, во время которого поток, читающий штрихкоды, должен завершиться
			internal static readonly TimeSpan TerminateTimeout = TimeSpan.FromSeconds(1.5);
		}

		// конструктор
		static VirtualScanner()
		{
			// The static constructor creates the single instance, and Instance always returns this
			// object.
			mobjInstance = new VirtualScanner();
		}

		// закрытый конструктор
		private VirtualScanner()
		{
			mobjSymbologies = new ImpSymbologiesVirtual(this);
		}

		internal static VirtualScanner Instance
		{
			get { return mobjInstance; }
		}



		public override TerminalManufacturer Manufacturer
		{
			get { return TerminalManufacturer.VirtualScanner; }
		}

		public override TerminalModel Model
		{
			get { return TerminalModel.VirtualScanner; }
		}

		/// <summary>
		/// Once initialised, reports support without contacting the server again. Otherwise it
		/// opens a short connection, takes the first line as the serial number, passes lines
		/// already readable to ParseCommand so a flash directory can be learned, and closes the
		/// connection. Any failure, or an empty serial number, means unsupported.
		/// </summary>
		public override bool TestIfTerminalIsSupported()
		{
			if (_initialized)
			{
				return true;
			}
			IPAddress ipHost = GetHostIP();
			if (ipHost == null)
			{
				return false;
			}
			try
			{
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				socket.Connect(new IPEndPoint(ipHost, VirtualScanner.Consts.VirtualHostPort));

				// The stream owns the socket, so disposing the stream closes the connection too.
				using (NetworkStream networkStream = new NetworkStream(socket, true))
				{
					using (StreamReader streamReader = new StreamReader(networkStream, Encoding.UTF8))
					{
						_serialNumber = streamReader.ReadLine();
						while (streamReader.Peek() >= 0)
						{
							string line = streamReader.ReadLine();
							ParseCommand(line);
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return !string.IsNullOrEmpty(_serialNumber);
		}

		/// <summary>
		/// Returns the first IPv4 address for the HostName registry value, or null when the key or
		/// value is missing or any step fails.
		/// </summary>
		private IPAddress GetHostIP()
		{

			try
			{
				string hostName = null;
				// читаем адрес хоста на котором запущен сервер виртуальных штрихкодов
				using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\BraroLin\WinBarcodeLib\Virtual"))
				{
					if (registryKey != null)
					{
						hostName = (string)registryKey.GetValue("HostName");
					}
				}
				if (string.IsNullOrEmpty(hostName))
				{
					return null;
				}

				IPAddress ipHost = null;
				// если конфигурационный ключ задан в виде IP-адреса, то преобразуем его в IPAddress
				// иначе если конф. ключ задан доменным именем, то выполняем резолвинг доменного имени
				try
				{
					if (Regex.Match(hostName, @"^(\d{1,3}\.){3}\d{1,3}$").Success)
					{
						ipHost = IPAddress.Parse(hostName);
					}
				}
				catch
				{
					ipHost = null;
				}
				if (ipHost == null)
				{
					IPHostEntry ipHostEntry = Dns.GetHostEntry(hostName);
					if (ipHostEntry == null)
					{
						return null;
					}
					// Only IPv4 is accepted because the sockets here are created for
					// AddressFamily.InterNetwork.
					foreach (IPAddress address in ipHostEntry.AddressList)
					{
						if (address.AddressFamily == AddressFamily.InterNetwork)
						{
							ipHost = address;
							break;
						}
					}
				}
				return ipHost;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Does nothing when already initialised. Connect throws when no host is configured or
		/// reachable, which leaves _initialized false. The flag is set before the thread starts
		/// because the thread loops only while it is true.
		/// </summary>
		public override void Initialize(ReaderType readerType)
		{
			if (_initialized)
			{
				return;
			}
			Connect();
			_initialized = true;
			_readBarcodeThread = new Thread(ReadBarcodeThread);
			_readBarcodeThread.IsBackground = true;
			_readBarcodeThread.Start();
			_triggerEnabled = true;
		}

		private void Connect()
		{
			IPAddress ipHost = GetHostIP();
			if (ipHost == null)
			{
				throw new Exception();
			}
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_socket.Connect(new IPEndPoint(ipHost, VirtualScanner.Consts.VirtualHostPort));

			_networkStream = new NetworkStream(_socket, true);
			_streamReader = new StreamReader(_networkStream, Encoding.UTF8);
			// The server's first line is the serial number, and reads follow on later lines.
			_serialNumber = _streamReader.ReadLine();
		}

		/// <summary>
		/// Clearing the flag stops the loop, and closing the socket unblocks a pending ReadLine.
		/// The thread then gets up to 1.5 seconds to exit before it is aborted.
		/// </summary>
		public override void Terminate()
		{
			_initialized = false;
			TerminateSocket();
			if (_readBarcodeThread != null)
			{
				if (!_readBarcodeThread.Join((int)Consts.TerminateTimeout.TotalMilliseconds))
				{
					_readBarcodeThread.Abort();
				}
			}
		}

		private void TerminateSocket()
		{
			// Locked so that the reader thread's cleanup and Terminate do not close and clear
			// these fields at the same time; null fields are skipped.
			lock (this)
			{
				if (_streamReader != null)
				{
					_streamReader.Close();
				}
				if (_networkStream != null)
				{
					_networkStream.Close();
				}
				if (_socket != null)
				{
					_socket.Close();
				}
				_streamReader = null;
				_networkStream = null;
				_socket = null;
			}
		}

		/// <summary>
		/// Handles one line at a time: "^FLASH " lines update FlashDir, and lines of the form
		/// name:data become barcodes.
		/// </summary>
		private void ReadBarcodeThread()
		{
			string line = null;
			while (_initialized)
			{
				try
				{
					line = _streamReader.ReadLine();
					bool parsedOk = ParseCommand(line);
					if (!parsedOk)
					{
						// colonPos > 0 skips lines with no colon or an empty name. With a
						// 4-character name, colonPos is 4, the name is characters 0 to 3, and the
						// barcode is everything after, including any further colons.
						int colonPos = line.IndexOf(':');
						if (colonPos > 0)
						{
							string symbologyName = line.Substring(0, colonPos);
							string barCode = line.Substring(colonPos + 1);
							// Matches the name against the Symbology enum without regard to case.
							var symbology = (Symbology)Enum.Parse(typeof(Symbology), symbologyName, true);
							
							// Reads are dropped while the trigger is disabled or the symbology is
							// switched off.
							if (_triggerEnabled && IsSymbologyEnabled(symbology))
							{
								BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barCode, symbology);
							}
						}
					}
				}
				catch (ThreadAbortException)
				{
					break;
				}
				catch
				{
					// Any other exception, from the stream or from handling the line, closes the
					// connection and retries Connect once a second until it succeeds or Terminate
					// clears the flag.
					try
					{
						TerminateSocket();
					}
					catch { }
					while (_initialized)
					{
						Thread.Sleep(1000);
						try
						{
							Connect();
							break;
						}
						catch
						{
							try
							{
								TerminateSocket();
							}
							catch
							{
								// игнорируем ошибки
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Backlight is not in this list, so Backlight.SetBacklight does nothing on the virtual
		/// scanner.
		/// </summary>
		public override bool Supports(ReaderOptions Option)
		{
			switch (Option)
			{
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Symbologies:
				case ReaderOptions.Led:
					return true;
			}
			return false;
		}

		public override string SerialNumber
		{
			get { return _serialNumber; }
		}

		public override ScanMode ScanMode
		{
			get { return BraroLin.Barcode.ScanMode.Laser; }
		    set { }
		}

		public override void Vibrate(TimeSpan interval)
		{
			throw new NotImplementedException("Виртуальный сканер не поддерживает вибрацию.");
		}

		public override ISymbologies Symbologies
		{
			get { return mobjSymbologies; }
		}

		public override TimeSpan TimeOut
		{
			get
			{
				throw new NotImplementedException("Виртуальный сканер не поддерживает таймаут считывания штрихкода.");
			}
			set
			{
				throw new NotImplementedException("Виртуальный сканер не поддерживает таймаут считывания штрихкода.");
			}
		}

		internal void EnableSymbology(Symbology mSymbology, bool value)
		{
			mdicSymbologies[mSymbology] = value;

		}
		internal bool IsSymbologyEnabled(Symbology mSymbology)
		{
			bool symbologyEnabled;
			// A symbology that was never configured defaults to enabled.
			if (!mdicSymbologies.TryGetValue(mSymbology, out symbologyEnabled))
			{
				symbologyEnabled = true;
			}
			return symbologyEnabled;
		}

		public override void EnableTrigger(bool enable)
		{
			_triggerEnabled = enable;
		}

		GoodReadSoundMode mGoodReadSound = GoodReadSoundMode.StandardTerminalSound;
		public override GoodReadSoundMode GoodReadSound
		{
			get { return mGoodReadSound; }
			set
			{
				mGoodReadSound = value;

				// внутренний звук библиотеки воспроизводится только в соответствующем режиме
				BarcodeReader.PlayInternalGoodReadSound = (mGoodReadSound == GoodReadSoundMode.InternalWinBarcodeLibSound);
			}
		}

		/// <summary>
		/// Sends a text command on the same connection, for example "^LED ON" followed by CR LF.
		/// </summary>
		public override void SetLed(bool isOn)
		{
			string request = string.Format("^LED {0}\r\n", isOn ? "ON" : "OFF");
			_socket.Send(Encoding.UTF8.GetBytes(request));
		}


		internal string FlashDir { get { return _flashDir; } }

		/// <summary>
		/// Only the flash command is recognised; false tells the reader thread to treat the line as
		/// a barcode.
		/// </summary>
		private bool ParseCommand(string line)
		{
			return ParseFlashCommand(line);
		}

		private bool ParseFlashCommand(string line)
		{
			const string cFlash = "^FLASH ";
			if (line.StartsWith(cFlash))
			{
				// Everything after the prefix becomes the directory, so a line "^FLASH X" sets
				// FlashDir to "X".
				_flashDir = line.Substring(cFlash.Length);
				return true;
			}
			return false;
		}
	}
}
