/*
 * Starts the installer GUI: configures log4net from the application config file, makes both
 * unhandled-exception events write to the log, records the directory of the running executable in
 * AppPath and runs the main form with the command-line arguments until it closes.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;

using log4net;

namespace BraroLin.Installation.AutoDownloaderWin
{
	internal static class ProgramEntryPoint
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			log4net.Config.XmlConfigurator.Configure();
			// _log has to be set before the handlers below are attached, because both handlers
			// write to it.
			_log = LogManager.GetLogger("Installer");

			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			Application.EnableVisualStyles();
			// SetCompatibleTextRenderingDefault must run before any window is created, or it
			// throws InvalidOperationException.
			Application.SetCompatibleTextRenderingDefault(false);

			string dllPath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
			AppPath = System.IO.Path.GetDirectoryName(dllPath);

			// Run the application.
			Application.Run(new frmMain(args));

			// Runs after the main form closes, flushing and closing the log appenders.
			LogManager.Shutdown();
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			_log.ErrorFormat("UnhandledException: {0}", e.ExceptionObject as Exception);
		}

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			_log.ErrorFormat("ThreadException: {0}", e.Exception);
		}



		#region Properties
		public static string AppPath
		{
			get;
			private set;
		}
		#endregion

		private static ILog _log;
	}
}
