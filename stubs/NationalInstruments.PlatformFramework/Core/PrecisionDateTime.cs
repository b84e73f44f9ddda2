// Stand-in for InstrumentStudio's SDK: a point in time and a span of time, to 100 ns.
using System;

namespace NationalInstruments
{
    /// <summary>
    /// A point in time, counted in seconds from <see cref="DateTime.MinValue"/>.
    /// </summary>
    public readonly struct PrecisionDateTime
    {
        public static readonly PrecisionDateTime MinValue = new PrecisionDateTime(DateTime.MinValue);

        /// <summary>
        /// This stub keeps time only as 100 ns DateTime ticks, so finer fractions are rounded away,
        /// unlike the library's PrecisionDateTime, which keeps a finer 128-bit fixed-point time.
        /// </summary>
        private readonly long _ticks;

        public PrecisionDateTime(DateTime dateTime)
        {
            _ticks = dateTime.Ticks;
        }

        public PrecisionDateTime(double seconds)
        {
            _ticks = (long)Math.Round(seconds * TimeSpan.TicksPerSecond);
        }

        public long WholeSeconds => _ticks / TimeSpan.TicksPerSecond;

        public double FractionalSeconds => (double)(_ticks % TimeSpan.TicksPerSecond) / TimeSpan.TicksPerSecond;

        public static bool operator <(PrecisionDateTime left, PrecisionDateTime right) => left._ticks < right._ticks;

        public static bool operator >(PrecisionDateTime left, PrecisionDateTime right) => left._ticks > right._ticks;

        public DateTime ToDateTime() => new DateTime(_ticks);

        public PrecisionDateTime Subtract(PrecisionTimeSpan span) => new PrecisionDateTime(new DateTime(_ticks - span.Ticks));

        public override string ToString() => ToDateTime().ToString("o");
    }

    public readonly struct PrecisionTimeSpan
    {
        public PrecisionTimeSpan(double seconds)
        {
            Ticks = (long)Math.Round(seconds * TimeSpan.TicksPerSecond);
        }

        internal long Ticks { get; }
    }
}
