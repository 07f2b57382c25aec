using System;
using System.Reflection;
using BraroLin.Barcode;
using BraroLin.Barcode.HoneywellAdapter;
using HHP.DataCollection.Decoding;
using Xunit;

namespace Adapters.Tests
{
	// Считыватели Honeywell на заменителях SDK (настройки декодера хранятся в памяти)
	public class HoneywellReaderTests
	{
		/// <summary>
		/// BarcodeProcessor is non-public and found by name, so renaming it breaks these tests only
		/// at run time.
		/// </summary>
		private static IBarcodeProcessor Processor()
		{
			return (IBarcodeProcessor)typeof(BarcodeReader).GetProperty("BarcodeProcessor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
		}

		[Fact]
		public void Dolphin7850InitializeEnablesEverySymbologyWithItsCheckDigit()
		{
			// Code128 is first written as enabled without CheckTransmit, so the later read shows
			// that Initialize added the check-digit flag.
			using (var config = new SymbologyConfig(SymID.Code128))
			{
				config.mask = BitMask.All;
				config.flags = SymFlags.Enabled;
				config.WriteConfig();
			}
			ReaderBase reader = HoneywellDolphin7850.GetInstance(Processor());
			reader.Initialize(ReaderType.Default);
			try
			{
				Assert.True(reader.Symbologies[Symbology.Code39].Enabled);
				using (var config = new SymbologyConfig(SymID.Code128))
				{
					config.mask = BitMask.All;
					config.ReadConfig(SetupType.Current);
					Assert.Equal(SymFlags.Enabled | SymFlags.CheckTransmit, config.flags);
				}
			}
			finally
			{
				reader.Terminate();
			}
		}

		[Fact]
		public void Dolphin70EScansAgainAfterTerminate()
		{
			ReaderBase reader = HoneywellDolphin70E.GetInstance(Processor());
			// The field is looked up by name; after a rename GetField returns null and the asserts
			// fail with a null reference.
			FieldInfo component = typeof(HoneywellDolphin70E).GetField("_decodeComponent", BindingFlags.NonPublic | BindingFlags.Instance);
			reader.Initialize(ReaderType.Default);
			object first = component.GetValue(reader);
			// TimeOut is set before Terminate to check that it survives into the next Initialize.
			reader.TimeOut = TimeSpan.FromSeconds(2);

			// The second Initialize must create a new decode component instead of reusing the one
			// from the first session.
			reader.Terminate();
			reader.Initialize(ReaderType.Default);
			try
			{
				Assert.NotNull(component.GetValue(reader));
				Assert.NotSame(first, component.GetValue(reader));
				Assert.Equal(TimeSpan.FromSeconds(2), reader.TimeOut);
			}
			finally
			{
				reader.Terminate();
			}
		}
	}
}
