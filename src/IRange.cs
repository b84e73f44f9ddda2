namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Represents a range of values that a DMM supports. Create instances with <see cref="RangeFactory.CreateRange"/>.
    /// </summary>
    public interface IRange
    {
        /// <summary>
        /// Gets the minimum value of the range.
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// Gets the maximum value of the range.
        /// </summary>
        double Maximum { get; }
    }
}
