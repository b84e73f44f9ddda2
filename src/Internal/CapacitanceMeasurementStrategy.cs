using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// This class matches the IDmm capacitance values to the IVI.Dmm capacitance values.
    /// </summary>
    internal sealed class CapacitanceMeasurementStrategy : LCMeasurementStrategy
    {
        #region Public Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CapacitanceMeasurementStrategy"/> class.
        /// </summary>
        public CapacitanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapacitanceMeasurementStrategy"/>.
        /// </summary>
        /// <param name="clone">Instance to clone from.</param>
        public CapacitanceMeasurementStrategy(CapacitanceMeasurementStrategy clone) : base(clone)
        {
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the units suffix for the DMM capacitance measurement.
        /// </summary>
        public override string UnitsSuffix => string.Empty;

        /// <summary>
        /// Gets the measurement name for the capacitance DMM measurement.
        /// </summary>
        public override string MeasurementName => Strings.Capacitance;

        /// <summary>
        /// Gets the icon of the DMM measurement
        /// </summary>
        public override BitmapImage MeasurementIcon => Images.capacitance_16x16;

        /// <summary>
        /// Gets the base measurement type string of the DMM capacitance measurement.
        /// </summary>
        public override string BaseMeasurementType => Strings.LabelForCapacitance;

        /// <summary>
        /// Gets the list of supported metric prefixed for capacitance.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes =>
            new List<MetricPrefix>
            {
                MetricPrefix.Milli,
                MetricPrefix.Micro,
                MetricPrefix.Nano,
                MetricPrefix.Pico,
                MetricPrefix.Femto,
                MetricPrefix.Atto,
            };

        /// <summary>
        /// Gets the identifier for the DMM capacitance measurement strategy
        /// </summary>
        public override MeasurementType MeasurementType => MeasurementType.Capacitance;

        /// <summary>
        /// Clone method
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override BaseMeasurementStrategy Clone()
        {
            // The copy constructor adds no state of its own, so everything the copy takes from
            // this instance is decided by the LCMeasurementStrategy copy constructor. Building the
            // copy as this type keeps the capacitance overrides.
            return new CapacitanceMeasurementStrategy(this);
        }
        #endregion
    }
}
