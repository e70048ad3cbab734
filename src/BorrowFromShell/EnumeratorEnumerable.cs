/*
 * Turns a delegate that produces an IEnumerator into a non-generic IEnumerable, calling the
 * delegate afresh on every GetEnumerator call.
 */
using System;
using System.Collections;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal class EnumeratorEnumerable : IEnumerable
	{
		private readonly Func<IEnumerator> myΛGetEnumerator;

		public EnumeratorEnumerable(Func<IEnumerator> λGetEnumerator)
		{
			myΛGetEnumerator = λGetEnumerator ?? throw new ArgumentNullException(nameof(λGetEnumerator));
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return myΛGetEnumerator();
		}
	}
}
