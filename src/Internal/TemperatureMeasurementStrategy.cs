/*
 * A measurement strategy for temperature that reports itself as unsupported in both standalone and
 * control modes. It supplies fixed names, an icon, a None-only metric prefix and a fixed display
 * format. Its range attribute comes from the base class's CreateUnsupportedRangeAttribute, and its
 * query, configure, range-update, exchange and tier-two methods do nothing. The range view model
 * getters and CreateRangeViewModel return null, so callers must handle a null result.
 */
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class TemperatureMeasurementStrategy : BaseMeasurementStrategy
    {
        internal TemperatureMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        /// <summary>
        /// Copy constructor used by Clone, which passes the source to the base class.
        /// </summary>
        internal TemperatureMeasurementStrategy(TemperatureMeasurementStrategy clone) : base(clone)
        {
        }

        /// <summary>
        /// An empty suffix makes the readback display show the formatted value with no extra
        /// suffix.
        /// </summary>
        public override string UnitsSuffix => string.Empty;

        public override string MeasurementName => Strings.Temperature;

        public override BitmapImage MeasurementIcon => Images.temperature_16x16;

        public override MeasurementType MeasurementType => MeasurementType.Temperature;

        public override string BaseMeasurementType => Strings.LabelForTemperature;

        public override bool SupportedInStandaloneMode => false;

        public override bool SupportedInControlMode => false;

        /// <summary>
        /// A new single-element list is returned on each get.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>() { MetricPrefix.None};

        public override bool SupportsDigitsOfResolution => false;

        protected override bool SupportsAutoZero => false;

        protected override bool SupportsADCCalibration => false;

        protected override bool SupportsDcNoiseRejection => false;

        /// <summary>
        /// Of the four capability flags here, only number of averages is reported as supported.
        /// </summary>
        protected override bool SupportsNumberOfAverages => true;

        public override BaseMeasurementStrategy Clone()
        {
            return new TemperatureMeasurementStrategy(this);
        }

        public override IEnumAttribute<double> CreateRangeAttribute()
        {
            return CreateUnsupportedRangeAttribute();
        }

        /// <summary>
        /// The readback and range values are ignored, so nothing tracks an actual range for this
        /// strategy.
        /// </summary>
        public override void UpdateActualRange(double readbackValue, double actualRange, double actualVoltageRangeForFrequency)
        {
            // no action
        }

        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // no action
        }

        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // no action
        }

        /// <summary>
        /// The format is fixed: no metric prefix, with three digits before and three after the
        /// decimal point.
        /// </summary>
        public override void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            metricPrefix = MetricPrefix.None;
            numberOfDigitsBeforeDecimal = 3;
            numberOfDigitsAfterDecimal = 3;
        }

        /// <summary>
        /// A new empty list is returned on each call, so there are no measurement-specific
        /// attributes to synchronize.
        /// </summary>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            return new List<IAttribute>();
        }

        /// <summary>
        /// An empty sequence means no attribute of this strategy triggers a null offset reset.
        /// </summary>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// With no requested-range view model attribute, no range control is built from this
        /// strategy.
        /// </summary>
        public override IViewModelAttribute GetViewModelAttributeForRequestedRange(IViewModelAttributeBuilder builder)
        {
            return null;
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForRequestedRange(string channel)
        {
            return null;
        }

        public override IViewModelAttribute GetViewModelAttributeForActualRange(IViewModelAttributeBuilder builder)
        {
            return null;
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForActualRange(string channel)
        {
            return null;
        }

        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // no action
        }

        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // no action
        }

        public override void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // no action
        }

        /// <summary>
        /// Returns null instead of a RangeViewModel, so no range view model exists for temperature.
        /// </summary>
        public override RangeViewModel CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            return null;
        }
    }
}
