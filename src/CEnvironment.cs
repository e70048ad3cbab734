using System.Reflection;

namespace JetBrains.Launcher.Msil
{
	/// <summary>
	/// The launcher's view of the process it runs in: its own entry file, and where messages for
	/// the user go.
	/// </summary>
	internal class CEnvironment
	{
		public readonly CMessage Message = new CMessage();

		/// <summary>
		/// The entry assembly's file, which is the file the resource archive is appended to.
		/// </summary>
		public static string GetOwnPath()
		{
			return Assembly.GetEntryAssembly()?.Location;
		}
	}
}
