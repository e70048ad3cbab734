/*
 * Checks the BinarySearch extensions on IList<int> over sorted data: which index each OfEqualItems
 * mode returns in a run of equal items, and that a miss gives the bitwise complement of the
 * insertion index. It also checks that index and length confine the search, which arguments throw,
 * and the helpers on the result, along with the List stack helpers and ForEach.
 */
using System;
using System.Collections.Generic;
using JetBrains.Launcher.Msil.BorrowFromShell;
using Xunit;

namespace JetBrains.Launcher.Msil.Tests
{
	/// <summary>
	/// Binary search, its result, and lists used as stacks.
	/// </summary>
	public class CollectionUtilTests
	{
		/// <summary>
		/// Three equal 3s at indexes 1 to 3 let each mode return a different index.
		/// </summary>
		private static readonly IList<int> Sorted = new[] {1, 3, 3, 3, 5};

		[Fact]
		public void EqualItemsGiveAnyFirstOrLastOfTheRun()
		{
			// TakeAny promises only some index in the run, so only the range is checked.
			Assert.InRange(Sorted.BinarySearch(3).RawResult, 1, 3);
			Assert.InRange(Sorted.BinarySearchEx(3).RawResult, 1, 3);
			Assert.Equal(1, Sorted.BinarySearch(3, which: OfEqualItems.TakeFirst).RawResult);
			Assert.Equal(3, Sorted.BinarySearch(3, which: OfEqualItems.TakeLast).RawResult);
		}

		/// <summary>
		/// For example, 2 falls between 1 and 3, so insertAt is 1 and every mode returns ~1, which
		/// is -2, as there is no run to choose from.
		/// </summary>
		[Theory]
		[InlineData(0, 0)]
		[InlineData(2, 1)]
		[InlineData(6, 5)]
		public void MissGivesTheComplementOfTheInsertionIndexInEachMode(int item, int insertAt)
		{
			foreach (var which in new[] {OfEqualItems.TakeAny, OfEqualItems.TakeFirst, OfEqualItems.TakeLast})
				Assert.Equal(~insertAt, Sorted.BinarySearch(item, which: which).RawResult);
		}

		[Fact]
		public void SubRangeIsSearchedAlone()
		{
			IList<int> list = new[] {1, 2, 3, 4, 5, 6};

			// Indexes 2 to 4 hold 3, 4 and 5, and 4 is reported at its index in the whole list,
			// not relative to the range.
			Assert.Equal(3, list.BinarySearch(4, index: 2, length: 3).RawResult);
			// 5 lies past the range 0 to 2, so the miss points at 3, the range's end, even though
			// 5 is in the list.
			Assert.Equal(~3, list.BinarySearch(5, index: 0, length: 3).RawResult);
			// Below the range, the miss points at the range start, 2.
			Assert.Equal(~2, list.BinarySearch(1, index: 2, length: 3, which: OfEqualItems.TakeFirst).RawResult);
			Assert.Equal(~5, list.BinarySearch(6, index: 2, length: 3, which: OfEqualItems.TakeLast).RawResult);
			// An empty range still gives its start as the insertion point, here 4.
			Assert.Equal(~4, list.BinarySearch(1, index: 4, length: 0).RawResult);
			Assert.Equal(~0, ((IList<int>) new int[0]).BinarySearch(1).RawResult);
		}

		[Fact]
		public void ArgumentsOutsideTheListThrow()
		{
			IList<int> list = new[] {1, 2, 3};

			Assert.Throws<ArgumentNullException>(() => ((IList<int>) null).BinarySearch(1));
			Assert.Throws<ArgumentNullException>(() => ((IList<int>) null).BinarySearchEx(1));
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, index: -1));
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, index: 4, length: 0));
			// Setting only index to 1 throws, so the default length is not shrunk to fit.
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, index: 1));
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, length: -2));
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, index: 1, length: 3));
			Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(1, which: (OfEqualItems) 7));
		}

		[Fact]
		public void ResultGivesNearestIndexesAndInsertsKeepingTheListSorted()
		{
			IList<int> list = new List<int> {10, 20, 30};

			// 25 misses between 20 and 30: the nearest not above is index 1, holding 20, and the
			// nearest not below is index 2.
			var between = list.BinarySearch(25);
			Assert.False(between.IsHit);
			Assert.Equal(1, between.NearestIndexNotAboveTargetOrFirst);
			Assert.Equal(20, between.NearestItemNotAboveTargetOrFirst);
			Assert.Equal(2, between.NearestIndexNotBelowTargetOrCount);

			// Below every item, both nearest indexes fall back to 0.
			var before = list.BinarySearch(5);
			Assert.Equal(0, before.NearestIndexNotAboveTargetOrFirst);
			Assert.Equal(0, before.NearestIndexNotBelowTargetOrCount);

			var hit = list.BinarySearch(30);
			Assert.True(hit.IsHit);
			Assert.Equal(2, hit.NearestIndexNotAboveTargetOrFirst);

			// InsertAt inserts at the miss point and returns that index, so the list here is a
			// List rather than an array.
			Assert.Equal(2, between.InsertAt(25));
			// After 25 is in, 35 is above all four items and goes at Count, 4.
			Assert.Equal(4, list.BinarySearch(35).InsertAt(35));
			Assert.Equal(new[] {10, 20, 25, 30, 35}, list);

			var empty = ((IList<int>) new List<int>()).BinarySearch(1);
			// An empty list has no first item to fall back on, so the not-above index throws,
			// while the not-below index gives Count, 0.
			Assert.Throws<InvalidOperationException>(() => empty.NearestIndexNotAboveTargetOrFirst);
			Assert.Equal(0, empty.NearestIndexNotBelowTargetOrCount);
		}

		[Fact]
		public void StackPushesPeeksAndPopsFromTheEnd()
		{
			// Push, Peek and Pop work at the end of the list, and on an empty list Peek and Pop
			// throw ArgumentOutOfRangeException.
			var stack = new List<string>();
			stack.Push("a");
			stack.Push("b");

			Assert.Equal("b", stack.Peek());
			Assert.Equal("b", stack.Pop());
			Assert.Equal("a", stack.Pop());
			Assert.Throws<ArgumentOutOfRangeException>(() => stack.Peek());
			Assert.Throws<ArgumentOutOfRangeException>(() => stack.Pop());

			var visited = new List<string>();
			new[] {"x", "y"}.ForEach(visited.Add);
			Assert.Equal(new[] {"x", "y"}, visited);
		}
	}
}
