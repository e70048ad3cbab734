/*
 * Looks up resources by type and name across an ordered list of sources, and reads product
 * metadata from them at construction. On Windows the executable's native Win32 resources are tried
 * first, followed by a ZIP archive at the entry file path if that file opens as one. The first
 * source that returns a stream wins. The constructor reads the product name, company name,
 * four-part version and semantic version as UTF-16 text, leaving any missing one null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using JetBrains.Launcher.Msil.BorrowFromShell;

namespace JetBrains.Launcher.Msil
{
	internal class ResourceValues
	{
		private readonly List<IResSource> _ressources = new List<IResSource>();

		public ResourceValues(bool isRunningUnderWindows, bool isRunningOnCore)
		{
			if (isRunningUnderWindows) _ressources.Add(new NativeResSource());
			// If the file at the entry path is missing or cannot be opened as a ZIP, this source
			// is simply left out.
			var zipSource = ZipResSource.TryCreateOnFile(GetEntryFilePath(isRunningUnderWindows, isRunningOnCore));
			if (zipSource != null) _ressources.Add(zipSource);

			RawProductName = TryGetResourceString(ResourceIdentifier.IDR_PRODUCT_NAME);
			RawCompanyName = TryGetResourceString(ResourceIdentifier.IDR_COMPANY_NAME);

			var verstring = TryGetResourceString(ResourceIdentifier.IDR_PRODUCT_VERSION_4);
			// Version.Parse throws on malformed text, so a bad version resource makes the
			// constructor throw. An absent or empty resource leaves RawProductVersion null.
			if (!string.IsNullOrEmpty(verstring)) RawProductVersion = Version.Parse(verstring);

			RawProductSemVersion = TryGetResourceString(ResourceIdentifier.IDR_PRODUCT_VERSION_SEMANTIC);
		}

		public readonly string RawCompanyName;
		public readonly string RawProductName;
		public readonly string RawProductSemVersion;
		public readonly Version RawProductVersion;

		/// <summary>
		/// The order of _ressources sets the priority. The caller owns the returned stream and must
		/// dispose it.
		/// </summary>
		public Stream TryGetResourceStream(NativeResourceTypeAndName id)
		{
			foreach (var src in _ressources)
			{
				var stream = src.TryGetResourceStream(id);
				if (stream != null) return stream;
			}

			return null;
		}

		public string TryGetResourceString(NativeResourceTypeAndName id)
		{
			// The stream is disposed here once its text has been read.
			using (var stream = TryGetResourceStream(id))
			{
				if (stream == null) return null;

				// Resource text is decoded as UTF-16 little-endian.
				using (var reader = new StreamReader(stream, Encoding.Unicode))
				{
					return reader.ReadToEnd();
				}
			}
		}

		private string GetEntryFilePath(bool isRunningUnderWindows, bool isRunningOnCore)
		{
			// Only Windows outside .NET Core uses the module path from GetModulePath(null). Every
			// other combination uses CEnvironment.GetOwnPath.
			if (!isRunningUnderWindows || isRunningOnCore)
			{
				return Msil.CEnvironment.GetOwnPath();
			}

			return Kernel32Dll.Helpers.GetModulePath(null);
		}

		#region Definitions

		private interface IResSource
		{
			Stream TryGetResourceStream(NativeResourceTypeAndName id);
		}

		#endregion

		#region Source implementations

		private class NativeResSource : IResSource
		{
			Stream IResSource.TryGetResourceStream(NativeResourceTypeAndName id)
			{
				return Kernel32Dll.Helpers.TryGetWin32Resource(null, id, null);
			}
		}

		private class ZipResSource : IResSource
		{
			private readonly ZipFile _zipfile;

			private ZipResSource(ZipFile zipfile)
			{
				_zipfile = zipfile ?? throw new ArgumentNullException(nameof(zipfile));
			}

			/// <summary>
			/// Returns null for a blank path, a missing file, or any exception while opening the
			/// archive. A successful instance keeps the ZipFile open for its own lifetime.
			/// </summary>
			public static ZipResSource TryCreateOnFile(string sMaybePathToZipFile)
			{
				try
				{
					if (string.IsNullOrWhiteSpace(sMaybePathToZipFile)) return null;
					if (!File.Exists(sMaybePathToZipFile)) return null;
					return new ZipResSource(new ZipFile(sMaybePathToZipFile));
				}
				catch (ZipException)
				{
					return null;
				}
				catch (Exception)
				{
					return null;
				}
			}

			Stream IResSource.TryGetResourceStream(NativeResourceTypeAndName id)
			{
				// Entries are found by the path Resources/<type>/<name>, built from the id's Type
				// and Name text, with letter case ignored.
				var typeName = $"Resources/{id.Type}/{id.Name}";
				var entryIndex = _zipfile.FindEntry(typeName, true);
				if (entryIndex < 0) return null;

				// Returns a stream over the decompressed content of the matching entry.
				return _zipfile.GetInputStream(entryIndex);
			}
		}

		#endregion

		#region Resource identifiers

		/// <summary>
		/// Resources are identified either by number or, as with HOSTCOMP.STG, by a string name.
		/// The launcher icon uses MainIconIndex as its number.
		/// </summary>
		internal static class ResourceIdentifier
		{
			public const ushort LastIconIndex = 120;
			public const ushort MainIconIndex = 101;
			public static readonly NativeResourceTypeAndName IDB_SPLASH = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 129);
			public static readonly NativeResourceTypeAndName IDB_SPLASH_HIGH_DPI = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 130);
			public static readonly NativeResourceTypeAndName IDR_COMPANY_NAME = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8767);
			public static readonly NativeResourceTypeAndName IDR_COMPILATION_IDENTITY_HASH = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8771);
			public static readonly NativeResourceTypeAndName IDR_HOST_COMPONENTS = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, @"HOSTCOMP.STG");
			public static readonly NativeResourceTypeAndName IDR_IDENTITY = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8770);
			public static readonly NativeResourceTypeAndName IDR_MANAGED_CORE = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 777);
			public static readonly NativeResourceTypeAndName IDR_PRODUCT_CONTENT = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 666);
			public static readonly NativeResourceTypeAndName IDR_PRODUCT_NAME = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8766);
			public static readonly NativeResourceTypeAndName IDR_PRODUCT_VERSION_4 = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8765);
			public static readonly NativeResourceTypeAndName IDR_PRODUCT_VERSION_SEMANTIC = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8769);
			public static readonly NativeResourceTypeAndName IDR_STUFFED_COMMAND_LINE = new NativeResourceTypeAndName(ResourceTypes.RT_RCDATA, 8768);
			public static readonly NativeResourceTypeAndName IDI_LAUNCHER = new NativeResourceTypeAndName(ResourceTypes.RT_ICON, MainIconIndex);
		}

		#endregion
	}
}
