/*
 * Creates a new CorRuntimeHost on each access and returns it cast to ICorRuntimeHost.
 */
namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	public static class CorRuntimeHosts
	{
		public static ICorRuntimeHost Current => (ICorRuntimeHost) new CorRuntimeHost();
	}
}
