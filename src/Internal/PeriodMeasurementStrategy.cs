/*
 * Implements the period measurement function, where the instrument has no measurement range of its
 * own: a maximum-period value plus a frequency voltage range take that role. The constructor reads
 * bounds from the device capabilities for the channel's source. Configure sends the maximum period
 * and digits of resolution, then the requested voltage range, to the driver. Query reads both back
 * and queues the attribute updates on a batched setter. UpdateActualRange records the instrument's
 * actual voltage range and maximum period, and caches the metric prefix and digit counts that
 * GetMeasurementDisplayFormat returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Implements the measurement specific behavior for the period measurement
    /// function.
    /// </summary>
    internal sealed class PeriodMeasurementStrategy : BaseMeasurementStrategy, IFrequencyVoltageRangeProvider
    {
        /// <summary>
        /// Needs at least one entry in Ranges for this source and measurement type, because First()
        /// throws on an empty sequence.
        /// </summary>
        public PeriodMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
            : base(deviceCapabilities, channel)
        {
            var ranges = DeviceCapabilities.CapabilitiesForMeasurement(channel.SourceIdInfo)[MeasurementType].Ranges;
            var defaultRange = DeviceCapabilities.CapabilitiesForMeasurement(channel.SourceIdInfo)[MeasurementType].DefaultRange;

            // Bounds come from the first capability range and the start value from the default
            // range's Minimum. For example, a first range of 0.001 to 1 with a default minimum of
            // 0.1 gives an attribute limited to 0.001–1 that starts at 0.1.
            MaximumPeriodRange = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SynchronousInstrumentIO,
                new HelpSource("Dmm.Channel.MaximumPeriod"),
                ranges.First().Minimum,
                ranges.First().Maximum,
                defaultRange.Minimum,
                Constants.DoubleValueFormatterForPeriodInputs.Duplicate());

            RequestedFrequencyVoltageRange = CreateVoltageRangeAttribute();

            // The actual range is built by calling Duplicate on the requested one, so it lists the
            // same choices. It is then made read-only and relabelled, because it only reports what
            // UpdateActualRange reads back.
            ActualFrequencyVoltageRange = RequestedFrequencyVoltageRange.Duplicate();
            ActualFrequencyVoltageRange.MarkReadOnly();
            ActualFrequencyVoltageRange.Label = Strings.ActualRange;

            //Requested and Actual Ranges are not available for period measurement
            RequestedRange.MarkNotAvailable();
            // The base class's range attributes are hidden. MaximumPeriodRange and the two
            // frequency voltage ranges stand in for them in Configure, Query and the view.
            ActualRange.MarkNotAvailable();
        }

        /// <summary>
        /// Used by Clone. Each attribute is passed through Duplicate rather than sharing the
        /// source's references, and the cached display format is copied so the clone formats values
        /// the same way until its next readback.
        /// </summary>
        public PeriodMeasurementStrategy(PeriodMeasurementStrategy clone)
            : base(clone)
        {
            MaximumPeriodRange = clone.MaximumPeriodRange.Duplicate();
            RequestedFrequencyVoltageRange = clone.RequestedFrequencyVoltageRange.Duplicate();
            ActualFrequencyVoltageRange = clone.ActualFrequencyVoltageRange.Duplicate();
            _metricPrefixBasedOnValue = clone._metricPrefixBasedOnValue;
            _numberOfDigitsBeforeDecimal = clone._numberOfDigitsBeforeDecimal;
            _numberOfDigitsAfterDecimal = clone._numberOfDigitsAfterDecimal;
        }

        public override string UnitsSuffix => string.Empty;

        public override BitmapImage MeasurementIcon => Images.period_16x16;

        public override string MeasurementName => Strings.Period;

        public override MeasurementType MeasurementType => MeasurementType.Period;

        public override string BaseMeasurementType => Strings.LabelForPeriod;

        /// <summary>
        /// Only micro, milli and no prefix are offered, so periods are shown in µs, ms or s.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes =>
            new List<MetricPrefix>(){ MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None };
        
        public override bool SupportsDigitsOfResolution => false;

        private IDoubleAttribute MaximumPeriodRange { get; }

        /// <summary>
        /// The electronic range shown for this measurement is the actual frequency voltage range,
        /// not a period range.
        /// </summary>
        public override IEnumAttribute<double> ElectronicRangeAttribute => ActualFrequencyVoltageRange;

        public IEnumAttribute<double> RequestedFrequencyVoltageRange { get; }

        public IEnumAttribute<double> ActualFrequencyVoltageRange { get; }

        protected override bool SupportsAutoZero => false;

        protected override bool SupportsADCCalibration => false;

        protected override bool SupportsDcNoiseRejection => false;

        protected override bool SupportsNumberOfAverages => true;

        public override BaseMeasurementStrategy Clone()
        {
            return new PeriodMeasurementStrategy(this);
        }

        /// <summary>
        /// Period has no ordinary measurement range, so the base helper for unsupported ranges is
        /// returned.
        /// </summary>
        public override IEnumAttribute<double> CreateRangeAttribute()
        {
            return CreateUnsupportedRangeAttribute();
        }

        public override void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {            
            // The maximum-period control is added ahead of the base class's tier-two items.
            builder.AddItem(GetViewModelAttributeForRequestedRange(builder));
            base.AddTierTwoViewModelAttributes(builder);
        }

        public override RangeViewModel CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            return new RangeViewModel(instrumentViewModel, builder, RequestedFrequencyVoltageRange, ActualFrequencyVoltageRange);
        }

        public override void UpdateActualRange(double readbackValue, double maximumPeriod, double actualVoltageRangeForFrequency)
        {
            // AutoRange.Off is passed because this attribute only mirrors the instrument's
            // readback. The readback value then drives the cached display format.
            UpdateMeasurementRange(ActualFrequencyVoltageRange, actualVoltageRangeForFrequency, AutoRange.Off);
            MaximumPeriodRange.CurrentValue = maximumPeriod;
            UpdateFormatting(readbackValue);
        }

        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // Maximum period and digits of resolution are configured before the voltage range.
            driverOperations.ConfigureFrequencyOrPeriodMeasurement(sourceName, MeasurementType, MaximumPeriodRange.CurrentValue, DigitsOfResolution.CurrentValue);

            var frequencyVoltageRange = RequestedFrequencyVoltageRange.CurrentValue;
            // Auto range is switched on only when the requested value maps to AutoRange.On.
            var autoRange = GetAutoRangeValueForRange(frequencyVoltageRange) == AutoRange.On;
            driverOperations.ConfigureFrequencyVoltageRange(sourceName, autoRange, frequencyVoltageRange);
        }

        /// <summary>
        /// Both driver queries run at once, but every attribute write is queued on attributeSetter.
        /// The auto-range mode returned by QueryRange is not used.
        /// </summary>
        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            driverOperations.QueryFrequencyVoltageRange(
                sourceName,
                out double voltageRange,
                out bool isFrequencyVoltageInAutoRange);

            attributeSetter.AddAction(
                () => UpdateMeasurementRange(
                    RequestedFrequencyVoltageRange,
                    voltageRange, isFrequencyVoltageInAutoRange ? AutoRange.On : AutoRange.Off),
                true);

            driverOperations.QueryRange(
                sourceName,
                out double maximumPeriod,
                out AutoRange autoRangeMode);

            attributeSetter.AddSetter(maximumPeriod, MaximumPeriodRange, true);

            // Queued after the setter for MaximumPeriodRange so that the interval update is based
            // on the value just read back.
            attributeSetter.AddAction(
                () => MaximumPeriodRange.UpdateIntervalBasedOnCurrentValue(),
                true);
        }

        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            //No measurement specific attributes for Period
        }

        public override IViewModelAttribute GetViewModelAttributeForActualRange(IViewModelAttributeBuilder builder)
        {
            // No actual-range attribute is shown for period measurements, so callers get null.
            return null;
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForActualRange(string channel)
        {
            return null;
        }

        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // Gathers this measurement's three attributes ahead of the ones the base class
            // collects.
            var synchronizedAttributes = new List<IAttribute>
            {
                RequestedFrequencyVoltageRange,
                ActualFrequencyVoltageRange,
                MaximumPeriodRange
            };

            synchronizedAttributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());

            return synchronizedAttributes;
        }

        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The base configuration is exchanged first. The cast throws if the lexicon is not a
            // ConfigurationLexicon. Only the requested voltage range and the maximum period are
            // exchanged here; the actual range is left out because it is read-only.
            base.ExchangeChannelConfiguration(lexicon, container, export);
            var dmmLexicon = (ConfigurationLexicon)lexicon;

            lexicon.ExchangeConfiguration(container, dmmLexicon.RequestedFrequencyVoltageRange,
                RequestedFrequencyVoltageRange, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.MaximumPeriod,
                MaximumPeriodRange, export);
        }

        public override void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            // Returns the format cached by the last finite readback, or the field defaults if
            // there has been none.
            metricPrefix = _metricPrefixBasedOnValue;
            numberOfDigitsBeforeDecimal = _numberOfDigitsBeforeDecimal;
            numberOfDigitsAfterDecimal = _numberOfDigitsAfterDecimal;
        }

        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            // A change to the maximum period or the requested voltage range is reported as
            // resetting the null offset, together with whatever the base class lists.
            var attributes = new List<IAttribute>
            {
                MaximumPeriodRange,
                RequestedFrequencyVoltageRange
            };
            attributes.AddRange(base.AttributesCausingNullOffsetReset());
            return attributes;
        }

        public override IViewModelAttribute GetViewModelAttributeForRequestedRange(IViewModelAttributeBuilder builder)
        {
            // Lets the user edit the maximum period by typing digits or with the stepper buttons,
            // labelled as the maximum period.
            return MaximumPeriodRange.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Strings.Maximum_Period, NationalInstruments.Controls.NumericTextBoxInteractionModes.DigitEntry |
                         NationalInstruments.Controls.NumericTextBoxInteractionModes.IncrementDecrementStepper);
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForRequestedRange(string channel)
        {
            return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                MaximumPeriodRange.FormattedValueWithUnits,
                Strings.Maximum_Period,
                channel);
        }

        protected override IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            // For the TestStand export, the requested frequency voltage range is written under the
            // generic Range label.
            return new[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    RequestedFrequencyVoltageRange.CurrentValueAsString,
                    Strings.Range,
                    channel)
            };
        }

        /// <summary>
        /// Custom digits of resolution is not available for this measurement
        /// even in Advanced Controls.
        /// </summary>
        /// <returns>False: custom digits of resolution cannot be chosen</returns>
        protected override bool CanAddCustomDigitsOfResolutionAttributes()
        {
            return false;
        }

        private IEnumAttribute<double> CreateVoltageRangeAttribute()
        {
            // Choices come from the capability's frequency voltage ranges, and the default choice
            // is the Maximum of its default frequency voltage range.
            var frequencyVoltageRanges = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[MeasurementType].FrequencyVoltageRanges;
            var frequencyVoltageDefault = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[MeasurementType].DefaultFrequencyVoltageRange;

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SynchronousInstrumentIO,
                new HelpSource("Dmm.Channel.MeasurementRange"),
                CreateRangeEnumValuePairs(frequencyVoltageRanges),
                frequencyVoltageDefault.Maximum);
        }

        private void UpdateFormatting(double readbackValue)
        {
            // NaN or infinite readbacks leave the previous cached format in place.
            if (readbackValue.IsNanOrInfinity())
            {
                return;
            }

            // In custom digits mode the last supported digits value is used; otherwise the current
            // digits of resolution is used.
            var digitsOfResolution = IsInCustomDigitsOfResolutionMode() ?
                DigitsOfResolution.SupportedEnumValueInformationPairs.LastOrDefault().Key :
                DigitsOfResolution.CurrentValue;
            CustomValueFormatterUtility.GetMeasurementFormat(
                    readbackValue,
                    digitsOfResolution,
                    out _metricPrefixBasedOnValue,
                    out _numberOfDigitsBeforeDecimal,
                    out _numberOfDigitsAfterDecimal);
        }

        // cached display format
        private MetricPrefix _metricPrefixBasedOnValue = MetricPrefix.None;
        /// <summary>
        /// Until the first finite readback, values are shown with no prefix, 3 digits before the
        /// decimal point and 4 after it.
        /// </summary>
        private int _numberOfDigitsBeforeDecimal = 3;
        private int _numberOfDigitsAfterDecimal = 4;
    }
}
