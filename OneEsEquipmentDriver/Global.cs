using System;
using System.Configuration;
using System.IdentityModel.Selectors;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI;
using log4net;
using log4net.Config;
using log4net.Util;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver
{
	/// <summary>
	/// Глобальный класс. Здесь сохраняются пути сборки, настройки лога, конфигурация и клиент диспетчера.
	/// </summary>
	internal static class Global
	{
		/// <summary>
		/// This state is static and therefore shared by all driver instances in the AppDomain.
		/// </summary>
		private static bool _initialized;
		private static bool _uiInitialized;
		private static Configuration _config;
		private static string _commonNamespace;

		private static ILog _log;

		/// <summary>
		/// Путь к dll библиотеки.
		/// </summary>
		internal static string DllPath { get; private set; }

		/// <summary>
		/// Папка, в которой находится библиотека.
		/// </summary>
		internal static string DllDir { get; private set; }

		/// <summary>
		/// Путь на конфигурационный файл.
		/// </summary>
		internal static string ConfigPath { get; private set; }

		/// <summary>
		/// Признак того, что системе логгирования не удалось корректно инициализироваться.
		/// </summary>
		internal static bool LogFailed { get; private set; }

		/// <summary>
		/// Сервис общего диспетчера сбора данных, который используется для последующей работы с драйверами других оборудований
		/// </summary>
		internal static DispatcherServiceClient Client { get; set; }

		public static string ValidCertificateThumbprint
		{
			// Null when the registry value is absent.
			get { return Registry.GetValue(Consts.RegistryPath, "ValidCertificateThumbprint", null) as string; }
			set { Registry.SetValue(Consts.RegistryPath, "ValidCertificateThumbprint", value); }
		}
		public static string ValidCertificateCommonName
		{
			get { return Registry.GetValue(Consts.RegistryPath, "ValidCertificateCommonName", null) as string; }
			set { Registry.SetValue(Consts.RegistryPath, "ValidCertificateCommonName", value); }
		}

		/// <summary>
		/// Производит инициализацию сборки.
		/// </summary>
		public static void Initialize()
		{
			// Repeat calls return immediately.
			if (_initialized)
				return;

			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			DllPath = assembly.GetModules()[0].FullyQualifiedName;
			var assemblyVersion = assembly.GetName().Version.ToString();
			DllDir = Path.GetDirectoryName(DllPath);
			// For example, "X.dll" gives "X.dll.config" in the same folder.
			ConfigPath = DllPath + ".config";

			LogFailed = false;
			XmlConfigurator.Configure(new FileInfo(ConfigPath));

			// подключаемся к внутренним ошибкам лога
			LogLog.QuietMode = false;
			// Internal log4net messages are captured only while the first logger is created, so
			// configuration errors can set LogFailed. They are switched off again below.
			LogLog.InternalDebugging = true;
			LogLog.LogReceived += OnLogInternalError;


			// достигаем создания логгера (что приведет к инициализации логгера)
			_log = LogManager.GetLogger(TruncateBaseNamespace(typeof(Global)));
			_log.DebugFormat("Программа запущена. Версия: {0}", assemblyVersion);

			// проверяем инициализировался ли лог
			LogLog.QuietMode = false;
			LogLog.InternalDebugging = false;
			LogLog.LogReceived -= OnLogInternalError;
			// A repository that never got configured also counts as a failed log.
			if (!LogManager.GetRepository().Configured)
				LogFailed = true;

			// подписываемся на возникновение необработанных исключений
			AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

			_initialized = true;
		}


		// обработка ошибок логгера
		private static void OnLogInternalError(object source, LogReceivedEventArgs e)
		{
			if (e.LogLog.Exception != null)
				LogFailed = true;
		}

		// перехват необрабатываемых исключений
		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var exception = e.ExceptionObject as Exception;
			if (exception != null)
				_log.Fatal("Необработанное исключение", exception);
		}

		/// <summary>
		/// Возвращает конфигурационный объект для данной сборки.
		/// </summary>
		public static Configuration GetConfig()
		{
			// Loaded once and cached, so later edits to the file are not seen.
			if (_config == null)
			{
				var configMap = new ExeConfigurationFileMap();
				configMap.ExeConfigFilename = ConfigPath;
				_config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
			}
			return _config;
		}


		/// <summary>
		/// Если имя задано в пространстве имен типа, отличном от пространства имен глобального класса, то обрезает пространство имен глобального класса.
		/// </summary>
		/// <param name="type">Тип, имя которого нужно обрабатывать.</param>
		/// <returns>Имя типа.</returns>
		public static string TruncateBaseNamespace(Type type)
		{
			if (_commonNamespace == null)
				_commonNamespace = typeof(Global).Namespace;

			var result = type.FullName;
			// The +1 skips the dot. For example,
			// "BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.UI.X" becomes "UI.X".
			if (result.StartsWith(_commonNamespace))
				result = result.Substring(_commonNamespace.Length + 1);
			return result;
		}

		/// <summary>
		/// Вызывает у приложения Windows Forms Application.EnableVisualStyles и Application.SetCompatibleTextRenderingDefault.
		/// Пишет в лог ошибку, если при этом возникла ошибка.
		/// </summary>
		public static void InitializeUI()
		{
			if (!_uiInitialized)
			{
				try
				{
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
				}
				catch (Exception e)
				{
					_log.Warn("Ошибка инициализации UI", e);
				}
				// Set even after a failure so initialization is not retried.
				_uiInitialized = true;
			}
		}

		/// <summary>
		/// Проверяет валидность сертификата.
		/// </summary>
		/// <param name="certificate">Ссылка на сертификат.</param>
		/// <returns>Да - если подтверждаем сертификат.</returns>
		internal static bool CheckCertificate(X509Certificate2 certificate)
		{
			// Order of checks: saved thumbprint, then common name equal to the endpoint host plus
			// chain validation, then asking the user. Client must already be assigned.
			var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);

			var result = false;

			if (certificate.Thumbprint == ValidCertificateThumbprint)
				result = true;

			if (!result && string.Equals(commonName, Client.Endpoint.Address.Uri.Host, StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					// Validate throws on an untrusted chain, and the catch leaves result false.
					X509CertificateValidator
						.CreateChainTrustValidator(true, new X509ChainPolicy())
						.Validate(certificate);
					result = true;
				}
				catch
				{
				}
			}

			if (!result)
			{
				var window = new CertificateValidationWindow(certificate);
				// A null dialog result counts as rejection.
				result = window.ShowDialog().GetValueOrDefault();
				if (result)
				{
					_log.Info("Подтвержден сертификат с отпечатком " + certificate.Thumbprint + " и именем " + commonName);

					if (window.SaveCertificate)
					{
						_log.Info("Сохранен сертификат с отпечатком " + certificate.Thumbprint + " и именем " + commonName);
						ValidCertificateThumbprint = certificate.Thumbprint;
						ValidCertificateCommonName = commonName;
					}
				}
			}

			// The common name is passed only for an accepted certificate.
			if (result)
				Client.SetServiceDnsName(commonName);

			return result;
		}
	}
}
