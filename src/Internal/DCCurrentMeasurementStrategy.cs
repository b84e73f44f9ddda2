using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// DC current keeps the base Configure and Query unchanged and enables all four optional base
    /// features. Only the display data differs from the base.
    /// </summary>
    internal sealed class DCCurrentMeasurementStrategy : BaseMeasurementStrategy
    {
        public DCCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
          : base(deviceCapabilities, channel)
        {
        }

        /// <summary>
        /// Creates a copy of the DCCurrentMeasurementStrategy object.
        /// </summary>
        /// <param name="clone">The object being cloned.</param>
        public DCCurrentMeasurementStrategy(DCCurrentMeasurementStrategy clone)
          : base(clone)
        {
        }

        #region MeasurementStrategy Overrides

        public override string UnitsSuffix => Strings.DCSuffix;

        public override string MeasurementName => Strings.DCCurrent;

        public override BitmapImage MeasurementIcon => Images.dccurrent_16x16;

        public override string BaseMeasurementType => Strings.LabelForCurrent;

        /// <summary>
        /// A new list is built on every read, ordered from the smallest prefix to the largest.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>
        {
           MetricPrefix.Nano,
           MetricPrefix.Micro,
           MetricPrefix.Milli,
           MetricPrefix.None,
           MetricPrefix.Kilo,
        };

        public override MeasurementType MeasurementType => MeasurementType.DCCurrent;

        public override bool SupportsDigitsOfResolution => true;

        protected override bool SupportsAutoZero => true;

        protected override bool SupportsADCCalibration => true;

        protected override bool SupportsDcNoiseRejection => true;

        protected override bool SupportsNumberOfAverages => true;

        /// <summary>
        /// Clones the measurement strategy.
        /// </summary>
        public override BaseMeasurementStrategy Clone() => new DCCurrentMeasurementStrategy(this);

        /// <summary>
        /// Adds the measurement specific Tier one and two view model attributes.
        /// Nothing to add for DC Current.
        /// </summary>
        /// <param name="builder">The attribute builder.</param>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // No measurement specific attributes.
        }
        #endregion
    }
}
