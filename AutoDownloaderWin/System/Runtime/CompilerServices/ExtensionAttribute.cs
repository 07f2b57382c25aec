/*
 * Supplies the attribute type that C# emits for extension methods such as Translate.
 */
namespace System.Runtime.CompilerServices
{
	public class ExtensionAttribute : Attribute
	{
		public ExtensionAttribute()
		{
		}
	}
}
