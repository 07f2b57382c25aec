using System.Collections.Generic;
using System.IO;
using System.Xml;

using BraroLin.Common.ActiveSync;
using BraroLin.Installation.AutoDownloaderWin.Properties;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	/// <summary>
	/// Сценарий установки: компоненты с CAB-файлами, папками установки, значениями реестра,
	/// условиями (производитель, модель, платформа терминала) и предварительными требованиями.
	/// </summary>
	internal class InstallationScript
	{
		/// <summary>
		/// The XPath queries in the model classes use the prefixes "s" and "if", which are bound to
		/// these URIs. Elements in any other namespace are not found.
		/// </summary>
		internal const string ScriptNamespace = "urn:brarolin-installation-script";
		internal const string VariablesNamespace = "urn:brarolin-installation-variables";

		#region Construction

		internal InstallationScript(string fileName)
		{
			FileName = fileName;
			Components = new List<Component>();

			// The schemas are added before Load, and Validate runs before any model object is
			// built. An invalid file therefore throws XmlSchemaValidationException from this
			// constructor.
			_document = new XmlDocument();
			_document.Schemas.Add(null, XmlReader.Create(new MemoryStream(Resources.VariablesXsd)));
			_document.Schemas.Add(null, XmlReader.Create(new MemoryStream(Resources.ScriptXsd)));
			_document.Load(fileName);
			_document.Validate(null);

			XmlNamespaceManager nm = new XmlNamespaceManager(_document.NameTable);
			nm.AddNamespace("s", ScriptNamespace);
			nm.AddNamespace("if", VariablesNamespace);

			foreach (XmlElement node in _document.DocumentElement.SelectNodes("s:component", nm))
			{
				Components.Add(new Component(this, node, nm));
			}
		}

		#endregion


		#region Implementation

		/// <summary>
		/// Компоненты, условия которых выполнены для текущего терминала.
		/// </summary>
		public List<Component> GetDeviceComponents()
		{
			// This reads CurrentVendor, CurrentModel and CurrentPlatform, so they must be set
			// first. Until then all three are 0 (Unknown).
			return Components.FindAll(c => c.Conditions.AreMet());
		}

		/// <summary>
		/// Сохраняет выбор компонентов в файл сценария.
		/// </summary>
		internal void Save()
		{
			// Each component writes its state into _document before the document overwrites the
			// script file it was loaded from.
			foreach (Component component in Components)
			{
				component.Save();
			}
			_document.Save(FileName);
		}

		#endregion


		#region Properties

		public string FileName
		{
			get;
			private set;
		}

		/// <summary>
		/// Папка с CAB-файлами (папка сценария).
		/// </summary>
		public string SourceDir
		{
			// A relative FileName resolves against the current directory.
			get { return Path.GetDirectoryName(Path.GetFullPath(FileName)); }
		}

		public List<Component> Components
		{
			get;
			private set;
		}

		public TerminalManufacturer CurrentVendor
		{
			get;
			set;
		}
		public TerminalModel CurrentModel
		{
			get;
			set;
		}
		public Platform CurrentPlatform
		{
			get;
			set;
		}

		#endregion

		#region Fields

		private XmlDocument _document;

		#endregion
	}
}
