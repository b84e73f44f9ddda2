/*
 * Adds an editable input-resistance choice to the AC strategy for the DC-coupled AC voltage
 * measurement. The attribute is built by the base-class helper from this strategy's measurement
 * type, device capabilities and requested range. On configure, query, synchronization and
 * configuration exchange, the base (AC) handling runs first and the input resistance is handled
 * after it. The attribute is not marked read-only here. It is also not added to the tier-two view
 * or the export list, so those show only what the AC base supplies: the minimum frequency.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Encapsulates common measurement settings for an instance of Alternating Current DC Coupled Voltage Measurement.
    /// </summary>
    sealed class ACVoltageDCCoupledMeasurementStrategy : ACMeasurementStrategy, IInputResistanceProvider
    {
        /// <inheritdoc/>
        public ACVoltageDCCoupledMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
            // This runs after the base constructors, which have already set up DeviceCapabilities
            // and RequestedRange for the helper to read.
            InputResistance = CreateInputResistanceAttribute();
        }

        /// <summary>
        /// Instantiates an instance of <see cref="ACVoltageDCCoupledMeasurementStrategy"/> for cloning purposes.
        /// </summary>
        /// <param name="clone">An existing measurement strategy to clone.</param>
        public ACVoltageDCCoupledMeasurementStrategy(ACVoltageDCCoupledMeasurementStrategy clone) : base(clone)
        {
            // The clone takes a Duplicate() of the source's input resistance instead of calling
            // CreateInputResistanceAttribute again from the range.
            InputResistance = clone.InputResistance.Duplicate();
        }

        /// <inheritdoc/>
        public override string UnitsSuffix => Strings.ACSuffix;

        /// <inheritdoc/>
        public override string MeasurementName => Strings.ACVoltageDCCoupled;

        /// <inheritdoc/>
        public override BitmapImage MeasurementIcon => Images.acvoltagedccoupled_16x16;

        /// <inheritdoc/>
        public override string BaseMeasurementType => Strings.LabelForVoltage;

        /// <inheritdoc/>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>
        {
            MetricPrefix.Micro,
            MetricPrefix.Nano,
            MetricPrefix.Pico,
            MetricPrefix.Femto,
        };

        /// <inheritdoc/>
        public override MeasurementType MeasurementType => MeasurementType.ACVoltageDCCoupled;

        /// <inheritdoc/>
        public IEnumAttribute<double> InputResistance { get; }

        /// <inheritdoc/>
        public override BaseMeasurementStrategy Clone() => new ACVoltageDCCoupledMeasurementStrategy(this);

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // Input resistance comes first, followed by the base list, which ends with the minimum
            // frequency.
            var attributes = new List<IAttribute>
            {
                InputResistance,
            };

            attributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            return attributes;
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "This is not a public method.")]
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);
            // The cast reaches the InputResistance key; any other lexicon type throws
            // InvalidCastException.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.InputResistance, InputResistance, export);
        }

        /// <inheritdoc/>
        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            base.Configure(driverOperations, sourceName, updateInformation);
            // The base configuration, including the minimum frequency, goes out before the input
            // resistance.
            driverOperations.ConfigureInputResistance(sourceName, InputResistance.CurrentValue);
        }

        /// <inheritdoc/>
        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            base.Query(driverOperations, sourceName, attributeSetter);
            // The batch reads the base attributes and the minimum frequency first, then the input
            // resistance.
            attributeSetter.QueryAndAddAction(driverOperations.QueryInputResistance, sourceName, InputResistance);
        }

        /// <summary>
        /// Configures the Attribute input resistance based upon the range for this measurement type.
        /// </summary>
        /// <returns>Finite enum type attribute with values for this measurement type.</returns>
        private IEnumAttribute<double> CreateInputResistanceAttribute()
        {
            // Passes this strategy's own MeasurementType, DeviceCapabilities and RequestedRange to
            // the shared base-class overload.
            return CreateInputResistanceAttribute(MeasurementType, DeviceCapabilities, RequestedRange);
        }
    }
}
