/*
 * Models one DMM channel: its measurement type, latest reading, range and continuity flags, null
 * offset, statistics, events and one measurement strategy per supported measurement type. The
 * constructor builds the strategies from the device capabilities. ActiveMeasurementStrategy then
 * resolves whichever strategy matches MeasurementType.CurrentValue, and most behavior goes through
 * that lookup. ConfigureChannel pushes settings to the driver. The query methods and Execute read
 * state back. They do not write attributes directly but queue setters and actions on a
 * BatchedAttributeSetter. _previousPowerLineFrequency is shared between QueryConfiguration, which
 * records the driver's value, and UpdateApertureTime, which compares against it to detect a
 * frequency change.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.Converters;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.Semiconductor.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Every measurement-specific setting, query and display rule is delegated to the
    /// BaseMeasurementStrategy stored for the current MeasurementType value.
    /// </summary>
    internal sealed class Channel : HardwareChannel<IDriverOperations, IDeviceCapabilities>
    {
        /// <summary>
        /// Static table of factory delegates, one per measurement type.
        /// CreateMeasurementStrategyDictionary indexes it for every capability key plus Idle and
        /// Continuity, so a capability key absent from this table throws KeyNotFoundException
        /// during construction.
        /// </summary>
        private static readonly IDictionary<MeasurementType, CreateMeasurementStrategyDelegate> _strategyForMeasurementType = new Dictionary<MeasurementType, CreateMeasurementStrategyDelegate>()
        {
            { Dmm.MeasurementType.DCVoltage, MeasurementStrategyFactory.CreateDCVoltageMeasurementStrategy },
            { Dmm.MeasurementType.ACVoltage, MeasurementStrategyFactory.CreateACVoltageMeasurementStrategy },
            { Dmm.MeasurementType.DCCurrent, MeasurementStrategyFactory.CreateDCCurrentMeasurementStrategy },
            { Dmm.MeasurementType.ACCurrent, MeasurementStrategyFactory.CreateACCurrentMeasurementStrategy },
            { Dmm.MeasurementType.TwoWireResistance, MeasurementStrategyFactory.CreateTwoWireResistanceMeasurementStrategy },
            { Dmm.MeasurementType.FourWireResistance, MeasurementStrategyFactory.CreateFourWireResistanceMeasurementStrategy },
            { Dmm.MeasurementType.Frequency, MeasurementStrategyFactory.CreateFrequencyMeasurementStrategy },
            { Dmm.MeasurementType.ACVoltageDCCoupled, MeasurementStrategyFactory.CreateACVoltageDCCoupledMeasurementStrategy },
            { Dmm.MeasurementType.Capacitance, MeasurementStrategyFactory.CreateCapacitanceMeasurementStrategy },
            { Dmm.MeasurementType.Inductance, MeasurementStrategyFactory.CreateInductanceMeasurementStrategy },
            { Dmm.MeasurementType.Diode, MeasurementStrategyFactory.CreateDiodeMeasurementStrategy },
            { Dmm.MeasurementType.Continuity, MeasurementStrategyFactory.CreateContinuityMeasurementStrategy },
            { Dmm.MeasurementType.Temperature, MeasurementStrategyFactory.CreateTemperatureMeasurementStrategy },
            { Dmm.MeasurementType.Period, MeasurementStrategyFactory.CreatePeriodMeasurementStrategy },
            { Dmm.MeasurementType.WaveformCurrent, MeasurementStrategyFactory.CreateWaveformCurrentMeasurementStrategy },
            { Dmm.MeasurementType.WaveformVoltage, MeasurementStrategyFactory.CreateWaveformVoltageMeasurementStrategy },
            { Dmm.MeasurementType.Idle, MeasurementStrategyFactory.CreateIdleMeasurementStrategy },
        };

        /// <summary>
        /// Capabilities for this source, keyed by measurement type. The keys decide which
        /// strategies exist and which types the dropdown can offer. The first key is the default
        /// selection outside control mode.
        /// </summary>
        private readonly IDictionary<MeasurementType, IMeasurementCapabilities> _capabilitiesForMeasurement;
        private readonly IDeviceCapabilities _deviceCapabilities;
        /// <summary>
        /// Last power-line frequency read from the driver or applied to the aperture times.
        /// UpdateApertureTime compares the attribute against it to see whether stored aperture
        /// times must be rescaled.
        /// </summary>
        private PowerLineFrequency _previousPowerLineFrequency;

        /// <summary>
        /// Initialization order matters: _capabilitiesForMeasurement must exist before the strategy
        /// dictionary is built, and the strategies must exist before MeasurementType is created
        /// because the enum pairs are read from them. MeasurementType must exist before anything
        /// that touches ActiveMeasurementStrategy, such as the readback attribute and Statistics.
        /// </summary>
        public Channel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, IEnumAttribute<PowerLineFrequency> powerLineFrequency, IEnumAttribute<MonitorMode> monitorMode, IEnumAttribute<DebugStatus> debugStatus, int chosenSite)
            : base(parameters)
        {
            Source = CreateSourceAttribute(parameters.Source, UpdateBehavior.ImmediateOnly);
            // Runs right after Source is assigned, so the source attribute is in place before
            // capabilities are looked up through SourceIdInfo below.
            UpdateSourceAttribute();
            _deviceCapabilities = parameters.Capabilities;
            _capabilitiesForMeasurement = parameters.Capabilities.CapabilitiesForMeasurement(SourceIdInfo);
            PowerLineFrequency = powerLineFrequency;
            // Chart capacity is the configured history length rounded up, because the collection
            // takes a whole sample count.
            ReadbackData = new ChartCollection<double, double>(System.Convert.ToInt32(Math.Ceiling(Constants.ChartHistoryInSamples)));
            // Must run after _capabilitiesForMeasurement is set, because the dictionary is built
            // from its keys.
            StrategyForSupportedMeasurementTypes = CreateMeasurementStrategyDictionary(parameters.Capabilities);
            // Needs the strategy dictionary: the dropdown entries take their names and icons from
            // the strategies.
            MeasurementType = CreateMeasurementTypeAttribute(monitorMode.CurrentValue, debugStatus.CurrentValue);
            // Placed after MeasurementType because the formatter's units come from the active
            // strategy, which is looked up by the current measurement type.
            MeasurementReadbackValue = CreateMeasurementValueAttribute();
            PlotThickness.CurrentValue = Constants.DefaultPlotThicknessInPixels;
            Timestamp = AttributeFactory.CreateTimestampAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.Timestamp"), PrecisionDateTime.MinValue, TimestampFormat.Relative);
            NullOffset = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly, UpdateBehavior.CapabilitiesAndroundtripOrFetch, new HelpSource("Dmm.Channel.NullOffset"), false, Resources.Strings.On, Resources.Strings.Off);
            ContinuityStatus = CreateContinuityStatusAttribute();
            OffsetValue = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.CapabilitiesAndroundtripOrFetch, new HelpSource("Dmm.Channel.OffsetValue"), UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.None), double.NegativeInfinity, double.PositiveInfinity, 0);
            // The offset starts unavailable, so readings are not reduced by an offset until one
            // has been captured.
            OffsetValue.MarkNotAvailable();
            OverRange = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.OverRange"), false);
            UnderRange = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.UnderRange"), false);
            // Plot colors are chosen by channel index shifted by a fixed offset, so each channel
            // gets a different palette entry.
            PlotColor.CurrentValue = PlotColors.GetPlotColorStringForIndex(parameters.ChannelIndex + Constants.StartingPlotColorOffset);
            // DisplayColor starts equal to PlotColor. ConfigureChannel and QueryMeasurementType
            // later switch it to a transparent color while the channel is idle.
            DisplayColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.DisplayColor"), PlotColor.CurrentValue);
            // Statistics start in the active strategy's units and are formatted to 6 digits of
            // precision.
            Statistics = new Statistics(ActiveMeasurementStrategy.Units, DoubleFormattingMode.DigitsOfPrecision, 6, true);
            PinSiteConfiguration = new PinSiteConfiguration(this, PinMapService, chosenSite);
            // Both pin-site callbacks run only after PinSiteConfiguration exists, since they act
            // on the channel's pin-site state.
            OnPinSiteAwarePreferencesChanged(this);
            OnSiteFilterSettingsChanged(this, chosenSite);
            EventsConfiguration = CreateEventsConfiguration();
        }

        /// <summary>
        /// Copy constructor used by Duplicate. The collection is cast to InstrumentMemento, so
        /// passing any other IChannelCollection throws InvalidCastException.
        /// </summary>
        public Channel(Channel clone, IChannelCollection channelCollection)
           : base(clone, channelCollection)
        {
            var instrumentMemento = (InstrumentMemento)channelCollection;
            Source = clone.Source.Duplicate();
            // Power-line frequency is taken from the target memento, not from the clone, so the
            // copy follows the collection it joins.
            PowerLineFrequency = instrumentMemento.PowerLineFrequency;
            MeasurementType = clone.MeasurementType.Duplicate();
            MeasurementReadbackValue = clone.MeasurementReadbackValue.Duplicate();
            Timestamp = clone.Timestamp.Duplicate();
            OffsetValue = clone.OffsetValue.Duplicate();
            NullOffset = clone.NullOffset.Duplicate();
            OverRange = clone.OverRange.Duplicate();
            UnderRange = clone.UnderRange.Duplicate();
            DisplayColor = clone.DisplayColor.Duplicate();
            ContinuityStatus = clone.ContinuityStatus.Duplicate();
            Statistics = clone.Statistics.Duplicate();
            PinSiteConfiguration = clone.PinSiteConfiguration.Duplicate();
            // The chart history is not carried over; the copy starts with an empty chart of the
            // same capacity.
            ReadbackData = new ChartCollection<double, double>(System.Convert.ToInt32(Math.Ceiling(Constants.ChartHistoryInSamples)));
            // The capabilities dictionary and device capabilities are assigned by reference, so
            // the copy and the clone share them.
            _capabilitiesForMeasurement = clone._capabilitiesForMeasurement;
            _deviceCapabilities = clone._deviceCapabilities;
            // Each strategy is replaced by its Clone() result under the same key, so the copy does
            // not use the clone's strategy instances.
            StrategyForSupportedMeasurementTypes = new Dictionary<MeasurementType, BaseMeasurementStrategy>();
            foreach (var measurementStrategyKeyValuePair in clone.StrategyForSupportedMeasurementTypes)
            {
                StrategyForSupportedMeasurementTypes.Add(measurementStrategyKeyValuePair.Key, measurementStrategyKeyValuePair.Value.Clone());
            }

            EventsConfiguration = clone.EventsConfiguration.Duplicate();
        }

        private IEnumAttribute<PowerLineFrequency> PowerLineFrequency { get; }

        private IDictionary<MeasurementType, BaseMeasurementStrategy> StrategyForSupportedMeasurementTypes { get; }

        public ChartCollection<double, double> ReadbackData { get; }

        public override IEnumAttribute<string> Source { get; protected set; }

        public Statistics Statistics { get; }

        public IEnumAttribute<MeasurementType> MeasurementType { get; }

        public IDoubleAttribute MeasurementReadbackValue { get; }

        public ITimestampAttribute Timestamp { get; }

        public IBooleanAttribute OverRange { get; }

        public IBooleanAttribute ContinuityStatus { get; }

        public IBooleanAttribute UnderRange { get; }

        /// <summary>
        /// Comes from the active strategy, so it changes whenever MeasurementType changes.
        /// </summary>
        public string UnitsSuffix => ActiveMeasurementStrategy.UnitsSuffix;

        /// <summary>
        /// Resolved on every access. It throws KeyNotFoundException if MeasurementType holds a type
        /// with no strategy in the dictionary.
        /// </summary>
        public BaseMeasurementStrategy ActiveMeasurementStrategy
        {
            get { return StrategyForSupportedMeasurementTypes[MeasurementType.CurrentValue]; }
        }

        public string BaseMeasurementTypeWithUnits
        {
            // Builds the text "<base measurement type> (<base units>)" from the active strategy.
            get { return ActiveMeasurementStrategy.BaseMeasurementType + " (" + ActiveMeasurementStrategy.Units.BaseUnits + ")"; }
        }

        public override IEnumAttribute<string> ActiveFunction { get; protected set; }

        public IStringAttribute DisplayColor { get; }

        public IDoubleAttribute OffsetValue { get; }

        public IBooleanAttribute NullOffset { get; }

        public EventsConfiguration<Event, IDriverOperations> EventsConfiguration { get; }

        /// <summary>
        /// Matches only when the given string equals the current source value exactly. It returns
        /// false while Source is still null.
        /// </summary>
        protected override Predicate<string> ShouldConsiderSource => source => Source != null && Source.CurrentValue.Equals(source);

        protected override bool PreventRenamesWhenPidsAreDifferent => true;

        protected override bool UpdateSourceDropDownOnForceRename => false;

        protected override bool AllowAutomaticSourceSwitchWhenSourceUnsupported => true;

        /// <summary>
        /// Export order is: name, measurement type, the active strategy's attributes, then the
        /// event settings in the order given by Constants.OrderedHardwareEvents. Strategies that
        /// are not active contribute nothing.
        /// </summary>
        public override IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
        {
            var source = Source.CurrentValue;
            var result = new List<IAttributeDisplayInformation>()
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Alias.CurrentValue, InstrumentFramework.Resources.Strings.Name, source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(MeasurementType.CurrentValueAsString, Resources.Strings.MeasurementType, source),
            };

            result.AddRange(ActiveMeasurementStrategy.CollectAttributesForTestStandExport());
            result.AddRange(EventsConfiguration.CollectAttributesForTestStandExport(Constants.OrderedHardwareEvents, string.Empty));
            return result;
        }

        public void ResetStatistics()
        {
            // Units come from the per-type table with no metric prefix, so the current measurement
            // type must be a key in Constants.UnitsForMeasurementType.
            Statistics.ResetAndUpdateUnits(UnitsFactory.CreateMetricUnits(MetricPrefix.None, Constants.UnitsForMeasurementType[MeasurementType.CurrentValue]));
        }

        public void ResetMeasurements()
        {
            // Clears the reading to its default and drops the continuity, over-range and
            // under-range flags. The null offset is left alone; ResetNullOffset handles that
            // separately.
            MeasurementReadbackValue.CurrentValue = Constants.DefaultReadbackValue;
            ContinuityStatus.CurrentValue = false;
            OverRange.CurrentValue = false;
            UnderRange.CurrentValue = false;
        }

        public void UpdateMeasurementTypesBasedOnInstrumentMode(bool isEnabled)
        {
            // Only the Idle entry's Enabled flag is toggled. First throws
            // InvalidOperationException if the enum has no Idle entry. Lists built by
            // GetSupportedMeasurementTypesBasedOnInstrumentMode always contain Idle.
            MeasurementType.SupportedEnumValueInformationPairs.First(enumValuePair => enumValuePair.Key == Dmm.MeasurementType.Idle).Value.Enabled = isEnabled;
        }

        public void UpdateInactiveInControllerModeAccess(InstrumentMemento instrumentMemento)
        {
            // Measurement type and alias become inactive only when the instrument is in control
            // mode and this channel is Idle. Otherwise both modifiers are removed.
            if (instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue) && MeasurementType.CurrentValue == Dmm.MeasurementType.Idle)
            {
                MeasurementType.AddAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
                Alias.AddAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
            }
            else
            {
                MeasurementType.RemoveAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
                Alias.RemoveAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
            }

            // NullOffset becomes inactive in control mode whatever measurement type is selected.
            if (instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                NullOffset.AddAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
            }
            else
            {
                NullOffset.RemoveAccessModifier(AttributeAccessModifier.Inactive_In_Controller_Mode);
            }
        }

        public void UpdateAttributeAccessOfDigitsOfResolution(InstrumentMemento instrumentMemento)
        {
            // Passes the active strategy's own DigitsOfResolution attribute to its update
            // strategy. Only the active strategy is touched.
            ActiveMeasurementStrategy.DigitsOfResolutionUpdateStrategy.UpdateDigitsOfResolutionAttributeAccess(ActiveMeasurementStrategy.DigitsOfResolution);
        }

        public void UpdateAttributeAccessForMeasurementStrategyAttributes()
        {
            // Only the capacitance and inductance strategies are refreshed, and only if this
            // device supports them. Both are cast to LCMeasurementStrategy.
            if (StrategyForSupportedMeasurementTypes.TryGetValue(Dmm.MeasurementType.Capacitance, out BaseMeasurementStrategy capacitanceMeasurementStrategy))
            {
                ((LCMeasurementStrategy)capacitanceMeasurementStrategy).UpdateCompensationControlStatus();
            }

            if (StrategyForSupportedMeasurementTypes.TryGetValue(Dmm.MeasurementType.Inductance, out BaseMeasurementStrategy inductanceMeasurementStrategy))
            {
                ((LCMeasurementStrategy)inductanceMeasurementStrategy).UpdateCompensationControlStatus();
            }
        }

        /// <summary>
        /// Standalone read-back. If the driver reports the channel disabled, the Idle setters are
        /// queued and nothing else is queried. Otherwise it queues the base configuration, the
        /// digits-of-resolution update strategy and the strategy's advanced options.
        /// </summary>
        public void QueryConfigurationInStandaloneMode(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var measurementType = QueryMeasurementType(driverOperations, attributeSetter);
            if (measurementType == Dmm.MeasurementType.Idle)
            {
                return;
            }

            QueryConfiguration(driverOperations, attributeSetter, measurementType);

            var selectedMeasurementStrategy = StrategyForSupportedMeasurementTypes[measurementType];
            // Deferred so that it runs inside the batch, after the setters queued by
            // QueryConfiguration.
            attributeSetter.AddAction(() => selectedMeasurementStrategy.UpdateDigitsOfResolutionUpdateStrategy(false));
            selectedMeasurementStrategy.QueryAdvancedOptions(driverOperations, Source.CurrentValue, attributeSetter);
        }

        /// <summary>
        /// Debug-mode read-back. It resynchronizes the channel with the driver and marks digits of
        /// resolution read-only. Statistics, null offset and readings are cleared only when the
        /// measurement type changed. shouldCallUpdateAxis is only ever set to true here, so the
        /// caller can accumulate the flag across calls.
        /// </summary>
        public void QueryConfigurationInDebugMode(InstrumentOperations instrumentOperations, BatchedAttributeSetter attributeSetter, ref bool shouldCallUpdateAxis)
        {
            // Both values are captured before any query, so they describe the state before the
            // driver was read.
            var previousReadbackValue = MeasurementReadbackValue.CurrentValue;
            var previousMeasurementType = MeasurementType.CurrentValue;
            var selectedMeasurementType = QueryMeasurementType(instrumentOperations.DriverOperations, attributeSetter);
            if (selectedMeasurementType != Dmm.MeasurementType.Idle)
            {
                QueryConfiguration(instrumentOperations.DriverOperations, attributeSetter, selectedMeasurementType);
            }

            // Queues the captured reading after the ResetMeasurements action that
            // QueryConfiguration queued, so the reading taken before the query is written back.
            attributeSetter.AddSetter(previousReadbackValue, MeasurementReadbackValue);
            if (selectedMeasurementType != previousMeasurementType)
            {
                shouldCallUpdateAxis = true;
            }

            // Valid even for Idle, because Idle always has a strategy in the dictionary.
            var selectedMeasurementStrategy = StrategyForSupportedMeasurementTypes[selectedMeasurementType];
            attributeSetter.AddAction(() =>
            {
                selectedMeasurementStrategy.DigitsOfResolution.MarkReadOnly();
                // Compares the captured types, not live attributes, because the batch has applied
                // the new type by the time this runs.
                if (previousMeasurementType != selectedMeasurementType)
                {
                    ResetStatistics();
                    ResetNullOffset();
                    ResetMeasurements();
                }

                // Reads the live attribute when the action runs, so the queued measurement type
                // setter decides whether the notice is posted for the waveform types.
                if (MeasurementType.CurrentValue == Dmm.MeasurementType.WaveformCurrent || MeasurementType.CurrentValue == Dmm.MeasurementType.WaveformVoltage)
                {
                    var monitoringNotSupportedNotification = NotificationFactory.AnnounceMessage(string.Empty, Resources.Strings.MonitoringNotSupportedMessage, instrumentOperations.NotificationCollection, NotificationIdentifier.Custom);
                    instrumentOperations.NotificationCollection.Add(monitoringNotSupportedNotification);
                }
            });

            // Idle and non-configurable strategies stop here, with no digits-of-resolution or
            // advanced-option queries.
            var activeMeasurementStrategySupportsConfiguring = selectedMeasurementType != Dmm.MeasurementType.Idle && selectedMeasurementStrategy.SupportsConfiguring;
            if (!activeMeasurementStrategySupportsConfiguring)
            {
                return;
            }

            attributeSetter.AddAction(() => selectedMeasurementStrategy.UpdateDigitsOfResolutionAttributeForMonitorMode());

            // Strategies without digits of resolution still get their advanced options queried
            // before returning.
            if (!selectedMeasurementStrategy.SupportsDigitsOfResolution)
            {
                selectedMeasurementStrategy.QueryAdvancedOptions(instrumentOperations.DriverOperations, Source.CurrentValue, attributeSetter);
                return;
            }

            // Driver queries run now. Only the attribute assignments below are deferred into the
            // batch.
            var digitsOfResolution = instrumentOperations.DriverOperations.QueryDigitsOfResolution(Source.CurrentValue);
            var customAttributeIdentifiers = selectedMeasurementStrategy.CustomDigitsOfResolutionAttributes.Select(attribute => attribute.HelpSource.Identifier);
            var haveAnyCustomAttributesChanged = instrumentOperations.DriverOperations.HaveAnyCustomDigitsOfResolutionAttributesChanged(Source.CurrentValue, customAttributeIdentifiers);
            attributeSetter.AddAction(() =>
            {
                // If custom digits attributes changed and the range is not auto, the value becomes
                // Custom. Under auto range it becomes Custom only when the device supports
                // configurable digits during auto range. Otherwise the driver value is used if the
                // enum lists it, and the attribute is left unchanged if not.
                if (haveAnyCustomAttributesChanged)
                {
                    var requestedRange = selectedMeasurementStrategy.RequestedRange.CurrentValue;
                    if (selectedMeasurementStrategy.IsRangeInAutoRange(requestedRange))
                    {
                        if (_deviceCapabilities.SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdInfo))
                        {
                            selectedMeasurementStrategy.DigitsOfResolution.CurrentValue = Constants.CustomDigitsOfResolutionValue;
                        }
                        else if (selectedMeasurementStrategy.DigitsOfResolution.SupportedEnumValueInformationPairs.ContainsKey(digitsOfResolution))
                        {
                            selectedMeasurementStrategy.DigitsOfResolution.CurrentValue = digitsOfResolution;
                        }
                    }
                    else
                    {
                        selectedMeasurementStrategy.DigitsOfResolution.CurrentValue = Constants.CustomDigitsOfResolutionValue;
                    }
                }
                else if (selectedMeasurementStrategy.DigitsOfResolution.SupportedEnumValueInformationPairs.ContainsKey(digitsOfResolution))
                {
                    selectedMeasurementStrategy.DigitsOfResolution.CurrentValue = digitsOfResolution;
                }
            });

            // Advanced options are re-read only when custom digits attributes changed, matching
            // the Custom selection above.
            if (haveAnyCustomAttributesChanged)
            {
                selectedMeasurementStrategy.QueryAdvancedOptions(instrumentOperations.DriverOperations, Source.CurrentValue, attributeSetter);
            }
        }

        /// <summary>
        /// Runs only for an enabled channel. When TryFetch returns no reading, nothing is queued
        /// and the previous reading stays.
        /// </summary>
        public void Execute(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            if (!Enabled.CurrentValue)
            {
                return;
            }

            if (driverOperations.TryFetch(SourceIdInfo, out double readbackValueFromDriver, out PrecisionDateTime timestamp))
            {
                // Range queries are made only after a successful fetch, and all three values feed
                // one UpdateMeasurements call.
                var actualRange = driverOperations.QueryActualRange(Source.CurrentValue);
                var actualVoltageRangeForFrequency = driverOperations.QueryActualVoltageRangeForFrequency(SourceIdInfo);
                UpdateMeasurements(driverOperations, attributeSetter, readbackValueFromDriver, actualRange, actualVoltageRangeForFrequency, timestamp);
            }
        }

        /// <summary>
        /// Reacts only when NullOffset is among the changed immediate attributes. Turning it on
        /// captures the current reading as the offset; turning it off clears the offset. Statistics
        /// restart in both cases.
        /// </summary>
        public void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            if (changedImmediateDriverAttributes.Contains(NullOffset))
            {
                // Locks on the memento, so this is serialized with any other code that locks the
                // same memento instance.
                lock (instrumentMemento)
                {
                    ResetStatistics();
                    if (NullOffset.CurrentValue)
                    {
                        // Uses the reading already on screen. UpdateOffsetValue may still leave
                        // the offset unavailable if that reading is out of range or not finite.
                        UpdateOffsetValue(MeasurementReadbackValue.CurrentValue);
                    }
                    else
                    {
                        ResetNullOffset();
                    }
                }
            }
        }

        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            var result = new List<IAttribute>()
            {
                MeasurementType,
                Alias,
                NullOffset,
                Source,
            };
            // Adds the active strategy's layout attributes, then the pin-site ones, after the four
            // channel-level attributes.
            result.AddRange(ActiveMeasurementStrategy.GetAttributesCausingLayoutChange());
            result.AddRange(PinSiteConfiguration.GetAttributesCausingLayoutChange());
            return result;
        }

        public override IChannel Duplicate(IChannelCollection channelCollection)
        {
            // The collection must be an InstrumentMemento, as the copy constructor casts it.
            return new Channel(this, channelCollection);
        }

        public override bool MatchesPinMapConnection(IConnection connection)
        {
            // Requires both the base match and an instrument type equal to the DMM type string,
            // compared ignoring case.
            return base.MatchesPinMapConnection(connection) && connection.Instrument.InstrumentType.Equals("NIDmmInstrument", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rebuilds the dropdown for the new mode. The current type is kept if it is still offered;
        /// otherwise the first key is used. For example, if Continuity is selected and the new mode
        /// does not offer it, the first supported type replaces it. When no mode matches, the list
        /// holds only Idle, so Idle is chosen.
        /// </summary>
        public void UpdateMeasurementTypeAttribute(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            var supportedMeasurementTypes = GetSupportedEnumValuePairsForMeasurementTypeAttribute(monitorMode, debugStatus);
            var selectedMeasurementType = MeasurementType.CurrentValue;
            if (!supportedMeasurementTypes.ContainsKey(selectedMeasurementType))
            {
                selectedMeasurementType = supportedMeasurementTypes.Keys.First();
            }

            MeasurementType.UpdateSupportedEnumValueInformationPairsAndValue(supportedMeasurementTypes, selectedMeasurementType);
        }

        public void UpdateApertureTimeAttributeOnInstrumentModeChange(bool useActualLimitsFromCapabilities)
        {
            // Walks every strategy, not just the active one, so switching types later finds limits
            // that match the mode.
            foreach (var measurementStrategy in StrategyForSupportedMeasurementTypes.Values)
            {
                var apertureTime = measurementStrategy.ApertureTime;
                // Strategies without an aperture time attribute are skipped.
                if (apertureTime is null)
                {
                    continue;
                }

                var newMinimum = Constants.MinimumValueForApertureTime;
                double newMaximum;
                if (useActualLimitsFromCapabilities)
                {
                    var maximumApertureTime = DeviceCapabilities.MaximumApertureTime(SourceIdInfo);
                    // In power-line-cycle units the device maximum is multiplied by the frequency
                    // enum's integer value. For example, a maximum of 2 and an enum value of 50
                    // give a limit of 100. In seconds the maximum is used as is.
                    newMaximum = measurementStrategy.ApertureTimeUnit.CurrentValue == ApertureTimeUnit.PowerLineCycles
                        ? maximumApertureTime * (int)PowerLineFrequency.CurrentValue
                        : maximumApertureTime;
                }
                else
                {
                    // Without actual limits the upper bound is effectively open.
                    newMaximum = double.MaxValue;
                }

                // Keeps the current value and replaces only the bounds and units.
                apertureTime.UpdateRangeAndValue(apertureTime.CurrentValue, newMinimum, newMaximum, apertureTime.Units);
            }
        }

        public void UpdateNumberOfAveragesAttributeOnInstrumentModeChange(int maximumValue)
        {
            foreach (var measurementStrategy in StrategyForSupportedMeasurementTypes.Values)
            {
                // Every strategy gets the same range, from the constant minimum to maximumValue,
                // each with its own copy of the unitless units.
                measurementStrategy.NumberOfAverages.UpdateRange(Constants.MinNumberofAverages, maximumValue, Constants.NoUnits.Duplicate());
            }
        }

        public void ResetNullOffset()
        {
            // Turns null offset off, sets the offset to 0 with no units over an unbounded range,
            // and marks it unavailable, so later readings are not reduced.
            NullOffset.CurrentValue = false;
            OffsetValue.UpdateRangeAndValue(0.0, double.NegativeInfinity, double.PositiveInfinity, UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.None));
            OffsetValue.MarkNotAvailable();
        }

        /// <summary>
        /// Offered sources come straight from the device capabilities.
        /// </summary>
        protected override IEnumerable<string> GetSupportedSources() => DeviceCapabilities.Sources;

        protected override void OnDiscoveredChannelsChanged()
        {
            OnPinSiteAwarePreferencesChanged(this);
        }

        /// <summary>
        /// Pushes the channel's configuration to the driver. The channel is enabled exactly when
        /// the measurement type is not Idle. An Idle channel gets a transparent display color and a
        /// closed session, and configures nothing else.
        /// </summary>
        protected override void ConfigureChannel(IDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            var source = Source.CurrentValue;

            Enabled.CurrentValue = MeasurementType.CurrentValue != Dmm.MeasurementType.Idle;
            if (!Enabled.CurrentValue)
            {
                DisplayColor.CurrentValue = "#00FFFFFF";
                driverOperations.CloseSession(source);
                return;
            }

            // An active channel shows its plot color again.
            DisplayColor.CurrentValue = PlotColor.CurrentValue;
            driverOperations.CreateSessionForDevice(SourceIdInfo, preferredSessionType);
            // Power-line frequency is configured before aperture time is updated, because aperture
            // times in power-line cycles depend on it.
            driverOperations.ConfigurePowerLineFrequency(source, PowerLineFrequency.CurrentValue);
            UpdateApertureTime(updateInformation);
            // The active strategy configures the driver before the null-offset check, and the
            // check reads the same changed-attribute set that the strategy was configured with.
            ActiveMeasurementStrategy.Configure(driverOperations, source, updateInformation);
            if (CanResetNullOffset(updateInformation.ChangedDriverAttributes))
            {
                ResetStatistics();
                ResetNullOffset();
            }

            // Events are configured last, after the session exists and the measurement is
            // configured.
            EventsConfiguration.Configure(SourceIdInfo, driverOperations, updateInformation);
        }

        /// <summary>
        /// Includes the measurement-specific attributes of every strategy, not only the active one,
        /// followed by the statistics and event terminal attributes.
        /// </summary>
        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            var result = new List<IAttribute>
            {
                MeasurementType,
                MeasurementReadbackValue,
                OverRange,
                UnderRange,
                Timestamp,
                OffsetValue,
                NullOffset,
                DisplayColor,
                ContinuityStatus,
            };

            foreach (var measurementStrategy in StrategyForSupportedMeasurementTypes.Values)
            {
                result.AddRange(measurementStrategy.CollectSynchronizedMeasurementSpecificAttributes());
            }

            result.AddRange(Statistics.CollectSynchronizedStatisticsAttributes());
            result.AddRange(EventsConfiguration.CollectSynchronizedEventDestinationTerminalAttributes());
            return result;
        }

        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The lexicon is cast to the DMM ConfigurationLexicon; any other implementation throws
            // InvalidCastException.
            var dmmConfigurationLexicon = (ConfigurationLexicon)lexicon;
            dmmConfigurationLexicon.ExchangeConfiguration(container, dmmConfigurationLexicon.MeasurementType, MeasurementType, export);
            // On import, statistics and null offset are cleared after the measurement type is read
            // and before the per-measurement settings are applied. Export changes no state.
            if (!export)
            {
                ResetStatistics();
                ResetNullOffset();
            }

            // Every strategy's settings are exchanged, so an import restores the settings of types
            // that are not selected.
            dmmConfigurationLexicon.ExchangeConfiguration(StrategyForSupportedMeasurementTypes.Values.ToList(), dmmConfigurationLexicon.Measurements, container, export);
            dmmConfigurationLexicon.ExchangeConfiguration(container, dmmConfigurationLexicon.StatisticsEnabled, Statistics.Enabled, export);
            dmmConfigurationLexicon.ExchangeConfiguration(container, dmmConfigurationLexicon.EventsConfiguration, EventsConfiguration, export);
        }

        /// <summary>
        /// Queues the shared read-back steps for one measurement type: display color, reset of
        /// readings, power-line frequency, the strategy's own settings, units of readback and
        /// aperture time, and events.
        /// </summary>
        private void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter, MeasurementType measurementType)
        {
            var source = Source.CurrentValue;
            attributeSetter.AddSetter(PlotColor.CurrentValue, DisplayColor);
            attributeSetter.AddAction(ResetMeasurements);
            var selectedMeasurementStrategy = StrategyForSupportedMeasurementTypes[measurementType];
            // Records the driver's frequency in _previousPowerLineFrequency, so the next
            // UpdateApertureTime compares against what the hardware actually uses and does not
            // rescale twice.
            _previousPowerLineFrequency = attributeSetter.QueryAndAddAction(driverOperations.QueryPowerLineFrequency, source, PowerLineFrequency);
            selectedMeasurementStrategy.Query(driverOperations, source, attributeSetter);
            attributeSetter.AddAction(() =>
            {
                // Keeps the current reading and switches only its units to the strategy's units,
                // with an unbounded range.
                MeasurementReadbackValue.UpdateRangeAndValue(MeasurementReadbackValue.CurrentValue, double.NegativeInfinity, double.PositiveInfinity, selectedMeasurementStrategy.Units.Duplicate());

                // Update aperture time units and range
                var apertureTime = selectedMeasurementStrategy.ApertureTime;
                // The bounds stay as they are; only the units switch between power-line cycles and
                // seconds to follow the strategy's ApertureTimeUnit.
                apertureTime.UpdateRangeAndValue(apertureTime.CurrentValue, apertureTime.Minimum, apertureTime.Maximum, selectedMeasurementStrategy.ApertureTimeUnit.CurrentValue == ApertureTimeUnit.PowerLineCycles ? Constants.UnitsForApertureTimeInPowerLineCycles.Duplicate() : Constants.UnitsForApertureTimeInSeconds.Duplicate());
            });

            EventsConfiguration.Query(SourceIdInfo, driverOperations, attributeSetter);
        }

        /// <summary>
        /// Returns the type to continue with. A disabled channel yields Idle, with Idle, disabled
        /// and a transparent color queued. An enabled channel queues Enabled = true.
        /// </summary>
        private MeasurementType QueryMeasurementType(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var source = Source.CurrentValue;
            if (!driverOperations.QueryChannelEnabled(source))
            {
                attributeSetter.AddSetter(Dmm.MeasurementType.Idle, MeasurementType);
                attributeSetter.AddSetter(false, Enabled);
                attributeSetter.AddSetter("#00FFFFFF", DisplayColor);
                return Dmm.MeasurementType.Idle;
            }

            var selectedMeasurementType = MeasurementType.CurrentValue;

            // Different device drivers have different ways of configuring/measuring Continuity.
            // To read the current measurement, always query the measurement types other than Continuity and then assign the chosen measurement type to Continuity
            // when the read measurement type is Two Wire Resistance.
            if (selectedMeasurementType != Dmm.MeasurementType.Continuity)
            {
                // When Continuity is selected the driver is not asked, and Continuity is returned
                // unchanged.
                selectedMeasurementType = attributeSetter.QueryAndAddAction(driverOperations.QueryMeasurementType, source, MeasurementType);
            }

            attributeSetter.AddSetter(true, Enabled);
            return selectedMeasurementType;
        }

        /// <summary>
        /// Driver queries and the continuity test run immediately. Attribute writes are queued in
        /// order: range update, flags, optional offset capture, then timestamp, reading, statistics
        /// and format.
        /// </summary>
        private void UpdateMeasurements(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter, double readbackValueFromDriver, double actualRange, double actualVoltageRangeForFrequency, PrecisionDateTime timestamp)
        {
            var source = Source.CurrentValue;
            var overRange = driverOperations.QueryOverRange(source, readbackValueFromDriver);
            var underRange = driverOperations.QueryUnderRange(source, readbackValueFromDriver);
            // ActiveMeasurementStrategy is resolved when the action runs, after any earlier queued
            // change of measurement type.
            attributeSetter.AddAction(() => ActiveMeasurementStrategy.UpdateActualRange(readbackValueFromDriver, actualRange, actualVoltageRangeForFrequency));
            attributeSetter.AddSetter(ActiveMeasurementStrategy.IsContinuous(readbackValueFromDriver), ContinuityStatus);
            attributeSetter.AddSetter(overRange, OverRange);
            attributeSetter.AddSetter(underRange, UnderRange);

            // The condition is evaluated now: the first reading after null offset is switched on,
            // with no offset yet captured, becomes the offset and restarts statistics. It runs
            // after the queued range flags, which UpdateOffsetValue reads.
            attributeSetter.AddAction(() =>
            {
                ResetStatistics();
                UpdateOffsetValue(readbackValueFromDriver);
            }, NullOffset.CurrentValue && !OffsetValue.Available);

            attributeSetter.AddAction(() =>
            {
                // The offset is subtracted only while it is available. For example, a reading of
                // 1.25 with an offset of 0.05 is stored as 1.2.
                var calculatedValue = OffsetValue.Available ? readbackValueFromDriver - OffsetValue.CurrentValue : readbackValueFromDriver;

                // Timestamp must be updated first so that calculatedValue is consistent with the Timestamp for dependencies
                Timestamp.CurrentValue = timestamp;
                MeasurementReadbackValue.CurrentValue = calculatedValue;
                // Statistics receive the offset-corrected value.
                Statistics.UpdateWithValue(MeasurementReadbackValue.CurrentValue);
                UpdateReadbackFormat();
            });
        }

        /// <summary>
        /// A change to power-line frequency, source or any reset attribute of the active strategy
        /// clears a captured null offset.
        /// </summary>
        private IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            var result = new List<IAttribute>
            {
                PowerLineFrequency,
                Source,
            };
            result.AddRange(ActiveMeasurementStrategy.AttributesCausingNullOffsetReset());
            return result;
        }

        private void UpdateApertureTime(IUpdateInformation updateInformation)
        {
            // Only a real frequency change rescales stored aperture times. Afterwards the field is
            // updated so the same change is not applied twice.
            if (PowerLineFrequency.CurrentValue != _previousPowerLineFrequency)
            {
                // Update aperture times for other measurement types
                foreach (var measurementStrategyKVPair in StrategyForSupportedMeasurementTypes.Where(x => MeasurementType.SupportedEnumValueInformationPairs.ContainsKey(x.Key)))
                {
                    measurementStrategyKVPair.Value.UpdateApertureTimeOnPowerLineFrequencyChange((int)PowerLineFrequency.CurrentValue, (int)_previousPowerLineFrequency);
                }

                _previousPowerLineFrequency = PowerLineFrequency.CurrentValue;
            }

            // The active strategy decides from the changed attributes whether its aperture time
            // attribute needs recalculating.
            if (ActiveMeasurementStrategy.CanUpdateApertureTime(updateInformation.ChangedDriverAttributes))
            {
                ActiveMeasurementStrategy.UpdateApertureTimeAttribute((int)PowerLineFrequency.CurrentValue);
            }
        }

        private IEnumAttribute<MeasurementType> CreateMeasurementTypeAttribute(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            var supportedEnumValuePairs = GetSupportedEnumValuePairsForMeasurementTypeAttribute(monitorMode, debugStatus);
            // In control mode the channel starts Idle; otherwise it starts on the first
            // measurement type in the capabilities.
            var selectedMeasurementType = monitorMode.IsControlMode(debugStatus) ? Dmm.MeasurementType.Idle : _capabilitiesForMeasurement.Keys.First();

            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.MeasurementType"), supportedEnumValuePairs, selectedMeasurementType);
        }

        /// <summary>
        /// Keeps the display information of the types allowed in the given mode, in the order
        /// GetSupportedMeasurementTypesBasedOnInstrumentMode returns them. Every returned type,
        /// including Idle and Continuity, has a strategy, so the indexer finds it.
        /// </summary>
        private IDictionary<MeasurementType, IEnumValueInformation> GetSupportedEnumValuePairsForMeasurementTypeAttribute(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            var possibleEnumValuePairs = GetPossibleEnumValuePairsForMeasurementTypeAttribute();
            var supportedMeasurementTypes = GetSupportedMeasurementTypesBasedOnInstrumentMode(monitorMode, debugStatus);

            var supportedEnumValuePairs = new Dictionary<MeasurementType, IEnumValueInformation>();
            supportedMeasurementTypes.ForEach(measurementType =>
            {
                supportedEnumValuePairs.Add(measurementType, possibleEnumValuePairs[measurementType]);
            });
            return supportedEnumValuePairs;
        }

        /// <summary>
        /// One enabled entry per strategy, using the strategy's display name and icon.
        /// </summary>
        private IDictionary<MeasurementType, IEnumValueInformation> GetPossibleEnumValuePairsForMeasurementTypeAttribute()
        {
            var possibleEnumValuePairs = new Dictionary<MeasurementType, IEnumValueInformation>();
            foreach (var measurementStrategyKeyValuePair in StrategyForSupportedMeasurementTypes)
            {
                possibleEnumValuePairs[measurementStrategyKeyValuePair.Key] = new EnumValueInformation
                {
                    ValueAsString = measurementStrategyKeyValuePair.Value.MeasurementName,
                    Icon = measurementStrategyKeyValuePair.Value.MeasurementIcon,
                    Enabled = true,
                };
            }

            return possibleEnumValuePairs;
        }

        /// <summary>
        /// Picks the strategies flagged for the current mode and keeps only types present in the
        /// capabilities. Standalone mode adds Continuity whenever two-wire resistance survives.
        /// Idle is always appended if absent. For example, in standalone with capabilities
        /// DCVoltage and TwoWireResistance, both supported there, the result is DCVoltage,
        /// TwoWireResistance, Continuity, Idle.
        /// </summary>
        private IEnumerable<MeasurementType> GetSupportedMeasurementTypesBasedOnInstrumentMode(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            var possibleMeasurementTypes = GetPossibleEnumValuePairsForMeasurementTypeAttribute().Keys;
            var supportedMeasurementTypes = new List<MeasurementType>();
            if (monitorMode.IsMonitorMode(debugStatus) || monitorMode.IsWaitingForSessions(debugStatus))
            {
                supportedMeasurementTypes = StrategyForSupportedMeasurementTypes.Where(entry => entry.Value.SupportedInMonitorMode).Select(x => x.Key).Intersect(possibleMeasurementTypes).Intersect(_capabilitiesForMeasurement.Keys).ToList();
            }
            else if (monitorMode.IsControlMode(debugStatus))
            {
                supportedMeasurementTypes = StrategyForSupportedMeasurementTypes.Where(entry => entry.Value.SupportedInControlMode).Select(x => x.Key).Intersect(possibleMeasurementTypes).Intersect(_capabilitiesForMeasurement.Keys).ToList();
            }
            else if (monitorMode.IsStandaloneMode(debugStatus))
            {
                supportedMeasurementTypes = StrategyForSupportedMeasurementTypes.Where(entry => entry.Value.SupportedInStandaloneMode).Select(x => x.Key).Intersect(possibleMeasurementTypes).Intersect(_capabilitiesForMeasurement.Keys).ToList();
                if (supportedMeasurementTypes.Contains(Dmm.MeasurementType.TwoWireResistance))
                {
                    supportedMeasurementTypes.Add(Dmm.MeasurementType.Continuity);
                }
            }

            // Ensures Idle is always selectable, which UpdateMeasurementTypesBasedOnInstrumentMode
            // and UpdateMeasurementTypeAttribute rely on.
            if (!supportedMeasurementTypes.Contains(Dmm.MeasurementType.Idle))
            {
                supportedMeasurementTypes.Add(Dmm.MeasurementType.Idle);
            }

            return supportedMeasurementTypes;
        }

        private IDoubleAttribute CreateMeasurementValueAttribute()
        {
            // Formatter units come from the per-type table for the active strategy, shown with 6
            // digits of precision.
            var valueFormatter = NumericValueFormatterFactory.CreateDigitsOfPrecisionDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Constants.UnitsForMeasurementType[ActiveMeasurementStrategy.MeasurementType]), 6);
            return AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.MeasurementValue"), double.NegativeInfinity, double.PositiveInfinity, Constants.DefaultReadbackValue, valueFormatter);
        }

        /// <summary>
        /// Creates one strategy per capability key, then Idle and Continuity, which every channel
        /// has. Dictionary.Add throws ArgumentException if the capability keys already contain Idle
        /// or Continuity. The strategies receive this channel, so they are built after its earlier
        /// fields are set.
        /// </summary>
        private IDictionary<MeasurementType, BaseMeasurementStrategy> CreateMeasurementStrategyDictionary(IDeviceCapabilities deviceCapabilities)
        {
            var supportedMeasurementTypes = _capabilitiesForMeasurement.Keys;

            var measurementStrategyDictionary = new Dictionary<MeasurementType, BaseMeasurementStrategy>();
            foreach (var measurementType in supportedMeasurementTypes)
            {
                var createMeasurementStrategyDelegate = _strategyForMeasurementType[measurementType];
                measurementStrategyDictionary.Add(measurementType, createMeasurementStrategyDelegate(deviceCapabilities, this));
            }

            measurementStrategyDictionary.Add(Dmm.MeasurementType.Idle, _strategyForMeasurementType[Dmm.MeasurementType.Idle](deviceCapabilities, this));
            measurementStrategyDictionary.Add(Dmm.MeasurementType.Continuity, _strategyForMeasurementType[Dmm.MeasurementType.Continuity](deviceCapabilities, this));
            return measurementStrategyDictionary;
        }

        private EventsConfiguration<Event, IDriverOperations> CreateEventsConfiguration()
        {
            // Event and terminal lists come from the device capabilities for this source.
            return new EventsConfiguration<Event, IDriverOperations>(DeviceCapabilities.Events(SourceIdInfo), DeviceCapabilities.EventDestinationTerminals(SourceIdInfo));
        }

        private bool CanResetNullOffset(IReadOnlyCollection<IAttribute> changedDriverAttributes)
        {
            // Resets when the measurement type changed, or when an offset is captured and either
            // null offset is off or a reset-causing attribute changed. For example, with an offset
            // captured, null offset on and only Source changed, this returns true.
            return changedDriverAttributes.Contains(MeasurementType) || (OffsetValue.Available && (!NullOffset.CurrentValue || AttributesCausingNullOffsetReset().Any(attribute => changedDriverAttributes.Contains(attribute))));
        }

        private void UpdateReadbackFormat()
        {
            // The active strategy supplies the metric prefix and digit counts, and the readback
            // formatting is updated from them after each new value.
            ActiveMeasurementStrategy.GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal);
            MeasurementReadbackValue.UpdateDigitsOfPrecisionFormat(metricPrefix, numberOfDigitsAfterDecimal, numberOfDigitsBeforeDecimal);
        }

        private IBooleanAttribute CreateContinuityStatusAttribute()
        {
            // Read-only flag, false until a reading is judged continuous.
            return AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.ContinuityStatusString"), false);
        }

        private void UpdateOffsetValue(double measuredValue)
        {
            // Update the offset value and mark it available only if the current measured value is in range and valid
            if (UnderRange.CurrentValue || OverRange.CurrentValue || measuredValue.IsNanOrInfinity())
            {
                OffsetValue.MarkNotAvailable();
            }
            else
            {
                OffsetValue.MarkAvailable();
                // The offset takes the active strategy's units, so it is shown in the same units
                // as the reading it is subtracted from.
                OffsetValue.UpdateRangeAndValue(measuredValue, double.NegativeInfinity, double.PositiveInfinity, ActiveMeasurementStrategy.Units);
            }
        }

        /// <summary>
        /// Signature shared by every entry in the factory table. Each strategy is built from the
        /// device capabilities and its owning channel.
        /// </summary>
        private delegate BaseMeasurementStrategy CreateMeasurementStrategyDelegate(IDeviceCapabilities deviceCapabilities, Channel channel);
    }
}
