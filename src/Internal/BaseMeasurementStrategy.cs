using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Represents a base class for all measurement types.
    /// </summary>
    internal abstract class BaseMeasurementStrategy
    {
        private readonly Channel _channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="deviceCapabilities">An <see cref="IDeviceCapabilities"/> interface that represents device capabilities.</param>
        /// <param name="channel">The <see cref="Channel"/> object that represents the DMM instrument channel.</param>
        public BaseMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
        {
            // DeviceCapabilities and _channel must be set first, because CreateRangeAttribute and
            // the other factory methods read them through SourceIdInfo. CreateRangeAttribute is
            // virtual, so a derived override runs here before the derived constructor body has set
            // its own fields.
            DeviceCapabilities = deviceCapabilities;
            _channel = channel;
            RequestedRange = CreateRangeAttribute();
            // ActualRange starts as a read-only copy of the requested range, so both hold the same
            // set of range choices.
            ActualRange = RequestedRange.Duplicate();
            ActualRange.MarkReadOnly();
            ActualRange.Label = Resources.Strings.ActualRange;
            // Must run before CreateDigitsOfResolutionAttribute, which indexes
            // StrategyForDigitsOfResolution with the Default mode and would otherwise meet a null
            // dictionary.
            InitializeStrategyForDigitsOfResolution();
            DigitsOfResolution = CreateDigitsOfResolutionAttribute();
            DcNoiseRejectionMode = CreateDcNoiseRejectionModeAttribute();
            AutoZeroMode = CreateAutoZeroModeAttribute();
            ADCCalibrationMode = CreateADCCalibrationAttribute();
            ApertureTimeUnit = CreateApertureTimeUnitAttribute();
            ApertureTime = CreateApertureTimeAttribute();
            NumberOfAverages = CreateNumberOfAveragesAttribute();
        }

        /// <summary>
        /// Clone constructor used to copy a measurement strategy.
        /// </summary>
        /// <param name="clone">The measurement strategy to copy.</param>
        public BaseMeasurementStrategy(BaseMeasurementStrategy clone)
        {
            DeviceCapabilities = clone.DeviceCapabilities;
            _channel = clone._channel;
            RequestedRange = clone.RequestedRange.Duplicate();
            ActualRange = clone.ActualRange.Duplicate();
            DigitsOfResolution = clone.DigitsOfResolution.Duplicate();
            // The digits of resolution strategies and their lookup table are shared with the clone
            // by reference. Every attribute is duplicated, so the copies can change independently.
            DigitsOfResolutionUpdateStrategy = clone.DigitsOfResolutionUpdateStrategy;
            DcNoiseRejectionMode = clone.DcNoiseRejectionMode.Duplicate();
            ADCCalibrationMode = clone.ADCCalibrationMode.Duplicate();
            AutoZeroMode = clone.AutoZeroMode.Duplicate();
            ApertureTime = clone.ApertureTime.Duplicate();
            ApertureTimeUnit = clone.ApertureTimeUnit.Duplicate();
            NumberOfAverages = clone.NumberOfAverages.Duplicate();
            StrategyForDigitsOfResolution = clone.StrategyForDigitsOfResolution;
        }

        /// <summary>
        /// Gets the digits of resolution.
        /// </summary>
        public IEnumAttribute<double> DigitsOfResolution { get; private set; }

        /// <summary>
        /// Gets the requested range.
        /// </summary>
        public IEnumAttribute<double> RequestedRange { get; private set; }

        /// <summary>
        /// Gets the actual range.
        /// </summary>
        public IEnumAttribute<double> ActualRange { get; private set; }

        /// <summary>
        /// Gets the attribute that the reset null offset behavior of the device should be tied to.
        /// </summary>
        public virtual IEnumAttribute<double> ElectronicRangeAttribute
        {
            get
            {
                // By default null offset resets follow the range the device used, not the
                // requested one. Derived strategies may return another attribute.
                return ActualRange;
            }
        }

        /// <summary>
        /// Gets the aperture time.
        /// </summary>
        public IDoubleAttribute ApertureTime { get; private set; }

        /// <summary>
        /// Gets the aperture time units.
        /// </summary>
        public IEnumAttribute<ApertureTimeUnit> ApertureTimeUnit { get; private set; }

        /// <summary>
        /// Gets the measurement type of this measurement strategy.
        /// </summary>
        public abstract MeasurementType MeasurementType { get; }

        /// <summary>
        /// Gets the units for the measurement strategy.
        /// </summary>
        public IUnits Units
        {
            get
            {
                return UnitsFactory.CreateMetricUnits(Constants.UnitsForMeasurementType[MeasurementType]);
            }
        }

        /// <summary>
        /// Gets the auto zero mode.
        /// </summary>
        public IEnumAttribute<AutoZeroMode> AutoZeroMode { get; private set; }

        /// <summary>
        /// Gets the number of averages.
        /// </summary>
        public IIntegerAttribute NumberOfAverages { get; private set; }

        /// <summary>
        /// Gets the DC noise rejection mode.
        /// </summary>
        public IEnumAttribute<DCNoiseRejectionMode> DcNoiseRejectionMode { get; private set; }

        /// <summary>
        /// Gets the ADC calibration mode.
        /// </summary>
        public IEnumAttribute<ADCCalibrationMode> ADCCalibrationMode { get; private set; }

        /// <summary>
        /// Gets the suffix for the range attribute value.
        /// </summary>
        public abstract string UnitsSuffix { get; }

        /// <summary>
        /// Gets the update strategy for digits of resolution.
        /// </summary>
        public IReadOnlyDictionary<CustomDigitsOfResolutionSupportMode, IDigitsOfResolutionUpdateStrategy> StrategyForDigitsOfResolution { get; private set; }

        /// <summary>
        /// Gets the update strategy for digits of resolution.
        /// </summary>
        public IDigitsOfResolutionUpdateStrategy DigitsOfResolutionUpdateStrategy { get; private set; }

        /// <summary>
        /// Gets a collection of what attributes can be configured in custom digits of resolution mode.
        /// </summary>
        public IEnumerable<IAttribute> CustomDigitsOfResolutionAttributes
        {
            get
            {
                // The six shared attributes are listed whatever the Support flags say, and
                // measurement-specific ones are appended after them.
                List<IAttribute> collectionOfConditionalAttributes = new List<IAttribute>
                {
                    ADCCalibrationMode,
                    DcNoiseRejectionMode,
                    AutoZeroMode,
                    ApertureTime,
                    ApertureTimeUnit,
                    NumberOfAverages
                };

                collectionOfConditionalAttributes.AddRange(MeasurementSpecificCustomDigitsOfResolutionAttributes());
                return collectionOfConditionalAttributes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the strategy is supported in standalone mode (session mode is none or control mode is off).
        /// </summary>
        public virtual bool SupportedInStandaloneMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the strategy is supported in monitor mode.
        /// </summary>
        public virtual bool SupportedInMonitorMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the strategy is supported in control mode.
        /// </summary>
        public virtual bool SupportedInControlMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the measurement type to send to LV in index exchange.
        /// </summary>
        public virtual MeasurementType MeasurementTypeForInformationExchange
        {
            get
            {
                return MeasurementType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether configuring channels is supported within the current mode.
        /// </summary>
        public bool SupportsConfiguring
        {
            get
            {
                // Configuring needs support in both control and monitor modes; standalone support
                // is not considered here.
                return SupportedInControlMode && SupportedInMonitorMode;
            }
        }

        /// <summary>
        /// Gets the base type of this measurement strategy.
        /// </summary>
        public abstract string BaseMeasurementType { get; }

        /// <summary>
        /// Gets the name of this measurement strategy.
        /// </summary>
        public abstract string MeasurementName { get; }

        public abstract BitmapImage MeasurementIcon { get; }

        public abstract IEnumerable<MetricPrefix> SupportedMetricPrefixes { get; }

        /// <summary>
        /// Gets the base class of device capabilities that this measurement strategy uses to get actual device information.
        /// </summary>
        protected IDeviceCapabilities DeviceCapabilities { get; }

        /// <summary>
        /// Gets a value indicating whether to configure the digits of resolution for this channel.
        /// </summary>
        public abstract bool SupportsDigitsOfResolution { get; }

        /// <summary>
        /// Gets a value indicating whether to configure the auto zero mode for this channel.
        /// </summary>
        protected abstract bool SupportsAutoZero { get; }

        /// <summary>
        /// Gets a value indicating whether to configure the ADC calibration mode for this channel.
        /// </summary>
        protected abstract bool SupportsADCCalibration { get; }

        /// <summary>
        /// Gets a value indicating whether to configure the DC noise rejection mode for this channel.
        /// </summary>
        protected abstract bool SupportsDcNoiseRejection { get; }

        /// <summary>
        /// Gets a value indicating whether to configure the number of averages for this channel.
        /// </summary>
        protected abstract bool SupportsNumberOfAverages { get; }

        /// <summary>
        /// Gets the source identification information from the corresponding channel.
        /// </summary>
        protected SourceIdentificationInformation SourceIdInfo
        {
            get
            {
                return _channel.SourceIdInfo;
            }
        }

        /// <summary>
        /// Clones an instance of measurement strategy.
        /// </summary>
        /// <returns>The clone of <see cref="BaseMeasurementStrategy"/>.</returns>
        public abstract BaseMeasurementStrategy Clone();

        /// <summary>
        /// Adds measurement specific tier two view model attributes.
        /// </summary>
        /// <param name="builder">The <see cref="TierTwoViewModelAttributeBuilder"/> object.</param>
        public abstract void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder);

        /// <summary>
        /// Adds tier two view model attributes.
        /// </summary>
        /// <param name="builder">The <see cref="TierTwoViewModelAttributeBuilder"/> object.</param>
        public virtual void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            AddMeasurementSpecificTierTwoViewModelAttributes(builder);
            if (SupportsDigitsOfResolution)
            {
                builder.AddItem(DigitsOfResolution.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.DigitsOfResolution, EnumControlType.ComboBox));
            }

            if (CanAddCustomDigitsOfResolutionAttributes())
            {
                AddCustomDigitsOfResolutionAttributes(builder);
            }
        }

        /// <summary>
        /// Creates the range view model.
        /// </summary>
        /// <param name="builder">View model attribute builder.</param>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        /// <returns>The range view model.</returns>
        public virtual RangeViewModel CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            return new RangeViewModel(instrumentViewModel, builder, RequestedRange, ActualRange);
        }

        /// <summary>
        /// Updates the attributes to represent the range returned from the device.
        /// </summary>
        /// <param name="readbackValue">The readback value queried from the instrument.</param>
        /// <param name="actualRange">The range used by the instrument when taking a measurement.</param>
        /// <param name="actualVoltageRangeForFrequency">The actual voltage range for frequency.</param>
        public virtual void UpdateActualRange(double readbackValue, double actualRange, double actualVoltageRangeForFrequency)
        {
            UpdateMeasurementRange(ActualRange, actualRange);
        }

        /// <summary>
        /// Use this method for any measurement types that espectially need to track if a measurement is continuous or not.
        /// Use it by overriding it in these measurements' classes and returning a {value}Mode.Continuous override.
        /// </summary>
        /// <param name="readbackValue">The readback value queried from the instrument.</param>
        /// <returns>A value indicating whether the strategy is in continuous mode.</returns>
        public virtual bool IsContinuous(double readbackValue)
        {
            return false;
        }

        /// <summary>
        /// Configures the driver with the measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations object.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="updateInformation">Describes changes for the current channel & strategy.</param>
        public virtual void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            double requestedRange = RequestedRange.CurrentValue;
            // Refreshes the supported digits for the current requested range before the mode check
            // below. This refresh can change DigitsOfResolution.CurrentValue.
            UpdateDigitsOfResolutionAttribute();
            // With custom digits, or with no digits setting at all, the type and range are sent
            // separately and the advanced options follow. Otherwise a single call sets type, range
            // and digits, and the advanced options are not sent.
            if (IsInCustomDigitsOfResolutionMode() || !SupportsDigitsOfResolution)
            {
                driverOperations.ConfigureMeasurementType(sourceName, MeasurementType);
                // The auto range mode comes from the range entry whose maximum matches the
                // requested value, so choosing an auto entry selects On or Once.
                driverOperations.ConfigureRange(sourceName, GetAutoRangeValueForRange(requestedRange), requestedRange);
                ConfigureAdvancedOptions(driverOperations, sourceName, updateInformation);
            }
            else
            {
                driverOperations.ConfigureMeasurement(
                    sourceName,
                    MeasurementType,
                    GetAutoRangeValueForRange(requestedRange),
                    requestedRange,
                    DigitsOfResolution.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the measurement display format to apply to value formatters.
        /// </summary>
        /// <param name="metricPrefix">The best metric prefix for the measurement.</param>
        /// <param name="numberOfDigitsBeforeDecimal">Number of digits before decimal to use for the measurement.</param>
        /// <param name="numberOfDigitsAfterDecimal">Number of digits after decimal to use for the measurement.</param>
        public virtual void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            // In custom digits mode the current value is the custom marker, not a digit count, so
            // the display uses the last supported entry instead. An empty set gives a key of 0.
            double numberOfDigits = IsInCustomDigitsOfResolutionMode() ? (DigitsOfResolution.SupportedEnumValueInformationPairs.LastOrDefault()).Key : DigitsOfResolution.CurrentValue;
            CustomValueFormatterUtility.GetMeasurementFormat(ActualRange.CurrentValue, numberOfDigits, out metricPrefix, out numberOfDigitsBeforeDecimal, out numberOfDigitsAfterDecimal);
        }

        /// <summary>
        /// Queries the driver and updates with the measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations object.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="attributeSetter">The attribute setter object.</param>
        public virtual void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            double rangeFromDriver;
            AutoRange autoRange;
            driverOperations.QueryRange(sourceName, out rangeFromDriver, out autoRange);
            // The range update is queued on the setter instead of being applied here.
            attributeSetter.AddAction(() => UpdateMeasurementRange(RequestedRange, rangeFromDriver, autoRange), true);
        }

        /// <summary>
        /// Collects measurement-specific attributes to be synchronized between code and driver.
        /// </summary>
        /// <returns>A collection of measurement-specific attributes to be synchronized between code and driver.</returns>
        public virtual IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            List<IAttribute> collectionOfConditionalAttributes = new List<IAttribute>()
            {
                RequestedRange,
                ActualRange,
                DigitsOfResolution,
                AutoZeroMode,
                NumberOfAverages,
                DcNoiseRejectionMode,
                ADCCalibrationMode,
                ApertureTimeUnit,
                ApertureTime
            };

            return collectionOfConditionalAttributes;
        }

        /// <summary>
        /// Returns view model attributes for actual range.
        /// </summary>
        /// <param name="builder">View model attribute builder.</param>
        /// <returns>View model attribute.</returns>
        public virtual IViewModelAttribute GetViewModelAttributeForActualRange(IViewModelAttributeBuilder builder)
        {
            return ActualRange.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.ActualRange);
        }

        /// <summary>
        /// Returns information for actual range.
        /// </summary>
        /// <param name="channel">Channel.</param>
        /// <returns>Attribute display information.</returns>
        public virtual IAttributeDisplayInformation GetAttributeDisplayInformationForActualRange(string channel)
        {
            return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ActualRange.CurrentValueAsString, Resources.Strings.ActualRange, channel);
        }

        /// <summary>
        /// Collects all attributes for export to TestStand.
        /// </summary>
        /// <returns>A collection of attributes that will be exported to TestStand.</returns>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
        {
            string channel = _channel.Source.CurrentValue;

            List<IAttributeDisplayInformation> collectionOfAttributesForTestStandExport = new List<IAttributeDisplayInformation>();

            // An override may return null, and a null entry is left out of the export.
            IAttributeDisplayInformation requestedRange = GetAttributeDisplayInformationForRequestedRange(channel);
            if (requestedRange != null)
            {
                collectionOfAttributesForTestStandExport.Add(requestedRange);
            }

            IAttributeDisplayInformation actualRange = GetAttributeDisplayInformationForActualRange(channel);
            if (actualRange != null)
            {
                collectionOfAttributesForTestStandExport.Add(actualRange);
            }

            // Export order is requested range, actual range, measurement-specific values, digits,
            // then the custom digits settings.
            collectionOfAttributesForTestStandExport.AddRange(CollectMeasurementSpecificAttributesForTestStandExport(channel));

            if (SupportsDigitsOfResolution)
            {
                collectionOfAttributesForTestStandExport.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(DigitsOfResolution.CurrentValueAsString, Resources.Strings.DigitsOfResolution, channel));
            }

            if (CanAddCustomDigitsOfResolutionAttributes())
            {
                collectionOfAttributesForTestStandExport.AddRange(CollectCustomDigitsOfResolutionAttributesForTestStandExport(channel));
            }

            return collectionOfAttributesForTestStandExport;
        }

        /// <summary>
        /// Exchanges channel configurations from the configuration store.
        /// </summary>
        /// <param name="lexicon">The lexicon used to exchange the attributes.</param>
        /// <param name="container">The container.</param>
        /// <param name="export">True for write mode.</param>
        public virtual void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Throws InvalidCastException for any lexicon other than ConfigurationLexicon.
            var lexiconDmm = (ConfigurationLexicon)lexicon;

            lexicon.ExchangeConfiguration(container, lexiconDmm.RequestedRange, RequestedRange, export);
            lexicon.ExchangeConfiguration(container, lexiconDmm.DigitsOfResolution, DigitsOfResolution, export);
            lexicon.ExchangeConfiguration(container, lexiconDmm.ApertureTimeUnits, ApertureTimeUnit, export);
            lexicon.ExchangeConfiguration(container, lexiconDmm.ApertureTime, ApertureTime, export);
            // On import the unit is read before the time, and the time attribute then takes units
            // for the imported unit. Its stored number is not converted.
            if (!export)
            {
                // This will ensure that the aperture time attribute is
                // updated to what aperture time unit is being applied.
                UpdateApertureTimeAttributeUnit();
            }

            // Optional settings are exchanged only when supported. On import, an unsupported
            // setting keeps its current value.
            if (SupportsAutoZero)
            {
                lexicon.ExchangeConfiguration(container, lexiconDmm.AutoZeroMode, AutoZeroMode, export);
            }

            if (SupportsDcNoiseRejection)
            {
                lexicon.ExchangeConfiguration(container, lexiconDmm.DcNoiseRejectionMode, DcNoiseRejectionMode, export);
            }

            if (SupportsADCCalibration)
            {
                lexicon.ExchangeConfiguration(container, lexiconDmm.ADCCalibrationMode, ADCCalibrationMode, export);
            }

            if (SupportsNumberOfAverages)
            {
                lexicon.ExchangeConfiguration(container, lexiconDmm.NumberOfAverages, NumberOfAverages, export);
            }
        }

        /// <summary>
        /// Gets a collection of attributes that should reset the null offset behavior of the device when changed.
        /// </summary>
        /// <returns>A collection of attributes that should reset the null offset behavior of the device when changed.</returns>
        public virtual IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            List<IAttribute> collectionOfConditionalAttributes = new List<IAttribute>
            {
                DigitsOfResolution,
                AutoZeroMode,
                NumberOfAverages,
                RequestedRange,
                DcNoiseRejectionMode,
                ADCCalibrationMode,
                ApertureTime
            };

            return collectionOfConditionalAttributes;
        }

        /// <summary>
        /// Gets a collection of attributes used to determine if the UI requires to rebuild.
        /// </summary>
        /// <returns>A collection of attributes that require the UI to rebuild when changed.</returns>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // Only digits of resolution can switch custom mode on or off, which adds or removes
            // the custom settings rows built in AddTierTwoViewModelAttributes.
            return new List<IAttribute> { DigitsOfResolution };
        }

        /// <summary>
        /// Create range enum attribute.
        /// </summary>
        /// <returns>Range attribute.</returns>
        public virtual IEnumAttribute<double> CreateRangeAttribute()
        {
            IMeasurementCapabilities measurementCapabilities;
            if (!DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo).TryGetValue(MeasurementType, out measurementCapabilities))
            {
                // we should never get here - if we do, that means an unsupported measurement type was passed to the strategy.
                measurementCapabilities = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo).First().Value;
            }

            IEnumerable<IRange> ranges = measurementCapabilities.Ranges;
            IRange defaultRange = measurementCapabilities.DefaultRange;

            // Each range is keyed by its maximum, and the default is the default range's maximum.
            IEnumAttribute<double> range = AttributeFactory.CreateEnumAttribute<double>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.MeasurementRange"),
                CreateRangeEnumValuePairs(ranges),
                defaultRange.Maximum);

            range.Label = Resources.Strings.ActualRange;
            return range;
        }

        /// <summary>
        /// Returns view model attributes for requested range.
        /// </summary>
        /// <param name="builder">View model attribute builder.</param>
        /// <returns>View model attribute.</returns>
        public virtual IViewModelAttribute GetViewModelAttributeForRequestedRange(IViewModelAttributeBuilder builder)
        {
            return RequestedRange.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.Range, EnumControlType.ComboBox);
        }

        /// <summary>
        /// Returns information for requested range.
        /// </summary>
        /// <param name="channel">Channel.</param>
        /// <returns>Attribute display information.</returns>
        public virtual IAttributeDisplayInformation GetAttributeDisplayInformationForRequestedRange(string channel)
        {
            return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(RequestedRange.CurrentValueAsString, Resources.Strings.Range, channel);
        }

        /// <summary>
        /// Updates the aperture time attribute.
        /// </summary>
        /// <param name="powerLineFrequency">The power line frequency.</param>
        public void UpdateApertureTimeAttribute(int powerLineFrequency)
        {
            // Runs after only the unit changed, so the stored number is still in the old unit.
            // Converting to seconds divides by the power line frequency: 10 power line cycles at
            // 50 Hz becomes 10 / 50 = 0.2 s. The maximum is scaled the same way and the minimum is
            // kept as it is.
            if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.Seconds)
            {
                double apertureTimeInSeconds = ApertureTime.CurrentValue / powerLineFrequency;

                ApertureTime.CurrentValue = apertureTimeInSeconds;
                ApertureTime.UpdateRangeAndValue(
                    apertureTimeInSeconds,
                    ApertureTime.Minimum,
                    ApertureTime.Maximum / powerLineFrequency,
                    Constants.UnitsForApertureTimeInSeconds);
            }
            else if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.PowerLineCycles)
            {
                // Converting to power line cycles multiplies instead: 0.2 s at 50 Hz becomes 0.2 ×
                // 50 = 10 power line cycles.
                double apertureTimeInPowerLineCycles = ApertureTime.CurrentValue * powerLineFrequency;
                ApertureTime.UpdateRangeAndValue(
                    apertureTimeInPowerLineCycles,
                    ApertureTime.Minimum,
                    ApertureTime.Maximum * powerLineFrequency,
                    Constants.UnitsForApertureTimeInPowerLineCycles);
            }
        }

        /// <summary>
        /// Updates aperture time when the power line frequency changes.
        /// </summary>
        /// <param name="currentPowerLineFrequency">The current power line frequency.</param>
        /// <param name="previousPowerLineFrequency">The previous power line frequency.</param>
        public void UpdateApertureTimeOnPowerLineFrequencyChange(int currentPowerLineFrequency, int previousPowerLineFrequency)
        {
            // Zero means no earlier frequency is known. It would also be the divisor below, so
            // nothing is rescaled.
            if (previousPowerLineFrequency == 0)
            {
                return;
            }

            if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.PowerLineCycles)
            {
                // The maximum is rescaled by the ratio of the new frequency to the old one. For
                // example, 100 at 60 Hz becomes 100 / 60 × 50 ≈ 83.3 at 50 Hz. The current value
                // is then coerced into the new range.
                double newMaximum = (ApertureTime.Maximum / previousPowerLineFrequency) * currentPowerLineFrequency;
                ApertureTime.UpdateRange(ApertureTime.Minimum, newMaximum, ApertureTime.Units);
                ApertureTime.CoerceAndUpdateValue(ApertureTime.CurrentValue);
            }
            else if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.Seconds)
            {
                // The same ratio applies in seconds. Here the value is passed through unchanged
                // and only the range moves.
                double newMaximum = (ApertureTime.Maximum / previousPowerLineFrequency) * currentPowerLineFrequency;
                ApertureTime.UpdateRangeAndValue(ApertureTime.CurrentValue, ApertureTime.Minimum, newMaximum, ApertureTime.Units);
            }
        }

        /// <summary>
        /// Checks whether the aperture time attribute.
        /// </summary>
        /// <param name="changedAttributes">The changed attributes.</param>
        /// <returns>Bool indicating whether the aperture time can be updated.</returns>
        public bool CanUpdateApertureTime(IReadOnlyCollection<IAttribute> changedAttributes)
        {
            // Conversion applies only when the unit changed on its own. If the time changed in the
            // same update, it is taken as already being in the new unit.
            return changedAttributes.Contains(ApertureTimeUnit) && !changedAttributes.Contains(ApertureTime);
        }

        /// <summary>
        /// Checks whether the range attribute is set to an auto range value.
        /// </summary>
        /// <param name="range">The range to check.</param>
        /// <returns>Indicates whether the value for the range attribute is set to auto range.</returns>
        public bool IsRangeInAutoRange(double range)
        {
            // Both On and Once count as auto. Only AutoRange.Off, or a value with no matching
            // range entry, counts as manual.
            return GetAutoRangeValueForRange(range) != AutoRange.Off;
        }

        /// <summary>
        /// Updates the digits of resolution attribute when with monitor mode only supported values.
        /// </summary>
        public void UpdateDigitsOfResolutionAttributeForMonitorMode()
        {
            // Does the same as UpdateDigitsOfResolutionAttribute(true).
            UpdateDigitsOfResolutionUpdateStrategy(true);
            double defaultDigitsOfResolution;
            IDictionary<double, string> supportedDigitsOfResolution;
            DigitsOfResolutionUpdateStrategy.GetSupportedDigitsOfResolution(
                SourceIdInfo,
                this,
                DeviceCapabilities,
                out defaultDigitsOfResolution,
                out supportedDigitsOfResolution);
            DigitsOfResolution.UpdateSupportedEnumValuePairsAndValue(
                supportedDigitsOfResolution,
                defaultDigitsOfResolution);
            DigitsOfResolutionUpdateStrategy.UpdateDigitsOfResolutionAttributeAccess(DigitsOfResolution);
        }

        /// <summary>
        /// queries the driver and updates the attributes for advanced options for the measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations object.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="attributeSetter">The attribute setter object.</param>
        public virtual void QueryAdvancedOptions(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            if (SupportsAutoZero)
            {
                attributeSetter.QueryAndAddAction(driverOperations.QueryAutoZeroMode, sourceName, AutoZeroMode);
            }

            if (SupportsDcNoiseRejection)
            {
                attributeSetter.QueryAndAddAction(driverOperations.QueryDcNoiseRejectionMode, sourceName, DcNoiseRejectionMode);
            }

            // ADC calibration needs support from both the device for this source and this
            // strategy. The same pair of checks gates configuring, the view and the export.
            if (DeviceCapabilities.SupportsADCCalibrationForSource(SourceIdInfo) && SupportsADCCalibration)
            {
                attributeSetter.QueryAndAddAction(driverOperations.QueryADCCalibrationMode, sourceName, ADCCalibrationMode);
            }

            if (SupportsNumberOfAverages)
            {
                attributeSetter.QueryAndAddAction(driverOperations.QueryNumberOfAverages, sourceName, NumberOfAverages);
            }

            // The unit is queried before the time so it is applied first. The interval update is
            // queued last so it sees the new time value.
            attributeSetter.QueryAndAddAction(driverOperations.QueryApertureTimeUnit, sourceName, ApertureTimeUnit);
            attributeSetter.QueryAndAddAction(driverOperations.QueryApertureTime, sourceName, ApertureTime);
            attributeSetter.AddAction(() => ApertureTime.UpdateIntervalBasedOnCurrentValue(), true);
        }

        /// <summary>
        /// Selects the update strategy for digits of resolution based on the requested range and the device capabilities.
        /// </summary>
        /// <param name="isDebugMode">Indicates whether the channel is in monitor mode.</param>
        public void UpdateDigitsOfResolutionUpdateStrategy(bool isDebugMode)
        {
            bool requestedRangeIsAuto = IsRangeInAutoRange(RequestedRange.CurrentValue);
            bool isConfigurableDigitsDuringAutoRangeSupported = DeviceCapabilities.SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdInfo);
            // If the device cannot configure digits during auto range, custom digits are ruled out
            // whenever auto range is requested. This check takes precedence over the mode.
            bool customNotSupported = requestedRangeIsAuto && !isConfigurableDigitsDuringAutoRangeSupported;

            IDigitsOfResolutionUpdateStrategy updateStrategy;
            if (isDebugMode)
            {
                // In monitor mode, a range that allows custom digits uses the monitor mode
                // strategy.
                updateStrategy = customNotSupported
                    ? StrategyForDigitsOfResolution[CustomDigitsOfResolutionSupportMode.NotSupportCustomInAutoRange]
                    : StrategyForDigitsOfResolution[CustomDigitsOfResolutionSupportMode.MonitorMode];
            }
            else
            {
                // Outside monitor mode, a range that allows custom digits uses the strategy that
                // supports custom values in any range.
                updateStrategy = customNotSupported
                    ? StrategyForDigitsOfResolution[CustomDigitsOfResolutionSupportMode.NotSupportCustomInAutoRange]
                    : StrategyForDigitsOfResolution[CustomDigitsOfResolutionSupportMode.SupportedCustomInAnyRange];
            }

            DigitsOfResolutionUpdateStrategy = updateStrategy;
        }

        /// <summary>
        /// Updates the digits of resolution attribute with the supported values.
        /// </summary>
        /// <param name="isDebugMode">Indicates whether the channel is in monitor mode.</param>
        public void UpdateDigitsOfResolutionAttribute(bool isDebugMode = false)
        {
            // The strategy is chosen first, then it supplies the supported values, then it sets
            // the attribute's access. Each step depends on the one before it.
            UpdateDigitsOfResolutionUpdateStrategy(isDebugMode);
            double defaultDigitsOfResolution;
            IDictionary<double, string> supportedDigitsOfResolution;
            DigitsOfResolutionUpdateStrategy.GetSupportedDigitsOfResolution(
                SourceIdInfo,
                this,
                DeviceCapabilities,
                out defaultDigitsOfResolution,
                out supportedDigitsOfResolution);
            DigitsOfResolution.UpdateSupportedEnumValuePairsAndValue(
                supportedDigitsOfResolution,
                defaultDigitsOfResolution);
            DigitsOfResolutionUpdateStrategy.UpdateDigitsOfResolutionAttributeAccess(DigitsOfResolution);
        }

        /// <summary>
        /// Determines whether custom digits of resolution attributes should be displayed.
        /// </summary>
        /// <returns>Indicates whether custom digits of resolution attributes should be displayed.</returns>
        protected virtual bool CanAddCustomDigitsOfResolutionAttributes()
        {
            bool requestedRangeIsAuto = IsRangeInAutoRange(RequestedRange.CurrentValue);
            bool isConfigurableDigitsDuringAutoRangeSupported = DeviceCapabilities.SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdInfo);

            // Applies the same auto range rule as UpdateDigitsOfResolutionUpdateStrategy, and also
            // requires digits to be at the custom value.
            return (!requestedRangeIsAuto || isConfigurableDigitsDuringAutoRangeSupported) && IsInCustomDigitsOfResolutionMode();
        }

        /// <summary>
        /// Configures advanced options.
        /// </summary>
        /// <param name="driverOperations">The driver operations interface.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="updateInformation">Describes changes for the current channel & strategy.</param>
        protected virtual void ConfigureAdvancedOptions(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            if (SupportsAutoZero)
            {
                driverOperations.ConfigureAutoZeroMode(sourceName, AutoZeroMode.CurrentValue);
            }

            if (SupportsDcNoiseRejection)
            {
                driverOperations.ConfigureDcNoiseRejectionMode(sourceName, DcNoiseRejectionMode.CurrentValue);
            }

            if (DeviceCapabilities.SupportsADCCalibrationForSource(SourceIdInfo) && SupportsADCCalibration)
            {
                driverOperations.ConfigureADCCalibrationMode(sourceName, ADCCalibrationMode.CurrentValue);
            }

            if (SupportsNumberOfAverages)
            {
                driverOperations.ConfigureNumberOfAverages(sourceName, NumberOfAverages.CurrentValue);
            }

            // The unit is sent before the time, the same order used when querying.
            driverOperations.ConfigureApertureTimeUnit(sourceName, ApertureTimeUnit.CurrentValue);
            driverOperations.ConfigureApertureTime(sourceName, ApertureTime.CurrentValue);
        }

        /// <summary>
        /// Adds measurement specific attributes that are configurable in custom digits of resolution mode.
        /// </summary>
        /// <returns>A collection of measurement specific attributes.</returns>
        protected virtual IEnumerable<IAttribute> MeasurementSpecificCustomDigitsOfResolutionAttributes()
        {
            // None by default; overrides append to CustomDigitsOfResolutionAttributes.
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// Adds custom digits of resolution attributes.
        /// </summary>
        /// <param name="builder">The <see cref="TierTwoViewModelAttributeBuilder"/> object.</param>
        protected virtual void AddCustomDigitsOfResolutionAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            if (SupportsAutoZero)
            {
                builder.AddItem(AutoZeroMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.AutoZero, EnumControlType.ComboBox));
            }

            if (DeviceCapabilities.SupportsADCCalibrationForSource(SourceIdInfo) && SupportsADCCalibration)
            {
                builder.AddItem(ADCCalibrationMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.AdcCalibration, EnumControlType.ComboBox));
            }

            if (SupportsDcNoiseRejection)
            {
                builder.AddItem(DcNoiseRejectionMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.DcNoiseRejection, EnumControlType.ComboBox));
            }

            if (SupportsNumberOfAverages)
            {
                builder.AddItem(NumberOfAverages.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.NumberOfAverages));
            }

            builder.AddItem(ApertureTimeUnit.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Resources.Strings.ApertureTimeUnit, EnumControlType.ComboBox));
            builder.AddItem(ApertureTime.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Resources.Strings.ApertureTime,
                NumericTextBoxInteractionModes.ArrowKeys | NumericTextBoxInteractionModes.ButtonClicks | NumericTextBoxInteractionModes.TextInput));
        }

        /// <summary>
        /// Collects all measurement-specific attributes for export to TestStand.
        /// </summary>
        /// <param name="channel">The channel being exported to TestStand.</param>
        /// <returns>The collection of measurement-specific attributes that will be exported to TestStand.</returns>
        protected virtual IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }

        /// <summary>
        /// Collects custom digits of resolution attributes for export to TestStand.
        /// </summary>
        /// <param name="channel">The channel being exported to TestStand.</param>
        /// <returns>The collection of measurement-specific attributes that will be exported to TestStand.</returns>
        protected virtual IEnumerable<IAttributeDisplayInformation> CollectCustomDigitsOfResolutionAttributesForTestStandExport(string channel)
        {
            List<IAttributeDisplayInformation> collectionOfConditionalAttributes = new List<IAttributeDisplayInformation>();
            if (SupportsAutoZero)
            {
                collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(AutoZeroMode.CurrentValueAsString, Resources.Strings.AutoZero, channel));
            }

            if (DeviceCapabilities.SupportsADCCalibrationForSource(SourceIdInfo) && SupportsADCCalibration)
            {
                collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ADCCalibrationMode.CurrentValueAsString, Resources.Strings.AdcCalibration, channel));
            }

            if (SupportsDcNoiseRejection)
            {
                collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(DcNoiseRejectionMode.CurrentValueAsString, Resources.Strings.DcNoiseRejection, channel));
            }

            if (SupportsNumberOfAverages)
            {
                collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(NumberOfAverages.FormattedValueWithUnits, Resources.Strings.NumberOfAverages, channel));
            }

            collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ApertureTimeUnit.CurrentValueAsString, Resources.Strings.ApertureTimeUnit, channel));
            collectionOfConditionalAttributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ApertureTime.FormattedValueWithUnits, Resources.Strings.ApertureTime, channel));
            return collectionOfConditionalAttributes;
        }

        /// <summary>
        /// Creates input resistance attribute.
        /// </summary>
        /// <param name="measurementType">Measurement type for the selected channel.</param>
        /// <param name="deviceCapabilities">Device capabilities.</param>
        /// <param name="requestedRange">Requested attribute for measurement.</param>
        /// <returns>Enum attribute.</returns>
        protected IEnumAttribute<double> CreateInputResistanceAttribute(MeasurementType measurementType, IDeviceCapabilities deviceCapabilities, IEnumAttribute<double> requestedRange)
        {
            // Requires a range of this measurement type whose maximum matches the requested value
            // within tolerance, otherwise First throws InvalidOperationException. Every range must
            // be a Range, or the cast throws InvalidCastException.
            IEnumerable<double> inputImpedanceSupportedForRequestedRange = deviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[measurementType].Ranges.Cast<Range>().ToList().First(measurementRange => EqualityUtility.EqualWithinTolerance(measurementRange.Maximum, requestedRange.CurrentValue)).InputResistance;

            Dictionary<double, string> inputResistanceOptions = new Dictionary<double, string>();
            var inputResistanceEnumValuePairs = new Dictionary<double, string>
            {
                { Constants.OneMOhmInputResistanceValue, Resources.Strings.OneMOhm },
                { Constants.TenMOhmInputResistanceValue, Resources.Strings.TenMOhm }
            };

            // The options keep the order 1 MΩ then 10 MΩ, filtered to those the matching range
            // supports.
            foreach (var inputResistanceEnumValuePair in inputResistanceEnumValuePairs)
            {
                if (inputImpedanceSupportedForRequestedRange.Contains(inputResistanceEnumValuePair.Key))
                {
                    inputResistanceOptions.Add(inputResistanceEnumValuePair.Key, inputResistanceEnumValuePair.Value);
                }
            }

            // The attribute is always read-only and defaults to the first remaining option. If
            // neither option is supported, First throws.
            IEnumAttribute<double> inputResistance = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.InputResistance"),
                inputResistanceOptions,
                inputResistanceOptions.First().Key);

            inputResistance.Label = Resources.Strings.InputResistance;
            return inputResistance;
        }

        /// <summary>
        /// Updates attribute with measurement range.
        /// </summary>
        /// <param name="measurementRange">Measurement range attribute.</param>
        /// <param name="value">Measurement range value.</param>
        /// <param name="autoRange">AutoRange value.</param>
        protected void UpdateMeasurementRange(IEnumAttribute<double> measurementRange, double value, AutoRange autoRange = AutoRange.Off)
        {
            // Keys are compared within tolerance, so a readback close to a listed maximum selects
            // that entry. With no match the first key is used, and an empty set gives 0.
            ReadOnlyDictionary<double, IEnumValueInformation>.KeyCollection measurementRangeValues = measurementRange.SupportedEnumValueInformationPairs.Keys;
            double matchingRange = measurementRangeValues.FirstOrDefault();

            foreach (double range in measurementRangeValues)
            {
                if (EqualityUtility.EqualWithinTolerance(range, value))
                {
                    matchingRange = range;
                    break;
                }
            }

            measurementRange.CurrentValue = matchingRange;
        }

        /// <summary>
        /// Gets the int value associated with a specific auto range for a given range.
        /// </summary>
        /// <param name="range">Range value.</param>
        /// <returns>The int value associated with a specific auto range.</returns>
        protected AutoRange GetAutoRangeValueForRange(double range)
        {
            // Entries are matched on their maximum within tolerance. Only a Range entry carries an
            // auto range mode; no match, or an entry of another IRange type, gives Off.
            IRange rangeValue = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[MeasurementType].Ranges.FirstOrDefault(val => EqualityUtility.EqualWithinTolerance(val.Maximum, range));

            if (rangeValue is Range rangeInfo)
            {
                return rangeInfo.AutoRangeMode;
            }

            return AutoRange.Off;
        }

        /// <summary>
        /// Returns OffsetCompensatedOhms Enum value.
        /// </summary>
        /// <returns>OffsetCompensatedOhms Value.</returns>
        protected IEnumAttribute<OffsetCompensatedOhms> CreateOffsetCompensatedOhmsAttribute()
        {
            Dictionary<OffsetCompensatedOhms, string> offsetOhmsEnumValuePairs = new Dictionary<OffsetCompensatedOhms, string>
            {
                { OffsetCompensatedOhms.Off, Resources.Strings.Off },
                { OffsetCompensatedOhms.On, Resources.Strings.On }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.OffsetCompensatedOhms"),
                offsetOhmsEnumValuePairs,
                offsetOhmsEnumValuePairs.First().Key);
        }

        /// <summary>
        /// Checks whether the digits of resolution is set to a custom value of -1.
        /// </summary>
        /// <returns>Indicates whether the value of the digits of resolution attribute is set to a custom value of -1.</returns>
        protected bool IsInCustomDigitsOfResolutionMode()
        {
            // Digits are doubles, so the custom marker is compared within tolerance.
            return EqualityUtility.EqualWithinTolerance(DigitsOfResolution.CurrentValue, Constants.CustomDigitsOfResolutionValue);
        }

        /// <summary>
        /// Every item must be a Range, or the cast throws InvalidCastException. Entries are keyed
        /// by maximum, so a later item with an equal maximum is skipped and the first one wins.
        /// </summary>
        protected static Dictionary<double, IEnumValueInformation> CreateRangeEnumValuePairs(IEnumerable<IRange> ranges)
        {
            Dictionary<double, IEnumValueInformation> rangeEnumValuePairs = new Dictionary<double, IEnumValueInformation>();
            foreach (var item in ranges)
            {
                Range rangeInfo = (Range)item;
                if (!rangeEnumValuePairs.ContainsKey(rangeInfo.Maximum))
                {
                    switch (rangeInfo.AutoRangeMode)
                    {
                        // Auto entries keep their maximum as the key but are marked hidden.
                        case AutoRange.On:
                            rangeEnumValuePairs.Add(
                                item.Maximum,
                                new EnumValueInformation(Resources.Strings.Auto)
                                {
                                    Hidden = true
                                });
                            break;
                        case AutoRange.Once:
                            rangeEnumValuePairs.Add(
                                item.Maximum,
                                new EnumValueInformation(Resources.Strings.AutoRangeOnce)
                                {
                                    Hidden = true
                                });
                            break;
                        default:
                            // Manual ranges use the range's own description as their label.
                            rangeEnumValuePairs.Add(item.Maximum, new EnumValueInformation(rangeInfo.Description));
                            break;
                    }
                }
            }

            return rangeEnumValuePairs;
        }

        /// <summary>
        /// Checks if the device doesn't support the measurement strategy.
        /// </summary>
        /// <returns>An enumeration attribute that represents an unsupported measurement strategy.</returns>
        protected static IEnumAttribute<double> CreateUnsupportedRangeAttribute()
        {
            // A single entry, so the attribute can only hold the unsupported value.
            Dictionary<double, IEnumValueInformation> rangeEnumValuePairs = new Dictionary<double, IEnumValueInformation>()
            {
                { Constants.DefaultValueForUnsupportedAttributes, new EnumValueInformation(Resources.Strings.NotSupported) }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.MeasurementRange"),
                rangeEnumValuePairs,
                rangeEnumValuePairs.First().Key);
        }

        private IEnumAttribute<double> CreateDigitsOfResolutionAttribute()
        {
            // Construction always starts from the Default strategy; later updates choose by range
            // and mode. Passing this during the base constructor hands over an object whose
            // derived fields are not yet set.
            DigitsOfResolutionUpdateStrategy = StrategyForDigitsOfResolution[CustomDigitsOfResolutionSupportMode.Default];
            double defaultDigitsOfResolution;
            IDictionary<double, string> supportedDigitsOfResolution;
            DigitsOfResolutionUpdateStrategy.GetSupportedDigitsOfResolution(
                SourceIdInfo,
                this,
                DeviceCapabilities,
                out defaultDigitsOfResolution,
                out supportedDigitsOfResolution);

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SessionMode,
                new HelpSource("Dmm.Channel.DigitsOfResolution"),
                supportedDigitsOfResolution,
                defaultDigitsOfResolution);
        }

        /// <summary>
        /// Only the units change; the value and the range bounds stay as they are.
        /// </summary>
        private void UpdateApertureTimeAttributeUnit()
        {
            if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.Seconds)
            {
                ApertureTime.UpdateRangeAndValue(
                    ApertureTime.CurrentValue,
                    ApertureTime.Minimum,
                    ApertureTime.Maximum,
                    Constants.UnitsForApertureTimeInSeconds.Duplicate());
            }
            else if (ApertureTimeUnit.CurrentValue == Dmm.ApertureTimeUnit.PowerLineCycles)
            {
                ApertureTime.UpdateRangeAndValue(
                    ApertureTime.CurrentValue,
                    ApertureTime.Minimum,
                    ApertureTime.Maximum,
                    Constants.UnitsForApertureTimeInPowerLineCycles.Duplicate());
            }
        }

        private IEnumAttribute<AutoZeroMode> CreateAutoZeroModeAttribute()
        {
            IEnumerable<AutoZeroMode> autoZeroModes = DeviceCapabilities.AutoZeroModesForSource(SourceIdInfo);
            Dictionary<AutoZeroMode, string> autoZeroModeOptions = new Dictionary<AutoZeroMode, string>();
            var autoZeroModeEnumValuePairs = new Dictionary<AutoZeroMode, string>
            {
                { Dmm.AutoZeroMode.Auto, Resources.Strings.Auto },
                { Dmm.AutoZeroMode.Off, Resources.Strings.Off },
                { Dmm.AutoZeroMode.On, Resources.Strings.On },
                { Dmm.AutoZeroMode.Once, Resources.Strings.Once }
            };
            // Options are filtered in the fixed order Auto, Off, On, Once, and the default is the
            // first entry the device reports.
            foreach (var autoZeroModeEnumValuePair in autoZeroModeEnumValuePairs)
            {
                if (autoZeroModes.Contains(autoZeroModeEnumValuePair.Key))
                {
                    autoZeroModeOptions.Add(autoZeroModeEnumValuePair.Key, autoZeroModeEnumValuePair.Value);
                }
            }

            AutoZeroMode defaultAutoZeroMode;
            // With no supported mode, a single NotSupported option is left so the attribute still
            // holds a valid value.
            if (autoZeroModeOptions.Count == 0)
            {
                autoZeroModeOptions.Add(Dmm.AutoZeroMode.NotSupported, Resources.Strings.NotSupported);
                defaultAutoZeroMode = Dmm.AutoZeroMode.NotSupported;
            }
            else
            {
                defaultAutoZeroMode = autoZeroModeOptions.First().Key;
            }

            IEnumAttribute<AutoZeroMode> autoZeroModeAttribute = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.AutoZero"),
                autoZeroModeOptions,
                defaultAutoZeroMode);

            autoZeroModeAttribute.Label = Resources.Strings.AutoZero;
            return autoZeroModeAttribute;
        }

        private IEnumAttribute<DCNoiseRejectionMode> CreateDcNoiseRejectionModeAttribute()
        {
            IEnumerable<DCNoiseRejectionMode> dcNoiseRejectionModes = DeviceCapabilities.DcNoiseRejectionModesForSource(SourceIdInfo);
            Dictionary<DCNoiseRejectionMode, string> dcNoiseRejectionModeOptions = new Dictionary<DCNoiseRejectionMode, string>();
            var dcNoiseRejectionModeEnumValuePairs = new Dictionary<DCNoiseRejectionMode, string>
            {
                { Dmm.DCNoiseRejectionMode.Auto, Resources.Strings.Auto },
                { Dmm.DCNoiseRejectionMode.Normal, Resources.Strings.Normal },
                { Dmm.DCNoiseRejectionMode.SecondOrder, Resources.Strings.SecondOrder },
                { Dmm.DCNoiseRejectionMode.HighOrder, Resources.Strings.HighOrder }
            };
            // Options are filtered in the fixed order Auto, Normal, SecondOrder, HighOrder, and
            // the default is the first entry the device reports.
            foreach (var dcNoiseRejectionModeEnumValuePair in dcNoiseRejectionModeEnumValuePairs)
            {
                if (dcNoiseRejectionModes.Contains(dcNoiseRejectionModeEnumValuePair.Key))
                {
                    dcNoiseRejectionModeOptions.Add(dcNoiseRejectionModeEnumValuePair.Key, dcNoiseRejectionModeEnumValuePair.Value);
                }
            }

            DCNoiseRejectionMode defaultDcNoiseRejectionMode;
            // With no supported mode, a single NotSupported option is left so the attribute still
            // holds a valid value.
            if (dcNoiseRejectionModeOptions.Count == 0)
            {
                dcNoiseRejectionModeOptions.Add(Dmm.DCNoiseRejectionMode.NotSupported, Resources.Strings.NotSupported);
                defaultDcNoiseRejectionMode = Dmm.DCNoiseRejectionMode.NotSupported;
            }
            else
            {
                defaultDcNoiseRejectionMode = dcNoiseRejectionModeOptions.First().Key;
            }

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.DcNoiseRejection"),
                dcNoiseRejectionModeOptions,
                defaultDcNoiseRejectionMode);
        }

        private IEnumAttribute<ADCCalibrationMode> CreateADCCalibrationAttribute()
        {
            // Device support is not consulted here; it is checked when configuring, querying and
            // displaying.
            Dictionary<ADCCalibrationMode, string> adcCalibrationModeOptions = new Dictionary<ADCCalibrationMode, string>
            {
                { Dmm.ADCCalibrationMode.Auto, Resources.Strings.Auto },
                { Dmm.ADCCalibrationMode.Off, Resources.Strings.Off },
                { Dmm.ADCCalibrationMode.On, Resources.Strings.On }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.ADCCalibration"),
                adcCalibrationModeOptions,
                adcCalibrationModeOptions.First().Key);
        }

        private IIntegerAttribute CreateNumberOfAveragesAttribute()
        {
            // The device only supplies the default; the bounds are fixed constants.
            int defaultNumberOfAverages = DeviceCapabilities.NumberOfAveragesForSource(SourceIdInfo);

            return AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.NumberOfAverages"),
                Constants.NoUnits.Duplicate(),
                Constants.MinNumberofAverages,
                Constants.MaxNumberofAverages,
                defaultNumberOfAverages);
        }

        private IEnumAttribute<ApertureTimeUnit> CreateApertureTimeUnitAttribute()
        {
            Dictionary<ApertureTimeUnit, string> apertureTimeUnitOptions = new Dictionary<ApertureTimeUnit, string>
            {
                { Dmm.ApertureTimeUnit.Seconds, Resources.Strings.Seconds },
                { Dmm.ApertureTimeUnit.PowerLineCycles, Resources.Strings.PowerLineCycles }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.ApertureTimeUnit"),
                apertureTimeUnitOptions,
                Dmm.ApertureTimeUnit.Seconds);
        }

        private IDoubleAttribute CreateApertureTimeAttribute()
        {
            // The formatter starts in seconds, matching the Seconds default of ApertureTimeUnit.
            DoubleValueFormatter apertureTimeFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                Constants.UnitsForApertureTimeInSeconds,
                Constants.NumberOfSignificantDigits,
                MetricValueFormat.CMS);
            double maximumApertureTime = DeviceCapabilities.MaximumApertureTime(SourceIdInfo);

            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.MonitorModeUpdate,
                new HelpSource("Dmm.Channel.ApertureTime"),
                Constants.MinimumValueForApertureTime,
                maximumApertureTime,
                0,
                apertureTimeFormatter);
        }

        private void InitializeStrategyForDigitsOfResolution()
        {
            // One strategy per mode. Default is used only during construction.
            StrategyForDigitsOfResolution = new Dictionary<CustomDigitsOfResolutionSupportMode, IDigitsOfResolutionUpdateStrategy>
                {
                    { CustomDigitsOfResolutionSupportMode.Default, new DefaultDigitsOfResolutionStrategy() },
                    { CustomDigitsOfResolutionSupportMode.NotSupportCustomInAutoRange, new DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy() },
                    { CustomDigitsOfResolutionSupportMode.SupportedCustomInAnyRange, new DigitsOfResolutionAlwaysConfigurableStrategy() },
                    { CustomDigitsOfResolutionSupportMode.MonitorMode, new DigitsOfResolutionInMonitorModeStrategy() }
                };
        }
    }
}
