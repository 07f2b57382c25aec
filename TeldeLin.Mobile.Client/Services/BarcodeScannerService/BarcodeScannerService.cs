/*
 * Wraps the device barcode reader as an application service and passes each scan to a single
 * subscriber. Start must run first: it creates the hidden form and the BarcodeConsumer, and it
 * hooks the consumer's BarcodeRead event. Scans then go through OnConsumerBarcodeRead, which
 * handles the special control barcodes before anything else. Every other barcode goes only to the
 * newest subscriber, on the hidden form's thread when needed. TurnOff and TurnOn switch the
 * trigger and the subscription, guarded by _currentlyOn. SetSymbologies saves the original state
 * of each symbology it changes, so that Stop can put it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using log4net;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;
using BraroLin.Common;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.Terminal.Hardware;

namespace BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService
{
  /// <summary>
  /// Сервис сканирования штрихкодов.
  /// </summary>
  internal class BarcodeScannerService : IBarcodeScanningService, IApplicationService
  {
    /// <summary>
    /// Событие, которое возникает при сканировании штрихкода.
    /// </summary>
    public event EventHandler<BarcodeReadEventArgs> BarcodeScanned
    {
      add
      {
        if (value == null)
          return;
        // Each entry must be a single method so that one scan reaches exactly one handler.
        if (value.GetInvocationList().Length > 1)
          throw new InvalidOperationException("На событие BarcodeScanned можно подписать делегат с одним единственным методом!");

        // Inserting at index 0 puts the newest subscriber on top. OnConsumerBarcodeRead only calls
        // index 0, so earlier subscribers get nothing until the newer one unsubscribes.
        _subscribersStack.Insert(0, value);
      }
      remove
      {
        if (value == null) // отписываемого делегата нет, это не должно походить.
          throw new Exception("От события BarcodeScanned нужно отписывать конкретный обработчик.");

        // Removing a handler that was never added does nothing. Remove drops only the first equal
        // entry, so a handler added twice must be removed twice.
        if (_subscribersStack.Contains(value))
        {
          _subscribersStack.Remove(value);
        }
      }
    }

	#region Внутренние поля


    /// <summary>
    /// Стэк подписчиков. Верхний подписчик получает UI.
    /// </summary>
    private readonly List<EventHandler<BarcodeReadEventArgs>> _subscribersStack = new List<EventHandler<BarcodeReadEventArgs>>();

    /// <summary>
    /// Скрытая форма, чтобы вызывать пользовательские обработчики в её потоке.
    /// </summary>
	private Form _hiddenForm;

	/// <summary>
	/// Сканер. Производитель данных.
	/// </summary>
	private BarcodeConsumer _consumer;

    /// <summary>
    /// Включен ли сейчас на устройстве сканер.
    /// </summary>
    private bool _currentlyOn;

    /// <summary>
    /// Признак того только спец. штрихкоды к обработке.
    /// </summary>
    private bool _onlySpecialBarcodeRead;

    /// <summary>
    /// Текущие настройки доступности символик.
    /// </summary>
    private Dictionary<Symbology, bool> _enabledSymbologies = new Dictionary<Symbology, bool>();

    /// <summary>
    /// Доступности символик, которые поменялись и надо испавить на изначальные после работы.
    /// </summary>
    private Dictionary<Symbology, bool> _symbologiesToRevert = new Dictionary<Symbology, bool>();
	#endregion

    /// <summary>
    /// Запускает сканер штрихкодов.
    /// </summary>
    public void Start()
    {
      // The form is created on the thread that calls Start. Its InvokeRequired and Invoke later
      // decide which thread runs the subscriber handlers.
      _hiddenForm = new Form();

      // Подключение ридера
		BarcodeReader.InitializeReader();

      Program.Log.InfoFormat("Терминал {0}", BarcodeReader.SerialNumber);

		_consumer = new BarcodeConsumer();

	    _consumer.BarcodeRead += OnConsumerBarcodeRead;
      // The flag starts true because the consumer handler has just been attached. TurnOnScanner
      // relies on it not to attach the handler a second time.
      _currentlyOn = true;

      PowerTracker.PowerOn += PowerTracker_PowerOn;
      PowerTracker.Start(false);

      if (BarcodeReader.CurrentReader.Manufacturer == (TerminalManufacturer)6)
      {
        // Symphony Barcode Reader выключается через 30 секунд по умолчанию.
        var symbology = BarcodeReader.CurrentReader.Symbologies[Symbology.GS1DataBar14StackedOmnidirectional];
        // Masking with the complement clears only this flag bit and leaves the symbology's other
        // options as they were.
        symbology.Options &= ~SymbologyFlags.IsDataBarTimeoutEnabled;
      }
    }

    private void PowerTracker_PowerOn()
    {
    }

    /// <summary>
    /// Перезапускает ридер штрихкодов.
    /// </summary>
    private static void ResetReader()
    {
      BarcodeReader.TerminateReader();
      Thread.Sleep(500);
      BarcodeReader.InitializeReader();
    }

    /// <summary>
    /// Срабатывает при считывании ШК.
    /// </summary>
    private void OnConsumerBarcodeRead(object sender, BarcodeReadEventArgs e)
    {
      // Control barcodes are checked first, so they take effect even in special-only mode or when
      // nobody is subscribed.
      if (HandleSpecialBarcode(e.Barcode))
		{
		  return;
		}

	  // In special-only mode every ordinary barcode is dropped before it reaches a subscriber.
	  if (_onlySpecialBarcodeRead)
      {
        return;
      }

      if (_subscribersStack.Count <= 0)
      {
        return;
      }

      var subscriber = _subscribersStack[0];

      // Invoke runs the handler on the hidden form's thread and blocks until it returns. When the
      // read already arrives on that thread, the handler is called directly.
      if (_hiddenForm.InvokeRequired)
      {
        _hiddenForm.Invoke(new Action(delegate
                             {
                               subscriber.Invoke(sender, e);
                             }));
      }
	    else
	    {
		    subscriber.Invoke(sender, e);
	    }
    }

      private bool HandleSpecialBarcode(string barcode)
	{
	  var handled = false;
	  try
	  {
		// Off the UI thread, the exit is posted with BeginInvoke so the read thread does not
		// block. The UI thread then sleeps 250 ms before exiting.
		if (barcode == "ExitQuit")
		{
		  if (_hiddenForm.InvokeRequired)
		  {
			_hiddenForm.BeginInvoke(new ThreadStart(delegate
		                                {
		                                  Thread.Sleep(250);
		                                  Application.Exit();
		                                }));
		  }
		  else
		  {
			Application.Exit();
		  }

		  return handled = true;
		}
		if (barcode == "LockTaskbar")
		{
		  Utils.LockTaskbar();
		  return handled = true;
		}
		if (barcode == "UnlockTaskbar")
		{
		  Utils.UnlockTaskbar();
		  return handled = true;
		}
	    return handled = false;
	  }
	  finally
	  {
	  }
	}

	/// <summary>
    /// Отключает сканнер штрихкодов.
    /// </summary>
    /// <remarks>
    /// Этот метод вызывается в случае, когда нужно отключить сканнер, чтобы во время команды не пришел запрос на сканирование штрихкода.
    /// </remarks>
    public void TurnOffScanner()
    {
      TurnOffScanner(allowToReadSpecialBarcode: false);
    }

    /// <summary>
    /// Отключает сканнер штрихкодов.
    /// </summary>
    /// <param name="allowToReadSpecialBarcode">Включает/выключает спец. штрихкоды.</param>
    public void TurnOffScanner(bool allowToReadSpecialBarcode)
    {
      // With false the scanner is fully switched off: the trigger is disabled and the read handler
      // detached. A repeated call returns early because _currentlyOn is already false.
      if (allowToReadSpecialBarcode == false)
      {
        if (_currentlyOn == false)
        {
          return;
        }

        _currentlyOn = false;

        if (_consumer != null)
        {
          // Выключаем/включаем тригер, чтобы выключить/включить сканнер
          _consumer.CurrentReader.EnableTrigger(false);
          _consumer.BarcodeRead -= OnConsumerBarcodeRead;
        }
      }
      else
      {
        // With true nothing is switched off. Only the special-only flag is set, so reading
        // continues but ordinary barcodes are dropped.
        _onlySpecialBarcodeRead = allowToReadSpecialBarcode;
      }
    }

    /// <summary>
    /// Включает сканнер штрихкодов.
    /// </summary>
    public void TurnOnScanner()
    {
      TurnOnScanner(onlySpecialBarcodeRead: false);
    }

    /// <summary>
    /// Включает сканнер.
    /// </summary>
    /// <param name="onlySpecialBarcodeRead">Указывает включены/выключены спец. штрихкоды.</param>
    public void TurnOnScanner(bool onlySpecialBarcodeRead)
    {
      // The flag is set even when the scanner is already on, so this overload can also switch
      // special-only mode by itself.
      _onlySpecialBarcodeRead = onlySpecialBarcodeRead;

      // The early return keeps the read handler from being attached twice, which would deliver
      // every scan twice.
      if (_currentlyOn)
      {
        return;
      }

      _currentlyOn = true;

      if (_consumer != null)
      {
        _consumer.CurrentReader.EnableTrigger(true);
        _consumer.BarcodeRead += OnConsumerBarcodeRead;
      }
    }

    /// <summary>
    /// The helper turns the scanner off now and on again when disposed, which suits a using block.
    /// Disposing also clears special-only mode, because it calls TurnOnScanner with false.
    /// </summary>
    public ScannerTurnOffHelper GetScannerTemporaryOff()
    {
      return new ScannerTurnOffHelper(this);
    }


    /// <summary>
    /// Останавливает сканнер штрихкодов.
    /// </summary>
    public void Stop()
    {
      {
        foreach (var keyValuePair in _symbologiesToRevert)
        {
          var symbology = BarcodeReader.CurrentReader.Symbologies[keyValuePair.Key];
          if(symbology.Supported)
            symbology.Enabled = keyValuePair.Value;
        }

        _symbologiesToRevert.Clear();
        PowerTracker.Stop();
      }

      BarcodeReader.TerminateReader();

      // Once the consumer is null, TurnOnScanner and TurnOffScanner only change flags until Start
      // runs again.
      _consumer = null;
      _subscribersStack.Clear();
      _currentlyOn = false;
    }

    /// <summary>
    /// The argument is the complete desired set. Symbologies tracked earlier but missing from it
    /// are restored to their saved state and forgotten.
    /// </summary>
    public void SetSymbologies(IDictionary<Symbology, bool> symbologies)
    {
      if (BarcodeReader.CurrentReader.Supports(ReaderOptions.Symbologies) == false)
      {
        return;
      }

      // ToList copies the keys so that entries can be removed from _enabledSymbologies inside the
      // loop.
      foreach (var symbology in _enabledSymbologies.Keys.ToList())
      {
        if (!symbologies.ContainsKey(symbology))
        {
          _enabledSymbologies.Remove(symbology);
          bool wasEnabledBeforeChanging;
          if (_symbologiesToRevert.TryGetValue(symbology, out wasEnabledBeforeChanging))
          {
            _symbologiesToRevert.Remove(symbology);
            Program.Log.DebugFormat("Восстанавливается дефолтная доступность {0} = {1}", symbology, wasEnabledBeforeChanging);
            var currentSymbology = BarcodeReader.CurrentReader.Symbologies[symbology];
            if(currentSymbology.Supported)
              currentSymbology.Enabled = wasEnabledBeforeChanging;
          }
        }
      }


      foreach (var kvp in symbologies)
      {
        bool enabled;
        // A symbology is changed only if it is new or its wanted value differs. For example,
        // tracked {Code128: true} with input {Code128: true} changes nothing.
        if (!_enabledSymbologies.TryGetValue(kvp.Key, out enabled) || enabled != kvp.Value)
        {
          Program.Log.DebugFormat("Доступность {0} меняется на {1}", kvp.Key, kvp.Value);
          var currentSymbology = BarcodeReader.CurrentReader.Symbologies[kvp.Key];

          if (!currentSymbology.Supported)
          {
            continue;
          }

          var wasEnabled = currentSymbology.Enabled;
          // The original state is saved only on the first change. If a call enables a symbology
          // and a later call disables it, Stop restores the value it had before either call.
          if (!_symbologiesToRevert.ContainsKey(kvp.Key))
            _symbologiesToRevert[kvp.Key] = wasEnabled;
          _enabledSymbologies[kvp.Key] = kvp.Value;
          currentSymbology.Enabled = kvp.Value;
        }
      }
    }

    private delegate void Action();

    }

}
