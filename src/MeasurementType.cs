using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the measurement function of a DMM channel.
    /// </summary>
    public enum MeasurementType
    {
        /// <summary>
        /// The channel is not measuring.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Idle), typeof(Strings))]
        Idle = 0,

        /// <summary>
        /// Measures DC voltage.
        /// </summary>
        [LocalizableDescription(nameof(Strings.DCVoltage), typeof(Strings))]
        DCVoltage = 1,

        /// <summary>
        /// Measures AC voltage.
        /// </summary>
        [LocalizableDescription(nameof(Strings.ACVoltage), typeof(Strings))]
        ACVoltage = 2,

        /// <summary>
        /// Measures DC current.
        /// </summary>
        [LocalizableDescription(nameof(Strings.DCCurrent), typeof(Strings))]
        DCCurrent = 3,

        /// <summary>
        /// Measures AC current.
        /// </summary>
        [LocalizableDescription(nameof(Strings.ACCurrent), typeof(Strings))]
        ACCurrent = 4,

        /// <summary>
        /// Measures two-wire resistance.
        /// </summary>
        [LocalizableDescription(nameof(Strings.TwoWireResistance), typeof(Strings))]
        TwoWireResistance = 5,

        /// <summary>
        /// Measures four-wire resistance.
        /// </summary>
        [LocalizableDescription(nameof(Strings.FourWireResistance), typeof(Strings))]
        FourWireResistance = 6,

        /// <summary>
        /// Measures frequency.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Frequency), typeof(Strings))]
        Frequency = 7,

        /// <summary>
        /// Measures period.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Period), typeof(Strings))]
        Period = 8,

        /// <summary>
        /// Measures AC voltage with DC coupling.
        /// </summary>
        [LocalizableDescription(nameof(Strings.ACVoltageDCCoupled), typeof(Strings))]
        ACVoltageDCCoupled = 9,

        /// <summary>
        /// Measures the voltage across a diode.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Diode), typeof(Strings))]
        Diode = 10,

        /// <summary>
        /// Tests continuity.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Continuity), typeof(Strings))]
        Continuity = 11,

        /// <summary>
        /// Measures capacitance.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Capacitance), typeof(Strings))]
        Capacitance = 12,

        /// <summary>
        /// Measures inductance.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Inductance), typeof(Strings))]
        Inductance = 13,

        /// <summary>
        /// Measures temperature.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Temperature), typeof(Strings))]
        Temperature = 14,

        /// <summary>
        /// Acquires a voltage waveform.
        /// </summary>
        [LocalizableDescription(nameof(Strings.WaveformVoltage), typeof(Strings))]
        WaveformVoltage = 15,

        /// <summary>
        /// Acquires a current waveform.
        /// </summary>
        [LocalizableDescription(nameof(Strings.WaveformCurrent), typeof(Strings))]
        WaveformCurrent = 16
    }
}
