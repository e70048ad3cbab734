using System.Linq;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// String helpers for messages and checks.
	/// </summary>
	internal static class StringUtil
	{
		public static bool IsEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		/// <summary>
		/// Puts the string in double quotes when it is empty or holds whitespace, else returns it
		/// unchanged.
		/// </summary>
		public static string QuoteIfNeeded(this string s)
		{
			if (IsEmpty(s) || s.Any(char.IsWhiteSpace)) return "\"" + s + "\"";
			return s;
		}
	}
}
