/*
 * Checks how AdditionalDeployedPackages reads the folder list from the XML file that an
 * environment variable names. It checks which elements count, and that the variable moves to a
 * PID-specific name after a read. A bad or missing file must give null with a message on standard
 * error, while a file without folders, or no variable, gives null silently. Every test clears both
 * variable names afterwards, and Read also restores standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// The additional package folders, read in this process as the launcher's start reads them.
	/// </summary>
	public class AdditionalDeployedPackagesTests
	{
		private static readonly string Variable = AdditionalDeployedPackages.EnvironmentVariableNamePrefix;

		/// <summary>
		/// The process id is appended as eight uppercase hex digits, so id 4660 gives
		/// "_PID_00001234".
		/// </summary>
		private static readonly string PidVariable =
			Variable + "_PID_" + ((uint) Environment.ProcessId).ToString("X8");

		[Fact]
		public void FoldersComeInDocumentOrderAndTheVariableMovesToThePidSpecificName()
		{
			// Only Folder Path and AdHocMetadata BaseDir directly under Packages count, so the
			// nested Folder and the one inside Other must be skipped. The declaration and comment
			// before the root must not stop the reader.
			var path = WriteFile("<?xml version=\"1.0\"?>\n<!-- folders -->\n<Packages>\n" +
			                     "\t<Folder Path=\"/opt/one\"><Folder Path=\"/nested\"/></Folder>\n" +
			                     "\t<Other><Folder Path=\"/ignored\"/></Other>\n" +
			                     "\t<AdHocMetadata BaseDir=\"/opt/two\"/>\n" +
			                     "\t<Folder Path=\"/opt/three\"/>\n</Packages>");
			try
			{
				Environment.SetEnvironmentVariable(Variable, path);

				var expected = new[] {"/opt/one", "/opt/two", "/opt/three"};
				Assert.Equal(expected, AdditionalDeployedPackages.TryGetAdditionalFoldersFromEnvVar(new CEnvironment()));
				// After the read the plain name is cleared and the same path sits under the
				// PID-specific name.
				Assert.Null(Environment.GetEnvironmentVariable(Variable));
				Assert.Equal(path, Environment.GetEnvironmentVariable(PidVariable));
				// A second read finds the path under the PID-specific name alone.
				Assert.Equal(expected, AdditionalDeployedPackages.TryGetAdditionalFoldersFromEnvVar(new CEnvironment()));
			}
			finally
			{
				ClearVariables();
			}
		}

		[Theory]
		[InlineData("<Packages><Folder Path=\"/opt/one\"/><Folder/></Packages>", "requires the Path attribute")]
		[InlineData("<Root><Folder Path=\"/opt/one\"/></Root>", "expected to be Packages")]
		[InlineData(null, "Could not find file")]
		public void BadOrMissingFileGivesNoFoldersAndReportsOnStandardError(string xml, string reason)
		{
			var (folders, error) = Read(xml, true);

			Assert.Null(folders);
			Assert.Contains("Loading: Could not preview the list of additional folders", error);
			Assert.Contains(reason, error);
		}

		[Theory]
		[InlineData("<Packages/>", true)]
		[InlineData("<Packages><Other/></Packages>", true)]
		[InlineData(null, false)]
		public void FileWithoutFoldersOrNoVariableGivesNullWithoutError(string xml, bool setVariable)
		{
			var (folders, error) = Read(xml, setVariable);

			Assert.Null(folders);
			Assert.DoesNotContain("Loading:", error);
		}

		private static (List<string> Folders, string Error) Read(string xml, bool setVariable)
		{
			// With no XML, a fresh GUID file name in the temp folder gives a path that does not
			// exist, which is the missing-file case.
			var path = xml == null ? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml") : WriteFile(xml);
			var error = new StringWriter();
			var previousError = Console.Error;
			try
			{
				if (setVariable) Environment.SetEnvironmentVariable(Variable, path);
				// The capture is put in place after the variable is set and is undone in finally,
				// so a failing read cannot leave it in place for later tests.
				Console.SetError(error);
				return (AdditionalDeployedPackages.TryGetAdditionalFoldersFromEnvVar(new CEnvironment()), error.ToString());
			}
			finally
			{
				Console.SetError(previousError);
				ClearVariables();
			}
		}

		private static string WriteFile(string xml)
		{
			var path = Path.GetTempFileName();
			File.WriteAllText(path, xml);
			return path;
		}

		private static void ClearVariables()
		{
			Environment.SetEnvironmentVariable(Variable, null);
			// Both names are cleared, because a read moves the value to the PID-specific one.
			Environment.SetEnvironmentVariable(PidVariable, null);
		}
	}
}
