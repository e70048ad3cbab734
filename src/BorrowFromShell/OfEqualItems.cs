namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// Which of several items that compare equal to the target a binary search returns.
	/// </summary>
	internal enum OfEqualItems
	{
		TakeAny,
		TakeFirst,
		TakeLast
	}
}
