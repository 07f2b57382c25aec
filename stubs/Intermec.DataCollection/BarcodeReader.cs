// Заглушка SDK Intermec.DataCollection (Intermec CK3X): сканер без устройства.
// Включение символик хранится в памяти, событий считывания нет.
using System;

namespace Intermec.DataCollection
{
	public class BarcodeReadEventArgs : EventArgs
	{
		public string strDataBuffer;
		public int SymbologyDetail;
	}

	public delegate void BarcodeReadEventHandler(object sender, BarcodeReadEventArgs bre);

	public class SymbologyOption
	{
		public bool Enable { get; set; }
	}

	public class EanUpcOption
	{
		public bool EnableEan8 { get; set; }
		public bool EnableEan13 { get; set; }
		public bool EnableUPCA { get; set; }
		public bool EnableUPCE { get; set; }
	}

	public class SymbologyOptions
	{
		public readonly EanUpcOption EanUPC = new EanUpcOption();
		public readonly SymbologyOption Code39 = new SymbologyOption();
		public readonly SymbologyOption Interleaved2Of5 = new SymbologyOption();
		public readonly SymbologyOption Code2Of5 = new SymbologyOption();
		public readonly SymbologyOption Codabar = new SymbologyOption();
		public readonly SymbologyOption Msi = new SymbologyOption();
		public readonly SymbologyOption Plessey = new SymbologyOption();
		public readonly SymbologyOption Code128 = new SymbologyOption();
		public readonly SymbologyOption Code93 = new SymbologyOption();
		public readonly SymbologyOption Code11 = new SymbologyOption();
		public readonly SymbologyOption Telepen = new SymbologyOption();
		public readonly SymbologyOption Rss14 = new SymbologyOption();
		public readonly SymbologyOption RssLimited = new SymbologyOption();
		public readonly SymbologyOption RssExpanded = new SymbologyOption();
		public readonly SymbologyOption Datamatrix = new SymbologyOption();
		public readonly SymbologyOption QrCode = new SymbologyOption();
		public readonly SymbologyOption Aztec = new SymbologyOption();
	}

	public class BarcodeReader : IDisposable
	{
		public readonly SymbologyOptions symbology = new SymbologyOptions();

		public event BarcodeReadEventHandler BarcodeRead;

		public bool ScannerEnable { get; set; }
		public bool Reading { get; private set; }

		public void ThreadedRead(bool enable)
		{
			Reading = enable;
		}

		public void Dispose()
		{
			Reading = false;
			ScannerEnable = false;
		}
	}
}
