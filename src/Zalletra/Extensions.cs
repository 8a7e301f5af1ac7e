/*
 * Extension helpers for null-guarded action calls, random picks and in-place shuffles driven by
 * UnityEngine.Random, array membership tests, rounding to int, one-item lists, RectTransform casts
 * and destroying objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalletra
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the action when one is set.
        /// </summary>
        public static void Fire(this Action action)
        {
            if (action != null)
                action();
        }

        public static T Random<T>(this List<T> list)
        {
            // The int overload of Range leaves out its upper bound, so the index runs from 0 to
            // Count-1; an empty list gives index 0 and the indexer throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T Random<T>(this T[] array)
        {
            return array[UnityEngine.Random.Range(0, array.Length)];
        }

        /// <summary>
        /// Shuffles the list in place.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            // Fisher–Yates: each slot, from the end, swaps with a random slot at or before it; for
            // three items, i takes 2 and then 1.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// True when the value is one of the given values.
        /// </summary>
        public static bool Has(this int value, int[] values)
        {
            return Array.IndexOf(values, value) >= 0;
        }

        public static int ToInt(this float value)
        {
            // Math.Round rounds halves to even, so 2.5f gives 2 and 3.5f gives 4.
            return (int)Math.Round(value);
        }

        public static List<string> InList(this string item)
        {
            return new List<string> { item };
        }

        public static RectTransform GetRectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        public static void Destroy(this GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
