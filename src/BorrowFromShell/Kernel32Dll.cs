using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// P/Invoke declarations of the kernel32.dll calls the launcher makes.
	/// </summary>
	internal static class Kernel32Dll
	{
		private const string DllName = "kernel32.dll";

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int MoveFileW(string lpExistingFileName, string lpNewFileName);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int DeleteFileW(string lpFileName);

		[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int SetFileAttributesW(string lpFileName, uint dwFileAttributes);

		/// <summary>
		/// Module and resource calls built on kernel32 (Windows only).
		/// </summary>
		public static class Helpers
		{
			/// <summary>
			/// The file of the module, or of the process's own image when the module is null.
			/// </summary>
			public static string GetModulePath(IntPtr? module)
			{
				var buffer = new char[32768];
				var length = GetModuleFileNameW(module ?? IntPtr.Zero, buffer, buffer.Length);
				if (length == 0) throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to get the module file name.");
				return new string(buffer, 0, length);
			}

			/// <summary>
			/// The bytes of the resource in the module (the process's own image when null), in the
			/// language given or any when null; null when the module has no such resource.
			/// </summary>
			public static Stream TryGetWin32Resource(IntPtr? module, NativeResourceTypeAndName id, ushort? language)
			{
				var hModule = module ?? IntPtr.Zero;
				// A "#" and the decimal number name a numeric id, as MAKEINTRESOURCE does.
				var name = id.Name is ushort number ? "#" + number : (string) id.Name;
				var hResInfo = FindResourceExW(hModule, "#" + (ushort) id.Type, name, language ?? 0);
				if (hResInfo == IntPtr.Zero) return null;

				var size = SizeofResource(hModule, hResInfo);
				var hResData = LoadResource(hModule, hResInfo);
				if (hResData == IntPtr.Zero) return null;
				var pData = LockResource(hResData);
				if (pData == IntPtr.Zero) return null;

				var bytes = new byte[size];
				Marshal.Copy(pData, bytes, 0, bytes.Length);
				return new MemoryStream(bytes, false);
			}

			[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
			private static extern int GetModuleFileNameW(IntPtr hModule, [Out] char[] lpFilename, int nSize);

			[DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
			private static extern IntPtr FindResourceExW(IntPtr hModule, string lpType, string lpName, ushort wLanguage);

			[DllImport(DllName, SetLastError = true)]
			private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);

			[DllImport(DllName, SetLastError = true)]
			private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

			[DllImport(DllName)]
			private static extern IntPtr LockResource(IntPtr hResData);
		}
	}
}
