/*
 * Defines prerequisite checks that run against a connected device. The abstract base reads the
 * shared title, action and optional componentName attributes. AppPrerequisite adds an id and looks
 * for it in the device registry under SOFTWARE\Apps; it passes only when that app's key opens and
 * its Instl value is a nonzero 32-bit integer.
 */
using System.Windows.Forms;
using System.Xml;
using System;

using BraroLin.Common.ActiveSync;
using BraroLin.Terminal.Installation;
using log4net;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal abstract class Prerequisite
	{
		#region Methods
		public abstract bool Test(Device device);
		#endregion


		#region Properties
		public string Title
		{
			get;
			set;
		}
		public PrerequisiteAction Action
		{
			get;
			set;
		}
		public string ComponentName
		{
			get;
			set;
		}
		#endregion


		protected InstallationScript _parentScript;

		/// <summary>
		/// Reads common attributes and elements and stores them in a new prerequisite instance.
		/// </summary>
		/// <param name="node">Prerequisity element, either Prerequisity or App.</param>
		protected Prerequisite(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
		{
			_parentScript = parentScript;
			Title = node.Attributes["title"].Value;
			// With ignoreCase set to true, any casing of a PrerequisiteAction name is accepted; a
			// missing title or action attribute throws before this point is passed.
			Action = (PrerequisiteAction)Enum.Parse(typeof(PrerequisiteAction), node.Attributes["action"].Value, true);

			XmlAttribute componentName = node.Attributes["componentName"];
			ComponentName = componentName != null ? componentName.Value : null;
		}
	}

	internal class AppPrerequisite : Prerequisite
	{
		public AppPrerequisite(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
			: base(parentScript, node, nm)
		{
			AppId = node.Attributes["id"].Value;
		}

		public override bool Test(Device device)
		{
			// SOFTWARE\Apps
			using (RapiRegistryKey rootKey = device.Registry.OpenKey(RegistryRootKeys.HKEY_LOCAL_MACHINE, Consts.AppMgrKey, false, false))
			{
				// A disposed key is treated as a missing one, so the check fails instead of
				// reading from it.
				if (rootKey.IsDisposed)
				{
					return false;
				}

				// SOFTWARE\Apps\<AppId>\Instl != 0
				using (RapiRegistryKey appKey = rootKey.OpenSubKey(AppId, false, false))
				{
					if (appKey.IsDisposed)
					{
						return false;
					}

					// The default of 0 makes a missing Instl value fail; a value stored as any
					// type other than Int32 also fails.
					object index = appKey.GetValue("Instl", 0);
					return index is Int32 && (Int32)index != 0;
				}
			}
		}

        #region ToString

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Title))
            {
                return Title;
            }
            return AppId;
        }
        #endregion
        #region Properties
        public string AppId
		{
			get;
			set;
		}

		#endregion


		internal static class Consts
		{
			internal static readonly string AppMgrKey = @"SOFTWARE\Apps";
		}
	}
}
