using System.Collections.Generic;
using System.Xml;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	/// <summary>
	/// Что делать, если предварительное требование на терминале не выполнено.
	/// </summary>
	internal enum PrerequisiteAction
	{
		/// <summary>Не устанавливать компонент.</summary>
		Stop,
		/// <summary>Предупредить и продолжить установку.</summary>
		Warn,
		/// <summary>Сначала установить компонент ComponentName.</summary>
		Install
	}

	/// <summary>
	/// Предварительные требования компонента или CAB-файла (элемент prerequisites).
	/// </summary>
	internal class Prerequisites : List<Prerequisite>
	{
		/// <summary>
		/// A missing prerequisites element gives an empty list, which CheckPrerequisites always
		/// passes. Only s:app children are read, and any other children are ignored.
		/// </summary>
		internal Prerequisites(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
		{
			if (node == null)
			{
				return;
			}
			foreach (XmlElement appNode in node.SelectNodes("s:app", nm))
			{
				Add(new AppPrerequisite(parentScript, appNode, nm));
			}
		}
	}
}
