// Stand-in for InstrumentStudio's SDK: small helpers for numbers, sequences, preferences and exceptions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments
{
    public static class EqualityUtility
    {
        /// <summary>Whether two values are equal within a relative tolerance of 1e-12.</summary>
        public static bool EqualWithinTolerance(this double left, double right) =>
            left == right || Math.Abs(left - right) <= 1e-12 * Math.Max(Math.Abs(left), Math.Abs(right));

        public static bool IsNanOrInfinity(this double value) => double.IsNaN(value) || double.IsInfinity(value);
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items) => items.ForEach(collection.Add);
    }
}

namespace NationalInstruments.Core
{
    /// <summary>User preferences, kept for the session.</summary>
    public static class PreferencesHelper
    {
        private static readonly Dictionary<string, object> Preferences = new Dictionary<string, object>();

        public static T GetPreference<T>(Type owner, string name, T defaultValue) =>
            Preferences.TryGetValue(owner.FullName + "." + name, out var value) ? (T)value : defaultValue;

        public static void SetPreference<T>(Type owner, string name, T value) => Preferences[owner.FullName + "." + name] = value;
    }

    public static class ExceptionHelper
    {
        /// <summary>Whether a handler may catch the exception: all but running out of memory.</summary>
        public static bool ShouldExceptionBeCaught(Exception exception) => !(exception is OutOfMemoryException);
    }
}

namespace NationalInstruments.Converters
{
    /// <summary>How a double is rounded for display.</summary>
    public enum DoubleFormattingMode
    {
        DigitsOfPrecision
    }
}
