/*
 * Wraps the Symbol scanner, display and LED libraries behind ReaderBase as one shared instance:
 * GetInstance records the barcode processor and returns it, Initialize opens the devices and
 * starts the first read, and Terminate releases them. Each setting change is written to the
 * reader, sent with SetParameters while _triggerEnabled is true, and then saved. Most settings are
 * also kept in fields so that RestoreParameters can apply them again when Initialize runs after a
 * Terminate. A finished read raises ReadNotify; the code maps the decoder type to a Symbology and
 * passes the data to the processor, whose callback can start the next read. Trigger requests are
 * merged under _syncRoot and carried out later through the hidden form's BeginInvoke, and the two
 * Imp classes expose symbology settings by calling back into the adapter.
 */
namespace BraroLin.Barcode.SymbolMotorola.Adapter
{
	using log4net;
	using BraroLin.Common.ActiveSync;

	using Symbol = global::Symbol;
	using global::Symbol.Barcode;
	using global::Symbol.Display;
	using global::Symbol.Exceptions;
	using global::Symbol.Notification;
	using global::Symbol.ResourceCoordination;
	using global::Symbol.StandardForms;

	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Threading;

	/// <summary>
	/// Обертка для интерфейса сканера штрихкодов под Symbol CE
	/// </summary>
	public class SymbolAdapter : ReaderBase
	{
		/// <summary>
		/// Created in the constructor from the runtime type, so the log category follows the
		/// concrete class.
		/// </summary>
		private ILog _log;

		/// <summary>
		/// Null before Initialize and again after Terminate; Initialize returns early while it is
		/// set, and most members below dereference it without a check.
		/// </summary>
		private Symbol.Barcode.Reader _reader;
		/// <summary>
		/// One buffer is reused for every asynchronous read, and its IsPending flag tells
		/// EnableTriggerWorker whether a read is outstanding.
		/// </summary>
		private ReaderData _readerData;
		private Controller _display;
		private LED _led;

		/// <summary>
		/// Set to true only at the end of Initialize; while true, the setters send their changes to
		/// the device with SetParameters before Changes.Save.
		/// </summary>
		private bool _triggerEnabled;

		/// <summary>
		/// Static and replaced on every GetInstance call; reader_ReadNotify dereferences it, so
		/// GetInstance must run before any scan arrives.
		/// </summary>
		private static IBarcodeProcessor _barcodeProcessor = null;

		private static SymbolAdapter _instance = new SymbolAdapter();

		/// <summary>
		/// Built once and used only as a BeginInvoke target, so that EnableTriggerWorker is queued
		/// on the form's message loop rather than run inside the caller.
		/// </summary>
		private Form _invokeForm;

		/// <summary>
		/// Forward map, used to enable or disable decoders; only its keys count as supported
		/// symbologies.
		/// </summary>
		private static Dictionary<Symbology, DecoderTypes> mdicSymbologyToDecoderTypes = new Dictionary<Symbology, DecoderTypes>();
		/// <summary>
		/// Reverse map, used to label scan results. It holds more entries than the forward map
		/// (Bookland, the RSS types, UPCE1), and both UPCE0 and UPCE1 map to UPCE.
		/// </summary>
		private static Dictionary<DecoderTypes, Symbology> mdicDecoderTypesToSymbology = new Dictionary<DecoderTypes, Symbology>();

		/// <summary>
		/// Device names per ReaderType; Auto has no entry because Initialize lets the user choose
		/// the device.
		/// </summary>
		private static Dictionary<ReaderType, string> _readerNames = new Dictionary<ReaderType, string>();

		/// <summary>
		/// The three nullable UPC-E caches stay null until the first Initialize reads them from the
		/// device; their setters overwrite them afterwards.
		/// </summary>
		private bool? _upcESystemDigit;
		private bool? _upcECheckDigit;
		private bool? _convertUpcEToUpcA;

		static SymbolAdapter()
		{
			mdicSymbologyToDecoderTypes[Symbology.Code39] = DecoderTypes.CODE39;
			mdicSymbologyToDecoderTypes[Symbology.Code32] = DecoderTypes.CODE32;
			mdicSymbologyToDecoderTypes[Symbology.Interleaved2OF5] = DecoderTypes.I2OF5;
			mdicSymbologyToDecoderTypes[Symbology.IATA2OF5] = DecoderTypes.IATA2OF5;
			mdicSymbologyToDecoderTypes[Symbology.EAN128] = DecoderTypes.EAN128;
			mdicSymbologyToDecoderTypes[Symbology.Code128] = DecoderTypes.CODE128;
			mdicSymbologyToDecoderTypes[Symbology.MSI] = DecoderTypes.MSI;
			mdicSymbologyToDecoderTypes[Symbology.Code93] = DecoderTypes.CODE93;
			mdicSymbologyToDecoderTypes[Symbology.Code11] = DecoderTypes.CODE11;
			mdicSymbologyToDecoderTypes[Symbology.Codabar] = DecoderTypes.CODABAR;
			mdicSymbologyToDecoderTypes[Symbology.UPCEAN] = DecoderTypes.UPCA;
			mdicSymbologyToDecoderTypes[Symbology.UPCE] = DecoderTypes.UPCE0;
			mdicSymbologyToDecoderTypes[Symbology.UPCEAN13] = DecoderTypes.EAN13;
			mdicSymbologyToDecoderTypes[Symbology.UPCEAN8] = DecoderTypes.EAN8;

			mdicDecoderTypesToSymbology[DecoderTypes.UNKNOWN] = Symbology.Unknown;
			mdicDecoderTypesToSymbology[DecoderTypes.BOOKLAND] = Symbology.Bookland;
			mdicDecoderTypesToSymbology[DecoderTypes.CODABAR] = Symbology.Codabar;
			mdicDecoderTypesToSymbology[DecoderTypes.CODE11] = Symbology.Code11;
			mdicDecoderTypesToSymbology[DecoderTypes.CODE128] = Symbology.Code128;
			mdicDecoderTypesToSymbology[DecoderTypes.CODE32] = Symbology.Code32;
			mdicDecoderTypesToSymbology[DecoderTypes.CODE39] = Symbology.Code39;
			mdicDecoderTypesToSymbology[DecoderTypes.CODE93] = Symbology.Code93;
			mdicDecoderTypesToSymbology[DecoderTypes.EAN128] = Symbology.EAN128;
			mdicDecoderTypesToSymbology[DecoderTypes.EAN13] = Symbology.UPCEAN13;
			mdicDecoderTypesToSymbology[DecoderTypes.EAN8] = Symbology.UPCEAN8;
			mdicDecoderTypesToSymbology[DecoderTypes.I2OF5] = Symbology.Interleaved2OF5;
			mdicDecoderTypesToSymbology[DecoderTypes.IATA2OF5] = Symbology.IATA2OF5;
			mdicDecoderTypesToSymbology[DecoderTypes.MSI] = Symbology.MSI;
			mdicDecoderTypesToSymbology[DecoderTypes.RSS14] = Symbology.RSS14;
			mdicDecoderTypesToSymbology[DecoderTypes.RSSEXP] = Symbology.RSSExpanded;
			mdicDecoderTypesToSymbology[DecoderTypes.RSSLIM] = Symbology.RSSLimited;
			mdicDecoderTypesToSymbology[DecoderTypes.UPCA] = Symbology.UPCEAN;
			mdicDecoderTypesToSymbology[DecoderTypes.UPCE0] = Symbology.UPCE;
			mdicDecoderTypesToSymbology[DecoderTypes.UPCE1] = Symbology.UPCE;

			// Default and PDA_LASER share the same device name, so they open the same scanner.
			_readerNames.Add(ReaderType.Default, "SCN1:");
			_readerNames.Add(ReaderType.PDA_LASER, "SCN1:");
			_readerNames.Add(ReaderType.PDA_IMAGE, "SCN2:");
		}

		/// <summary>
		/// Initialize overwrites this from the device's current aim type.
		/// </summary>
		private ScanMode _scanMode = ScanMode.SingleScan;

		/// <summary>
		/// Null means not yet queried; filled on the first read of AccelerometerPresent.
		/// </summary>
		private bool? _accelerometerPresent = null;

		/// <summary>
		/// Null means no EnableTriggerWorker is queued; otherwise it holds the most recently
		/// requested trigger state.
		/// </summary>
		private bool? _pendingTriggerChange = null;

		/// <summary>
		/// Guards _pendingTriggerChange and serialises GetNextReaderData with the Read and
		/// CancelRead calls made by the worker.
		/// </summary>
		private object _syncRoot = new object();

		/// <summary>
		/// Prevent other classes from instantiating;
		/// </summary>
		private SymbolAdapter()
		{
			_log = log4net.LogManager.GetLogger(this.GetType());

			// The symbology wrapper holds a reference back to this adapter and reads nothing until
			// it is used.
			mobjSymbologies = new ImpSymbologiesSymbol(this);
		}

		/// <summary>
		/// Возвращает экземпляр класса SymbolAdapter
		/// </summary>
		public static ReaderBase GetInstance(IBarcodeProcessor barcodeProcessor)
		{
			// Every call replaces the processor, yet the same singleton is returned each time.
			_barcodeProcessor = barcodeProcessor;

			return _instance;
		}

		/// <summary>
		/// Инициализирует объект типа SymbolAdapter
		/// </summary>
		/// <exception cref="System.Exception">Ошибка создания сканера штрихкодов</exception>
		public override void Initialize(ReaderType readerType)
		{
			_log.Debug("Initialize");

			// A second Initialize without a Terminate in between does nothing.
			if (_reader != null)
			{
				return;
			}

			// Создадим форму, чтобы вызывать у нее метод Invoke 
			// из обработчика события изменения значения штрих-кода
			if(_invokeForm == null)
			{
				_invokeForm = new Form();
			}

			if (readerType == ReaderType.Auto)
			{
				// Auto shows a device picker; a null result throws before any reader is created.
				Symbol.Barcode.Device device = (Symbol.Barcode.Device)SelectDevice.Select("Выберите тип сканера", Symbol.Barcode.Device.AvailableDevices);

				if (device == null)
				{
					throw new Exception("Ошибка создания Symbol.Barcode.Device");
				}

				_reader = new Symbol.Barcode.Reader(device);
			}
			else if (_readerNames.ContainsKey(readerType))
			{
				// On the Symbol607 model, Default uses the parameterless Reader constructor; every
				// other named type opens its device by name.
				if (readerType == ReaderType.Default && BarcodeReader.CurrentReader.Model == TerminalModel.Symbol607)
				{
					_reader = new Symbol.Barcode.Reader();
				}
				else
				{
					_reader = new Symbol.Barcode.Reader(_readerNames[readerType]);
				}
			}
			else
			{
				throw new ArgumentOutOfRangeException("readerType", string.Format("Неверное значение параметра: {0}", readerType));
			}

			// Text data sized for the longest label the library allows.
			_readerData = new Symbol.Barcode.ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
			_reader.Actions.Enable();
			_reader.ReadNotify += new System.EventHandler(reader_ReadNotify);

			// The scan mode is taken from the device's aim type: continuous read maps to
			// ContinuousScan, and anything else maps to SingleScan.
			if (_reader.ReaderParameters.ReaderSpecific.LaserSpecific.AimType == AIM_TYPE.AIM_TYPE_CONTINUOUS_READ)
			{
				_scanMode = ScanMode.ContinuousScan;
			}
			else
			{
				_scanMode = ScanMode.SingleScan;
			}

			// Only the first Initialize reads these from the device, through the property getters,
			// which need _reader and so must come after it is created. Later Initialize calls keep
			// the values set earlier.
			if (_upcECheckDigit == null)
			{
				_upcECheckDigit = UpcECheckDigit;
			}

			if (_upcESystemDigit == null)
			{
				_upcESystemDigit = UpcESystemDigit;
			}

			if (_convertUpcEToUpcA == null)
			{
				_convertUpcEToUpcA = ConvertUpcEToUpcA;
			}

			// This must follow the cache fill above, because RestoreParameters reads .Value on all
			// three nullable fields.
			RestoreParameters();

 			_log.Debug("Initialize => _reader.Actions.Read");

			// Arms the first asynchronous read; its completion raises ReadNotify.
			_reader.Actions.Read(this._readerData);

			Symbol.Display.Device display = (Symbol.Display.Device)SelectDevice.Select(Symbol.Display.Controller.Title, Symbol.Display.Device.AvailableDevices);

			if (display == null)
			{
				throw new Exception("Ошибка создания Symbol.Display.Device");
			}

			// Only the standard and simulated display types get a controller; any other type
			// throws.
			switch (display.DisplayType)
			{
				case DisplayType.Standard:
					_display = new StandardDisplay(display);
					break;
				case DisplayType.Simulated:
					_display = new SimulatedDisplay(display);
					break;
				default:
					throw new InvalidDataTypeException("Неизвестный тип дисплея");
			}

			// Takes the first LED notification device; if there is none, Initialize throws.
			Symbol.Notification.Device[] symbolDevs = Symbol.Notification.Device.AvailableDevices;
			_led = null;
			foreach (Symbol.Notification.Device d in symbolDevs)
			{
				if (d.ObjectType == NotifyType.LED)
				{
					_led = new LED(d);
					break;
				}
			}
			if(_led == null)
			{
				throw new Exception("Светодиод не найден!");
			}

			_triggerEnabled = true;

			_log.Debug("Initialize - выход");
		}

		public override void Terminate()
		{
			// The handler is removed after Flush and before Disable and Dispose, so no ReadNotify
			// is handled on a disposed reader. Each field is nulled, so a second Terminate does
			// nothing and Initialize can run again.
			if (_reader != null)
			{
				_reader.Actions.Flush();
				_reader.ReadNotify -= new System.EventHandler(reader_ReadNotify);
				_reader.Actions.Disable();
				_reader.Dispose();
				_reader = null;
			}
			if (_readerData != null)
			{
				_readerData.Dispose();
				_readerData = null;
			}
			if (_display != null)
			{
				_display.Dispose();
				_display = null;
			}
			if (_led != null)
			{
				_led.Dispose();
				_led = null;
			}

			lock (_syncRoot)
            {
                // Clearing this makes any EnableTriggerWorker that is already queued return at
                // once instead of using the released reader.
                _pendingTriggerChange = null;
            }

			// Pumps the message queue so that queued BeginInvoke work runs now, while the fields
			// are null.
			Application.DoEvents();
		}

		private void RestoreParameters()
		{
            // Interleaved 2 of 5 accepts lengths from 1 up to 0x37 (55).
            _reader.Decoders.I2OF5.MinimumLength = 1;
            _reader.Decoders.I2OF5.MaximumLength = 0x37;

            _reader.Decoders.UPCA.Preamble = (_upcAPreamble ? UPC.Preambles.CountryAndSystemChars : UPC.Preambles.SystemChar);
            // The UPC-E preamble changes only when it disagrees with the cached flag. For example,
            // with the flag true and the device at CountryAndSystemChars, neither branch runs and
            // the preamble is kept.
            if (_upcESystemDigit.Value && _reader.Decoders.UPCE0.Preamble == UPC.Preambles.None)
            {
                _reader.Decoders.UPCE0.Preamble = UPC.Preambles.SystemChar;
            }
            else if(!_upcESystemDigit.Value && _reader.Decoders.UPCE0.Preamble != UPC.Preambles.None)
            {
                _reader.Decoders.UPCE0.Preamble = UPC.Preambles.None;
            }
            _reader.Decoders.UPCE0.ReportCheckDigit = _upcECheckDigit.Value;
            _reader.Decoders.UPCE0.ConvertToUPCA = _convertUpcEToUpcA.Value;

            // Replays every enable or disable made through EnableSymbology, which lasts across
            // Terminate and Initialize.
            foreach (KeyValuePair<Symbology, bool> changedSymbology in _changedSymbologies)
            {
                _reader.Decoders.SetEnabled(mdicSymbologyToDecoderTypes[changedSymbology.Key], changedSymbology.Value);
            }

            int spkr;
            // The beep time is 200 when the good-read sound is enabled and 0 otherwise, the same
            // rule the GoodReadSound setter uses.
            if (_goodReadSound == GoodReadSoundMode.Enabled)
            {
                spkr = 200;
            }
            else
            {
                spkr = 0;
            }

            _reader.Parameters.Feedback.Success.BeepTime = spkr;

            ApplyScanMode();

            if (_triggerEnabled)
            {
                _reader.Actions.SetParameters();
            }

            _reader.Changes.Save();
        }

		/// <summary>
		/// Writes the aim type only when it differs from the device; the callers do SetParameters
		/// and Save afterwards.
		/// </summary>
		private void ApplyScanMode()
		{
			AIM_TYPE aimType;
			if (_scanMode == ScanMode.ContinuousScan)
			{
				aimType = AIM_TYPE.AIM_TYPE_CONTINUOUS_READ;
			}
			else
			{
				aimType = AIM_TYPE.AIM_TYPE_TRIGGER;
			}

			if (_reader.ReaderParameters.ReaderSpecific.LaserSpecific.AimType != aimType)
			{
				_reader.ReaderParameters.ReaderSpecific.LaserSpecific.AimType = aimType;
			}
		}

		/// <summary>
		/// Обработчик считывания штрихкода
		/// </summary>
		private void reader_ReadNotify(object sender, System.EventArgs e)
		{
            _log.Debug("reader_ReadNotify");
            // A notification can arrive after Terminate has nulled the reader; it is dropped.
            if (_reader == null)
            {
                _log.Debug("reader_ReadNotify - выход");
                return;
            }

            BarcodeData barcodeData = null;

            // Reading the result under the lock keeps it from interleaving with the Read or
            // CancelRead in EnableTriggerWorker.
            lock (_syncRoot)
            {
                ReaderData rdrdata = _reader.GetNextReaderData();

                if (rdrdata.Result == Results.SUCCESS)
                {
                    Symbology symbology;

                    // Decoder types missing from the reverse map are reported as Unknown.
                    if (!mdicDecoderTypesToSymbology.TryGetValue(rdrdata.Type, out symbology))
                    {
                        symbology = Symbology.Unknown;
                    }

                    barcodeData = new BarcodeData(rdrdata.Text, symbology);
                    _log.DebugFormat("reader_ReadNotify: Barcode='{0}', Type='{1}'", barcodeData.Barcode, barcodeData.Symbology);
                }
                else if (rdrdata.Result != Results.E_SCN_READPENDING)
                {
                    _log.DebugFormat("reader_ReadNotify: Result={0}", rdrdata.Result);
                }
            }

            if (barcodeData != null)
            {
                // Processing runs outside the lock. Nothing here starts the next read: the
                // callback re-arms the trigger only if the reader still exists, no trigger change
                // is queued, and the processor asks for auto resume.
                _barcodeProcessor.BeginProcessBarcode(barcodeData, null, delegate(IAsyncResult state)
                {
                    if (_reader != null && !_pendingTriggerChange.HasValue && _barcodeProcessor.IsAutoResumeRequired())
                    {
                        EnableTrigger(true);
                    }
                });
            }
            _log.Debug("reader_ReadNotify - выход");
        }

		#region BarcodeReader

		public override bool TestIfTerminalIsSupported()
		{
			// The terminal counts as supported when SCNAPI32.dll exists, or when both
			// resource-coordination DLLs exist.
			return
				File.Exists("\\Windows\\SCNAPI32.dll") ||
                (File.Exists("\\Windows\\RcmAPI32.dll") && File.Exists("\\Windows\\Rcm2API32.dll"));
        }

		public override TerminalManufacturer Manufacturer
		{
			get
			{
				return TerminalManufacturer.SymbolMotorola;
			}
		}

		public override TerminalModel Model
		{
			// The model is not reported here, so callers get NotSupportedException.
			get { throw new NotSupportedException(); }
		}

		public override bool Supports(ReaderOptions option)
		{
			throw new NotSupportedException();
		}

		public override string SerialNumber
		{
			get { throw new NotSupportedException(); }
		}

		public override BraroLin.Barcode.Reader[] Readers
		{
			get
			{
				// Lists devices without needing Initialize: SCN1 maps to laser, SCN2 maps to
				// imager, and any other device becomes Auto with a marker prefix on its name.
				List<BraroLin.Barcode.Reader> result = new List<BraroLin.Barcode.Reader>();
				foreach (Symbol.Barcode.Device d in Symbol.Barcode.Device.AvailableDevices)
				{
					if (d.DeviceName == "SCN1:")
					{
						result.Add(new BraroLin.Barcode.Reader(ReaderType.PDA_LASER, d.FriendlyName));
					}
					else if (d.DeviceName == "SCN2:")
					{
						result.Add(new BraroLin.Barcode.Reader(ReaderType.PDA_IMAGE, d.FriendlyName));
					}
					else
					{
						result.Add(new BraroLin.Barcode.Reader(ReaderType.Auto, "!!!Unknown!!! " + d.FriendlyName));
					}
				}

				return result.ToArray();
			}
		}

		public override ScanMode ScanMode
		{
			get { return _scanMode; }
			set
			{
				// Values other than the two known modes fall back to SingleScan; the setter needs
				// an initialised reader.
				switch (value)
				{
					case ScanMode.ContinuousScan:
					case ScanMode.SingleScan:
						_scanMode = value;
						break;
					default:
						_scanMode = ScanMode.SingleScan;
						break;
				}

				ApplyScanMode();

				if (_triggerEnabled)
				{
					_reader.Actions.SetParameters();
				}
				_reader.Changes.Save();
			}
		}

		private ImpSymbologiesSymbol mobjSymbologies;

		public override ISymbologies Symbologies
		{
			get
			{
				return mobjSymbologies;
			}
		}

		internal bool SupportsSymbology(Symbology symbology)
		{
			// Only symbologies in the forward map count as supported; RSS14, for example, can be
			// decoded but reports false here.
			return mdicSymbologyToDecoderTypes.ContainsKey(symbology);
		}

        /// <summary>
        /// Holds the last requested state for each symbology, kept for RestoreParameters.
        /// </summary>
        private Dictionary<Symbology, bool> _changedSymbologies = new Dictionary<Symbology, bool>();

		internal void EnableSymbology(Symbology symbology, bool value)
		{
            if (_reader == null)
			{
				throw new Exception("Сканер не инициализирован.");
			}

            DecoderTypes decoderType;
            // A symbology the device cannot map is ignored silently and not recorded.
            if (!mdicSymbologyToDecoderTypes.TryGetValue(symbology, out decoderType))
            {
                return;
            }

			_reader.Decoders.SetEnabled(decoderType, value);
            _changedSymbologies[symbology] = value;

			if (_triggerEnabled)
			{
				_reader.Actions.SetParameters();
			}

			_reader.Changes.Save();
		}

		internal bool IsSymbologyEnabled(Symbology symbology)
		{
			if (_reader == null)
			{
				throw new Exception("Сканер не инициализирован.");
			}

            DecoderTypes decoderType;
            if (!mdicSymbologyToDecoderTypes.TryGetValue(symbology, out decoderType))
            {
                return false;
            }

            // Refreshes the parameters from the device so that IsEnabled reflects its current
            // state.
            _reader.Actions.GetParameters();

            return _reader.Decoders.IsEnabled(decoderType);
        }

		/// <summary>
		/// Включает/выключает прием данных от сканера по нажатию кнопки сканера
		/// </summary>
		/// <param name="enable">true - включить прием данных по нажатию кнопки, false - отключить</param>
		public override void EnableTrigger(bool enable)
		{
			if (_reader == null)
			{
				throw new Exception("Сканер не инициализирован.");
			}

			// Calls are merged: only the first one queues a worker, and later calls before it runs
			// just overwrite the value. For example, false then true in quick succession queues
			// one worker, which applies true.
			lock (_syncRoot)
            {
                if (!_pendingTriggerChange.HasValue)
                {
                    _invokeForm.BeginInvoke(new ThreadStart(EnableTriggerWorker));
                }

                _pendingTriggerChange = enable;
            }
		}

		/// <summary>
		/// Starts a read only when the trigger should be on and none is pending, and cancels a
		/// pending read only when it should be off; every other case changes nothing.
		/// </summary>
		private void EnableTriggerWorker()
		{
			lock (_syncRoot)
            {
                if (!_pendingTriggerChange.HasValue)
                {
                    return;
                }

                if (_readerData.IsPending)
                {
                    if (!_pendingTriggerChange.Value)
                    {
                        _reader.Actions.CancelRead(_readerData);
                    }
                }
                else
                {
                    if (_pendingTriggerChange.Value)
                    {
                        _reader.Actions.Read(this._readerData);
                    }
                }

                // Clearing this lets the next EnableTrigger queue a new worker.
                _pendingTriggerChange = null;
            }
		}

		private GoodReadSoundMode _goodReadSound = GoodReadSoundMode.Enabled;

		/// <summary>
		/// Cached UPC-A preamble choice, applied again by RestoreParameters.
		/// </summary>
		private bool _upcAPreamble = true;

		/// <summary>
		/// Воспроизводить звук при каждом удачном чтении штриходов.
		/// </summary>
		public override GoodReadSoundMode GoodReadSound
		{
			get { return _goodReadSound; }
			set
			{
				_goodReadSound = value;
				int spkr;
				if (_goodReadSound == GoodReadSoundMode.Enabled)
				{
					spkr = 200;
				}
				else
				{
					spkr = 0;
				}

				// The setter needs an initialised reader and uses the same 200 or 0 rule as
				// RestoreParameters.
				_reader.Parameters.Feedback.Success.BeepTime = spkr;

				if (_triggerEnabled)
				{
					_reader.Actions.SetParameters();
				}
				_reader.Changes.Save();
			}
		}

		/// <summary>
		/// Зажигает/гасит индикатор Good Read
		/// </summary>
		/// <param name="isOn">При значении true индикатор зажигается; при значении false - гаснет.</param>
		public override void SetLed(bool isOn)
		{
			// Throws if Initialize has not found an LED, because _led is null.
			_led.State = isOn ? NotifyState.On : NotifyState.Off;
		}

		/// <summary>
		/// Подсветка
		/// </summary>
		public override void SetBacklight(bool isOn)
		{
			// Установим максимальную яркость, если включаем, иначе - выключим
			_display.BacklightIntensityLevel = _display.BacklightIntensityLevels - 1;
			_display.BacklightState = isOn ? Symbol.Display.BacklightState.On : Symbol.Display.BacklightState.Off;
		}

		internal bool UpcAPreamble
		{
			get
			{
				// Any preamble other than SystemChar, including None, reads as true.
				return _reader.Decoders.UPCA.Preamble != UPC.Preambles.SystemChar;
			}
			set
			{
				if (value)
				{
					_reader.Decoders.UPCA.Preamble = UPC.Preambles.CountryAndSystemChars;
				}
				else
				{
					_reader.Decoders.UPCA.Preamble = UPC.Preambles.SystemChar;
				}

				if (_triggerEnabled)
				{
					_reader.Actions.SetParameters();
				}

				_reader.Changes.Save();

				// The cache is updated only after the device write and save have succeeded.
				_upcAPreamble = value;
			}
		}

		internal bool UpcESystemDigit
		{
			get
			{
				// True for either preamble that includes the system character.
				return _reader.Decoders.UPCE0.Preamble == UPC.Preambles.SystemChar || _reader.Decoders.UPCE0.Preamble == UPC.Preambles.CountryAndSystemChars;
			}
			set
			{
                UPC.Preambles ups = _reader.Decoders.UPCE0.Preamble;

                if (value && ups == UPC.Preambles.None)
                {
                    ups = UPC.Preambles.SystemChar;
                }
                else if (!value && ups != UPC.Preambles.None)
                {
                    ups = UPC.Preambles.None;
                }

                // The device is written and saved only when the preamble actually changes; the
                // cache is updated in every case.
                if (ups != _reader.Decoders.UPCE0.Preamble)
                {
                    _reader.Decoders.UPCE0.Preamble = ups;

                    if (_triggerEnabled)
                    {
                        _reader.Actions.SetParameters();
                    }

                    _reader.Changes.Save();
                }

				_upcESystemDigit = value;
			}
		}

		internal bool UpcECheckDigit
		{
			get
			{
				return _reader.Decoders.UPCE0.ReportCheckDigit;
			}
			set
			{
                // This skips the device round trip when the value already matches, which also
                // covers the read that Initialize makes.
                if (_reader.Decoders.UPCE0.ReportCheckDigit != value)
                {
                    _reader.Decoders.UPCE0.ReportCheckDigit = value;

                    if (_triggerEnabled)
                    {
                        _reader.Actions.SetParameters();
                    }

                    _reader.Changes.Save();
                }
				
				_upcECheckDigit = value;
			}
		}

		internal bool ConvertUpcEToUpcA
		{
			get
			{
				return _reader.Decoders.UPCE0.ConvertToUPCA;
			}
			set
			{
                // Same pattern as the check digit: write only on change, and cache always.
                if (_reader.Decoders.UPCE0.ConvertToUPCA != value)
                {
                    _reader.Decoders.UPCE0.ConvertToUPCA = value;

                    if (_triggerEnabled)
                    {
                        _reader.Actions.SetParameters();
                    }

                    _reader.Changes.Save();
                }

				_convertUpcEToUpcA = value;
			}
		}

		public override TimeSpan SameBarcodeTimeout
		{
			get
			{
				return TimeSpan.FromMilliseconds(_reader.ReaderParameters.ReaderSpecific.LaserSpecific.SameSymbolTimeout);
			}
			set
			{
				// The cast truncates fractional milliseconds; for example, 1.7 ms is stored as 1.
				_reader.ReaderParameters.ReaderSpecific.LaserSpecific.SameSymbolTimeout = (int)value.TotalMilliseconds;

				if (_triggerEnabled)
				{
					_reader.Actions.SetParameters();
				}

				_reader.Changes.Save();
			}
		}

		/// <summary>
		/// Установлен ли в терминале акселерометр
		/// </summary>
		public override bool AccelerometerPresent
		{
			get
			{
                // The terminal configuration is read once and then cached for the life of the
                // singleton.
                if (_accelerometerPresent == null)
                {
                    ConfigData configData = new TerminalInfo().ConfigData;
                    AccelerometerTypes at = (AccelerometerTypes)configData.ACCELEROMETER;

                    _accelerometerPresent = (at != AccelerometerTypes.None);

                }
				return _accelerometerPresent.Value;

			}
		}

		#endregion
	}

	/// <summary>
	/// Each indexer access creates a new, stateless view, so nothing is cached between calls.
	/// </summary>
	internal class ImpSymbologiesSymbol : ISymbologies
	{
		private SymbolAdapter mobjParent;

		internal ImpSymbologiesSymbol(SymbolAdapter Parent)
		{
			mobjParent = Parent;
		}

		public ISymbology this[Symbology index]
		{
			get
			{
				return new ImpSymbologySymbol(mobjParent, index);
			}
		}
	}

	/// <summary>
	/// A view of one symbology; every property goes straight to the parent adapter and needs an
	/// initialised reader, except Supported.
	/// </summary>
	internal class ImpSymbologySymbol : ISymbology
	{
		private SymbolAdapter _parent;
		private Symbology _symbology;

		internal ImpSymbologySymbol(SymbolAdapter Parent, Symbology Sym)
		{
			_parent = Parent;
			_symbology = Sym;
		}

		public bool Supported
		{
			get
			{
				return _parent.SupportsSymbology(this._symbology);
			}
		}

		public bool Enabled
		{
			get
			{
				return _parent.IsSymbologyEnabled(this._symbology);
			}
			set
			{
				_parent.EnableSymbology(_symbology, value);
			}
		}

		public SymbologyFlags Options
		{
			get
			{
				SymbologyFlags sf = SymbologyFlags.None;

				// Only UPCEAN and UPCE carry flags; every other symbology reports None.
				if (_symbology == Symbology.UPCEAN)
				{
					if (_parent.UpcAPreamble)
					{
						sf |= SymbologyFlags.P_UpcAa;
					}
				}
				else if (_symbology == Symbology.UPCE)
				{
					if (_parent.UpcESystemDigit)
					{
						sf |= SymbologyFlags.P_UpcEs;
					}
					if (_parent.UpcECheckDigit)
					{
						sf |= SymbologyFlags.P_UpcEc;
					}
					if (_parent.ConvertUpcEToUpcA)
					{
						sf |= SymbologyFlags.P_UpcEa;
					}
				}
				return sf;
			}
			set
			{
				// Other symbologies ignore the value. For UPCE, passing P_UpcEs together with
				// P_UpcEc turns the system digit and check digit on and the UPC-A conversion off.
				if (_symbology == Symbology.UPCEAN)
				{
					_parent.UpcAPreamble = (value & SymbologyFlags.P_UpcAa) == SymbologyFlags.P_UpcAa;
				}
				else if (_symbology == Symbology.UPCE)
				{
					_parent.UpcESystemDigit = (value & SymbologyFlags.P_UpcEs) != SymbologyFlags.None;
					_parent.UpcECheckDigit = (value & SymbologyFlags.P_UpcEc) != SymbologyFlags.None;
					_parent.ConvertUpcEToUpcA = (value & SymbologyFlags.P_UpcEa) != SymbologyFlags.None;
				}
			}
		}
	}
}
