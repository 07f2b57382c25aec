/*
 * Reads one registry entry of a component: the required path and value, an optional type and the
 * entry's conditions. The private constructor sets ValueType to String, and it is replaced only
 * when a type attribute exists.
 */
using System;
using System.IO;
using System.Xml;

using BraroLin.Common.ActiveSync;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal class RegistrySet
	{
		#region Construction

		private RegistrySet()
		{
			Path = null;
			Value = null;
			Conditions = null;
			ValueType = RegistryValueType.String;
		}

		internal RegistrySet(InstallationScript parentScript, Component parentComponent, XmlElement node, XmlNamespaceManager nm)
            : this()
        {
            ParentScript = parentScript;
            ParentComponent = parentComponent;

            // Path and value are both required; if either is missing, this throws
            // NullReferenceException.
            Path = node.Attributes["path"].Value;
            Value = node.Attributes["value"].Value;
            Conditions = new Conditions(parentScript, node, nm);
			XmlAttribute typeAttr = node.Attributes["type"];
            if (typeAttr != null)
            {
                // Parsing ignores case, and an unknown type name throws ArgumentException.
                ValueType = (RegistryValueType)Enum.Parse(typeof(RegistryValueType), typeAttr.Value, true);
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
		#endregion

		#region ToString

		public override string ToString()
		{
			return Path ?? base.ToString();
		}
		#endregion
		#endregion



		#region Properties
		public string Path
		{
			get;
			set;
		}

		public string Value
		{
			get;
			set;
		}

		public RegistryValueType ValueType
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
