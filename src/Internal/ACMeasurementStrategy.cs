/*
 * Adds a minimum-frequency setting to the shared measurement strategy behavior for AC measurement
 * types. The setting is built from the device's input-frequency limits for the channel's source.
 * Each override first calls the base class, then handles this one attribute: it sends it to the
 * driver on configure, reads it back on query, shows it in the tier-two view, adds it to the
 * synchronized list and the saved configuration, lists it among the attributes that reset the null
 * offset, and reports it for export. The clone constructor gives the copy its own Duplicate() of
 * the attribute.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Newtonsoft.Json.Linq;
using static NationalInstruments.InstrumentFramework.Dmm.Constants;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Encapsulates common measurement settings for a an instance of ACMeasurementStrategy.
    /// </summary>
    internal abstract class ACMeasurementStrategy : BaseMeasurementStrategy
    {
        /// <summary>
        /// Minimum-frequency attribute, coercible between the device limits for this channel's
        /// source, starting at DefaultMinimumFrequencyValue, and created with the
        /// MonitorModeReadOnly and OnRestart behaviors.
        /// </summary>
        private readonly IDoubleAttribute _minimumFrequency;

        /// <inheritdoc/>
        public abstract override IEnumerable<MetricPrefix> SupportedMetricPrefixes { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ACMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="deviceCapabilities">An <see cref="IDeviceCapabilities"/> interface that represents device capabilities.</param>
        /// <param name="channel">measurement channel.</param>
        public ACMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
            // The Minimum and Maximum of this range become the coercion bounds of the attribute
            // created below, so they depend on which source the channel uses.
            var minimumFrequencyRange = DeviceCapabilities.InputFrequencyForSource(channel.SourceIdInfo);
            // The formatter passed in is a Duplicate() of the shared frequency-input formatter
            // constant, not the constant itself.
            _minimumFrequency = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.OnRestart, new HelpSource("Dmm.Channel.MinimumFrequency"),
                minimumFrequencyRange.Minimum, minimumFrequencyRange.Maximum, Constants.DefaultMinimumFrequencyValue, Constants.DoubleValueFormatterForFrequencyInputs.Duplicate());
        }

        /// <summary>
        /// Instantiates an instance of ACMeasurementStrategy for cloning purposes.
        /// </summary>
        /// <param name="clone">An existing measurement strategy to clone.</param>
        public ACMeasurementStrategy(ACMeasurementStrategy clone) : base(clone)
        {
            // The clone gets a Duplicate() of the source attribute instead of the source's field
            // assigned directly.
            _minimumFrequency = clone._minimumFrequency.Duplicate();
        }

        /// <inheritdoc/>
        public override bool SupportsDigitsOfResolution => true;

        /// <inheritdoc/>
        protected override bool SupportsAutoZero => true;

        /// <inheritdoc/>
        protected override bool SupportsADCCalibration => false;

        /// <inheritdoc/>
        protected override bool SupportsDcNoiseRejection => false;

        /// <inheritdoc/>
        protected override bool SupportsNumberOfAverages => true;

        /// <inheritdoc/>
        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // Base settings go to the driver first; the minimum frequency is then sent for the
            // same source using the attribute's current value.
            base.Configure(driverOperations, sourceName, updateInformation);
            driverOperations.ConfigureMinimumFrequency(sourceName, _minimumFrequency.CurrentValue);
        }

        /// <inheritdoc/>
        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            base.Query(driverOperations, sourceName, attributeSetter);
            // Adds a driver read of the minimum frequency to the batch, with the result targeted
            // at this attribute.
            attributeSetter.QueryAndAddAction(driverOperations.QueryMinimumFrequency, sourceName, _minimumFrequency);
            attributeSetter.AddAction(() =>
            {
                // This action is added after the query action in the same batch, so the interval
                // is updated from the value the driver just reported.
                _minimumFrequency.UpdateIntervalBasedOnCurrentValue();
            }, true);
        }

        /// <inheritdoc/>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // The field can be edited with arrow keys, button clicks or typed text, and is labeled
            // with the localized minimum-frequency string.
            builder.AddItem(_minimumFrequency.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.MinimumFrequency,
                NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput));
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            var attributes = new List<IAttribute>();
            // Base attributes come first, and the minimum frequency goes at the end of the list.
            attributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            attributes.Add(_minimumFrequency);
            return attributes;
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "This is not a public method.")]
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);
            // The cast gives access to the MinimumFrequency key; a lexicon of any other type makes
            // it throw InvalidCastException.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.MinimumFrequency, _minimumFrequency, export);
        }

        /// <inheritdoc />
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            // Here the minimum frequency comes first and the base attributes follow.
            var list = new List<IAttribute>
            {
                _minimumFrequency,
            };

            list.AddRange(base.AttributesCausingNullOffsetReset());
            return list;
        }

        /// <inheritdoc />
        protected override IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            // The base class is not called, so for an AC current measurement this single entry,
            // formatted with units, is the whole export list.
            return new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(_minimumFrequency.FormattedValueWithUnits, Strings.MinimumFrequency, channel),
            };
        }
    }
}
