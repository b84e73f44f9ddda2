using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls.Numerics;
using System.Windows.Markup;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.Controls;
using System.Windows.Media.Imaging;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Encapsulates measurement strategy specific to resistance measurements
    /// </summary>
    internal sealed class TwoWireResistanceMeasurementStrategy : BaseMeasurementStrategy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWireResistanceMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="deviceCapabilities">An instance implementing <see cref="IDeviceCapabilities"/>.</param>
        /// <param name="channel">The owning <see cref="Channel"/>.</param>
        public TwoWireResistanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
            // The base has no such attribute, so it is created here. Every member below assumes it
            // is non-null.
            OffsetCompensatedOhms = CreateOffsetCompensatedOhmsAttribute();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWireResistanceMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="clone">The <see cref="TwoWireResistanceMeasurementStrategy"/> instance to clone.</param>
        public TwoWireResistanceMeasurementStrategy(TwoWireResistanceMeasurementStrategy clone) : base(clone)
        {
            // Set in this constructor too, so a clone never lacks the attribute.
            OffsetCompensatedOhms = clone.OffsetCompensatedOhms.Duplicate();
        }

        /// <summary>
        /// Gets offset compensated ohms attribute.
        /// </summary>
        public IEnumAttribute<OffsetCompensatedOhms> OffsetCompensatedOhms { get; private set; }

        /// <summary>
        /// Gets units suffix.
        /// </summary>
        public override string UnitsSuffix => string.Empty;

        /// <summary>
        /// Gets measurement name.
        /// </summary>
        public override string MeasurementName => Resources.Strings.TwoWireResistance;

        /// <summary>
        /// Gets measurement icon.
        /// </summary>
        public override BitmapImage MeasurementIcon => Resources.Images.twowireresistance_16x16;

        /// <summary>
        /// Gets the base measurement type.
        /// </summary>
        public override string BaseMeasurementType => Resources.Strings.LabelForResistance;

        /// <summary>
        /// Gets the supported metric prefixes for this strategy.
        /// </summary>
        /// <value>The supported metric prefixes.</value>
        public override IEnumerable<Converters.MetricPrefix> SupportedMetricPrefixes =>
            new List<Converters.MetricPrefix> { Converters.MetricPrefix.None, Converters.MetricPrefix.Kilo, Converters.MetricPrefix.Mega, Converters.MetricPrefix.Giga, Converters.MetricPrefix.Tera };

        /// <summary>
        /// Gets the measurement type.
        /// </summary>
        /// <value>The measurement type.</value>
        public override MeasurementType MeasurementType => Dmm.MeasurementType.TwoWireResistance;

        /// <summary>
        /// Gets a value indicating whether supports digits of resolution.
        /// </summary>
        /// <value>A value indicating whether it supports digits of resolution.</value>
        public override bool SupportsDigitsOfResolution => true;

        /// <summary>
        /// Gets a value indicating whether supports auto-zero.
        /// </summary>
        /// <value><c>true</c> if supports auto-zero, false if not supported.</value>
        protected override bool SupportsAutoZero => true;

        /// <summary>
        /// Gets a value indicating whether the measurement supports ADC calibration.
        /// </summary>
        /// <value><c>true</c> if supports ADC calibration, false if not supported.</value>
        protected override bool SupportsADCCalibration => true;

        /// <summary>
        /// Gets a value indicating whether the measurement supports DC noise rejection.
        /// </summary>
        /// <value><c>true</c> if supports DC noise rejection, false if not supported.</value>
        protected override bool SupportsDcNoiseRejection => true;

        /// <summary>
        /// Gets a value indicating whether the measurement supports number of averages.
        /// </summary>
        /// <value><c>true</c> if supports number of averages, false if not supported.</value>
        protected override bool SupportsNumberOfAverages => true;

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>An instance of BaseMeasurementStrategy.</returns>
        public override BaseMeasurementStrategy Clone()
        {
            return new TwoWireResistanceMeasurementStrategy(this);
        }

        /// <summary>
        /// Collect measurement specific attributes.
        /// </summary>
        /// <returns>Collection of attributes.</returns>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            var attributes = new List<IAttribute>();
            attributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            // Appended to the base list so that offset-compensated ohms is synchronized along with
            // the shared attributes.
            attributes.Add(OffsetCompensatedOhms);
            return attributes;
        }

        /// <summary>
        /// Exchange configuration data using the lexicon provided.
        /// </summary>
        /// <param name="lexicon">The lexicon containing the data.</param>
        /// <param name="container">The JSON container to hold the data.</param>
        /// <param name="export">Indicates if the data is being exported or imported.</param>
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);

            // The cast requires a ConfigurationLexicon. Any other lexicon throws
            // InvalidCastException.
            var configurationLexicon = (ConfigurationLexicon)lexicon;

            lexicon.ExchangeConfiguration(container, configurationLexicon.OffsetCompensatedOhms, OffsetCompensatedOhms, export);
        }

        /// <summary>
        /// Collects the attributes that cause the offset value to be reset to 0 when changed.
        /// </summary>
        /// <returns>An IEnumerable of IAttributes</returns>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            // Changing offset-compensated ohms resets the null offset, just as the base attributes
            // do.
            var offsetResettingAttributes = new List<IAttribute> { OffsetCompensatedOhms };
            offsetResettingAttributes.AddRange(base.AttributesCausingNullOffsetReset());
            return offsetResettingAttributes;
        }

        /// <summary>
        /// Overrides the method <see cref="BaseMeasurementStrategy.AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder)" />
        /// </summary>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <summary>
        /// Overrides the method <see cref="BaseMeasurementStrategy.QueryAdvancedOptions(IDriverOperations, string, BatchedAttributeSetter)" />
        /// </summary>
        public override void QueryAdvancedOptions(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            base.QueryAdvancedOptions(driverOperations, sourceName, attributeSetter);

            // Queried only where the device supports it for this source. Otherwise the attribute
            // keeps its current value.
            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                attributeSetter.QueryAndAddAction(driverOperations.QueryOffsetCompensatedOhms, sourceName, OffsetCompensatedOhms);
            }
        }

        /// <summary>
        /// Collect custom digits of resolution attributes.
        /// </summary>
        /// <param name="channel">The channel to retrieve for the attributes.</param>
        /// <returns>Collection of custom digits of resolution attributes.</returns>
        override protected IEnumerable<IAttributeDisplayInformation> CollectCustomDigitsOfResolutionAttributesForTestStandExport(string channel)
        {
            var customDigitOfResolutionAttributes = new List<IAttributeDisplayInformation>();
            customDigitOfResolutionAttributes.AddRange(base.CollectCustomDigitsOfResolutionAttributesForTestStandExport(channel));
            // Added with its current value as text after the base attributes.
            customDigitOfResolutionAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OffsetCompensatedOhms.CurrentValueAsString, Resources.Strings.OffsetCompensatedOhms, channel));
            return customDigitOfResolutionAttributes;
        }

        /// <summary>
        /// Configures advanced options on driver operations.
        /// </summary>
        /// <param name="driverOperations">A <see cref="IDriverOperations"/> instance to configure.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="updateInformation"><see cref="IUpdateInformation"/> used to decide what to configure.</param>
        protected override void ConfigureAdvancedOptions(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            base.ConfigureAdvancedOptions(driverOperations, sourceName, updateInformation);

            // Sent to the driver only where the device supports it for this source.
            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                driverOperations.ConfigureOffsetCompensatedOhms(sourceName, OffsetCompensatedOhms.CurrentValue);
            }
        }

        /// <summary>
        /// Gets custom digits of resolution attributes specific to this measurement.
        /// </summary>
        override protected IEnumerable<IAttribute> MeasurementSpecificCustomDigitsOfResolutionAttributes()
        {
            // Lists the attribute whether or not the device supports it. Query, configure and the
            // UI check support themselves.
            return new List<IAttribute>() { OffsetCompensatedOhms };
        }

        /// <summary>
        /// Builds digits of resolution attributes provided in the specified builder.
        /// </summary>
        override protected void AddCustomDigitsOfResolutionAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            base.AddCustomDigitsOfResolutionAttributes(builder);

            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                // The control appears only on devices that support the option for this source.
                builder.AddItem(OffsetCompensatedOhms.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.OffsetCompensatedOhms));
            }
        }
    }
}
