/*
 * Extension helpers for arrays, lists and dictionaries: picking an element by a fractional
 * position, rotating a list in place, and copying dictionary keys or values into new arrays.
 */
using System;
using System.Collections.Generic;

public static class CollectionExtention
{
	public static T GetElementByRange<T>(this T[] array, float range)
	{
		if (array == null || array.Length == 0)
		{
			return default(T);
		}
		if (array.Length == 1)
		{
			return array[0];
		}
		// Range is read as a fraction from 0 to 1, and subtracting 0.0001 keeps range 1 on the
		// last element: length 4, range 1 gives floor(3.9996) = 3.
		return array[(int)Math.Floor(range * ((float)array.Length - 0.0001f))];
	}

	public static T GetElementByRange<T>(this List<T> list, float range)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		if (list.Count == 1)
		{
			return list[0];
		}
		return list[(int)Math.Floor(range * ((float)list.Count - 0.0001f))];
	}

	public static void Shift<T>(this List<T> list, int amount)
	{
		if (amount == 0 || list == null || list.Count == 0)
		{
			return;
		}
		int num;
		// A positive amount moves the first item to the end once per step, so amount 1 turns
		// [a,b,c] into [b,c,a]. A negative amount moves the last item to the front.
		if (amount > 0)
		{
			while ((num = amount - 1) > -1)
			{
				T item = list[0];
				list.RemoveAt(0);
				list.Add(item);
				amount = num;
			}
			return;
		}
		amount = -amount;
		// The last index stays valid in every step because each removal is matched by an insert.
		int num2 = list.Count - 1;
		while ((num = amount - 1) > -1)
		{
			T item2 = list[num2];
			list.RemoveAt(num2);
			list.Insert(0, item2);
			amount = num;
		}
	}

	public static TValue[] ToValueArray<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
	{
		if (dictionary == null)
		{
			return null;
		}
		int num = 0;
		// Entries fill the array in the dictionary's enumeration order. A null dictionary returns
		// null rather than an empty array.
		TValue[] array = new TValue[dictionary.Count];
		foreach (KeyValuePair<TKey, TValue> item in dictionary)
		{
			array[num++] = item.Value;
		}
		return array;
	}

	public static TKey[] ToKeyArray<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
	{
		if (dictionary == null)
		{
			return null;
		}
		int num = 0;
		TKey[] array = new TKey[dictionary.Count];
		foreach (KeyValuePair<TKey, TValue> item in dictionary)
		{
			array[num++] = item.Key;
		}
		return array;
	}
}
