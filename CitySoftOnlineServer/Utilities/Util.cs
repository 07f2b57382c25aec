using System.Text.RegularExpressions;

namespace BraroLin.IxbeNiaOnline.Server.Utilities
{
	/// <summary>
	/// Вспомогательные функции.
	/// </summary>
	internal static class Util
	{
		/// <summary>
		/// Only digits and uppercase Latin letters match, and the length must be exact.
		/// </summary>
		private static readonly Regex OldExciseMarkRegex = new Regex( @"^[0-9A-Z]{68}$" );
		private static readonly Regex NewExciseMarkRegex = new Regex( @"^[0-9A-Z]{150}$" );

		/// <summary>
		/// Выбирает форму слова для числа: 1 первую/строку, 2 первые/строки, 5 первые/строк.
		/// </summary>
		public static string MakePlural( int number, string one, string few, string many = null )
		{
			// Abs lets negatives follow the same rule, and % 100 makes 111 behave like 11. Abs
			// throws OverflowException for int.MinValue.
			var n = System.Math.Abs( number ) % 100;
			if( n % 10 == 1 && n != 11 )
				return one;
			// Examples: 21 gives one, 23 gives few, 12 and 112 give many.
			if( n % 10 >= 2 && n % 10 <= 4 && ( n < 12 || n > 14 ) )
				return few;
			// Without a separate many form, few is also used for 5–20.
			return many ?? few;
		}

		/// <summary>
		/// Акцизная марка старого образца (PDF417, 68 символов).
		/// </summary>
		public static bool IsOldExciseMark( this string mark )
		{
			return mark != null && OldExciseMarkRegex.IsMatch( mark );
		}

		/// <summary>
		/// Акцизная марка нового образца (DataMatrix, 150 символов).
		/// </summary>
		public static bool IsNewExciseMark( this string mark )
		{
			return mark != null && NewExciseMarkRegex.IsMatch( mark );
		}
	}
}
