// Замена PresentationFramework для тестов под Mono: MessageBox пишет сообщение в поток ошибок,
// как если бы пользователь прочёл его и нажал единственную кнопку OK; Window — только тип поля
// ServiceConnection.Owner, чтобы класс загрузился (окна в тестах не создаются).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
	public enum MessageBoxButton
	{
		OK = 0
	}

	public enum MessageBoxImage
	{
		None = 0,
		Hand = 16,
		Error = 16
	}

	public enum MessageBoxResult
	{
		None = 0,
		OK = 1
	}

	public static class MessageBox
	{
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			Console.Error.WriteLine(caption + ": " + messageBoxText);
			return MessageBoxResult.OK;
		}
	}

	public class Window
	{
	}
}
