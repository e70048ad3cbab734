using System;

namespace JetBrains.Launcher.Msil
{
	/// <summary>
	/// Reports messages to the user on standard error.
	/// </summary>
	internal class CMessage
	{
		/// <summary>
		/// Writes the caption, the message and the messages of the exception and its inner
		/// exceptions; never throws.
		/// </summary>
		public void ShowError(Exception ex, string message, string caption)
		{
			try
			{
				var error = Console.Error;
				error.WriteLine(caption + ": " + message);
				for (var inner = ex; inner != null; inner = inner.InnerException)
					error.WriteLine("  " + inner.Message);
			}
			catch
			{
			}
		}
	}
}
