// Stand-in for the Unity engine (not served by any registry): UnityEngine.Assertions.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        readonly string m_UserMessage;
        public AssertionException(string message, string userMessage) : base(message) { m_UserMessage = userMessage; }
        public override string Message { get { return m_UserMessage == null ? base.Message : base.Message + "\n" + m_UserMessage; } }
    }

    public static class Assert
    {
        /// <summary>
        /// Starts true here, so a failed check throws; in Unity it starts false and a failure only
        /// logs.
        /// </summary>
        public static bool raiseExceptions = true;
        static void Fail(string message, string user) { if (raiseExceptions) throw new AssertionException(message, user); Debug.LogAssertion(message); }
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!(value == null || (value is Object o && o == null))) Fail("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (value == null || (value is Object o && o == null)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
    }
}
