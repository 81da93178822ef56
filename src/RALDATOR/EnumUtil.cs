/*
 * Helpers for enum types: picking a random member and counting the members.
 */
using System;
using System.Linq;
using UnityEngine;

namespace RALDATOR
{
    public static class EnumUtil
    {
        /// <summary>
        /// ENUM型の値をランダムで返す
        /// </summary>
        public static T Random<T>() where T : struct, IComparable, IFormattable, IConvertible
        {
            // Gives each value a fresh random sort key, then takes the first value; an enum with
            // no members yields default(T).
            return Enum.GetValues(typeof(T))
                .Cast<T>()
                .OrderBy(x => UnityEngine.Random.value)
                .FirstOrDefault();
        }

        public static int Length<T>() where T : struct, IComparable, IFormattable, IConvertible
        {
            return Enum.GetValues(typeof(T)).Length;
        }
    }
}
