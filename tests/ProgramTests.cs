/*
 * Runs a copy of the built Launcher.dll as a separate dotnet process, with a zip archive of
 * resource entries appended to it. It then checks the printed lines, the exit code and standard
 * error. The packages variable is removed from the child's environment unless a file is given, so
 * an inherited setting cannot leak in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// Starts the built launcher, stamped with an appended resource archive, as a process.
	/// </summary>
	public class ProgramTests
	{
		/// <summary>
		/// The launcher reads the folder list file from this variable, as the folder lines in the
		/// first test show.
		/// </summary>
		private const string PackagesVariable = "JET_ADDITIONAL_DEPLOYED_PACKAGES_FILE";

		[Fact]
		public void StampedLauncherPrintsItsMetadataAndTheAdditionalFolders()
		{
			var packagesFile = Path.GetTempFileName();
			File.WriteAllText(packagesFile,
				"<Packages><Folder Path=\"/opt/one\"/><AdHocMetadata BaseDir=\"/opt/two\"/></Packages>");

			var (exitCode, output, _) = StartStamped(new Dictionary<string, string>
			{
				["Resources/RT_RCDATA/8766"] = "Acme Launcher",
				["Resources/RT_RCDATA/8767"] = "Acme Company",
				["Resources/RT_RCDATA/8765"] = "1.2.3.4",
				["Resources/RT_RCDATA/8769"] = "1.2.3-beta"
			}, packagesFile);

			Assert.Equal(0, exitCode);
			// The AdHocMetadata BaseDir comes after the Folder Path as a second folder, in
			// document order.
			Assert.Equal(new[]
			{
				"Product name: Acme Launcher", "Company name: Acme Company", "Product version: 1.2.3.4",
				"Semantic version: 1.2.3-beta", "Additional packages folder: /opt/one",
				"Additional packages folder: /opt/two"
			}, output.TrimEnd('\n').Split('\n'));
		}

		[Fact]
		public void AbsentVersionPrintsEmptyAndMalformedVersionFailsTheStart()
		{
			// The entry lookup ignores case.
			var (exitCode, output, _) = StartStamped(new Dictionary<string, string>
			{
				["resources/rt_rcdata/8766"] = "Acme Launcher"
			}, null);
			// Absent entries print as empty values rather than failing the start.
			Assert.Equal(0, exitCode);
			Assert.Equal(new[] {"Product name: Acme Launcher", "Company name: ", "Product version: ", "Semantic version: "},
				output.TrimEnd('\n').Split('\n'));

			var (badExitCode, _, error) = StartStamped(new Dictionary<string, string>
			{
				["Resources/RT_RCDATA/8765"] = "1.x"
			}, null);
			// A version value that does not parse makes the child exit nonzero, with
			// FormatException in its error output.
			Assert.NotEqual(0, badExitCode);
			Assert.Contains("FormatException", error);
		}

		/// <summary>
		/// Copies the built launcher to a new folder with the archive appended to Launcher.dll, as
		/// the README stamps it, and starts it with dotnet.
		/// </summary>
		private static (int ExitCode, string Output, string Error) StartStamped(
			Dictionary<string, string> entries, string packagesFile)
		{
			var folder = Directory.CreateTempSubdirectory("launcher").FullName;
			// The new folder gets only these files and Launcher.dll, and the runtime config is
			// what lets dotnet start the dll.
			foreach (var name in new[] {"Launcher.runtimeconfig.json", "ICSharpCode.SharpZipLib.dll"})
				File.Copy(Path.Combine(AppContext.BaseDirectory, name), Path.Combine(folder, name));

			var archive = new MemoryStream();
			// The memory stream is left open, so its bytes can be written out after the ZipArchive
			// writes its central directory on dispose.
			using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
				foreach (var entry in entries)
					using (var stream = zip.CreateEntry(entry.Key).Open())
					{
						// Values are written as UTF-16 little-endian with no byte-order mark.
						var bytes = Encoding.Unicode.GetBytes(entry.Value);
						stream.Write(bytes, 0, bytes.Length);
					}

			var launcher = Path.Combine(folder, "Launcher.dll");
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Launcher.dll"), launcher);
			// Appending keeps the assembly intact at the front, with the archive after it.
			using (var file = new FileStream(launcher, FileMode.Append))
				archive.WriteTo(file);

			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true, RedirectStandardError = true, ArgumentList = {launcher}
			};
			// Removing first means an inherited value cannot reach the child when no file is
			// given.
			start.Environment.Remove(PackagesVariable);
			if (packagesFile != null) start.Environment[PackagesVariable] = packagesFile;

			try
			{
				using (var process = Process.Start(start))
				{
					// Standard error is drained asynchronously while standard output is read, so
					// neither pipe can fill up and block the child.
					var error = process.StandardError.ReadToEndAsync();
					var output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
					return (process.ExitCode, output, error.Result);
				}
			}
			finally
			{
				// The copied folder is deleted even when starting or reading the process throws.
				Directory.Delete(folder, true);
			}
		}
	}
}
