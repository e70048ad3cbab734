using System.Runtime.InteropServices;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// COM coclass of the CLR runtime host (Windows only); creating it creates the COM object.
	/// </summary>
	[ComImport]
	[Guid("CB2F6722-AB3A-11D2-9C40-00C04FA30A3E")]
	internal class CorRuntimeHost
	{
	}
}
