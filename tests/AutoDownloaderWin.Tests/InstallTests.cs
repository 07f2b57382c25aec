using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraroLin.Common.ActiveSync;
using BraroLin.Installation.AutoDownloaderWin;
using BraroLin.Installation.AutoDownloaderWin.Model;
using BraroLin.Stubs.ActiveSync;
using BraroLin.Terminal.Installation;
using Xunit;

namespace AutoDownloaderWin.Tests
{
	public class InstallTests : IDisposable
	{
		/// <summary>
		/// Client's InstallDir attribute applies on every device; MobileOnly is kept only on
		/// WindowsMobile, and its InstallDir element only on HoneywellDolphin6100.
		/// </summary>
		const string Script = @"<?xml version='1.0' encoding='utf-8'?>
<script xmlns='urn:brarolin-installation-script' xmlns:if='urn:brarolin-installation-variables'>
  <component name='NetCF' checked='false'>
    <cab filename='NETCFv35.cab' />
  </component>
  <component name='Client' checked='true' InstallDir='\Program Files\Client'>
    <prerequisites>
      <app id='NETCFv35' title='.NET CF' action='Install' componentName='NetCF' />
    </prerequisites>
    <cab filename='Client.cab' coldBootProtected='true' />
    <registrySet path='HKEY_LOCAL_MACHINE\Software\BraroLin\Server' value='127.0.0.1' />
    <registrySet path='HKEY_LOCAL_MACHINE\Software\BraroLin\Port' value='8000' type='DWord' />
  </component>
  <component name='Printing' checked='true'>
    <prerequisites>
      <app id='PrinterDriver' title='Драйвер принтера' action='Stop' />
    </prerequisites>
    <cab filename='Printing.cab' />
  </component>
  <component name='SymbolScanner' checked='true' if:Vendor='Symbol'>
    <cab filename='SymbolScanner.cab' />
  </component>
  <component name='MobileOnly' checked='false' if:Platform='WindowsMobile'>
    <InstallDir if:Model='HoneywellDolphin6100'>\IPSM\Mobile</InstallDir>
  </component>
</script>";

		/// <summary>
		/// Each test gets its own instance and so its own temp folder; Dispose deletes the folder
		/// with everything in it.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "adw-" + Guid.NewGuid().ToString("N"));
		private readonly string _scriptFile;

		public InstallTests()
		{
			Directory.CreateDirectory(_dir);
			_scriptFile = Path.Combine(_dir, "Script.xml");
			File.WriteAllText(_scriptFile, Script);
			// The cab contents are just their own names, because only the presence of each file
			// matters to these tests.
			foreach (string cab in new[] { "NETCFv35.cab", "Client.cab", "Printing.cab", "SymbolScanner.cab" })
				File.WriteAllText(Path.Combine(_dir, cab), cab);
			// The imitated device is a Honeywell Dolphin 6100; Client.cab is later expected under
			// \Honeywell, the last field of this string.
			StubSettings.Folder = Path.Combine(_dir, "device");
			StubSettings.Terminal = @"Honeywell,HoneywellDolphin6100,D6100-0001,5.0,\Honeywell";
		}

		/// <summary>
		/// This also removes the imitated device folder, because it lies under _dir.
		/// </summary>
		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		[Fact]
		public void ScriptSelectsComponentsForDevice()
		{
			var script = new InstallationScript(_scriptFile);

			script.CurrentVendor = TerminalManufacturer.Honeywell;
			script.CurrentModel = TerminalModel.HoneywellDolphin6100;
			script.CurrentPlatform = Platform.WindowsCE5;
			// On Windows CE 5 from Honeywell, the Vendor and Platform conditions drop
			// SymbolScanner and MobileOnly; NetCF stays although unchecked, so checked does not
			// filter this list.
			Assert.Equal(new[] { "NetCF", "Client", "Printing" }, script.GetDeviceComponents().Select(c => c.Name));

			script.CurrentVendor = TerminalManufacturer.Symbol;
			script.CurrentPlatform = Platform.WindowsMobile5;
			// WindowsMobile5 satisfies Platform='WindowsMobile', and vendor Symbol adds
			// SymbolScanner.
			Assert.Equal(new[] { "NetCF", "Client", "Printing", "SymbolScanner", "MobileOnly" }, script.GetDeviceComponents().Select(c => c.Name));

			// Components keep script order: index 1 is Client and index 4 is MobileOnly.
			Component client = script.Components[1];
			// Client's InstallDir has no condition, so AreMet holds without arguments.
			Assert.True(client.InstallDir.Single().Conditions.AreMet());
			Assert.Equal(PrerequisiteAction.Install, client.Prerequisites.Single().Action);
			Assert.Equal(RegistryValueType.DWord, client.RegistryEntries[1].ValueType);
			Assert.Same(client, client.Cabs[0].ParentComponent);
			// MobileOnly's InstallDir needs model HoneywellDolphin6100, so SymbolMC70 fails it
			// even on WindowsMobile5.
			Assert.False(script.Components[4].InstallDir.Single().Conditions.AreMet(TerminalManufacturer.Symbol, TerminalModel.SymbolMC70, Platform.WindowsMobile5));
		}

		[Fact]
		public void InstallPutsCabAndRegistryOnDeviceAndStopsOnMissingPrerequisite()
		{
			using (var desktop = new ActiveSyncDesktop())
			using (var form = new frmMain(new[] { _scriptFile }))
			{
				Device device = desktop.ConnectedDevices.Single();

				// NetCF is installed as Client's prerequisite. Printing's Stop prerequisite is not
				// met, so Printing's cab is neither copied nor marked installed.
				List<Component> installed = form.Install(device);

				Assert.Equal(new[] { "NetCF", "Client" }, installed.Select(c => c.Name));
				Assert.True(device.File.Exists(@"\Honeywell\Client.cab"));
				Assert.Equal("127.0.0.1", device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Software\BraroLin", "Server", null));
				// type='DWord' makes Port an integer 8000, not the string "8000".
				Assert.Equal(8000, device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Software\BraroLin", "Port", null));
				// Instl = 1 under SOFTWARE\Apps\<cab name> marks an installed cab; the default 0
				// means that no value exists.
				Assert.Equal(1, device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"SOFTWARE\Apps\Client", "Instl", 0));
				Assert.Equal(1, device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"SOFTWARE\Apps\NETCFv35", "Instl", 0));
				Assert.Equal(0, device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"SOFTWARE\Apps\Printing", "Instl", 0));
				Assert.False(device.File.Exists(@"\Printing.cab"));
			}
		}

		[Fact]
		public void CabIsNotInstalledWhenStorageCannotBeFreed()
		{
			using (var desktop = new ActiveSyncDesktop())
			{
				var manager = new InstallationManager(desktop.ConnectedDevices.Single());

				// 1UL << 40 is 1,099,511,627,776, far beyond the imitated storage, so no cab may
				// be left behind and no Instl value may be written.
				InstallResult result = manager.DeployAndInstallCab("Printing.cab", _dir, null, null, 10, true, true, 1UL << 40, false);

				Assert.Equal(InstallResult.Failed, result);
				Assert.False(manager.Device.File.Exists(@"\Honeywell\Printing.cab"));
				Assert.Equal(0, manager.Device.Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"SOFTWARE\Apps\Printing", "Instl", 0));
			}
		}
	}
}
