/*
 * Selects one hardware-specific scanner driver on first use and sends every scanned barcode
 * through a fixed pipeline before handing it to application code. GetCurrentReader probes the
 * known drivers once and caches the first one that recognises the terminal. CurrentReader,
 * SerialNumber, Readers and InitializeReader all go through it. Drivers pass each read to
 * BarcodeProcessor, whose default stub calls BeginProcessBarcode. That method runs registered
 * transformations first, then BarcodeFilter handlers, and later runs BarcodeRead handlers on the
 * thread that owns _invokeForm. InitializeReader must run before any barcode arrives, because it
 * creates that form and the sound data the pipeline uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Forms;
using BraroLin.Barcode.Virtual;
using BraroLin.Barcode.Honeywell;
using BraroLin.Barcode.CipherLab9500PPC;
using BraroLin.Barcode.CipherLab9500CE;
using BraroLin.Barcode.Velrara;
using BraroLin.Barcode.CipherLab9400CE;
using BraroLin.Barcode.CipherLab9300CE;
using BraroLin.Barcode.CipherLab9600CE;
using BraroLin.Barcode.Casio;
using BraroLin.Barcode.Metrologic;
using BraroLin.Barcode.SymbolMotorola;
using BraroLin.Barcode.Unitech;
using BraroLin.Barcode.M3Mobile;
using BraroLin.Barcode.CipherLab9700CE;
using System.Threading;
using log4net;

namespace BraroLin.Barcode
{
    public static class BarcodeReader
    {
        /// <summary>
        /// Guards mobjReader, and also calls into the chosen driver's Initialize and Terminate.
        /// </summary>
        private static object SyncReader = new object();
        /// <summary>
        /// Holds the driver chosen by GetCurrentReader and stays null until a probe succeeds.
        /// </summary>
        private static ReaderBase mobjReader = null;
        private static ILog _log = LogManager.GetLogger(typeof(BarcodeReader));

        /// <summary>
        /// Текущий ридер штрихкодов
        /// </summary>
        public static ReaderBase CurrentReader
        {
            get
            {
                // Probes the drivers on first access, so this can throw ApplicationException when
                // no supported scanner is found.
                return GetCurrentReader();
            }
        }

        /// <summary>
        /// Серийный номер терминала
        /// </summary>
        public static string SerialNumber
        {
            get
            {
                ReaderBase reader = GetCurrentReader();
                return reader.SerialNumber;
            }
        }

		/// <summary>
		/// Перечень терминалов
		/// </summary>
		public static Reader[] Readers
		{
			get
			{
				ReaderBase reader = GetCurrentReader();
				return reader.Readers;
			}
		}

		#region Бесшовное сканирование

		static object _barcodeHandlerSync = new object();
		
		/// <summary>
		/// Default IBarcodeProcessor in which every overload funnels into
		/// BarcodeReader.BeginProcessBarcode, so drivers can submit reads without knowing about the
		/// static pipeline.
		/// </summary>
		class BarcodeProcessorStub : IBarcodeProcessor
		{
			public IAsyncResult BeginProcessBarcode(string barcode, Symbology symbology)
			{
				return BeginProcessBarcode(barcode, symbology, null, null);
			}

			public IAsyncResult BeginProcessBarcode(BarcodeData data)
			{
				return BeginProcessBarcode(data, null, null);
			}

			public IAsyncResult BeginProcessBarcode(string barcode, Symbology symbology, object state, System.AsyncCallback callback)
			{
				return BeginProcessBarcode(new BarcodeData(barcode, symbology), state, callback);
			}

			public IAsyncResult BeginProcessBarcode(BarcodeData data, object state, AsyncCallback callback)
			{
				return BarcodeReader.BeginProcessBarcode(data, state, callback);
			}

			public void EndProcessBarcode(IAsyncResult ar)
			{
				// Waits only when the result is not yet completed; completion is set after all
				// BarcodeRead handlers and their delayed events have finished.
				if (!ar.IsCompleted)
				{
					ar.AsyncWaitHandle.WaitOne();
				}
			}

			public bool IsAutoResumeRequired()
			{
				return BarcodeReader.IsAutoResumeRequired();
			}
		}

		/// <summary>
		/// Drivers submit each read through this entry point, and the private setter means only
		/// this class can swap it.
		/// </summary>
		internal static IBarcodeProcessor BarcodeProcessor
		{
			get
			{
				return _barcodeProcessor;
			}
			private set
			{
				_barcodeProcessor = value;
			}
		}

		/// <summary>
		/// Происходит при считывании штрихкода.
		/// </summary>
		public static event EventHandler<BarcodeReadEventArgs> BarcodeRead
		{
			add
			{
				// Removing before adding keeps a handler registered at most once, so subscribing
				// the same method twice still gives one call per barcode.
				_consumers -= value;
				_consumers += value;
			}
			remove
			{
				_consumers -= value;
			}
		}

		/// <summary>
		/// Происходит при считывании штрихкода, перед вызовом обработчика BarcodeRead.
		/// В обработчике можно отменить обработку штрихкода.
		/// </summary>
		public static event EventHandler<BarcodeFilterEventArgs> BarcodeFilter
		{
			add
			{
				// Uses the same de-duplication as BarcodeRead, so a filter runs at most once per
				// barcode.
				_filters -= value;
				_filters += value;
			}
			remove
			{
				_filters -= value;
			}
		}

		public static void InitializeReader()
		{
			InitializeReader(ReaderType.Default);
		}

		public static void InitializeReader(ReaderType readerType)
		{
			LocalLog.Debug("BarcodeReader.InitializeReader");
			// Loads the sound bytes before any barcode can arrive, because BeginProcessBarcode
			// builds its SoundPlayer from this array.
			GoodReadSound = Sounds.GoodRead;
			Subclassing.InitializeSubclass();
			// The hidden form is created once and reused; BarcodeRead handlers are queued onto it,
			// so it must exist before the driver starts delivering reads.
			if (_invokeForm == null)
			{
				_invokeForm = new Form();
			}
			ReaderBase reader = GetCurrentReader();
			lock (SyncReader)
			{
				reader.Initialize(readerType);
			}
		}

		public static void TerminateReader()
		{
			LocalLog.Debug("BarcodeReader.InitializeReader");
			lock (SyncReader)
			{
				// If no driver was ever resolved there is nothing to stop, and this returns
				// without probing.
				if (mobjReader == null)
				{
					return;
				}
				mobjReader.Terminate();
				Subclassing.TerminateSubclass();
			}
			// Disposing and clearing the player makes the next good-read sound create a fresh one
			// from GoodReadSound.
			if (GoodReadSoundPlayer != null)
			{
				GoodReadSoundPlayer.Dispose();
				GoodReadSoundPlayer = null;
			}
		}

		private static IBarcodeProcessor _barcodeProcessor = new BarcodeProcessorStub();
		private static Form _invokeForm = null;

		private static EventHandler<BarcodeFilterEventArgs> _filters;
		private static EventHandler<BarcodeReadEventArgs> _consumers;
		/// <summary>
		/// Ordered list of transformations, which also serves as its own lock object.
		/// </summary>
		private static List<IBarcodeTransformation> _transformations = new List<IBarcodeTransformation>();

		/// <summary>
		/// Добавляет трансформацию штрихкода.
		/// </summary>
		/// <param name="transformation">Трансформация для добавления.</param>
		public static void AddTransformation(IBarcodeTransformation transformation)
		{
			lock (_transformations)
			{
				// Adding an instance that is already present is ignored, so each transformation
				// runs at most once per barcode, in the order it was first added.
				if (!_transformations.Contains(transformation))
				{
					_transformations.Add(transformation);
				}
			}
		}

		/// <summary>
		/// Удаляет трансформацию штрихкода.
		/// </summary>
		/// <param name="transformation">Трансформация для удаления.</param>
		public static void RemoveTransformation(IBarcodeTransformation transformation)
		{
			lock (_transformations)
			{
				_transformations.Remove(transformation);
			}
		}

		// сгенерировать звук успешного считывания штрих-кода
		internal static bool PlayInternalGoodReadSound = false;

		/// <summary>
		/// Filled by InitializeReader; the player is created lazily from it on the first sound and
		/// disposed by TerminateReader.
		/// </summary>
		static byte[] GoodReadSound = null;
		static SoundPlayer GoodReadSoundPlayer = null;

		/// <summary>
		/// Runs transformations and filters synchronously on the caller's thread, then queues
		/// BarcodeRead handlers to the form's thread and returns at once; the returned result
		/// completes only after that queued work ends, and the callback then runs on the form's
		/// thread.
		/// </summary>
		private static IAsyncResult BeginProcessBarcode(BarcodeData data, object state, AsyncCallback callback)
		{
			LocalLog.Debug("BeginProcessBarcode(barcode='{0}', symbology={1})",
				data.Barcode, data.Symbology.ToString());

			if (PlayInternalGoodReadSound)
			{
				// Sound errors are swallowed so that a broken player never stops barcode
				// processing.
				try
				{
					if (GoodReadSoundPlayer == null)
					{
						GoodReadSoundPlayer = new SoundPlayer(GoodReadSound);
					}
					GoodReadSoundPlayer.Play();
				}
				catch { }
			}

			bool cancelled = false;
			List<IBarcodeTransformation> transformations = null;

			// Copies the list under the lock so transformations can be added or removed during
			// processing without disturbing this loop; with none registered, no copy is made.
			lock (_transformations)
			{
				if (_transformations.Count > 0)
				{
					transformations = new List<IBarcodeTransformation>(_transformations);
				}
			}
			if (transformations != null)
			{
				// Each transformation receives the previous one's output. Returning null cancels
				// the barcode. Throwing is logged and leaves data as it was before that step, so
				// later steps still run.
				foreach (IBarcodeTransformation transformation in transformations)
				{
					try
					{
						BarcodeData prevData = data;
						data = transformation.TransformBarcode(prevData);
						if (data == null)
						{
							_log.Debug("Трансформация прервала обработку штрихкода.");
							cancelled = true;
							break;
						}
						// Only a new object is logged as a change; a transformation that edits and
						// returns the same instance is not reported.
						if (!object.ReferenceEquals(data, prevData))
						{
							_log.DebugFormat("Штрихкод трансформирован в {0}, Symbology={1}",
								data.Barcode, data.Symbology);
						}
					}
					catch (Exception e)
					{
						_log.Error("Ошибка при трансформации штрихкода", e);
					}
				}
			}

			if (_filters != null && !cancelled)
			{
				// Handlers are called one at a time instead of through the multicast delegate.
				// This gives each one fresh args, stops an exception in one from skipping the
				// rest, and lets the first Cancel stop the others.
				foreach (EventHandler<BarcodeFilterEventArgs> filter in _filters.GetInvocationList())
				{
					try
					{
						BarcodeFilterEventArgs a = new BarcodeFilterEventArgs(data.Barcode, data.Symbology);
						filter(null, a);
						if (a.Cancel)
						{
							cancelled = true;
							break;
						}
					}
					catch (Exception e)
					{
						_log.Error("Ошибка в обработчике события BarcodeFilter", e);
					}
				}
			}
			// Created even when the barcode is cancelled, so the caller's EndProcessBarcode and
			// callback still complete.
			ProcessBarcodeAsyncResult ar = new ProcessBarcodeAsyncResult(state);
			List<EventHandler<BarcodeReadEventArgs>> handlers = null;
			if (!cancelled && _consumers != null)
			{
				handlers = new List<EventHandler<BarcodeReadEventArgs>>();
				// Takes a snapshot of subscribers at the moment of the read, so handlers added or
				// removed afterwards do not affect this barcode.
				foreach (EventHandler<BarcodeReadEventArgs> handler in _consumers.GetInvocationList())
				{
					handlers.Add(handler);
				}
			}
			// BeginInvoke posts the delegate to the thread that owns _invokeForm and does not wait
			// for it.
			_invokeForm.BeginInvoke(new System.Threading.ThreadStart(delegate
			{
				List<WaitHandle> delayedInvokedEvents = null;
				if (handlers != null && !cancelled)
				{
					foreach (EventHandler<BarcodeReadEventArgs> handler in handlers)
					{
						try
						{
							// Each handler gets its own args. Setting Handled stops later
							// handlers, and a DelayedInvokedEvent is collected so it can be waited
							// on below.
							BarcodeReadEventArgs a = new BarcodeReadEventArgs(data);
							handler(null, a);
							if (a.DelayedInvokedEvent != null)
							{
								if (delayedInvokedEvents == null)
								{
									delayedInvokedEvents = new List<WaitHandle>();
								}
								delayedInvokedEvents.Add(a.DelayedInvokedEvent);
							}
							if (a.Handled)
							{
								cancelled = true;
								break;
							}
						}
						catch (Exception e)
						{
							_log.Error("Ошибка в обработчике события BarcodeRead", e);
						}
					}
				}
				// Waits for every collected delayed event, including one from the handler that set
				// Handled, before completing the result; the form's thread stays blocked
				// meanwhile.
				if (delayedInvokedEvents != null)
				{
					foreach (WaitHandle handle in delayedInvokedEvents)
					{
						handle.WaitOne();
					}
				}
				// Completion is signalled only after all handlers and delayed events, so
				// EndProcessBarcode waits through all of them.
				ar.IsCompleted = true;
				if (callback != null)
				{
					callback(ar);
				}
			}));
			LocalLog.Debug("BarcodeReader.GotBarcode - выход");
			return ar;
		}

		/// <summary>
		/// Returns true when nobody subscribes to BarcodeRead. Otherwise returns true only if some
		/// handler's target object is a BarcodeConsumer that asks for automatic resume.
		/// </summary>
		private static bool IsAutoResumeRequired()
		{
			if (_consumers == null)
			{
				return true;
			}

			// получаем обработчики, представленные делегатами на методы конкретного объекта, а не на статические методы
			System.Reflection.FieldInfo targetField = typeof(Delegate).GetField("_target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// Reads each delegate's target through the non-public _target field; handlers on
			// static methods have no target and never count.
			foreach (Delegate handler in _consumers.GetInvocationList())
			{
				BarcodeConsumer consumer = targetField.GetValue(handler) as BarcodeConsumer;
				if (consumer != null && consumer.IsAutoResumeRequired())
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Returns the cached driver, or probes the candidates in array order and keeps the first
		/// whose TestIfTerminalIsSupported returns true. If none match, it throws
		/// ApplicationException and caches nothing, so the next call probes again.
		/// </summary>
		private static ReaderBase GetCurrentReader()
		{
			lock (SyncReader)
			{
				if (mobjReader != null)
				{
					return mobjReader;
				}
				// Earlier entries win when several drivers would accept the terminal, which is why
				// the virtual scanner is listed first.
				ReaderBase[] readers = {
					VirtualScanner.Instance, // если запущен виртуальный сканер, то всегда работаем на нем
					ScanPal.Instance,
					DolphinHHP.Instance,
                    Intermec.Instance,
					CPT9500CE.Instance,
                    Pegaso.Instance, 
                    Velrara.Velrara.Instance,
					CPT9400CE.Instance,
					Unitech.Unitech.Instance,
					LXE.Instance,
					CasioMIS.Instance,
					OptimusPDA.Instance,
					Symbol.Instance,
					CPT9300CE.Instance,
					CPT9600CE.Instance,
                    CipherLabCP30.CP30.Instance,
                    Bluebird.Pidion.Instance,
                    PointMobile.PM.Instance,
                    MobileBase.Ds5.Instance,
					CPT9700CE.Instance,BraroLin.Barcode.M3Mobile.M3.Instance,
					CPT9500PPC.Instance,
				};
				string pubTokenStr = "B+SpcwCNIyk="; // public token, см. нашу strong-naming key
				byte[] pubToken = Convert.FromBase64String(pubTokenStr);
				// Compares the executing assembly's public key token byte by byte with the
				// embedded token; any differing byte empties the candidate list, so the method
				// ends in the no-scanner exception.
				byte[] actualPubToken = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				for (int i = 0; i < pubToken.Length; i++)
				{
					if (actualPubToken[i] != pubToken[i])
					{
						readers = new ReaderBase[] { };
					}
				}
				foreach (ReaderBase reader in readers)
				{
					// A probe that throws counts as unsupported, and the search moves on to the
					// next candidate.
					try
					{
						if (reader.TestIfTerminalIsSupported())
						{
							mobjReader = reader;
							break;
						}
					}
					catch
					{ }
				}
				if (mobjReader == null)
				{
					throw new ApplicationException("Не найден ни один поддерживаемый сканер штрихкодов.");
				}
				return mobjReader;
			}
		}
	}
}
