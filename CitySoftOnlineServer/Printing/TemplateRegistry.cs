/*
 * Keeps a map from template id to compiled description for every template file under a directory
 * tree, and updates it as files change. Initialize compiles everything once and starts a
 * FileSystemWatcher; each watcher event schedules a rescan on the thread pool that starts after a
 * one-second pause, and events that arrive during a scan fold into one follow-up scan. Each scan
 * reuses descriptions whose file's last-write time is unchanged, recompiles the rest with
 * TemplateCompiler, and swaps in a newly built dictionary, so templates whose files are gone or
 * fail to compile drop out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.Printing
{
	internal class TemplateRegistry : IDisposable
	{
		private ILog _log;
		/// <summary>
		/// Replaced as a whole by CheckDirAndCompile instead of being edited in place; lookups use
		/// whichever instance is current.
		/// </summary>
		private Dictionary<string, TemplateDescriptionBase> _templates = new Dictionary<string, TemplateDescriptionBase>();
		private string _directory;
		private FileSystemWatcher _watcher;
		/// <summary>
		/// _scanning is set while a rescan work item is pending or running; _scanQueued records
		/// that another event arrived in the meantime.
		/// </summary>
		private bool _scanning;
		private bool _scanQueued;

		public TemplateRegistry()
		{
			_log = Program.GetLogger( GetType() );
		}

		/// <summary>
		/// Clears the map first, so every file is recompiled synchronously here, then replaces any
		/// previous watcher.
		/// </summary>
		public void Initialize( string directory )
		{
			_directory = directory;
			_templates.Clear();

			CheckDirAndCompile( _directory );

			if( _watcher != null )
				_watcher.Dispose();

			// The watcher covers subdirectories and uses the same extension filter as ScanDir's
			// recursive walk.
			_watcher = new FileSystemWatcher( _directory, Consts.TemplateCompiler.TemplateFileExt );
			_watcher.IncludeSubdirectories = true;
			_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite;
			_watcher.Changed += OnWatcherEvent;
			_watcher.Created += OnWatcherEvent;
			_watcher.Deleted += OnWatcherEvent;
			_watcher.Renamed += OnWatcherEvent;
			_watcher.EnableRaisingEvents = true;
		}

		public TemplateDescriptionBase this[string id]
		{
			// Throws KeyNotFoundException for an unknown id.
			get { return _templates[id]; }
		}

		public TemplateDescriptionBase[] GetAll()
		{
			return _templates.Values.ToArray();
		}

		private static List<FileInfo> ScanDir( string dir )
		{
			var list = new List<FileInfo>();

			foreach( var file in Directory.GetFiles( dir, Consts.TemplateCompiler.TemplateFileExt ) )
			{
				list.Add( new FileInfo( file ) );
			}

			foreach( var subDir in Directory.GetDirectories( dir ) )
			{
				list.AddRange( ScanDir( subDir ) );
			}

			return list;
		}

		public void Dispose()
		{
			if( _watcher != null )
				_watcher.Dispose();
		}

		private void QueueRescan()
		{
			if( !_scanning )
			{
				_scanning = true;

				ThreadPool.QueueUserWorkItem( new WaitCallback( this.RescanThreadProc ) );
			}
			else
			{
				_scanQueued = true;
			}
		}

		private void RescanThreadProc( object state )
		{
			_log.Debug( ">>> RescanThreadProc" );

			try
			{
				// Events that arrive during this pause or the scan set _scanQueued and cause
				// exactly one more pass.
				Thread.Sleep( TimeSpan.FromSeconds( 1 ) );
				CheckDirAndCompile( _directory );
			}
			catch( Exception ex )
			{
				_log.Warn( "Ошибка обработки каталога шаблонов", ex );
			}
			finally
			{
				_scanning = false;
			}

			if( _scanQueued )
			{
				_log.Debug( "Требуется повторное сканирование" );
				_scanQueued = false;
				QueueRescan();
			}

			_log.Debug( "<<< RescanThreadProc" );
		}

		private void CheckDirAndCompile( string dir )
		{
			var files = ScanDir( dir );

			// Собираем информацию по скомпилированным ранее шаблонам
			var compiledTemplatesByFileName = _templates.Values.ToDictionary( x => x.SourceProperties.FileName, StringComparer.CurrentCultureIgnoreCase );

			var newTemplates = new Dictionary<string, TemplateDescriptionBase>();

			foreach( var file in files )
			{
				try
				{
					TemplateDescriptionBase template;

					// Используем описание из скомпилированного шаблона, если он не изменился
					if( compiledTemplatesByFileName.TryGetValue( file.FullName, out template ) && template.SourceProperties.LastModified == file.LastWriteTime )
					{
						_log.Debug( "Шаблон не изменился: " + file.FullName );
					}
					else
					{
						// Шаблон новый или изменился
						using( var compiler = new TemplateCompiler( file.FullName ) )
						{
							compiler.Compile();

							template = compiler.Description;
						}
					}

					// When two files declare the same id, the one scanned later wins.
					newTemplates[template.Id] = template;
				}
				catch( Exception ex )
				{
					// A failing file is logged and skipped, so it drops out of the new map even if
					// an older compiled version existed.
					_log.Warn( "Ошибка компиляции шаблона " + file.FullName, ex );
				}
			}

			_templates = newTemplates;
		}

		private void OnWatcherEvent( object sender, FileSystemEventArgs e )
		{
			QueueRescan();
		}
	}
}
