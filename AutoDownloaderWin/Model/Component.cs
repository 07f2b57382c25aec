/*
 * Reads one component element of an installation script: the required name and checked flag, the
 * display name, conditions, prerequisites and install directories, plus the cab and registry-set
 * children, which are built with this component as their parent. The source element is kept so
 * that Save can write the current Checked value back into the same XML document. A missing name or
 * checked attribute makes construction throw, and displayName falls back to Name.
 */
using System.Collections.Generic;
using System.Xml;
using System.CodeDom;

using BraroLin.Common.ActiveSync;
using log4net;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{ 
	internal class Component
	{
		#region Construction

		private Component()
		{
			Name = null;
			DisplayName = null;
			Checked = false;
			Conditions = null;
			InstallDir = new List<InstallDirectory>();
			Cabs = new List<CabFile>();
			RegistryEntries = new List<RegistrySet>();
		}

		internal Component(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
			: this()
		{
			ParentScript = parentScript;
			_componentXml = node;

			Name = node.Attributes["name"].Value;

			// XmlConvert.ToBoolean accepts only "true", "false", "1" or "0"; any other text throws
			// FormatException.
			Checked = XmlConvert.ToBoolean(node.Attributes["checked"].Value);

			Conditions = new Conditions(parentScript, node, nm);

			XmlElement prerequisitesNode = (XmlElement)node.SelectSingleNode("s:prerequisites", nm);
			Prerequisites = new Prerequisites(parentScript, prerequisitesNode, nm);

			XmlAttribute displayName = node.Attributes["displayName"];
			if (displayName != null)
			{
				DisplayName = displayName.Value;
			}
			else
			{
				DisplayName = Name;
			}

			foreach (XmlElement installDirNode in node.SelectNodes("s:InstallDir", nm))
			{
				InstallDir.Add(new InstallDirectory(parentScript, installDirNode, nm));
			}

			XmlAttribute installDirAttr = node.Attributes["InstallDir"];
			if (installDirAttr != null)
			{
				InstallDir.Add(new InstallDirectory(parentScript, installDirAttr, nm));
			}

			// Cabs are built in document order, and each one can reach this component through
			// ParentComponent.
			foreach (XmlElement cabNode in node.SelectNodes("s:cab", nm))
			{
				Cabs.Add(new CabFile(ParentScript, this, cabNode, nm));
			}

			foreach (XmlElement regNode in node.SelectNodes("s:registrySet", nm))
			{
				RegistryEntries.Add(new RegistrySet(ParentScript, this, regNode, nm));
			}
		}
		#endregion


		#region Implementation

		#region ToString

		public override string ToString()
		{
			return Name ?? base.ToString();
		}

		#endregion

		/// <summary>
		/// Only the checked attribute is written back, so other property changes made after
		/// construction are not saved; XmlConvert.ToString writes lowercase "true" or "false".
		/// </summary>
		internal void Save()
		{
			Util.SetElementAttribute(_componentXml, "checked", XmlConvert.ToString(Checked));
		}

		#endregion

		#region Properties

		public InstallationScript ParentScript
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			set;
		}
		public string DisplayName
		{
			get;
			set;
		}
		public bool Checked
		{
			get;
			set;
		}
		public Conditions Conditions
		{
			get;
			set;
		}
		public Prerequisites Prerequisites
		{
			get;
			set;
		}

		public List<InstallDirectory> InstallDir
		{
			get;
			set;
		}
		public List<CabFile> Cabs
		{
			get;
			set;
		}
		public List<RegistrySet> RegistryEntries
		{
			get;
			set;
		}
		#endregion

		#region Fields

		private XmlElement _componentXml;

		#endregion
	}
}
