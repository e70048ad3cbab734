using System;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// Writes the launcher's diagnostic messages to standard error.
	/// </summary>
	internal static class LogHelpers
	{
		public static void Verbose(string message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
