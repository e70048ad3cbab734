/*
 * Checks that EnumeratorEnumerable calls its enumerator factory once per enumeration, so one
 * object can be enumerated twice with full results.
 */
using System.Collections;
using System.Linq;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// The enumerable adapter over an enumerator factory.
	/// </summary>
	public class EnumeratorEnumerableTests
	{
		[Fact]
		public void EachEnumerationCallsTheFactoryAnew()
		{
			var calls = 0;
			IEnumerable enumerable = new EnumeratorEnumerable(() =>
			{
				calls++;
				return new[] {1, 2}.GetEnumerator();
			});

			Assert.Equal(new object[] {1, 2}, enumerable.Cast<object>());
			Assert.Equal(new object[] {1, 2}, enumerable.Cast<object>());
			// One factory call for each of the two enumerations.
			Assert.Equal(2, calls);
		}
	}
}
