/*
 * Checks FileSystemPathEx. Moving a file aside deletes the file and the leftovers named after it,
 * and a missing file does not throw. Long paths get the extended-length prefix, and failed Win32
 * file calls throw Win32Exception.
 */
using System;
using System.ComponentModel;
using System.IO;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// Moving a file aside and the Win32 file calls, through kernel32 (its stand-in in stubs/ off
	/// Windows).
	/// </summary>
	public class FileSystemPathExTests
	{
		[Fact]
		public void MoveAsideRemovesTheFileAndItsLeftoversOnly()
		{
			var folder = Directory.CreateTempSubdirectory("moveaside").FullName;
			var file = Path.Combine(folder, "app.dll");
			// A leftover is "~", the file name, a timestamp and ".MoveAside.Tmp". The one for
			// other.dll and the .config sharing the file's name as a prefix must both survive.
			var leftover = Path.Combine(folder, "~app.dll.2026-01-01T00-00-00,0000000.MoveAside.Tmp");
			var other = Path.Combine(folder, "~other.dll.2026-01-01T00-00-00,0000000.MoveAside.Tmp");
			foreach (var path in new[] {file, leftover, other, Path.Combine(folder, "app.dll.config")})
				File.WriteAllText(path, "x");

			FileSystemPathEx.DoMoveAside(new FileInfo(file));
			// A file that does not exist must not throw.
			FileSystemPathEx.DoMoveAside(new FileInfo(Path.Combine(folder, "missing.dll")));

			var left = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
			Array.Sort(left, StringComparer.Ordinal);
			Assert.Equal(new[] {"app.dll.config", Path.GetFileName(other)}, left);
		}

		[Fact]
		public void LongPathIsMovedAsideThroughThePrefixedPath()
		{
			// Two 120-character folder names push the path well past the length at which the
			// prefix is added.
			var folder = Path.Combine(Directory.CreateTempSubdirectory("moveaside").FullName,
				new string('d', 120), new string('e', 120));
			Directory.CreateDirectory(folder);
			var file = Path.Combine(folder, "app.dll");
			File.WriteAllText(file, "x");
			Assert.StartsWith(@"\\?\", FileSystemPathEx.GetFileAccessPath(file));

			FileSystemPathEx.DoMoveAside(new FileInfo(file));

			Assert.Empty(Directory.GetFiles(folder));
		}

		[Fact]
		public void FailedCallsThrowWin32Exception()
		{
			var folder = Directory.CreateTempSubdirectory("moveaside").FullName;
			var source = Path.Combine(folder, "a.txt");
			var target = Path.Combine(folder, "b.txt");
			File.WriteAllText(source, "a");
			File.WriteAllText(target, "b");
			var missing = Path.Combine(folder, "missing.txt");

			// Moving onto an existing file fails and leaves the target's content untouched.
			Assert.Throws<Win32Exception>(() => FileSystemPathEx.MoveFile(source, target));
			Assert.Equal("b", File.ReadAllText(target));
			Assert.Throws<Win32Exception>(() => FileSystemPathEx.DeleteFile(missing));
			Assert.Throws<Win32Exception>(() => FileSystemPathEx.SetFileAttributes(missing, FileAttributes.Hidden));
		}

		[Fact]
		public void LongPathsGetTheExtendedLengthPrefix()
		{
			// A 247-character path stays as it is and a 253-character one gets the prefix. A UNC
			// path becomes \\?\UNC\ without its leading backslashes, and a path that already has
			// the prefix gets no second one.
			var shortPath = @"C:\" + new string('x', 244);
			var tail = new string('x', 250);

			Assert.Equal(shortPath, FileSystemPathEx.GetFileAccessPath(shortPath));
			Assert.Equal(@"\\?\C:\" + tail, FileSystemPathEx.GetFileAccessPath(@"C:\" + tail));
			Assert.Equal(@"\\?\UNC\server\share\" + tail, FileSystemPathEx.GetFileAccessPath(@"\\server\share\" + tail));
			Assert.Equal(@"\\?\C:\" + tail, FileSystemPathEx.GetFileAccessPath(@"\\?\C:\" + tail));
		}
	}
}
