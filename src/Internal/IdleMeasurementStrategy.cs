/*
 * Represents the idle state of a channel, where no measurement is configured. It has an empty
 * units suffix and base type, offers only the unscaled prefix, and has digits of resolution and
 * every capability flag turned off. The query, advanced query, configure and actual-range update
 * overrides are empty bodies. It contributes no synchronized or null-offset-reset attributes and
 * returns null for every requested and actual range view model and display entry. Clone only needs
 * the copy constructor to carry over the base state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class IdleMeasurementStrategy : BaseMeasurementStrategy
    {
        public IdleMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        public IdleMeasurementStrategy(IdleMeasurementStrategy clone) : base(clone)
        {
        }

        public override string UnitsSuffix => string.Empty;
        public override string MeasurementName => Strings.Idle;
        public override bool SupportsDigitsOfResolution => false;
        public override BitmapImage MeasurementIcon => Images.idle_16x16;
        public override string BaseMeasurementType => string.Empty;
        /// <summary>
        /// A single unscaled prefix, rebuilt as a new list on each read.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix> { MetricPrefix.None };
        public override MeasurementType MeasurementType => MeasurementType.Idle;

        protected override bool SupportsAutoZero => false;
        protected override bool SupportsADCCalibration => false;
        protected override bool SupportsDcNoiseRejection => false;
        protected override bool SupportsNumberOfAverages => false;

        public override BaseMeasurementStrategy Clone()
        {
            return new IdleMeasurementStrategy(this);
        }
        /// <summary>
        /// All three arguments are ignored, so an idle readback changes no attribute and no format.
        /// </summary>
        public override void UpdateActualRange(double readbackValue, double actualRange, double actualVoltageRangeForFrequency)
        {
            // No range attributes available for Idle.
        }

        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // No range attributes available for Idle.
        }

        /// <summary>
        /// Unlike the other strategies, the base advanced-options query is not called here.
        /// </summary>
        public override void QueryAdvancedOptions(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // Idle does not support the Advanced options.
        }

        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // No range attributes available for Idle.
        }

        /// <summary>
        /// No prefix and zero digits on each side of the decimal, since idle has no reading to
        /// format.
        /// </summary>
        public override void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            metricPrefix = MetricPrefix.None;
            numberOfDigitsBeforeDecimal = 0;
            numberOfDigitsAfterDecimal = 0;
        }

        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <summary>
        /// A fresh empty list is returned instead of the base collection, so idle synchronizes no
        /// measurement attributes.
        /// </summary>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            return new List<IAttribute>();
        }

        /// <summary>
        /// Empty, and the base attributes are left out as well.
        /// </summary>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// All four range accessors return null, because idle has neither a requested nor an actual
        /// range.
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
    }
}
