namespace JetBrains.Launcher.Msil
{
	/// <summary>
	/// Win32 resource types, with their numeric values.
	/// </summary>
	internal enum ResourceTypes : ushort
	{
		RT_ICON = 3,
		RT_RCDATA = 10
	}
}
