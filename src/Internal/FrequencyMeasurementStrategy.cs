/*
 * Models frequency measurement, where the usual range pair is replaced by a minimum frequency and
 * a requested/actual voltage range. The constructor builds both from the channel source's
 * capabilities and marks the base ranges not available. The copy constructor duplicates all three
 * attributes and copies the cached format. Query queues readbacks on the batched setter, and
 * Configure writes the settings to the driver. UpdateActualRange stores the actual values and
 * recomputes the display format that GetMeasurementDisplayFormat returns. In the UI and in
 * exports, the minimum frequency stands in for the requested range, and no actual range is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using static NationalInstruments.InstrumentFramework.Dmm.Internal.ConfigurationLexicon;
using static NationalInstruments.InstrumentFramework.Dmm.MeasurementType;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class FrequencyMeasurementStrategy : BaseMeasurementStrategy, IFrequencyVoltageRangeProvider
    {
        /// <summary>
        /// The display format is cached by UpdateFormatting from the last finite readback. Before
        /// any reading it defaults to no prefix, with 3 digits before and 4 after the decimal.
        /// </summary>
        private MetricPrefix _metricPrefixBasedOnValue = MetricPrefix.None;
        private int _numberOfDigitsBeforeDecimal = 3;
        private int _numberOfDigitsAfterDecimal = 4;

        public FrequencyMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
            // Both lookups use the Frequency entry of the capabilities for the channel's source.
            var measurementCapabilities = DeviceCapabilities.CapabilitiesForMeasurement(channel.SourceIdInfo);
            var minimumFrequencyRanges = measurementCapabilities[MeasurementType].Ranges;
            var defaultRange = measurementCapabilities[MeasurementType].DefaultRange;

            // The minimum frequency is bounded only by the first range's minimum and maximum,
            // starts at the default range's maximum, and gets its own duplicated frequency
            // formatter.
            MinimumFrequencyRange = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OverridesOutputImmediately,
                new HelpSource("Dmm.Channel.MinimumFrequency"),
                minimumFrequencyRanges.First().Minimum,
                minimumFrequencyRanges.First().Maximum,
                defaultRange.Maximum,
                Constants.DoubleValueFormatterForFrequencyInputs.Duplicate());

            // The actual range starts as a Duplicate of the requested voltage range and is then
            // made read-only and relabeled, so users see it but cannot edit it.
            RequestedFrequencyVoltageRange = CreateVoltageRangeAttribute();
            ActualFrequencyVoltageRange = RequestedFrequencyVoltageRange.Duplicate();
            ActualFrequencyVoltageRange.MarkReadOnly();
            ActualFrequencyVoltageRange.Label = Strings.ActualRange;

            // Frequency does not use the base range attributes; the voltage range attributes
            // replace them.
            RequestedRange.MarkNotAvailable();
            ActualRange.MarkNotAvailable();
        }

        public FrequencyMeasurementStrategy(FrequencyMeasurementStrategy clone) : base(clone)
        {
            MinimumFrequencyRange = clone.MinimumFrequencyRange.Duplicate();
            RequestedFrequencyVoltageRange = clone.RequestedFrequencyVoltageRange.Duplicate();
            ActualFrequencyVoltageRange = clone.ActualFrequencyVoltageRange.Duplicate();
            // The format cache is copied as well, so a clone formats readings like its source
            // until its own next update.
            _metricPrefixBasedOnValue = clone._metricPrefixBasedOnValue;
            _numberOfDigitsBeforeDecimal = clone._numberOfDigitsBeforeDecimal;
            _numberOfDigitsAfterDecimal = clone._numberOfDigitsAfterDecimal;
        }

        public override string UnitsSuffix => string.Empty;
        public override string MeasurementName => Strings.Frequency;
        public override BitmapImage MeasurementIcon => Images.frequency_16x16;
        public override MeasurementType MeasurementType => Frequency;
        public override string BaseMeasurementType => Strings.LabelForFrequency;
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix> { MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo };
        public override bool SupportsDigitsOfResolution => false;
        /// <summary>
        /// The electronic range points at the read-only actual voltage range instead of a base
        /// range.
        /// </summary>
        public override IEnumAttribute<double> ElectronicRangeAttribute => this.ActualFrequencyVoltageRange;
        public IEnumAttribute<double> RequestedFrequencyVoltageRange { get; }
        public IEnumAttribute<double> ActualFrequencyVoltageRange { get; }

        protected override bool SupportsAutoZero => false;
        protected override bool SupportsADCCalibration => false;
        protected override bool SupportsDcNoiseRejection => false;
        protected override bool SupportsNumberOfAverages => true;

        private IDoubleAttribute MinimumFrequencyRange { get; }

        public override BaseMeasurementStrategy Clone()
        {
            return new FrequencyMeasurementStrategy(this);
        }

        /// <summary>
        /// Frequency has no ordinary measurement range, so the unsupported placeholder is returned.
        /// </summary>
        public override IEnumAttribute<double> CreateRangeAttribute()
        {
            return CreateUnsupportedRangeAttribute();
        }

        /// <summary>
        /// For frequency, the second argument is the minimum frequency and the third is the actual
        /// voltage range. The voltage range is stored with auto range off, and formatting is
        /// refreshed last, from the readback.
        /// </summary>
        public override void UpdateActualRange(double readbackValue, double minimumFrequency, double actualVoltageRangeForFrequency)
        {
            UpdateMeasurementRange(ActualFrequencyVoltageRange, actualVoltageRangeForFrequency, AutoRange.Off);
            MinimumFrequencyRange.CurrentValue = minimumFrequency;
            UpdateFormatting(readbackValue);
        }

        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // Frequency and resolution are sent first, then the voltage range. Auto range is
            // enabled when GetAutoRangeValueForRange maps the requested range value to
            // AutoRange.On.
            driverOperations.ConfigureFrequencyOrPeriodMeasurement(sourceName, MeasurementType, MinimumFrequencyRange.CurrentValue, DigitsOfResolution.CurrentValue);
            var frequencyVoltageRange = RequestedFrequencyVoltageRange.CurrentValue;
            var autoRange = GetAutoRangeValueForRange(frequencyVoltageRange) == AutoRange.On;
            driverOperations.ConfigureFrequencyVoltageRange(sourceName, autoRange, frequencyVoltageRange);
        }

        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // The voltage range and its auto flag are queued as one action through
            // UpdateMeasurementRange, not applied immediately.
            driverOperations.QueryFrequencyVoltageRange(sourceName, out var voltageRange, out var isAutoRange);
            var frequencyVoltageAutoRange = isAutoRange ? AutoRange.On : AutoRange.Off;
            attributeSetter.AddAction(() => UpdateMeasurementRange(RequestedFrequencyVoltageRange, voltageRange, frequencyVoltageAutoRange), true);
            // The first output of QueryRange is taken as the minimum frequency and the second is
            // discarded. The interval update is queued after the setter so that it runs on the new
            // value.
            driverOperations.QueryRange(sourceName, out var minimumFrequency, out var _);
            attributeSetter.AddSetter(minimumFrequency, MinimumFrequencyRange, true);
            attributeSetter.AddAction(() => MinimumFrequencyRange.UpdateIntervalBasedOnCurrentValue(), true);
        }

        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <summary>
        /// There is no actual-range control here; CreateRangeViewModel shows the voltage ranges
        /// instead.
        /// </summary>
        public override IViewModelAttribute GetViewModelAttributeForActualRange(IViewModelAttributeBuilder builder)
        {
            return null;
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForActualRange(string channel)
        {
            return null;
        }

        /// <summary>
        /// The minimum-frequency control from GetViewModelAttributeForRequestedRange is placed
        /// before the base items.
        /// </summary>
        public override void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            builder.AddItem(GetViewModelAttributeForRequestedRange(builder));
            base.AddTierTwoViewModelAttributes(builder);
        }

        public override RangeViewModel CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            return new RangeViewModel(instrumentViewModel, builder, RequestedFrequencyVoltageRange, ActualFrequencyVoltageRange);
        }

        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // Frequency attributes come first, then the base ones.
            var attributes = new List<IAttribute>
            {
                RequestedFrequencyVoltageRange,
                ActualFrequencyVoltageRange,
                MinimumFrequencyRange
            };
            attributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            return attributes;
        }

        /// <summary>
        /// Base values are exchanged first. The cast requires a ConfigurationLexicon to reach the
        /// frequency voltage range and minimum frequency keys. The read-only actual range is not
        /// exchanged.
        /// </summary>
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.RequestedFrequencyVoltageRange, RequestedFrequencyVoltageRange, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.MinimumFrequency, MinimumFrequencyRange, export);
        }

        public override void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            metricPrefix = _metricPrefixBasedOnValue;
            numberOfDigitsBeforeDecimal = _numberOfDigitsBeforeDecimal;
            numberOfDigitsAfterDecimal = _numberOfDigitsAfterDecimal;
        }

        /// <summary>
        /// Minimum frequency and the requested voltage range, but not the actual range, are listed
        /// ahead of the base attributes.
        /// </summary>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            var attributesCausingNullOffsetReset = new List<IAttribute>
            {
                MinimumFrequencyRange,
                RequestedFrequencyVoltageRange,
            };
            attributesCausingNullOffsetReset.AddRange(base.AttributesCausingNullOffsetReset());

            return attributesCausingNullOffsetReset;
        }

        /// <summary>
        /// The requested-range slot shows the minimum frequency as a numeric box editable by arrow
        /// keys, button clicks and typed text.
        /// </summary>
        public override IViewModelAttribute GetViewModelAttributeForRequestedRange(IViewModelAttributeBuilder builder)
        {
            return MinimumFrequencyRange.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, label: Strings.MinFrequency, NationalInstruments.Controls.NumericTextBoxInteractionModes.ArrowKeys | NationalInstruments.Controls.NumericTextBoxInteractionModes.ButtonClicks | NationalInstruments.Controls.NumericTextBoxInteractionModes.TextInput);
        }

        public override IAttributeDisplayInformation GetAttributeDisplayInformationForRequestedRange(string channel)
        {
            // The requested-range display entry is the minimum frequency with its units.
            return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(MinimumFrequencyRange.FormattedValueWithUnits, Strings.MinimumFrequency, channel);
        }

        protected override IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            // Only the requested voltage range is exported, under the plain Range label.
            return new[] { AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(RequestedFrequencyVoltageRange.CurrentValueAsString, Strings.Range, channel) };
        }

        /// <summary>
        /// Custom digits-of-resolution controls are never added for frequency, in line with
        /// SupportsDigitsOfResolution being false.
        /// </summary>
        protected override bool CanAddCustomDigitsOfResolutionAttributes()
        {
            return false;
        }

        /// <summary>
        /// The enum values come from the source's frequency voltage ranges, and the default is the
        /// maximum of the default frequency voltage range.
        /// </summary>
        private IEnumAttribute<double> CreateVoltageRangeAttribute()
        {
            var measurementCapabilities = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo);
            var frequencyVoltageRanges = measurementCapabilities[MeasurementType].FrequencyVoltageRanges;
            var defaultRange = measurementCapabilities[MeasurementType].DefaultFrequencyVoltageRange;

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OverridesOutputImmediately,
                new HelpSource("Dmm.Channel.MeasurementRange"),
                CreateRangeEnumValuePairs(frequencyVoltageRanges),
                defaultRange.Maximum);
        }

        /// <summary>
        /// NaN or infinite readbacks return early and keep the previously cached format.
        /// </summary>
        private void UpdateFormatting(double readbackValue)
        {
            if (readbackValue.IsNanOrInfinity())
            {
                return;
            }

            // In custom digits mode the last supported digits entry is used; otherwise the current
            // setting is used. The formatter writes straight into the three cached fields.
            var digitsOfResolution = IsInCustomDigitsOfResolutionMode() ? DigitsOfResolution.SupportedEnumValueInformationPairs.LastOrDefault().Key : DigitsOfResolution.CurrentValue;
            CustomValueFormatterUtility.GetMeasurementFormat(readbackValue, digitsOfResolution, out _metricPrefixBasedOnValue, out _numberOfDigitsBeforeDecimal, out _numberOfDigitsAfterDecimal);
        }
    }
}
