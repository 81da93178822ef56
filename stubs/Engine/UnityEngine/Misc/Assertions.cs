// Stand-in for UnityEngine.Assertions.Assert: a failed assertion is logged as an error (Unity's player default), or thrown as an
// AssertionException when raiseExceptions is set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    /// <summary>
    /// Calls here always run, unlike Unity, where every Assert method is compiled out in builds
    /// without UNITY_ASSERTIONS.
    /// </summary>
    public static class Assert
    {
        public static bool raiseExceptions { get; set; }

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogError("Assertion failure. " + message + (userMessage == null ? "" : "\n" + userMessage));
        }

        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        public static void IsNull<T>(T value, string message) where T : class
        {
            if (!(value is Object o ? o == null : value == null)) Fail("Value was not Null", message);
        }
        public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            if (value is Object o ? o == null : value == null) Fail("Value was Null", message);
        }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            bool same = expected is Object e ? e == (actual as Object) : EqualityComparer<T>.Default.Equals(expected, actual);
            if (!same) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            bool same = expected is Object e ? e == (actual as Object) : EqualityComparer<T>.Default.Equals(expected, actual);
            if (same) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }
    }
}
