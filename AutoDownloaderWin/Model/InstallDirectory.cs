/*
 * Describes one target directory, read either from an InstallDir element, which may carry
 * clearBeforeInstall and its own conditions, or from a plain InstallDir attribute, which gets an
 * empty Conditions that always passes. CreateDeviceSpecific copies only Destination into a new
 * parameterless instance, so its Conditions, ClearBeforeInstall and ParentScript stay null.
 */
using System.Xml;

using BraroLin.Common.ActiveSync;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal class InstallDirectory
	{
		#region Construction

		public InstallDirectory() 
		{
			// used for device-specific InstallDir
		}

		internal InstallDirectory(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
		{
			ParentScript = parentScript;
			// InnerText includes the text of any nested nodes and is used without trimming.
			Destination = node.InnerText;

			XmlAttribute clearBeforeInstallAttr = node.Attributes["clearBeforeInstall"];
			if (clearBeforeInstallAttr != null)
			{
				// ClearBeforeInstall stays null when the attribute is absent.
				ClearBeforeInstall = XmlConvert.ToBoolean(clearBeforeInstallAttr.Value);
			}

			Conditions = new Conditions(parentScript, node, nm);
		}

		internal InstallDirectory(InstallationScript parentScript, XmlAttribute attr, XmlNamespaceManager nm)
		{
			ParentScript = parentScript;
			Destination = attr.Value;

			Conditions = new Conditions(parentScript);
		}

		#endregion


		#region Properties_ReadOnly

		public InstallationScript ParentScript
		{
			get;
			private set;
		}

		#endregion


		#region Implementation

		internal InstallDirectory CreateDeviceSpecific(TerminalManufacturer vendor, TerminalModel model, Platform platform)
		{
			// create an InstallDir clone without the Conditions check.
			// This object is used with device-specific InstallDirs
			InstallDirectory dir = new InstallDirectory();
			dir.Destination = Destination;

			return dir;
		}

		#region ToString

		public override string ToString()
		{ 
			return Destination;
		}
		#endregion

		#endregion


		#region Properties
		public string Destination
		{
			get;
			set;
		}
		public bool? ClearBeforeInstall
		{
			get;
			set;
		}
		public Conditions Conditions
		{
			get;
			private set;
		}
		#endregion
	}
}
