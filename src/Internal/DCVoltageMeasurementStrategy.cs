/*
 * Describes the DC voltage measurement for a DMM channel and adds an input resistance setting
 * whose allowed values depend on the requested range. The setting starts with both the ten megohm
 * and ten gigaohm entries. Each time the range may have changed, it is narrowed to the entries
 * that the device capabilities list for the range whose maximum matches the requested range.
 * Configure and Query run the base implementation first, refresh the allowed values, and then
 * write or read the input resistance through the driver. The same attribute also feeds the tier
 * two view model, configuration exchange, the synchronized attribute list, the null offset reset
 * list and the TestStand export.
 */
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class DCVoltageMeasurementStrategy : BaseMeasurementStrategy, IInputResistanceProvider
    {
        /// <summary>
        /// Creates the input resistance attribute with the full two-entry table. The range-specific
        /// narrowing only happens later, in Configure or Query.
        /// </summary>
        public DCVoltageMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
          : base(deviceCapabilities, channel)
        {
            InputResistance = CreateInputResistanceAttribute();
            // The label is set after creation because CreateInputResistanceAttribute does not set
            // one.
            InputResistance.Label = Strings.InputResistance;
        }

        /// <summary>
        /// Creates a copy of the DCVoltageMeasurementStrategy object.
        /// </summary>
        /// <param name="clone">The object being cloned.</param>
        public DCVoltageMeasurementStrategy(DCVoltageMeasurementStrategy clone)
          : base(clone)
        {
            // No new attribute is created here. The input resistance comes from Duplicate on the
            // source strategy's attribute rather than from CreateInputResistanceAttribute.
            InputResistance = clone.InputResistance.Duplicate();
        }

        #region IInputResistanceProvider
        /// <summary>
        /// Gets the input resistance attribute.
        /// </summary>
        public IEnumAttribute<double> InputResistance { get; }
        #endregion

        #region MeasurementStrategy Overrides

        public override string UnitsSuffix => Strings.DCSuffix;

        public override string MeasurementName => Strings.DCVoltage;

        public override BitmapImage MeasurementIcon => Images.dcvoltage_16x16;

        public override string BaseMeasurementType => Strings.LabelForVoltage;

        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>
        {
           MetricPrefix.Micro,
           MetricPrefix.Milli,
           MetricPrefix.None,
           MetricPrefix.Kilo,
        };

        public override MeasurementType MeasurementType => MeasurementType.DCVoltage;

        public override bool SupportsDigitsOfResolution => true;

        protected override bool SupportsAutoZero => true;

        protected override bool SupportsADCCalibration => true;

        protected override bool SupportsDcNoiseRejection => true;

        protected override bool SupportsNumberOfAverages => true;

        /// <summary>
        /// Clones the measurement strategy.
        /// </summary>
        public override BaseMeasurementStrategy Clone() => new DCVoltageMeasurementStrategy(this);

        /// <summary>
        /// Configures the measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations.</param>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="updateInformation">The update information.</param>
        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // The input resistance steps below come after the base configuration. They depend on
            // RequestedRange to choose the allowed values.
            base.Configure(driverOperations, sourceName, updateInformation);

            // The allowed values are refreshed before the driver write, so a value the current
            // range does not list is swapped for the first listed one. For example, if only ten
            // megohm is listed and ten gigaohm is selected, ten megohm is written.
            UpdateInputResistanceAttribute();

            driverOperations.ConfigureInputResistance(sourceName, InputResistance.CurrentValue);
        }

        /// <summary>
        /// Queries target for state of measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations.</param>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="attributeSetter">The attributeSetter. The query attribute calls
        /// will be appended to this object so that they can be called in a batch after execution.</param>
        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // The base query is appended to the same batch first, so its actions come ahead of the
            // input resistance actions added below.
            base.Query(driverOperations, sourceName, attributeSetter);
            // Here the refresh is queued on the batch rather than run now. It is added ahead of
            // the queried input resistance value, so the allowed values are narrowed for the range
            // before that value is applied.
            attributeSetter.AddAction(UpdateInputResistanceAttribute);

            // Reads the input resistance from the driver for this source and queues it to be
            // stored into InputResistance.
            attributeSetter.QueryAndAddAction(driverOperations.QueryInputResistance, sourceName, InputResistance);
        }

        /// <summary>
        /// Adds the measurement specific Tier one and two view model attributes.
        /// </summary>
        /// <param name="builder">The attribute builder.</param>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // The view model is built over the same InputResistance attribute, with the same label
            // text as the attribute itself.
            builder.AddItem(InputResistance.CreateEnumViewModelAttribute(builder.AttributeUpdater,
                                                                         builder.Parent,
                                                                         Strings.InputResistance));
        }

        /// <summary>
        /// Gets a collection of the measurement type's specific attributes that should be synchronized with execution.
        /// Should be a subset of the attributes being queried.
        /// </summary>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // The list starts with input resistance, and the base measurement's synchronized
            // attributes are appended after it.
            List<IAttribute> dcVoltageSynchronizedAttributes = new()
            {
                InputResistance
            };

            dcVoltageSynchronizedAttributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            return dcVoltageSynchronizedAttributes;
        }

        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);

            // This cast throws InvalidCastException if the lexicon is any other
            // IConfigurationLexicon implementation, because the InputResistance key exists only on
            // ConfigurationLexicon.
            ConfigurationLexicon dmmLexicon = (ConfigurationLexicon)lexicon;
            // The same call serves both directions, with export choosing whether InputResistance
            // is written into the container or read from it.
            lexicon.ExchangeConfiguration(container, dmmLexicon.InputResistance, InputResistance, export);
        }

        /// <summary>
        /// Changing input resistance therefore resets the null offset, in addition to whatever the
        /// base measurement lists.
        /// </summary>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            List<IAttribute> attributesCausingNullOffsetReset = new ()
            {
                InputResistance
            };

            attributesCausingNullOffsetReset.AddRange(base.AttributesCausingNullOffsetReset());
            return attributesCausingNullOffsetReset;
        }

        /// <summary>
        /// Exports input resistance as its display string, for example the TenMOhm label text
        /// rather than the numeric value.
        /// </summary>
        protected override IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            // Input resistance
            return new IAttributeDisplayInformation[]
                        {
                            AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(InputResistance.CurrentValueAsString,
                                                                                                        Strings.InputResistance,
                                                                                                        channel),
                        };
        }
        #endregion

        private IEnumAttribute<double> CreateInputResistanceAttribute()
        {
            var supportedEnumValuePairs = new Dictionary<double, string>
            {
                { Constants.TenMOhmInputResistanceValue, Strings.TenMOhm },
                { Constants.TenGOhmInputResistanceValue, Strings.TenGOhm }
            };

            // The attribute is read-only in monitor mode, and changing it is tied to taking a
            // measurement. Its default is the first entry the table yields.
            return AttributeFactory.CreateEnumAttribute(
                  AttributeAccessBehavior.MonitorModeReadOnly,
                  UpdateBehavior.TakeMeasurement,
                  new HelpSource("Dmm.Channel.InputResistance"),
                  supportedEnumValuePairs,
                  supportedEnumValuePairs.First().Key);
        }

        /// <summary>
        ///  Sets the supported enum pairs to the input resistances supported for the requested range.
        ///  Keeps the current value if it is still supported, else selects the first supported value.
        /// </summary>
        private void UpdateInputResistanceAttribute()
        {
            var supportedEnumValuePairs = GetSupportedEnumValuePairsForInputResistance();
            // Keeps the selection if the new table still contains it; otherwise it falls back to
            // the first allowed entry. This requires at least one allowed entry, because First
            // throws on an empty table.
            var currentValue = supportedEnumValuePairs.ContainsKey(InputResistance.CurrentValue)
                                     ? InputResistance.CurrentValue
                                     : supportedEnumValuePairs.First().Key;
            InputResistance.UpdateSupportedEnumValuePairsAndValue(supportedEnumValuePairs, currentValue);
        }

        private Dictionary<double, string> GetSupportedEnumValuePairsForInputResistance()
        {
            // Finds the capability range whose maximum equals the requested range within
            // tolerance. First throws if no range matches. The cast requires that range object to
            // be a Range, since InputResistance is read from it.
            List<double> inputResistances = ((Range)DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[MeasurementType].Ranges.First(range => range.Maximum.EqualWithinTolerance(RequestedRange.CurrentValue))).InputResistance;
            Dictionary<double, string> result = new Dictionary<double, string>();

            Dictionary<double, string> allInputResistanceValues = new()
            {
                { Constants.TenMOhmInputResistanceValue, Strings.TenMOhm },
                { Constants.TenGOhmInputResistanceValue, Strings.TenGOhm }
            };

            // The two-entry table is filtered in its own order, so the result holds only values
            // that are both in the table and listed for the range. Values the device lists outside
            // the table are dropped; for example, a range listing only the ten megohm value yields
            // a one-entry dictionary.
            foreach (var inputResistanceValue in allInputResistanceValues)
            {
                if (inputResistances.Contains(inputResistanceValue.Key))
                {
                    result.Add(inputResistanceValue.Key, inputResistanceValue.Value);
                }
            }

            return result;
        }
    }
}
