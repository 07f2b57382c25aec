using System.IO;
using System.Windows.Forms;
using BraroLin.Common.Translation;
using Xunit;

namespace AutoDownloaderWin.Tests
{
	public class TranslationToolsTests
	{
		[Fact]
		public void TranslatesFormFromLanguageFile()
		{
			string file = Path.GetTempFileName();
			// A bracketed text is the source and the following lines are its translation; brackets
			// may span lines, as in the two-line key.
			File.WriteAllText(file, "[Установка]\r\nInstall\r\n[Компонент]\r\nComponent\r\n[Две\r\nстроки]\r\nTwo\r\nlines\r\n");
			try
			{
				TranslationTools.SetLanguageFile(file);
				var form = new Form { Text = "Установка" };
				var keep = new Label { Text = "Установка" };
				var list = new ListView();
				list.Columns.Add("Компонент");
				form.Controls.Add(keep);
				form.Controls.Add(list);

				// Controls passed after the form are left as they are; ListView column headers are
				// translated too.
				TranslationTools.TranslateForm(form, keep);

				Assert.Equal("Install", form.Text);
				Assert.Equal("Установка", keep.Text);
				Assert.Equal("Component", list.Columns[0].Text);
				Assert.Equal("Two\r\nlines", "Две\r\nстроки".Translate());
			}
			finally
			{
				// Loading an empty file resets the process-wide language, so later tests see
				// untranslated text.
				File.WriteAllText(file, string.Empty);
				TranslationTools.SetLanguageFile(file);
				File.Delete(file);
			}
		}
	}
}
