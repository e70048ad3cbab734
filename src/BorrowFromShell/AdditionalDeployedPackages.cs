/*
 * Finds an XML file named by an environment variable and reads a list of extra folder paths from
 * it. TryGetAdditionalFoldersFromEnvVar gets the path from TryReadFromEnvironmentVariable and
 * opens the file in TryLoadAdditionalFolders. ParseAdditionalFoldersCore then walks the root
 * element's children, collecting the Path of each Folder element and the BaseDir of each
 * AdHocMetadata element. Reading the variable also moves its value to a name suffixed with the
 * current process ID and clears the bare name. The two public entry points report errors through
 * env.Message.ShowError and return null, so null means either nothing is configured or something
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal static class AdditionalDeployedPackages
	{
		public static List<string> TryGetAdditionalFoldersFromEnvVar(CEnvironment env)
		{
			try
			{
				var xmlPath = TryReadFromEnvironmentVariable(env);
				// An unset or empty path stops here with null. The parser also returns null when
				// the file names no folders, so callers cannot tell these cases apart.
				if (xmlPath == null || xmlPath.Length == 0) return null;

				// File-open and parse errors propagate to the catch below, which shows them and
				// turns them into a null result.
				return TryLoadAdditionalFolders(xmlPath);
			}
			catch (Exception ex)
			{
				env.Message.ShowError(ex,
					"Could not preview the list of additional folders with application packages from the " +
					EnvironmentVariableNamePrefix.QuoteIfNeeded() + " enviroinment variable.",
					"Loading");
				return null;
			}
		}

		/// <summary>
		/// The same name serves as the bare variable and as the prefix of the per-process variable
		/// built by the helper.
		/// </summary>
		public static readonly string EnvironmentVariableNamePrefix = "JET_ADDITIONAL_DEPLOYED_PACKAGES_FILE";

		public static string TryReadFromEnvironmentVariable(CEnvironment env)
		{
			try
			{
				// Besides reading, this call clears the bare variable and leaves the value under
				// the PID-suffixed name in this process's environment.
				var sAdditionalPath = EnvironmentVariablesUtil.GetEnvironmentVariableWithRenameToPidSpecificName(
					EnvironmentVariableNamePrefix);
				if (sAdditionalPath == null) return null;
				LogHelpers.Verbose("Got additional deployed packages file path " + sAdditionalPath.QuoteIfNeeded());
				return sAdditionalPath;
			}
			catch (Exception ex)
			{
				env.Message.ShowError(ex,
					"Error reading additional Deployed Package sources from the environment variable " +
					EnvironmentVariableNamePrefix.QuoteIfNeeded() + " or its PID-specific version.",
					"Loading");
				return null;
			}
		}


		private static void LoggerVerbose(string format, string arg)
		{
		}

		/// <summary>
		/// The first element reached must have the local name Packages, or the parse fails.
		/// Children whose names are not recognized are skipped. A Folder without a non-empty Path,
		/// or an AdHocMetadata without a non-empty BaseDir, aborts the whole parse. The list is
		/// created only when the first match is found, so a root with no matching children yields
		/// null rather than an empty list.
		/// </summary>
		private static List<string> ParseAdditionalFoldersCore(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException(nameof(reader));

			try
			{
				List<string> folders = null;

				XmlReaderEx.ReadToElementStart(reader, 0);
				if (reader.LocalName != Schema.ElementLocalName.Root)
					throw new InvalidOperationException("The root element local name is expected to be " +
					                                    Schema.ElementLocalName.Root + ".");
				// Children are visited in document order and duplicates are kept. For example,
				// <Packages><Folder Path="a"/><Other/><AdHocMetadata BaseDir="b"/></Packages>
				// yields ["a", "b"].
				XmlReaderEx.ReadElementChildren(reader,
					currentXmlReader =>
					{
						if (currentXmlReader.LocalName == Schema.ElementLocalName.Folder)
						{
							var sFolderPath = currentXmlReader.GetAttribute(Schema.AttributeName.Path);
							if (StringUtil.IsEmpty(sFolderPath))
								throw new FormatException("The " + currentXmlReader.LocalName + " element requires the " +
								                          Schema.AttributeName.Path + " attribute.");
							LoggerVerbose("Additional folder {0}.", sFolderPath.QuoteIfNeeded());
							(folders ?? (folders = new List<string>())).Add(sFolderPath);
						}
						else if (currentXmlReader.LocalName == Schema.ElementLocalName.AdHocMetadata)
						{
							var sBaseDir = currentXmlReader.GetAttribute(Schema.AttributeName.BaseDir);
							if (StringUtil.IsEmpty(sBaseDir))
								throw new FormatException("The " + currentXmlReader.LocalName + " element requires the " +
								                          Schema.AttributeName.BaseDir + " attribute.");

							LoggerVerbose("Ad hoc metadata folder {0}.", sBaseDir.QuoteIfNeeded());
							(folders ?? (folders = new List<string>())).Add(sBaseDir);
						}
					});
				return folders;
			}
			catch (Exception ex)
			{
				// Every failure, including the format errors thrown above, surfaces as one generic
				// exception with the original kept as the inner exception.
				throw new Exception("Error parsing the Additional Deployed Packages format.", ex);
			}
		}

		/// <summary>
		/// The file is opened read-only while still letting others read or delete it. Both the
		/// stream and the reader are disposed when parsing ends, even if it throws.
		/// </summary>
		private static List<string> TryLoadAdditionalFolders(string pathAdditionals)
		{
			using (var fs = File.Open(pathAdditionals, FileMode.Open, FileAccess.Read,
				FileShare.Read | FileShare.Delete))
			{
				using (var reader = XmlReader.Create(fs))
				{
					return ParseAdditionalFoldersCore(reader);
				}
			}
		}

		private static class EnvironmentVariablesUtil
		{
			// Returns null if the environment variables sEnvironmentVariableName and sEnvironmentVariableName + "_PID_1234ABCD"
			// _both_ have no value (not set).
			// Otherwise, returns the non empty value from whichever one of them is set, the bare one taking precedence.
			// The bare variable is then cleared and the value is left with sEnvironmentVariableName + "_PID_1234ABCD".
			public static string GetEnvironmentVariableWithRenameToPidSpecificName(string sEnvironmentVariableName)
			{
				LoggerVerbose("Reading environment variable " + sEnvironmentVariableName.QuoteIfNeeded() +
				              " (no PID suffix).");
				var sEnvironmentValueWithoutPidSuffix = Environment.GetEnvironmentVariable(sEnvironmentVariableName);
				LoggerVerbose("The environment variable " + sEnvironmentVariableName.QuoteIfNeeded() + " (no PID suffix) " +
				              (StringUtil.IsEmpty(sEnvironmentValueWithoutPidSuffix)
					              ? "has no value"
					              : "has the value " + sEnvironmentValueWithoutPidSuffix.QuoteIfNeeded()) + ".");

				// The PID-specific name is rebuilt on every call from the current process ID.
				var sEnvironmentVariablePidSpecificName = GetEnvironmentVariablePidSpecificName(sEnvironmentVariableName);
				LoggerVerbose("Reading environment variable " + sEnvironmentVariablePidSpecificName.QuoteIfNeeded() +
				              " (PID-specific).");
				var sEnvironmentValueWithPidSuffix = Environment.GetEnvironmentVariable(sEnvironmentVariablePidSpecificName);
				LoggerVerbose("The environment variable " + sEnvironmentVariablePidSpecificName.QuoteIfNeeded() +
				              " (PID-specific) " +
				              (StringUtil.IsEmpty(sEnvironmentValueWithPidSuffix)
					              ? "has no value"
					              : "has the value " + sEnvironmentValueWithPidSuffix.QuoteIfNeeded()) +
				              ".");

				// Values are tested with StringUtil.IsEmpty, so a variable set to an empty value
				// counts as unset.
				if (StringUtil.IsEmpty(sEnvironmentValueWithoutPidSuffix) &&
				    StringUtil.IsEmpty(sEnvironmentValueWithPidSuffix))
				{
					LoggerVerbose("No environment variables for additional packages are set.");
					return null;
				}

				if (!StringUtil.IsEmpty(sEnvironmentValueWithoutPidSuffix) &&
				    !StringUtil.IsEmpty(sEnvironmentValueWithPidSuffix))
				{
					LoggerVerbose(
						"Both PID-speicifc and bare environment variables are set, the bare one takes precedence.");
				}
				else
				{
					LoggerVerbose(
						"Only one environment variable is set, no conflict, using its value for additional packages.");
				}

				var sValue = !StringUtil.IsEmpty(sEnvironmentValueWithoutPidSuffix)
					? sEnvironmentValueWithoutPidSuffix
					: sEnvironmentValueWithPidSuffix;

				// Clearing the bare name means a second call in this process still returns the
				// same value, now found only under the PID-specific name.
				Environment.SetEnvironmentVariable(sEnvironmentVariableName, null, EnvironmentVariableTarget.Process);
				Environment.SetEnvironmentVariable(sEnvironmentVariablePidSpecificName, sValue,
					EnvironmentVariableTarget.Process);

				return sValue;
			}

			/// <summary>
			/// The ID is formatted as eight uppercase hex digits; for example, process ID 4660
			/// gives the suffix "_PID_00001234".
			/// </summary>
			private static string GetEnvironmentVariablePidSpecificName(string sEnvironmentVariableName) =>
				sEnvironmentVariableName + "_PID_" + ((uint) Process.GetCurrentProcess().Id).ToString("X8");

			private static void LoggerVerbose(string message)
			{
			}
		}

		/// <summary>
		/// Element and attribute names of the file format. The parser here reads only Root, Folder,
		/// AdHocMetadata, Path and BaseDir.
		/// </summary>
		public static class Schema
		{
			public static class AttributeName
			{
				public static readonly string AssemblyName = "AssemblyName";
				public static readonly string BaseDir = "BaseDir";
				public static readonly string BestBefore = "BestBefore";
				public static readonly string BirthDate = "BirthDate";
				public static readonly string BuiltOn = "BuiltOn";
				public static readonly string CompanyNameHuman = "CompanyNameHuman";
				public static readonly string CompanyNameLegal = "CompanyNameLegal";
				public static readonly string Id = "Id";
				public static readonly string Path = "Path";
				public static readonly string RelativePath = "RelativePath";
				public static readonly string SubplatformName = "SubplatformName";
				public static readonly string Version = "Version";
			}

			public static class ElementLocalName
			{
				public static readonly string AdHocMetadata = "AdHocMetadata";
				public static readonly string Download = "Download";
				public static readonly string File = "File";
				public static readonly string Folder = "Folder";
				public static readonly string PackageFile = "PackageFile";
				public static readonly string Root = "Packages";
			}
		}
	}
}
