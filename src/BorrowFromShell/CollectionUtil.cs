using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	internal static class CollectionUtil
	{
		/// <summary>
		/// Searches the whole <paramref name="list"/> or a part of it via the BinarySearch algorithm.
		/// It returns the position of the item with the same key that <paramref name="itemLookFor"/>.
		/// If there is no such item, it returns ones's complement (i.e., negative) of the position where the searched item
		/// <paramref name="itemLookFor"/> could be inserted while maintaining sorted order.
		/// </summary>
		/// <param name="list">A nonempty list to look into. It must be sorted by the same criteria as the ones that the
		/// target is compared with. A sure way to achieve this is if it has been sorted using the same
		/// <paramref name="keycomparer"/>.</param>
		/// <param name="itemLookFor">The item to look for.</param>
		/// <param name="keycomparer">The criterion used to compare the items.</param>
		/// <param name="index">The starting index of the section to search in. If absent, 0 is assumed.</param>
		/// <param name="length">The length of the section to search in. If absent, the whole list is searched, which means the list must contain all data, that is the parameter index must also be either omitted or 0.</param>
		/// <param name="which">Denotes the disposition of the item sought wrt possible items that compare equal.</param>
		/// <returns>The index of the item in the <paramref name="list"/> with its key <paramref name="itemLookFor"/> if any,
		/// which might not exist. In any case, if the return value id negative, its complement
		/// is such that if a new element with key <paramref name="itemLookFor"/> is inserted at this index, the new list will
		/// be sorted by the same criterion.</returns>
		public static BinarySearchResult<TItem> BinarySearch<TItem>(
			this IList<TItem> list, TItem itemLookFor, IComparer<TItem> keycomparer = null, int index = 0,
			int length           = -1,
			OfEqualItems which   = OfEqualItems.TakeAny)
		{
			if (list == null) throw new ArgumentNullException(nameof(list));

			var listCount = list.Count;
			if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, "The starting index must be nonnegative.");
			if (index > listCount)
				throw new ArgumentOutOfRangeException(nameof(index), index, "The starting index must not fall beyond the end of the list.");

			if (length == -1)
			{
				if (index != 0) throw new ArgumentOutOfRangeException(nameof(length), length, "A length equal to -1 means the whole list should be taken. The only valid starting index in this case is zero.");
				length = listCount;
			}
			else
			{
				if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), length, "The range length must be nonnegative, or -1 for the whole list.");
				if (index + length > listCount)
					throw new ArgumentOutOfRangeException(nameof(length), length, "The range must not fall outside the list.");
			}

			keycomparer = keycomparer ?? Comparer<TItem>.Default;

			// ReSharper disable InlineOutVariableDeclaration
			var begin = index;
			// With length 0, end is below begin and the search returns ~index, i.e. insert at the
			// range's start.
			var end   = index + length - 1;
			BinarySearchResult<TItem>? outResult = null;
			if (begin > end)
				outResult = new BinarySearchResult<TItem>(list, ~begin);
			else
				switch (which)
				{
					case OfEqualItems.TakeAny:
						while (begin <= end)
						{
							// Parentheses are implicit: + binds tighter than >>, so this is (begin
							// + end) / 2; it can overflow only for indexes near int.MaxValue.
							var middle = begin + end >> 1;
							var compare = keycomparer.Compare(list[middle], itemLookFor);
							if (compare == 0)
							{
								outResult = new BinarySearchResult<TItem>(list, middle);
								break;
							}

							if (compare < 0)
								begin = middle + 1;
							else
								end = middle - 1;
						}

						// After a miss, begin is the first index whose item compares greater than
						// the target.
						if (begin > end) outResult = new BinarySearchResult<TItem>(list, ~begin);
						break;

					case OfEqualItems.TakeFirst:
						// Narrows to the leftmost item not less than the target; the loop ends
						// with begin == end, which is then checked directly.
						while (begin < end)
						{
							var middle = begin + end >> 1;
							if (keycomparer.Compare(list[middle], itemLookFor) < 0) begin = middle + 1;
							else end                                                     = middle;
						}

						var outCompare = keycomparer.Compare(list[begin], itemLookFor);
						if (outCompare == 0)
							outResult = new BinarySearchResult<TItem>(list, begin);
						else if (outCompare > 0)
							outResult = new BinarySearchResult<TItem>(list, ~begin);
						else
							outResult = new BinarySearchResult<TItem>(list, ~(begin + 1));

						break;

					case OfEqualItems.TakeLast:
						while (begin < end)
						{
							// Rounding the midpoint up is needed: with begin = middle, rounding
							// down would stop the range from shrinking and loop forever.
							var middle = begin + end + 1 >> 1;
							if (keycomparer.Compare(list[middle], itemLookFor) > 0) end = middle - 1;
							else begin                                                  = middle;
						}

						var outCompare2 = keycomparer.Compare(list[begin], itemLookFor);
						if (outCompare2 == 0)
							outResult = new BinarySearchResult<TItem>(list, begin);
						else if (outCompare2 > 0)
							outResult = new BinarySearchResult<TItem>(list, ~begin);
						else
							outResult = new BinarySearchResult<TItem>(list, ~(begin + 1));

						break;
					// Thrown only for undefined enum values; only the three cases above are
					// handled.
					default: throw new ArgumentOutOfRangeException(nameof(which));
				}

			// ReSharper restore InlineOutVariableDeclaration
			return outResult.Value;
		}

		/// <summary>
		/// Searches the whole list with the default comparer and any matching item.
		/// </summary>
		public static BinarySearchResult<TItem> BinarySearchEx<TItem>(this IList<TItem> list, TItem item)
		{
			if (list == null) throw new ArgumentNullException(nameof(list));

			return list.BinarySearch(item);
		}

		/// <summary>
		/// Hidden from completion so it is not confused with List&lt;T&gt;.ForEach; it enumerates
		/// eagerly and does not check for null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
		{
			foreach (var item in collection) action(item);
		}

		/// <summary>
		/// Peeks for the top (last) item in the list without removing it.
		/// </summary>
		/// <param name="list">The list to peek at.</param>
		/// <typeparam name="T">The list item type.</typeparam>
		/// <returns>The top (last) item in the list.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="list"/> is empty.</exception>
		public static T Peek<T>(this IList<T> list)
		{
			if (list == null) throw new ArgumentNullException(nameof(list));

			var count = list.Count;
			if (count == 0) throw new ArgumentOutOfRangeException(nameof(list), "Cannot peek because the stack is empty.");

			return list[count - 1];
		}

		/// <summary>
		/// Pops the top (last) item out of the list, removing it.
		/// </summary>
		/// <param name="list">The list to pop from.</param>
		/// <typeparam name="T">The list item type.</typeparam>
		/// <returns>The top (last) item.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="list"/> is empty.</exception>
		public static T Pop<T>(this IList<T> list)
		{
			if (list == null) throw new ArgumentNullException(nameof(list));

			var count = list.Count;
			if (count == 0) throw new ArgumentOutOfRangeException(nameof(list), "Cannot pop because the stack is empty.");

			var item = list[count - 1];
			list.RemoveAt(count - 1);
			return item;
		}

		/// <summary>
		/// Pushes the item to the end of the list.
		/// </summary>
		/// <param name="list">The list to push to.</param>
		/// <param name="item">The item to push.</param>
		/// <typeparam name="T">The list item type.</typeparam>
		/// <exception cref="ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
		public static void Push<T>(this IList<T> list, T item)
		{
			if (list == null) throw new ArgumentNullException(nameof(list));

			list.Add(item);
		}
	}
}
