/*
 * Models four-wire resistance measurement, extending the base strategy with one extra enum
 * setting, offset-compensated ohms. The main constructor creates that attribute, and the copy
 * constructor takes it from the source through Duplicate. The attribute then joins each base
 * pipeline: synchronized attributes, configuration exchange, driver query and configure, null
 * offset reset, TestStand export, and the custom-resolution view. Driver query, driver configure
 * and the combo box are guarded by the device's offset-compensation support for this channel's
 * source. The sync, reset, export and exchange lists include the attribute without that check.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using static NationalInstruments.InstrumentFramework.Dmm.Internal.ConfigurationLexicon;
using static NationalInstruments.InstrumentFramework.Dmm.MeasurementType;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class FourWireResistanceMeasurementStrategy : BaseMeasurementStrategy
    {
        public FourWireResistanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
            OffsetCompensatedOhms = CreateOffsetCompensatedOhmsAttribute();
        }

        public FourWireResistanceMeasurementStrategy(FourWireResistanceMeasurementStrategy clone) : base(clone)
        {
            OffsetCompensatedOhms = clone.OffsetCompensatedOhms.Duplicate();
        }

        /// <summary>
        /// The private setter means it is assigned only in the two constructors above.
        /// </summary>
        public IEnumAttribute<OffsetCompensatedOhms> OffsetCompensatedOhms { get; private set; }

        public override string UnitsSuffix => string.Empty;
        public override string MeasurementName => Strings.FourWireResistance;
        public override BitmapImage MeasurementIcon => Images.fourwireresistance_16x16;
        public override string BaseMeasurementType => Strings.LabelForResistance;
        /// <summary>
        /// Five prefixes in ascending order from micro to mega, rebuilt as a new list on each read.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix> { MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo, MetricPrefix.Mega };
        public override MeasurementType MeasurementType => FourWireResistance;
        public override bool SupportsDigitsOfResolution => true;
        protected override bool SupportsAutoZero => true;
        protected override bool SupportsADCCalibration => true;
        protected override bool SupportsDcNoiseRejection => true;
        protected override bool SupportsNumberOfAverages => true;

        public override BaseMeasurementStrategy Clone()
        {
            return new FourWireResistanceMeasurementStrategy(this);
        }

        /// <summary>
        /// Base attributes come first, and offset-compensated ohms is appended at the end.
        /// </summary>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            var attributes = new List<IAttribute>();
            attributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            attributes.Add(OffsetCompensatedOhms);
            return attributes;
        }

        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <summary>
        /// Base values are exchanged first. The cast requires the lexicon to be a
        /// ConfigurationLexicon, because the OffsetCompensatedOhms key is read from that concrete
        /// type; any other implementation throws InvalidCastException. The export flag is passed
        /// through unchanged.
        /// </summary>
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.OffsetCompensatedOhms, OffsetCompensatedOhms, export);
        }

        /// <summary>
        /// A batched query for offset compensation is added after the base options, and only when
        /// the device reports support for this source. Otherwise this query leaves the attribute
        /// untouched.
        /// </summary>
        public override void QueryAdvancedOptions(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            base.QueryAdvancedOptions(driverOperations, sourceName, attributeSetter);
            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                attributeSetter.QueryAndAddAction(
                    driverOperations.QueryOffsetCompensatedOhms,
                    sourceName,
                    OffsetCompensatedOhms);
            }
        }

        /// <summary>
        /// Offset compensation is listed ahead of the base attributes that also trigger a null
        /// offset reset.
        /// </summary>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            var attributesCausingNullOffsetReset = new List<IAttribute>
            {
                OffsetCompensatedOhms,
            };
            attributesCausingNullOffsetReset.AddRange(base.AttributesCausingNullOffsetReset());

            return attributesCausingNullOffsetReset;
        }

        /// <summary>
        /// Appended after the base entries as the current value string under the
        /// offset-compensated-ohms label. Unlike configure and query, this is not guarded by the
        /// device support check.
        /// </summary>
        protected override IEnumerable<IAttributeDisplayInformation> CollectCustomDigitsOfResolutionAttributesForTestStandExport(string channel)
        {
            var attributeDisplayInformation = new List<IAttributeDisplayInformation>();
            attributeDisplayInformation.AddRange(base.CollectCustomDigitsOfResolutionAttributesForTestStandExport(channel));
            attributeDisplayInformation.Add(
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OffsetCompensatedOhms.CurrentValueAsString, Strings.OffsetCompensatedOhms, channel));
            return attributeDisplayInformation;
        }

        /// <summary>
        /// The base options are configured first. The current offset-compensation value is then
        /// sent to the driver, but only for sources that support it, so unsupported devices never
        /// receive this call.
        /// </summary>
        protected override void ConfigureAdvancedOptions(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            base.ConfigureAdvancedOptions(driverOperations, sourceName, updateInformation);
            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                driverOperations.ConfigureOffsetCompensatedOhms(
                    sourceName,
                    OffsetCompensatedOhms.CurrentValue);
            }
        }

        /// <summary>
        /// This attribute is the only measurement-specific custom-resolution attribute reported for
        /// four-wire resistance.
        /// </summary>
        protected override IEnumerable<IAttribute> MeasurementSpecificCustomDigitsOfResolutionAttributes()
        {
            return new[] { OffsetCompensatedOhms };
        }

        /// <summary>
        /// The combo box goes after the base items. It uses the same support check as the driver
        /// configure and query paths, so the control appears only where the setting can actually be
        /// applied.
        /// </summary>
        protected override void AddCustomDigitsOfResolutionAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            base.AddCustomDigitsOfResolutionAttributes(builder);

            if (DeviceCapabilities.SupportsOffsetCompensatedOhms(SourceIdInfo))
            {
                builder.AddItem(OffsetCompensatedOhms.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.OffsetCompensatedOhms, NationalInstruments.Controls.EnumControlType.ComboBox));
            }
        }
    }
}
