using System;

namespace BraroLin.Barcode
{
  /// <summary>
  /// Параметры события BarcodeReader.RequestBarcodeFilter
  /// </summary>
  public class BarcodeFilterEventArgs : EventArgs
  {
    /// <summary>
    /// Barcode and symbology are set only in the constructor; handlers can change nothing but
    /// Cancel.
    /// </summary>
    private string _barcode;
    private Symbology _symbology;

    private bool _cancel;

    /// <summary>
    /// Создаёт новый экземпляр класса BarcodeFilterEventArgs
    /// с указанными параметрами события.
    /// </summary>
    internal BarcodeFilterEventArgs(string barcode, Symbology sym)
    {
      _barcode = barcode;
      _symbology = sym;
      // Starts false, so the scan is acted on unless a handler sets Cancel to true.
      this.Cancel = false;
    }

    /// <summary>
    /// Получает или задаёт признак невыполнения действий по реагированию
    /// на сканирование штрихкода.
    /// </summary>
    public bool Cancel
    {
      get { return _cancel; }
      set { _cancel = value; }
    }

    /// <summary>
    /// Считанное значение штрихкода.
    /// </summary>
    public string Barcode
    {
      get { return _barcode; }
    }

    /// <summary>
    /// Тип считанного штрихкода.
    /// </summary>
    public Symbology Symbology
    {
      get { return _symbology; }
    }
  }
}
