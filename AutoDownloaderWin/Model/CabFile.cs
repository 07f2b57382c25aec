/*
 * Builds the model of one cab entry from its XML element: the file name, optional name, size hint,
 * install directories, cold-boot flag, conditions and prerequisites. The private constructor runs
 * first, so InstallDir is always a list and unset optional values stay null or zero. The parent
 * script is handed to every nested object, so their condition checks all read the same script.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.CodeDom;

using BraroLin.Common.ActiveSync;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal class CabFile
	{
		#region Construction

		private CabFile()
		{
			Name = null;
			FileName = null;
			PreInstallSize = 0;
			Conditions = null;
			InstallDir = new List<InstallDirectory>();
			ColdBootProtected = null;
		}

		internal CabFile(InstallationScript parentScript, Component parentComponent, XmlElement node, XmlNamespaceManager nm)
			: this()
		{
			ParentScript = parentScript;
			ParentComponent = parentComponent;
			// The filename attribute is required: when it is missing, Attributes["filename"] is
			// null and this line throws NullReferenceException.
			FileName = node.Attributes["filename"].Value;

			Conditions = new Conditions(parentScript, node, nm);

			XmlElement prerequisitesNode = (XmlElement)node.SelectSingleNode("s:prerequisites", nm);
			Prerequisites = new Prerequisites(parentScript, prerequisitesNode, nm);

			XmlAttribute name = node.Attributes["name"];
			if (name != null)
			{
				Name = name.Value;
			}

			XmlAttribute preInstallSizeAttr = node.Attributes["preinstallsize"];
			if (preInstallSizeAttr != null)
			{
				string attrValue = preInstallSizeAttr.Value;
				// With no unit suffix the number is taken as megabytes, so "20" gives 20 × 1048576
				// = 20971520 bytes.
				ulong multiply = 1024 * 1024;
				// multiply specifiers may be one of GB, MB, kB, Bytes as well as their abbreviations
				string[] specifiers = new string[] { "gb", "g", "mb", "m", "kb", "k", "b" };
				ulong[] specifierMultiplys = new ulong[] { 1024 * 1024 * 1024, 1024 * 1024 * 1024, 1024 * 1024, 1024 * 1024, 1024, 1024, 1 };
				// Two-letter suffixes are tested before their one-letter forms, and "b" last,
				// because "512kb" also ends with "b"; "512kb" matches "kb", leaves "512" and gives
				// a factor of 1024.
				for (int i = 0; i < specifiers.Length; i++)
				{
					if (attrValue.EndsWith(specifiers[i], StringComparison.CurrentCultureIgnoreCase))
					{
						multiply = specifierMultiplys[i];
						attrValue = attrValue.Substring(0, attrValue.Length - specifiers[i].Length).Trim();
						break;
					}
				}
				// XmlConvert.ToUInt64 throws FormatException on anything left that is not a plain
				// unsigned integer, such as "1.5" from "1.5GB".
				PreInstallSize = XmlConvert.ToUInt64(attrValue) * multiply;
			}
			else
			{
				PreInstallSize = 0;
			}

			foreach (XmlElement installDirNode in node.SelectNodes("s:InstallDir", nm))
			{
				InstallDir.Add(new InstallDirectory(parentScript, installDirNode, nm));
			}

			// A directory given as an InstallDir attribute comes after those from child elements
			// and carries no conditions of its own.
			XmlAttribute installDirAttr = node.Attributes["InstallDir"];
			if (installDirAttr != null)
			{
				InstallDir.Add(new InstallDirectory(parentScript, installDirAttr, nm));
			}

			XmlAttribute coldBootProtectedAttr = node.Attributes["coldBootProtected"];
			if (coldBootProtectedAttr != null)
			{
				// ColdBootProtected stays null without the attribute, which keeps "not specified"
				// apart from false.
				ColdBootProtected = XmlConvert.ToBoolean(coldBootProtectedAttr.Value);
			}
		}
		#endregion


		#region Implementation

		#region Properties_ReadOnly

		public InstallationScript ParentScript
		{
			get;
			private set;
		}

		public Component ParentComponent
		{
			get;
			private set;
		}

		public bool? ColdBootProtected
		{
			get;
			private set;
		}

		public Prerequisites Prerequisites
		{
			get;
			set;
		}
		#endregion

		#region ToString

		public override string ToString()
		{
			// Name is preferred, then FileName, then the type name.
			return Name ?? FileName ?? base.ToString();
		}
		#endregion
		#endregion



		#region Properties
		public string Name
		{
			get;
			set;
		}

		public string FileName
		{
			get;
			set;
		}
		public Conditions Conditions
		{
			get;
			private set;
		}
		public ulong PreInstallSize
		{
			get;
			set;
		}
		public List<InstallDirectory> InstallDir
		{
			get;
			set;
		}

		#endregion
	}
}
