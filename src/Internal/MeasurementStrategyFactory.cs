
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Creates instances of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy" />.
    /// </summary>
    internal static class MeasurementStrategyFactory
    {
        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DCVoltageMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DCVoltageMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateDCVoltageMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // Every factory here builds a new strategy on each call and passes both arguments
            // through unchanged; nothing is cached, so two calls for one channel give two
            // independent objects.
            return new DCVoltageMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACVoltageMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACVoltageMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateACVoltageMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The result is typed as the base class. Code that needs members beyond
            // BaseMeasurementStrategy must cast, as with every factory in this class.
            return new ACVoltageMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DCCurrentMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DCCurrentMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateDCCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // This builds a fresh object from the capabilities and channel only. To keep the
            // attribute values of an existing strategy, use its Clone, which copies them.
            return new DCCurrentMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACCurrentMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACCurrentMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateACCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // No null or argument checks are made here; both arguments go straight to the
            // constructor.
            return new ACCurrentMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.TwoWireResistanceMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.TwoWireResistanceMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateTwoWireResistanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // Two-wire resistance has its own strategy type. The four-wire factory below returns a
            // different class, not this one with an option set.
            return new TwoWireResistanceMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.FourWireResistanceMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.FourWireResistanceMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateFourWireResistanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // This is kept apart from the two-wire factory. Moving between the two wirings means
            // creating a new strategy object.
            return new FourWireResistanceMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.FrequencyMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.FrequencyMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateFrequencyMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // Frequency is its own type, separate from the period factory below. Switching between
            // frequency and period produces a new strategy rather than changing this one.
            return new FrequencyMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACVoltageDCCoupledMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ACVoltageDCCoupledMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateACVoltageDCCoupledMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The DC-coupled AC voltage variant is a distinct type and not an option of the
            // strategy made by CreateACVoltageMeasurementStrategy.
            return new ACVoltageDCCoupledMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.CapacitanceMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.CapacitanceMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateCapacitanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // This method does not check whether the device supports capacitance. It only
            // constructs the strategy.
            return new CapacitanceMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.InductanceMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.InductanceMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateInductanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // As with capacitance, no capability check is done here before construction.
            return new InductanceMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DiodeMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.DiodeMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateDiodeMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The diode strategy gets the same capabilities and channel as every other factory, so
            // callers need no special case for it.
            return new DiodeMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ContinuityMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.ContinuityMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateContinuityMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // Continuity is built the same way as the others. Nothing here depends on which
            // function was active before.
            return new ContinuityMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.TemperatureMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.TemperatureMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateTemperatureMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The capabilities object must describe this channel's device, since strategies read
            // measurement-specific data from it.
            return new TemperatureMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.PeriodMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.PeriodMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreatePeriodMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The period constructor reads Ranges for this channel's source and calls First() on
            // them. The capabilities must therefore list at least one period range, or LINQ throws
            // InvalidOperationException during this call.
            return new PeriodMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.WaveformCurrentMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.WaveformCurrentMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateWaveformCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // Waveform current is a separate type from waveform voltage, and each has its own
            // factory.
            return new WaveformCurrentMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.WaveformVoltageMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.WaveformVoltageMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateWaveformVoltageMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // This returns a new waveform voltage strategy each time. It shares no attributes with
            // a waveform current strategy on the same channel.
            return new WaveformVoltageMeasurementStrategy(deviceCapabilities, channel);
        }

        /// <summary>
        /// Creates an insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.IdleMeasurementStrategy" />.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        /// <returns>An insance of <see cref="NationalInstruments.InstrumentFramework.Dmm.Internal.IdleMeasurementStrategy" />.</returns>
        public static BaseMeasurementStrategy CreateIdleMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // The idle strategy takes the same two arguments as the measuring ones, so it can
            // stand in wherever a BaseMeasurementStrategy is expected.
            return new IdleMeasurementStrategy(deviceCapabilities, channel);
        }
    }
}
