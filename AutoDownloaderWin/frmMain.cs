using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using BraroLin.Common.ActiveSync;
using BraroLin.Common.Translation;
using BraroLin.Installation.AutoDownloaderWin.Model;
using BraroLin.Terminal.Installation;
using log4net;



namespace BraroLin.Installation.AutoDownloaderWin
{
	/// <summary>
	/// Главное окно: ждет подключения терминала по ActiveSync, показывает компоненты сценария
	/// для этого терминала и устанавливает выбранные.
	/// </summary>
	internal class frmMain : Form
	{
		/// <summary>
		/// Passed unchanged to DeployAndInstallCab for every CAB.
		/// </summary>
		private const int CabInstallTimeout = 300;

		#region Construction

		public frmMain(string[] args)
		{
			Text = "Установка программ на терминал";
			ClientSize = new Size(480, 360);
			_components = new CheckedListBox { Dock = DockStyle.Top, Height = 150, CheckOnClick = true };
			_progress = new ProgressBar { Dock = DockStyle.Top };
			_log = new ListBox { Dock = DockStyle.Fill };
			// The Fill control comes first, so it is docked last and takes the space left below
			// the two Top controls. _components ends up above _progress.
			Controls.AddRange(new Control[] { _log, _progress, _components });
			// Copies the new check state into the component so that _script.Save stores the
			// selection.
			_components.ItemCheck += (s, e) => ((Component)_components.Items[e.Index]).Checked = e.NewValue == CheckState.Checked;

			string languageFile = Path.Combine(ProgramEntryPoint.AppPath ?? string.Empty, "AutoDownloaderWin.lng");
			if (File.Exists(languageFile))
			{
				TranslationTools.SetLanguageFile(languageFile);
				TranslationTools.TranslateForm(this);
			}

			// Throws if the script is missing or fails schema validation, before any device is
			// touched.
			_script = new InstallationScript(args.Length > 0 ? args[0] : Path.Combine(ProgramEntryPoint.AppPath ?? string.Empty, "Script.xml"));
			_desktop = new ActiveSyncDesktop();
			// Runs on the UI thread, because ActiveSyncDesktop marshals device events there.
			// ActiveSyncDesktop discards any exception thrown from this handler.
			_desktop.DeviceConnected += (s, e) => InstallAndClose(e.Device);
		}

		#endregion


		#region Implementation

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Log("Ожидание подключения терминала...");
			// A terminal already connected at startup is handled at once. Only the first one is
			// installed, and then the form closes.
			foreach (Device device in _desktop.ConnectedDevices)
			{
				InstallAndClose(device);
				break;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_desktop.Dispose();
			base.OnFormClosed(e);
		}

		private void InstallAndClose(Device device)
		{
			Install(device);
			Close();
		}

		/// <summary>
		/// Устанавливает на терминал выбранные компоненты сценария и сохраняет выбор.
		/// </summary>
		/// <returns>Установленные компоненты.</returns>
		internal List<Component> Install(Device device)
		{
			InstallationManager manager = new InstallationManager(device);
			// These must be set before GetDeviceComponents, which checks conditions against them.
			_script.CurrentVendor = manager.Manufacturer;
			_script.CurrentModel = manager.Model;
			_script.CurrentPlatform = device.GetDevicePlatform();
			Log(string.Format("Терминал {0} {1}, серийный номер {2}, платформа {3}", manager.Manufacturer, manager.Model, manager.SerialNumber, _script.CurrentPlatform));

			_components.Items.Clear();
			foreach (Component component in _script.GetDeviceComponents())
			{
				_components.Items.Add(component, component.Checked);
			}

			List<Component> installed = new List<Component>();
			_progress.Maximum = _components.CheckedItems.Count;
			// The checked items are copied before installing starts. Components pulled in as
			// Install prerequisites are also installed, but they do not advance the progress bar.
			foreach (Component component in new List<Component>(Util.CastEnum<Component>(_components.CheckedItems)))
			{
				InstallComponent(manager, component, installed);
				_progress.Value++;
			}
			// The script is saved even when some components failed. The return value lists only
			// the components that succeeded.
			_script.Save();
			Log("Установка завершена.");
			return installed;
		}

		private bool InstallComponent(InstallationManager manager, Component component, List<Component> installed)
		{
			// A component already installed, for example as another component's prerequisite, is
			// not installed twice.
			if (installed.Contains(component))
			{
				return true;
			}
			if (!CheckPrerequisites(manager, component, component.Prerequisites, installed))
			{
				return false;
			}
			foreach (CabFile cab in component.Cabs)
			{
				// A CAB whose conditions or prerequisites fail is skipped, but the component still
				// counts as installed.
				if (!cab.Conditions.AreMet() || !CheckPrerequisites(manager, component, cab.Prerequisites, installed))
				{
					continue;
				}
				// The CAB's own entries take precedence over the component's. If nothing matches,
				// no destination is passed.
				InstallDirectory dir = cab.InstallDir.Find(d => d.Conditions.AreMet()) ?? component.InstallDir.Find(d => d.Conditions.AreMet());
				Log(string.Format("Установка {0} ({1})...", cab, component.DisplayName));
				InstallResult result = manager.DeployAndInstallCab(cab.FileName, _script.SourceDir, null, dir != null ? dir.Destination : null,
					CabInstallTimeout, cab.ColdBootProtected ?? false, true, cab.PreInstallSize, dir != null && (dir.ClearBeforeInstall ?? false));
				Log(string.Format("{0}: {1}", cab, result));
				// Any result other than OK stops here. Later CABs and registry values are skipped,
				// and the component is not added to installed.
				if (result != InstallResult.OK)
				{
					return false;
				}
			}
			foreach (RegistrySet reg in component.RegistryEntries)
			{
				if (!reg.Conditions.AreMet())
				{
					continue;
				}
				// For example, "HKEY_LOCAL_MACHINE\Software\A\Name" gives root HKEY_LOCAL_MACHINE,
				// key "Software\A" and value "Name". At least two segments are needed; with
				// exactly two, the value sits directly under the root.
				string[] parts = reg.Path.Split('\\');
				RegistryRootKeys root = (RegistryRootKeys)Enum.Parse(typeof(RegistryRootKeys), parts[0], true);
				string keyPath = string.Join("\\", parts, 1, parts.Length - 2);
				// DWord text must parse as a signed 32-bit integer in the current culture.
				object value = reg.ValueType == RegistryValueType.DWord ? (object)int.Parse(reg.Value) : reg.Value;
				manager.Device.Registry.SetValue(root, keyPath, parts[parts.Length - 1], value);
				Log(string.Format("Реестр: {0} = {1}", reg.Path, reg.Value));
			}
			installed.Add(component);
			return true;
		}

		private bool CheckPrerequisites(InstallationManager manager, Component component, Prerequisites prerequisites, List<Component> installed)
		{
			foreach (Prerequisite prerequisite in prerequisites)
			{
				if (prerequisite.Test(manager.Device))
				{
					continue;
				}
				// Warn only logs. Stop fails the check, and so does Install when no component has
				// that Name.
				if (prerequisite.Action == PrerequisiteAction.Warn)
				{
					Log(string.Format("Внимание: на терминале нет {0}", prerequisite));
					continue;
				}
				Component required = prerequisite.Action == PrerequisiteAction.Install ? _script.Components.Find(c => c.Name == prerequisite.ComponentName) : null;
				// After the required component is installed, the test runs again and must now
				// pass.
				if (required == null || !InstallComponent(manager, required, installed) || !prerequisite.Test(manager.Device))
				{
					Log(string.Format("На терминале нет {0}: {1} не устанавливается", prerequisite, component.DisplayName));
					return false;
				}
			}
			return true;
		}

		private void Log(string message)
		{
			_logger.Info(message);
			_log.Items.Add(message);
			_log.TopIndex = _log.Items.Count - 1;
			// Install runs synchronously on the UI thread. DoEvents lets the list and progress bar
			// repaint between steps.
			Application.DoEvents();
		}

		#endregion


		#region Fields

		private static readonly ILog _logger = LogManager.GetLogger("Installer");
		private readonly InstallationScript _script;
		private readonly ActiveSyncDesktop _desktop;
		private readonly CheckedListBox _components;
		private readonly ProgressBar _progress;
		private readonly ListBox _log;

		#endregion
	}
}
