using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Describes what a DMM supports for one measurement type.
    /// </summary>
    public interface IMeasurementCapabilities
    {
        /// <summary>
        /// Gets the selectable ranges of the measurement.
        /// </summary>
        IEnumerable<IRange> Ranges { get; }

        /// <summary>
        /// Gets the range selected by default.
        /// </summary>
        IRange DefaultRange { get; }

        /// <summary>
        /// Gets the supported digits of resolution.
        /// </summary>
        IEnumerable<double> DigitsOfResolution { get; }

        /// <summary>
        /// Gets the digits of resolution selected by default.
        /// </summary>
        double DefaultDigitsOfResolution { get; }

        /// <summary>
        /// Gets the selectable voltage ranges of a frequency or period measurement.
        /// </summary>
        IEnumerable<IRange> FrequencyVoltageRanges { get; }

        /// <summary>
        /// Gets the voltage range of a frequency or period measurement selected by default.
        /// </summary>
        IRange DefaultFrequencyVoltageRange { get; }
    }
}
