using System.Runtime.InteropServices;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// COM interface of the CLR runtime host (Windows only); no member is called, so none is
	/// declared.
	/// </summary>
	[ComImport]
	[Guid("CB2F6723-AB3A-11D2-9C40-00C04FA30A3E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICorRuntimeHost
	{
	}
}
