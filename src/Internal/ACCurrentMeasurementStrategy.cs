using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Encapsulates common measurement settings for an instance of Alternating Current (AC) Current Measurement.
    /// </summary>
    sealed class ACCurrentMeasurementStrategy : ACMeasurementStrategy
    {
        /// <inheritdoc/>
        public ACCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        /// <summary>
        /// Instantiates an instance of ACCurrentMeasurementStrategy for cloning purposes.
        /// </summary>
        /// <param name="clone">An existing measurement strategy to clone.</param>
        public ACCurrentMeasurementStrategy(ACCurrentMeasurementStrategy clone) : base(clone)
        {
        }

        /// <inheritdoc/>
        public override string UnitsSuffix => Strings.ACSuffix;

        /// <inheritdoc/>
        public override string MeasurementName => Strings.ACCurrent;

        /// <inheritdoc/>
        public override BitmapImage MeasurementIcon => Images.accurrent_16x16;

        /// <inheritdoc/>
        public override string BaseMeasurementType => Strings.LabelForCurrent;

        /// <inheritdoc/>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>
        {
            MetricPrefix.Milli,
            MetricPrefix.Micro,
            MetricPrefix.Nano,
            MetricPrefix.Pico,
            MetricPrefix.Femto,
        };

        /// <inheritdoc/>
        public override MeasurementType MeasurementType => MeasurementType.ACCurrent;

        /// <inheritdoc/>
        public override BaseMeasurementStrategy Clone() => new ACCurrentMeasurementStrategy(this);
    }
}
