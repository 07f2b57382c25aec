using System;

namespace BraroLin.IxbeNiaOnline.Server.Printing
{
	/// <summary>
	/// Ошибка в файле шаблона печати.
	/// </summary>
	internal class TemplateFormatException : Exception
	{
		/// <summary>
		/// Raised for invalid template content, including compile errors in the generated code.
		/// </summary>
		public TemplateFormatException( string message )
			: base( message )
		{
		}
	}
}
