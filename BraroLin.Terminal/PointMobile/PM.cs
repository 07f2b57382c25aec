/*
 * Drives the barcode scanner and device hardware of Point Mobile terminals through the vendor
 * DecodeApi and DeviceApi wrappers, as one shared ReaderBase instance. TestIfTerminalIsSupported
 * runs first and fills in the model and serial number. Initialize then saves the decoder's earlier
 * trigger, beep, decode and result-type settings and routes decode results as WM_DECODE_DONE
 * window messages to OnDecodeDoneMessage, which passes the text and mapped symbology to the shared
 * barcode processor. It also starts a background thread that watches the Scan Wedge registry key
 * and puts back the settings this class needs. Terminate stops that thread, restores the saved
 * settings and releases both APIs; many members throw until Initialize has run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using log4net;
using BraroLin.Terminal.Hardware;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode.PointMobile
{
	internal sealed class PM : ReaderBase
	{
		/// <summary>
		/// Maps the model number string reported by the device to a TerminalModel; several strings
		/// share one model, so "PM255" reports as PointMobilePM260 and "04MP" as PointMobilePM40.
		/// </summary>
		static private Dictionary<string, TerminalModel> _knownModels;
		/// <summary>
		/// Reverse of _symIdToSymbolody, used to turn a requested Symbology into the decoder id for
		/// enable queries and changes.
		/// </summary>
		static private Dictionary<Symbology, DecodeApi.SymbologyId> _symbologiesToSymId;
		static private Dictionary<DecodeApi.SymbologyId, Symbology> _symIdToSymbolody;
		/// <summary>
		/// Created once during type initialization; the constructor is private, so Instance is the
		/// only way to reach it.
		/// </summary>
		static private readonly PM _instance = new PM();

		private ILog _log;
		private string _serialNumber;
		private TerminalModel _model;
		private bool _initialized;
		private GoodReadSoundMode _soundMode = GoodReadSoundMode.StandardTerminalSound;
		/// <summary>
		/// Each _prev* field holds a decoder setting read in Initialize so Terminate can write it
		/// back; null means there is nothing to restore.
		/// </summary>
		private DecodeApi.ResultType ? _prevResultType = null;
		private bool ? _prevDecodeEnabled = null;
		private bool ? _prevBeepEnabled = null;
		private bool ? _prevTriggerEnabled = null;
		/// <summary>
		/// Shared by Vibrate and its timer work item: setting it tells a pending work item that the
		/// vibrator has already been switched off.
		/// </summary>
		private ManualResetEvent _stopVibrateEvent = new ManualResetEvent(false);
		private  PointMobileSymbologies _symbologies;
		private bool _supports2D;
		private Thread _scanWedgeWatchThread;
		/// <summary>
		/// Native manual-reset event created unsignaled in the constructor; Terminate sets it to
		/// make the watch thread leave its wait, and Initialize resets it before starting a new
		/// thread.
		/// </summary>
		private IntPtr _scanWedgeWatchStopEvent;

		static PM()
		{
			_knownModels = new Dictionary<string, TerminalModel>();
			_knownModels.Add("PM260", TerminalModel.PointMobilePM260);
			_knownModels.Add("PM255", TerminalModel.PointMobilePM260);
			_knownModels.Add("PM40", TerminalModel.PointMobilePM40);
			_knownModels.Add("PM200", TerminalModel.PointMobilePM200);
			_knownModels.Add("04MP", TerminalModel.PointMobilePM40);
			_knownModels.Add("PM450", TerminalModel.PointMobilePM450);

			// Decoder id to Symbology, used when a decode result arrives.
			_symIdToSymbolody = new Dictionary<DecodeApi.SymbologyId, Symbology>();
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_AZTEC, Symbology.Aztec);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_BOOKLAND_EAN, Symbology.BooklandEAN);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODABAR, Symbology.Codabar);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODE11, Symbology.Code11);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODE128, Symbology.Code128);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODE32, Symbology.Code32);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODE39, Symbology.Code39);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_CODE93, Symbology.Code93);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_DATAMATRIX, Symbology.DataMatrix);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_EAN128, Symbology.EAN128);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_EAN13, Symbology.EAN13);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_EAN8, Symbology.EAN8);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_GS1_DATABAR_14, Symbology.RSS14);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_GS1_DATABAR_EXPANDED, Symbology.RSSExpanded);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_GS1_DATABAR_LIMITED, Symbology.RSSLimited);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_INTERLEAVED_2OF5, Symbology.Interleaved25);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_LABEL, Symbology.LabelCode);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_MSI, Symbology.MSI);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_PLESSEY, Symbology.Plessey);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_QR, Symbology.QR);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_STANDARD_2OF5, Symbology.Standard25);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_TELEPEN, Symbology.Telepen);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_UPCA, Symbology.UPC_A);
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_UPCE, Symbology.UPC_E);

			_symbologiesToSymId = new Dictionary<Symbology, DecodeApi.SymbologyId>();
			// The reverse map is built before UPCE1 is added below: UPCE1 and UPCE both map to
			// UPC_E, so adding it first would give the reverse map a duplicate key and Add would
			// throw during type initialization.
			foreach (KeyValuePair<DecodeApi.SymbologyId, Symbology> kvp in _symIdToSymbolody)
			{
				_symbologiesToSymId.Add(kvp.Value, kvp.Key);
			}
			// UPCE1 results are reported as UPC_E, while enabling or querying UPC_E targets
			// DCD_SYM_UPCE.
			_symIdToSymbolody.Add(DecodeApi.SymbologyId.DCD_SYM_UPCE1, Symbology.UPC_E);
		}

		private PM()
		{
			_log = LogManager.GetLogger(GetType());
			_symbologies = new PointMobileSymbologies(this);
			_scanWedgeWatchStopEvent = WinApi.CreateEvent(IntPtr.Zero, true, false, null);
		}

		static internal PM Instance
		{
			get
			{ 
				return _instance; 
			}
		}

		public override void Initialize(ReaderType readerType)
		{
			// Repeated calls do nothing until Terminate clears the flag.
			if (_initialized) return;

			DeviceApi.DeviceApiInit();
			DecodeApi.DecodeApiInit();
			DecodeApi.ModuleType moduleType;
			// The module type is checked before any decoder setting is changed, so a missing
			// scanner fails without touching them.
			if (!DecodeApi.aDecodeGetModuleType(out moduleType))
			{
				throw new Exception("Ошибка определения типа сканера штрихкодов: aDecodeGetModuleType вернула false");
			}
			// Both the named unknown value and a raw 0 count as no scanner.
			if (moduleType == DecodeApi.ModuleType.DCD_MODULE_TYPE_UNKNOWN || (int)moduleType == 0)
			{
				throw new Exception("Сканер отсутствует или имеет неподдерживаемый тип!");
			}
			string moduleName;
			DecodeApi.aDecodeGetModuleName(out moduleName);
			string moduleVersion;
			DecodeApi.aDecodeGetModuleVersion(out moduleVersion);

			// _supports2D decides whether QR, DataMatrix and Aztec count as supported in
			// IsSymbologySupported.
			DecodeApi.aDecodeGetSupport2D(out _supports2D);

			_log.DebugFormat("PM: Module: type = {0}, name = \"{1}\", supports 2D = {2}, version:\r\n{3}", moduleType, moduleName, _supports2D, moduleVersion);

			DecodeApi.ResultType prevResultType;
			// A USERMSG result type is not saved, because Initialize switches to that mode anyway
			// and restoring it would change nothing.
			if (DecodeApi.aDecodeGetResultType(out prevResultType) && prevResultType != DecodeApi.ResultType.DCD_RESULT_USERMSG)
				_prevResultType = prevResultType;

			bool triggerEnabled;
			if (!DecodeApi.aDecodeGetTriggerEnable(out triggerEnabled))
			{
				throw new Exception("aDecodeSetTriggerEnable вернула false");
			}
			_prevTriggerEnabled = triggerEnabled;

			bool beepEnabled;
			if (!DecodeApi.aDecodeGetBeepEnable(out beepEnabled))
			{
				throw new Exception("aDecodeGetBeepEnable вернула false");
			}
			_prevBeepEnabled = beepEnabled;

			// Sound mode follows the current beep setting: beep on gives StandardTerminalSound;
			// beep off gives InternalWinBarcodeLibSound when
			// BarcodeReader.PlayInternalGoodReadSound is set, otherwise Mute.
			if (beepEnabled)
			{
				_soundMode = GoodReadSoundMode.StandardTerminalSound;
			}
			else
			{
				if (BarcodeReader.PlayInternalGoodReadSound)
				{
					_soundMode = GoodReadSoundMode.InternalWinBarcodeLibSound;
				}
				else
				{
					_soundMode = GoodReadSoundMode.Mute;
				}
			}

			// The subclassed window is created and the WM_DECODE_DONE hook registered before its
			// handle becomes the result target and USERMSG mode is switched on, so each result
			// message has a handler.
			Subclassing.InitializeSubclass();
			Subclassing.RegisterHook(DecodeApi.Consts.WM_DECODE_DONE, OnDecodeDoneMessage);

			DecodeApi.aDecodeSetResultTarget(Subclassing.WindowHandle);
			DecodeApi.aDecodeSetResultType(DecodeApi.ResultType.DCD_RESULT_USERMSG);

			bool decodeEnabled;
			// DecodeEnable is saved only when it can be read, but decoding is switched on
			// regardless.
			if (DecodeApi.aDecodeGetDecodeEnable(out decodeEnabled))
			{
				_prevDecodeEnabled = decodeEnabled;
			}
			DecodeApi.aDecodeSetDecodeEnable(true);

			// The flag is set before EnableTrigger because EnableTrigger calls CheckIfInitialized
			// and would throw otherwise.
			_initialized = true;

			EnableTrigger(true);

			// Terminate sets this field back to null, so each Initialize after a Terminate starts
			// a fresh watcher.
			if (_scanWedgeWatchThread == null)
			{
				_scanWedgeWatchThread = new Thread(ScanWedgeWatchThreadProc);
				_scanWedgeWatchThread.IsBackground = true;
				_scanWedgeWatchThread.Priority = ThreadPriority.BelowNormal;
				_scanWedgeWatchThread.Name = "PMScanWedge";

				// A previous Terminate left the stop event signaled; without this reset the new
				// thread would leave its wait loop at once.
				WinApi.EventModify(_scanWedgeWatchStopEvent, WinApi.EventFlags.Reset);
				_scanWedgeWatchThread.Start();
			}
		}

		public override void Terminate()
		{
			if (!_initialized) return;

			// The watcher is told to stop before the saved settings are restored, since its
			// CheckScanWedgeParameters would otherwise switch DecodeEnable and ResultType back.
			WinApi.EventModify(_scanWedgeWatchStopEvent, WinApi.EventFlags.Set);

			// Each saved setting is written back and then cleared, so a later Initialize records
			// fresh values.
			if (_prevTriggerEnabled != null)
			{
				DecodeApi.aDecodeSetTriggerEnable((bool)_prevTriggerEnabled);
				_prevTriggerEnabled = null;
			}

			if (_prevDecodeEnabled != null)
			{
				DecodeApi.aDecodeSetDecodeEnable((bool)_prevDecodeEnabled);
				_prevDecodeEnabled = null;
			}

			if (_prevResultType != null)
			{
				DecodeApi.aDecodeSetResultType((DecodeApi.ResultType)_prevResultType);
				_prevResultType = null;
			}

			if (_prevBeepEnabled != null)
			{
				DecodeApi.aDecodeSetBeepEnable((bool)_prevBeepEnabled);
				_prevBeepEnabled = null;
			}


			Subclassing.TerminateSubclass();

			// Stops any vibration still running before DeviceApi is released.
			DeviceApi.aVibratorOn(false);

			DecodeApi.DecodeApiDeinit();
			DeviceApi.DeviceApiDeinit();

			if (_scanWedgeWatchThread != null)
			{
				// Waits up to ScanWedgeWatchStopTimeout, one second, for the watcher to exit, then
				// aborts it.
				if (!_scanWedgeWatchThread.Join((int)Consts.ScanWedgeWatchStopTimeout.TotalMilliseconds))
				{
					_scanWedgeWatchThread.Abort();
				}
				_scanWedgeWatchThread = null;
			}

			_initialized = false;
		}

		/// <summary>
		/// Detects a Point Mobile terminal: both vendor DLLs must exist under \Windows, and
		/// DeviceApi must initialize and report a model number and a non-empty serial number. An
		/// unrecognized model still passes, recorded as TerminalModel.Unknown with a warning. This
		/// is where _model and _serialNumber are filled in for Model and SerialNumber.
		/// </summary>
		public override bool TestIfTerminalIsSupported()
		{
			if (!File.Exists(@"\Windows\PM_DeviceApi.dll"))
			{
				return false;
			}
			if (!File.Exists(@"\Windows\PM_DecodeApi.dll"))
			{
				return false;
			}

			if (DeviceApi.DeviceApiInit() == IntPtr.Zero)
			{
				return false;
			}

			string modelString;
			if (!DeviceApi.aDeviceGetModelNumber(out modelString))
			{
				return false;
			}

			if (!_knownModels.TryGetValue(modelString, out _model))
			{
				_log.WarnFormat("Неизвестная модель Point Mobile: \"{0}\"", modelString);
				_model = TerminalModel.Unknown;
			}

			if (!DeviceApi.aDeviceGetSerialNumber(out _serialNumber))
			{
				return false;
			}

			if (String.IsNullOrEmpty(_serialNumber))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Throws ScannerNotInitializedException before Initialize or after Terminate.
		/// </summary>
		private void CheckIfInitialized()
		{
			if (!_initialized)
			{
				throw new ScannerNotInitializedException();
			}
		}

		public override TerminalManufacturer Manufacturer
		{
			get
			{
				return TerminalManufacturer.PointMobile;
			}
		}

		public override TerminalModel Model
		{
			get
			{
				return _model;
			}
		}

		/// <summary>
		/// BuzzerOnly is claimed only when the model found by TestIfTerminalIsSupported is
		/// PointMobilePM200; options not listed return false.
		/// </summary>
		public override bool Supports(ReaderOptions Option)
		{
			switch (Option)
			{
				case ReaderOptions.SerialNumber:
				case ReaderOptions.ScanMode:
				case ReaderOptions.Vibrate:
                case ReaderOptions.Symbologies:
                case ReaderOptions.TimeOut:
                case ReaderOptions.Led:
				case ReaderOptions.Backlight:
					return true;

				case ReaderOptions.BuzzerOnly:
					if (Model == TerminalModel.PointMobilePM200)
						return true;
					else return false;

				default:
					return false;
			}
		}

		public override string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
		}

		/// <summary>
		/// Memory maps to the decoder's CONTINUOUS trigger mode, Continuous to AUTO and any other
		/// value to ONESHOT; reading back any mode other than CONTINUOUS or AUTO reports Laser.
		/// </summary>
		public override ScanMode ScanMode
		{
			get
			{
				CheckIfInitialized();

				DecodeApi.TriggerMode triggerMode;
				if (!DecodeApi.aDecodeGetTriggerMode(out triggerMode))
				{
					throw new Exception("Не удалось прочитать текущее значение режима сканирования: aDecodeGetTriggerMode вернула false.");
				}
				switch (triggerMode)
				{
					case DecodeApi.TriggerMode.DCD_TRIGGER_MODE_CONTINUOUS:
						return ScanMode.Memory;

					case DecodeApi.TriggerMode.DCD_TRIGGER_MODE_AUTO:
						return ScanMode.Continuous;

					default:
						return ScanMode.Laser;
				}
			}

			set
			{
				CheckIfInitialized();

				DecodeApi.TriggerMode triggerMode;
				switch (value)
				{
					case ScanMode.Memory:
						triggerMode = DecodeApi.TriggerMode.DCD_TRIGGER_MODE_CONTINUOUS;
						break;

					case ScanMode.Continuous:
						triggerMode = DecodeApi.TriggerMode.DCD_TRIGGER_MODE_AUTO;
						break;

					default:
						triggerMode = DecodeApi.TriggerMode.DCD_TRIGGER_MODE_ONESHOT;
						break;
				}

				if (!DecodeApi.aDecodeSetTriggerMode(triggerMode))
				{
					throw new Exception("Не удалось задать режим сканирования: aDecodeSetTriggerMode вернула false.");
				}
			}
		}

		/// <summary>
		/// Fills a BUZZER_SOUND with the given values and plays it; it does not call
		/// CheckIfInitialized.
		/// </summary>
		public override void PlayBuzzer(uint scale, uint volume, uint milliseconds)
		{
			DeviceApi.BUZZER_SOUND buzzerSound = new DeviceApi.BUZZER_SOUND()
			{
				scale = scale,
				volume = volume,
				millisecond = milliseconds
			};
			DeviceApi.aBuzzerPlay(buzzerSound);
		}

		/// <summary>
		/// Turns the vibrator on and queues a pool work item that waits the interval and then turns
		/// it off, unless _stopVibrateEvent is set first, in which case the work item returns
		/// because whoever set it has already switched the vibrator off.
		/// </summary>
		public override void Vibrate(TimeSpan interval)
		{
			CheckIfInitialized();

			// Fractions are truncated: 0.9 ms gives 0 and stops vibration, as does a zero or
			// negative interval.
			int ms = (int)interval.TotalMilliseconds;
			if (ms > 0)
			{
				// Reset so the new work item waits the full interval instead of returning at once
				// on a signal left by an earlier stop.
				_stopVibrateEvent.Reset();
				DeviceApi.aVibratorOn(true);
				ThreadPool.QueueUserWorkItem(
					state =>
						{
							if (_stopVibrateEvent.WaitOne(ms, false))
							{
								return;
							}
							_stopVibrateEvent.Set();
							DeviceApi.aVibratorOn(false);
						}
					);
			}
			else
			{
				_stopVibrateEvent.Set();
				DeviceApi.aVibratorOn(false);
			}
		}

		public override ISymbologies Symbologies
		{
			get
			{
				return _symbologies;
			}
		}

		/// <summary>
		/// Reads and writes the decoder's trigger timeout directly; a false return from the API
		/// becomes an exception.
		/// </summary>
		public override TimeSpan TimeOut
		{
			get
			{
				CheckIfInitialized();

				TimeSpan timeout;
				if (!DecodeApi.aDecodeGetTriggerTimeout(out timeout))
				{
					throw new Exception("Не удалось прочитать текущее значение таймаута сканирования: aDecodeGetTriggerTimeout вернула false.");
				}
				return timeout;
			}

			set
			{
				CheckIfInitialized();

				if (!DecodeApi.aDecodeSetTriggerTimeout(value))
				{
					throw new Exception("Не удалось задать таймаут сканирования: aDecodeSetTriggerTimeout вернула false.");
				}
			}
		}

		public override void EnableTrigger(bool enable)
		{
			CheckIfInitialized();

			DecodeApi.aDecodeSetTriggerEnable(enable);
		}

		/// <summary>
		/// The setter keeps the two sound sources apart: StandardTerminalSound turns on the
		/// terminal beep and clears PlayInternalGoodReadSound, InternalWinBarcodeLibSound does the
		/// reverse, and Mute turns both off. It does not require Initialize.
		/// </summary>
		public override GoodReadSoundMode GoodReadSound
		{
			get
			{
				return _soundMode;
			}

			set
			{
				_soundMode = value;

				BarcodeReader.PlayInternalGoodReadSound =
					(_soundMode == GoodReadSoundMode.InternalWinBarcodeLibSound);

				DecodeApi.aDecodeSetBeepEnable(
					_soundMode == GoodReadSoundMode.StandardTerminalSound
					);
			}
		}

		/// <summary>
		/// Only the green LED is driven.
		/// </summary>
		public override void SetLed(bool isOn)
		{
			CheckIfInitialized();

			if (isOn)
			{
				DeviceApi.aLedSet(DeviceApi._LED_CONTROL.LED_CONTROL_GREEN_ON);
			}
			else
			{
				DeviceApi.aLedSet(DeviceApi._LED_CONTROL.LED_CONTROL_GREEN_OFF);
			}
		}

		public override void SetBacklight(bool isOn)
		{
			CheckIfInitialized();

			DeviceApi.aBacklightSetEnable(isOn);
		}

		/// <summary>
		/// Hook for the subclassed window; it returns IntPtr.Zero in every case, including messages
		/// it does not handle.
		/// </summary>
		private IntPtr OnDecodeDoneMessage(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			if (uMsg == DecodeApi.Consts.WM_DECODE_DONE)
			{
				// Results that arrive after Terminate are ignored.
				if (!_initialized) return IntPtr.Zero;

				// A message with a non-zero lParam is skipped without reading a result.
				if (lParam != IntPtr.Zero) return IntPtr.Zero;

				DecodeApi.DECODE_RESULT decodeResult;
				if (DecodeApi.aDecodeGetResult(out decodeResult))
				{
					string barcode;
					// The extended value is preferred; if both values are empty the message is
					// dropped.
					if (!String.IsNullOrEmpty(decodeResult.wcsDecodeValueEx))
					{
						barcode = decodeResult.wcsDecodeValueEx;
					}
					else if (!String.IsNullOrEmpty(decodeResult.wcsDecodeValue))
					{
						barcode = decodeResult.wcsDecodeValue;
					}
					else
					{
						return IntPtr.Zero;
					}

					Symbology barcodeType;
					// An id with no mapping is logged with a warning and forwarded as
					// Symbology.Unknown rather than dropped.
					if (!_symIdToSymbolody.TryGetValue((DecodeApi.SymbologyId)decodeResult.dwSymType, out barcodeType))
					{
						if (!Enum.IsDefined(typeof(DecodeApi.SymbologyId), decodeResult.dwSymType))
						{
							_log.WarnFormat("Считан штрихкод \"{0}\" неподдерживаемого типа {1}", barcode, (DecodeApi.SymbologyId)decodeResult.dwSymType);
						}
						else
						{
							_log.WarnFormat("Считан штрихкод \"{0}\" неизвестного типа {1}", barcode, decodeResult.dwSymType);
						}

						barcodeType = Symbology.Unknown;
					}

					BarcodeReader.BarcodeProcessor.BeginProcessBarcode(barcode, barcodeType);
				}
			}

			return IntPtr.Zero;
		}


		/// <summary>
		/// QR, DataMatrix and Aztec depend on the module's 2D capability, which is read in
		/// Initialize and stays false before it; every other symbology is supported exactly when it
		/// has a decoder id.
		/// </summary>
		internal bool IsSymbologySupported(Symbology symbology)
		{
			switch (symbology)
			{
				case Symbology.QR:
				case Symbology.DataMatrix:
				case Symbology.Aztec:
					return _supports2D;
			}

			return _symbologiesToSymId.ContainsKey(symbology);
		}

		/// <summary>
		/// Throws NotSupportedException both for a symbology without a decoder id and for a failed
		/// API read.
		/// </summary>
		internal bool IsSymbologyEnabled(Symbology symbology)
		{
			CheckIfInitialized();

			DecodeApi.SymbologyId symbologyId;
			if (!_symbologiesToSymId.TryGetValue(symbology, out symbologyId))
			{
				throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");
			}

			bool symbologyEnabled;
			if (!DecodeApi.aDecodeSymGetEnable(symbologyId, out symbologyEnabled))
			{
				throw new NotSupportedException("Ошибка определения включенности типа штрихкодов " + symbology + ": aDecodeSymGetEnable вернула false.");
			}

			return symbologyEnabled;
		}

		/// <summary>
		/// Same lookup and errors as IsSymbologyEnabled, but writes the enable flag.
		/// </summary>
		internal void EnableSymbology(Symbology symbology, bool enabled)
		{
			CheckIfInitialized();

			DecodeApi.SymbologyId symbologyId;
			if (!_symbologiesToSymId.TryGetValue(symbology, out symbologyId))
			{
				throw new NotSupportedException("Тип штрихкодов " + symbology + " не поддерживается.");
			}

			if (!DecodeApi.aDecodeSymSetEnable(symbologyId, enabled))
			{
				throw new NotSupportedException("Ошибка включения/отключения типа штрихкодов " + symbology + ": aDecodeSymSetEnable вернула false.");
			}
		}

		/// <summary>
		/// Runs on the PMScanWedge thread: opens the Scan Wedge key under HKEY_CURRENT_USER, arms a
		/// notification for value changes on that key alone, and re-applies the needed decoder
		/// settings once at start and after each change. A failure to open or arm is logged and
		/// ends the thread, and the finally block closes whichever handles were obtained.
		/// </summary>
		private void ScanWedgeWatchThreadProc()
		{
			IntPtr regKey = WinApi.Handle.INVALID_HANDLE_VALUE;
			IntPtr changeNotifier = WinApi.Handle.INVALID_HANDLE_VALUE;
			try
			{
				int err = WinApi.RegOpenKeyEx(WinApi.RegKeys.HKEY_CURRENT_USER, Consts.ScanWedgeSettingsRegKey, 0, 0, out regKey);
				if (err != WinApi.Errors.ERROR_SUCCESS)
				{
					_log.WarnFormat("PM: RegOpenKeyEx вернула ошибку: {0}", err);
					return;
				}

				changeNotifier = WinApi.CeFindFirstRegChange(regKey, false, WinApi.NotifyFilter.REG_NOTIFY_CHANGE_LAST_SET);
				if (changeNotifier == WinApi.Handle.INVALID_HANDLE_VALUE)
				{
					_log.WarnFormat("PM: CeFindFirstRegChange вернула ошибку: {0}", Marshal.GetLastWin32Error());
					return;
				}

				CheckScanWedgeParameters();

				// Index 0 is the registry notifier and index 1 the stop event, matching the
				// WAIT_OBJECT_0 checks below; when both are signaled the lower index, the
				// notifier, is reported first.
				IntPtr[] handles = new IntPtr[] { changeNotifier, _scanWedgeWatchStopEvent };

				while (true)
				{
					int wait = WinApi.WaitForMultipleObjects(handles.Length, handles, false, WinApi.Time.INFINITE);
					if (wait == WinApi.WaitResult.WAIT_OBJECT_0 + 1)
					{
						// закрывается приложение - выходим
						break;
					}
					else if (wait == WinApi.WaitResult.WAIT_OBJECT_0)
					{
						// сработала функция регистрации
						CheckScanWedgeParameters();
						// Re-arms the notification so the next change signals the handle again.
						WinApi.CeFindNextRegChange(changeNotifier);
					}
					else if (wait == WinApi.WaitResult.WAIT_TIMEOUT)
					{
						// это невозможно: таймаут -1
						continue;
					}
					else
					{
						// ошибка wait - прекращаем
						break;
					}
				}
			}
			catch (Exception ex)
			{
				_log.Warn("Ошибка в ScanWedgeWatchThreadProc", ex);
			}
			finally
			{
				if (changeNotifier != WinApi.Handle.INVALID_HANDLE_VALUE)
				{
					WinApi.CeFindCloseRegChange(changeNotifier);
				}
				if (regKey != WinApi.Handle.INVALID_HANDLE_VALUE)
				{
					WinApi.RegCloseKey(regKey);
				}
			}
		}

		private void CheckScanWedgeParameters()
		{
			// Программа Scan Wedge меняет некоторые параметры библиотеки DecodeApi.dll - выставляет параметры
			// для правильного позиционирования курсора в Excel - Column = и Row =.

			// DecodeApi.dll должна работать в режиме DCD_RESULT_USERMSG, иначе невозможно обрабатывать события сканирования

			// Таким образом, для обеспечения паралелльной работы с Scan Wedge требуется мониторинг изменения настроек,
			// ибо состояние Scan Wedge переключается постоянно.

			bool decodeEnabled;
			// Each setting is written only when it can be read and differs from what is required,
			// so a change that leaves them intact costs just two reads.
			if (DecodeApi.aDecodeGetDecodeEnable(out decodeEnabled) && !decodeEnabled)
			{
				_log.Debug("PM: восстанавливается параметр DecodeEnable");
				DecodeApi.aDecodeSetDecodeEnable(true);
			}

			DecodeApi.ResultType prevResultType;
			if (DecodeApi.aDecodeGetResultType(out prevResultType) && prevResultType != DecodeApi.ResultType.DCD_RESULT_USERMSG)
			{
				_log.DebugFormat("PM: восстанавливается параметр ResultType (текущее значение {0})", prevResultType);
				// The result target is set before the type, in the same order as Initialize.
				DecodeApi.aDecodeSetResultTarget(Subclassing.WindowHandle);
				DecodeApi.aDecodeSetResultType(DecodeApi.ResultType.DCD_RESULT_USERMSG);
			}
		}

		/// <summary>
		/// Fixed values for the watch thread: how long Terminate waits for it to exit and the
		/// HKEY_CURRENT_USER subkey it monitors.
		/// </summary>
		static private class Consts
		{
			static internal readonly TimeSpan ScanWedgeWatchStopTimeout = TimeSpan.FromSeconds(1);

			static internal readonly string ScanWedgeSettingsRegKey = @"ControlPanel\BScanner";
		}
	}
}
