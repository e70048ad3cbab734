/*
 * Prints the launcher's product metadata, read through ResourceValues, then each additional
 * package folder that the environment names, and returns 0.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Launcher.Msil.BorrowFromShell;

namespace JetBrains.Launcher.Msil
{
	/// <summary>
	/// The launcher's start: prints its metadata and the additional package folders.
	/// </summary>
	internal static class Program
	{
		public static int Main()
		{
			var env = new CEnvironment();
			// Passes whether the process runs on Windows, and whether the runtime is not .NET
			// Framework, judged by the prefix of the framework description.
			var values = new ResourceValues(RuntimeInformation.IsOSPlatform(OSPlatform.Windows),
				!RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework"));

			Console.WriteLine("Product name: " + values.RawProductName);
			Console.WriteLine("Company name: " + values.RawCompanyName);
			Console.WriteLine("Product version: " + values.RawProductVersion);
			Console.WriteLine("Semantic version: " + values.RawProductSemVersion);

			// Null stands for no folder list, so no folder line is printed.
			var folders = AdditionalDeployedPackages.TryGetAdditionalFoldersFromEnvVar(env);
			if (folders != null)
				foreach (var folder in folders)
					Console.WriteLine("Additional packages folder: " + folder);

			return 0;
		}
	}
}
