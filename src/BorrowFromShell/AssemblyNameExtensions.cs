/*
 * Lists the file name extensions treated as possible for module files.
 */
namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	public static class AssemblyNameExtensions
	{
		public static readonly string[] AllPossibleExtensionsForModules = {".dll", ".exe", ".winmd"};
	}
}
