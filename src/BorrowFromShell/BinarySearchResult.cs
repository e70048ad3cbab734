/*
 * Wraps a list together with a raw binary-search result, where a negative value is the bitwise
 * complement of the insertion point. From these it derives the nearest indices and inserts items.
 */
using System;
using System.Collections.Generic;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal struct BinarySearchResult<TItem>
	{
		public readonly IList<TItem> Items;

		public readonly int RawResult;

		public BinarySearchResult(IList<TItem> items, int rawresult)
		{
			Items = items ?? throw new ArgumentNullException(nameof(items));
			RawResult = rawresult;
		}

		public int InsertAtIndex => NearestIndexNotBelowTargetOrCount;

		/// <summary>
		/// Whether the target has been found.
		/// </summary>
		public bool IsHit => RawResult >= 0;

		public int NearestIndexNotAboveTargetOrFirst
		{
			get
			{
				if (RawResult >= 0) return RawResult;
				if (Items.Count == 0)
					throw new InvalidOperationException("The search had no results because the list was empty.");

				// Example: a raw result of ~3 (that is, -4) gives i = 3, so the nearest item not
				// above the target is at index 2. A raw result of ~0 is clamped to index 0.
				var i = ~RawResult;
				if (i == 0) return 0;
				return i - 1;
			}
		}

		public int NearestIndexNotBelowTargetOrCount
		{
			get
			{
				if (RawResult >= 0) return RawResult;
				if (Items.Count == 0) return 0;
				return ~RawResult;
			}
		}

		/// <summary>
		/// Item at index <see cref="NearestIndexNotAboveTargetOrFirst"/>.
		/// </summary>
		public TItem NearestItemNotAboveTargetOrFirst => Items[NearestIndexNotAboveTargetOrFirst];

		/// <summary>
		/// The item is inserted into the wrapped list itself, after which RawResult no longer
		/// describes that list.
		/// </summary>
		public int InsertAt(TItem item)
		{
			var atIndex = InsertAtIndex;
			Items.Insert(atIndex, item);
			return atIndex;
		}
	}
}
