using System;
using System.IO;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// The paths handed to the Win32 file calls.
	/// </summary>
	public class FileSystemPathExTests
	{
		[Fact]
		public void LongPathsGetTheExtendedLengthPrefix()
		{
			var shortPath = @"C:\" + new string('x', 244);
			var tail = new string('x', 250);

			Assert.Equal(shortPath, FileSystemPathEx.GetFileAccessPath(shortPath));
			Assert.Equal(@"\\?\C:\" + tail, FileSystemPathEx.GetFileAccessPath(@"C:\" + tail));
			Assert.Equal(@"\\?\UNC\server\share\" + tail, FileSystemPathEx.GetFileAccessPath(@"\\server\share\" + tail));
			Assert.Equal(@"\\?\C:\" + tail, FileSystemPathEx.GetFileAccessPath(@"\\?\C:\" + tail));
		}
	}
}
