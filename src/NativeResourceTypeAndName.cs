using System;

namespace JetBrains.Launcher.Msil
{
	/// <summary>
	/// Identifies a Win32 resource by its type and either a numeric id or a string name.
	/// </summary>
	internal class NativeResourceTypeAndName
	{
		public readonly ResourceTypes Type;

		/// <summary>
		/// The numeric id as a <see cref="ushort"/>, or the name as a <see cref="string"/>; either
		/// prints as the archive entry name.
		/// </summary>
		public readonly object Name;

		public NativeResourceTypeAndName(ResourceTypes type, ushort id)
		{
			Type = type;
			Name = id;
		}

		public NativeResourceTypeAndName(ResourceTypes type, string name)
		{
			Type = type;
			Name = name ?? throw new ArgumentNullException(nameof(name));
		}
	}
}
