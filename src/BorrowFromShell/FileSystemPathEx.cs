using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal static class FileSystemPathEx
	{
		/// <summary>
		/// Winapi <c>DirectorySeparatorChar</c> constant.
		/// </summary>
		private const char   DirectorySeparatorChar = '\\';

		/// <summary>
		/// Winapi <c>LONG_PATH_PREFIX</c> constant.
		/// </summary>
		private const string LongPathPrefix = @"\\?\";

		/// <summary>
		/// Winapi <c>LONG_PATH_PREFIX_UNC</c> constant.
		/// </summary>
		private const string LongUncPathPrefix = LongPathPrefix + @"UNC\";

		/// <summary>
		/// Winapi <c>MAX_PATH</c> constant.
		/// </summary>
		private const int MAX_PATH = 260;

		/// <summary>
		/// File paths legacy constraint, now it is up to 260 chars.
		/// </summary>
		private const int OldMaxPath = 247;


		/// <summary>
		/// Deletes the file, first renaming it to a unique "~name.timestamp.MoveAside.Tmp" name; if
		/// deletion fails, the renamed file is hidden and left behind. Earlier leftovers for the
		/// same name are deleted first.
		/// </summary>
		public static void DoMoveAside(FileInfo path)
		{
			if (path == null) throw new ArgumentNullException(nameof(path));

			if (!path.Exists) return;

			var inThisDir = path.Directory;
			if (inThisDir == null) return;

			foreach (var fileInfo in inThisDir.GetFiles("~" + path.Name + ".*.MoveAside.Tmp", SearchOption.TopDirectoryOnly))
				try
				{
					DeleteFile(fileInfo.FullName);
				}
				catch
				{
				}

			// A file that already carries the suffix is not renamed again, so calling this on a
			// leftover just retries deletion.
			var nameMovedAside = path.Name.EndsWith(".MoveAside.Tmp")
				? path.Name
				: "~" + path.Name + "." + DateTime.UtcNow.ToString("yyyy-MM-ddTHH-mm-ss,fffffff") + ".MoveAside.Tmp";

			var pathMovedAside = Path.Combine(inThisDir.FullName, nameMovedAside);
			// Rename failures are not caught, so the file stays in place and the exception reaches
			// the caller.
			if (pathMovedAside != path.FullName)
				MoveFile(path.FullName, pathMovedAside);

			try
			{
				DeleteFile(pathMovedAside);
			}
			catch
			{
				try
				{
					SetFileAttributes(pathMovedAside, FileAttributes.Hidden | FileAttributes.Temporary);
				}
				catch
				{
				}

				LogHelpers.Verbose("The file " + path.Name + " moved aside to " + pathMovedAside + ".");
			}
		}

		public static void MoveFile(string srcPath, string dstPath)
		{
			if (srcPath == null) throw new ArgumentNullException(nameof(srcPath));
			if (dstPath == null) throw new ArgumentNullException(nameof(dstPath));

			// ReSharper disable once InvokeAsExtensionMethod
			if (Kernel32Dll.MoveFileW(GetFileAccessPath(srcPath), GetFileAccessPath(dstPath)) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to move file " + srcPath + " to " + dstPath + ".");
		}

		public static void DeleteFile(string filePath)
		{
			if (filePath == null) throw new ArgumentNullException(nameof(filePath));

			// ReSharper disable once InvokeAsExtensionMethod
			if (Kernel32Dll.DeleteFileW(GetFileAccessPath(filePath)) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to delete file " + filePath + ".");
		}

		public static void SetFileAttributes(string filePath, FileAttributes fileAttributes)
		{
			if (filePath == null) throw new ArgumentNullException(nameof(filePath));

			// ReSharper disable once InvokeAsExtensionMethod
			if (Kernel32Dll.SetFileAttributesW(GetFileAccessPath(filePath), (uint) fileAttributes) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to set file attributes " + filePath + ".");
		}

		/// <summary>
		/// Paths longer than 247 chars get the extended-length prefix so the Win32 calls accept
		/// them beyond MAX_PATH; e.g. \\server\share\... becomes \\?\UNC\server\share\..., and
		/// C:\... becomes \\?\C:\.... The path must be absolute, as the prefix disables relative
		/// resolution.
		/// </summary>
		public static string GetFileAccessPath(string path)
		{
			// We have a bunch of places where we limited path to 247 chars, which assumed drive with 3 characters (D:\) and 8.3 pattern using
			// directory/file names: 256 (MAX_PATH) - 8 (8.3) - 1 (NULL) = 247.
			if (path.Length <= OldMaxPath) return path;

			if (path[0] == DirectorySeparatorChar && path[1] == DirectorySeparatorChar)
			{
				// A path already starting with \\? is returned as is.
				if (path[2] == '?') return path;
				return LongUncPathPrefix + path.Substring(2);
			}

			return LongPathPrefix + path;
		}
	}
}
