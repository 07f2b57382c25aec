using System.IO;
using System.Reflection;
using BraroLin.Barcode;
using Xunit;

namespace Adapters.Tests
{
	public class AdapterLoadingTests
	{
		// Как BraroLin.Terminal: сборка адаптера берётся из папки BraroLin.Terminal.dll,
		// экземпляр — статическим GetInstance(IBarcodeProcessor).
		[Theory]
		[InlineData("HoneywellAdapter.dll", "BraroLin.Barcode.HoneywellAdapter.HoneywellDolphin70E")]
		[InlineData("SymbolAdapter.dll", "BraroLin.Barcode.SymbolMotorola.Adapter.SymbolAdapter")]
		[InlineData("VelraraAdapter.dll", "BraroLin.Barcode.VelraraAdapter.Pegaso")]
		public void AdapterIsLoadedBesideBraroLinTerminal(string fileName, string className)
		{
			// The folder is taken from the module path of the assembly holding ReaderBase, so the
			// adapter DLLs must be copied beside it for LoadFrom to find them.
			string folder = Path.GetDirectoryName(typeof(ReaderBase).Assembly.GetModules()[0].FullyQualifiedName);
			Assembly adapter = Assembly.LoadFrom(Path.Combine(folder, fileName));

			// Passing true makes GetType throw when the class is missing, so a renamed adapter
			// class fails here and not later with a null reference.
			MethodInfo getInstance = adapter.GetType(className, true).GetMethod("GetInstance");
			object processor = typeof(BarcodeReader).GetProperty("BarcodeProcessor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
			object reader = getInstance.Invoke(null, new object[] { processor });

			Assert.IsAssignableFrom<ReaderBase>(reader);
			Assert.Equal(className, reader.GetType().FullName);
		}
	}
}
