/*
 * Drives each DMM measurement strategy against a simulated device and driver in the order the
 * channel uses. The strategy is configured, then queried back into its attributes, a reading is
 * fetched, and the actual range is updated. A strategy is built through the channel's private
 * static factory table on an uninitialized Channel that carries only its Source attribute, so no
 * Channel constructor runs. xUnit makes a new instance per test, so each test gets its own device
 * and driver with a session already open on the one source. Where a test needs more of the
 * channel, it writes private fields and auto-property backing fields by reflection, so renaming
 * any of them breaks these tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NationalInstruments.InstrumentFramework.Dmm.Internal;
using Newtonsoft.Json.Linq;
using SimulatedDmm;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    /// <summary>
    /// The measurement strategies driven against the simulated DMM as the channel drives them. The channel's constructor needs
    /// WPF, so the strategies get a channel that has only its source, the one thing they read of it.
    /// </summary>
    public class MeasurementStrategyTests
    {
        /// <summary>
        /// The source used for the session, the channel's Source attribute and every driver call.
        /// It has to be a source of the "SimDMM" device, because the session is created for it.
        /// </summary>
        private const string Source = "SimDMM/0";
        /// <summary>
        /// The requested-range key for auto ranging, the same -1 that RangeAndDigitsTests calls
        /// AutoRangeOn.
        /// </summary>
        private const double AutoRangeKey = -1;

        private readonly SimulatedDmmDevice _device = new SimulatedDmmDevice("SimDMM", 1);
        private readonly SimulatedDmmDriver _driver;

        public MeasurementStrategyTests()
        {
            _driver = new SimulatedDmmDriver(_device);
            // The session is opened once, before any strategy call, so every Configure, Query and
            // fetch addresses an existing session.
            _driver.CreateSessionForDevice(new SourceIdentificationInformation(Source), default);
        }

        /// <summary>
        /// Readings come back equal to the input, sign included, except for Period, where an input
        /// of 1e3 reads as 1e-3.
        /// </summary>
        [Theory]
        [InlineData(MeasurementType.DCVoltage, 5, 5)]
        [InlineData(MeasurementType.ACVoltage, 5, 5)]
        [InlineData(MeasurementType.DCCurrent, -0.05, -0.05)]
        [InlineData(MeasurementType.ACCurrent, 0.05, 0.05)]
        [InlineData(MeasurementType.TwoWireResistance, 470, 470)]
        [InlineData(MeasurementType.FourWireResistance, 470, 470)]
        [InlineData(MeasurementType.Frequency, 5, 5)]
        [InlineData(MeasurementType.Period, 1e3, 1e-3)]
        [InlineData(MeasurementType.ACVoltageDCCoupled, 5, 5)]
        [InlineData(MeasurementType.Diode, 0.6, 0.6)]
        [InlineData(MeasurementType.Capacitance, 1e-9, 1e-9)]
        [InlineData(MeasurementType.Inductance, 1e-3, 1e-3)]
        public void EachMeasurementTypeConfiguresQueriesBackAndReadsThroughItsStrategy(MeasurementType measurementType, double input, double expectedReading)
        {
            var strategy = CreateStrategy(measurementType);
            // Frequency strategies range a voltage through a separate attribute, so the range
            // under test comes from that interface when the strategy implements it.
            var requestedRange = strategy is IFrequencyVoltageRangeProvider frequency ? frequency.RequestedFrequencyVoltageRange : strategy.RequestedRange;
            // Auto ranging where the type ranges, else its one range.
            var autoRangeOrFirst = requestedRange.SupportedEnumValueInformationPairs.Keys.First();
            // The first key is auto ranging where the type offers it, otherwise its only range.
            requestedRange.CurrentValue = autoRangeOrFirst;

            strategy.Configure(_driver, Source, new Changes());
            // NaN wipes the value, so the later assertion shows that Query wrote the configured
            // range back, not the test's own assignment.
            requestedRange.CurrentValue = double.NaN;
            // The using block disposes the batched setter before anything is read or asserted.
            using (var attributeSetter = new BatchedAttributeSetter(new object()))
            {
                strategy.Query(_driver, Source, attributeSetter);
            }

            // The input is set after Configure, so the fetch reads it under the configured type
            // and range.
            _driver.SetInput(Source, input);
            var read = _driver.TryFetch(new SourceIdentificationInformation(Source), out var reading, out _);
            // UpdateActualRange gets the reading and both actual ranges the driver reports. The
            // last assertion then needs a positive electronic range.
            strategy.UpdateActualRange(reading, _driver.QueryActualRange(Source), _driver.QueryActualVoltageRangeForFrequency(new SourceIdentificationInformation(Source)));

            Assert.Equal(measurementType, _driver.QueryMeasurementType(Source));
            Assert.Equal(autoRangeOrFirst, requestedRange.CurrentValue);
            Assert.True(read);
            Assert.Equal(expectedReading, reading, 12);
            Assert.True(strategy.ElectronicRangeAttribute.CurrentValue > 0);
        }

        [Theory]
        [InlineData(MeasurementType.ACVoltage, false)]
        [InlineData(MeasurementType.DCVoltage, true)]
        public void OnlyTypesThatTakeCustomDigitsWhileAutoRangingOfferThemInAutoRange(MeasurementType measurementType, bool expectedCustom)
        {
            var strategy = CreateStrategy(measurementType);
            strategy.RequestedRange.CurrentValue = AutoRangeKey;

            // The device learns the measurement type from the first update; the strategy asks it about its digits in the next.
            strategy.Configure(_driver, Source, new Changes());
            strategy.Configure(_driver, Source, new Changes());

            // A -1 key among the digits choices is the custom choice offered during auto range. DC
            // voltage has it and AC voltage does not.
            Assert.Equal(expectedCustom, strategy.DigitsOfResolution.SupportedEnumValueInformationPairs.ContainsKey(-1));
            // The digits update strategy follows the same split: types without the custom choice
            // get the strategy that is not configurable during auto range.
            Assert.Equal(expectedCustom, !(strategy.DigitsOfResolutionUpdateStrategy is DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy));
        }

        /// <summary>
        /// For open compensation, 50 pF of leads is seen at configure time, and the 1.05 nF input
        /// then reads 1.05e-9 − 50e-12 = 1e-9. The short row gives no lead value and a 1 nF input,
        /// so its reading stays 1e-9.
        /// </summary>
        [Theory]
        [InlineData(true, 50e-12, 1.05e-9)]
        [InlineData(false, 0, 1e-9)]
        public void CompensationPerformedOnTheLeadsIsConfiguredAndTakesThemOutOfTheReadings(bool open, double leads, double input)
        {
            var strategy = (LCMeasurementStrategy)CreateStrategy(MeasurementType.Capacitance);
            (open ? strategy.ShouldPerformOpenCableCompensation : strategy.ShouldPerformShortCableCompensation).CurrentValue = true;

            // The lead value has to be on the input before Configure, because the compensation is
            // taken while configuring.
            _driver.SetInput(Source, leads);
            strategy.Configure(_driver, Source, new Changes());
            _driver.SetInput(Source, input);
            _driver.TryFetch(new SourceIdentificationInformation(Source), out var reading, out _);

            Assert.True((open ? strategy.ShouldConfigureOpenCompensation : strategy.ShouldConfigureShortCompensation).CurrentValue);
            // An empty error string is what a successful compensation leaves.
            Assert.Equal(string.Empty, strategy.CableCompensationError.CurrentValue);
            Assert.Equal(1e-9, reading, 15);
        }

        [Fact]
        public void ChangingTheRangeDropsTheCompensation()
        {
            // Builds the 50 pF open compensation first, so the range change below has something to
            // drop.
            var strategy = (LCMeasurementStrategy)CreateStrategy(MeasurementType.Capacitance);
            strategy.ShouldPerformOpenCableCompensation.CurrentValue = true;
            _driver.SetInput(Source, 50e-12);
            strategy.Configure(_driver, Source, new Changes());

            strategy.RequestedRange.CurrentValue = 10e-9;
            // Listing RequestedRange as changed is what lets Configure see a range change. Without
            // it, Configure would see no change.
            strategy.Configure(_driver, Source, new Changes(strategy.RequestedRange));
            _driver.TryFetch(new SourceIdentificationInformation(Source), out var reading, out _);

            Assert.False(strategy.ShouldConfigureOpenCompensation.CurrentValue);
            Assert.Equal(-1, strategy.Conductance.CurrentValue);
            // With the compensation dropped, the same 50 pF input reads 50e-12 rather than about
            // zero.
            Assert.Equal(50e-12, reading, 15);
        }

        /// <summary>
        /// Neither block has a DC voltage entry: the first has no "Measurements" key, and the
        /// second has an empty one. The 10 V range set before loading must survive both.
        /// </summary>
        [Theory]
        [InlineData("{ }")]
        [InlineData("{ \"Measurements\": { } }")]
        public void LoadingAChannelWithoutAMeasurementTypesBlockKeepsThatTypesSettings(string channelBlock)
        {
            var strategy = CreateStrategy(MeasurementType.DCVoltage);
            strategy.RequestedRange.CurrentValue = 10;

            new ConfigurationLexicon().ExchangeConfiguration(new List<BaseMeasurementStrategy> { strategy }, "Measurements", JObject.Parse(channelBlock), false);

            Assert.Equal(10, strategy.RequestedRange.CurrentValue);
        }

        [Fact]
        public void AChannelConfiguredAgainAfterThePowerLineFrequencyChangedConvertsItsApertureTimesOnce()
        {
            var strategy = CreateStrategy(MeasurementType.DCVoltage);
            // Takes the strategy's private channel, the uninitialized Channel from CreateStrategy,
            // so its other members can be filled in.
            var channel = (Channel)typeof(BaseMeasurementStrategy).GetField("_channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strategy);
            void Set(string field, object value) => typeof(Channel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(channel, value);
            var powerLineFrequency = Make.Memento().PowerLineFrequency;
            powerLineFrequency.CurrentValue = PowerLineFrequency.FiftyHertz;
            var measurementType = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Dmm.Channel.MeasurementType"), new Dictionary<MeasurementType, string> { { MeasurementType.DCVoltage, "DC Voltage" } }, MeasurementType.DCVoltage);
            // The channel has no constructor state, so these writes supply what UpdateApertureTime
            // reads: a 50 Hz power line frequency, a measurement type with only DC voltage, and a
            // map that sends DC voltage to this strategy.
            Set("<PowerLineFrequency>k__BackingField", powerLineFrequency);
            Set("<MeasurementType>k__BackingField", measurementType);
            Set("<StrategyForSupportedMeasurementTypes>k__BackingField", new Dictionary<MeasurementType, BaseMeasurementStrategy> { { MeasurementType.DCVoltage, strategy } });
            // The last query read 60 Hz of the device.
            Set("_previousPowerLineFrequency", PowerLineFrequency.SixtyHertz);
            var updateApertureTime = typeof(Channel).GetMethod("UpdateApertureTime", BindingFlags.NonPublic | BindingFlags.Instance);
            // Captured before any update, so it is the maximum at the 60 Hz the channel last saw.
            var maximumAt60Hertz = strategy.ApertureTime.Maximum;

            // ConfigureChannel, twice with no query between.
            updateApertureTime.Invoke(channel, new object[] { new Changes() });
            updateApertureTime.Invoke(channel, new object[] { new Changes() });

            // One conversion scales by 50/60. For example, a maximum of 6 becomes 5, whereas
            // converting twice would give about 4.17 and fail here.
            Assert.Equal(maximumAt60Hertz / 60 * 50, strategy.ApertureTime.Maximum, 12);
        }

        /// <summary>Creates the strategy the channel creates for the measurement type, on a channel that has only its source.</summary>
        private BaseMeasurementStrategy CreateStrategy(MeasurementType measurementType)
        {
            // GetUninitializedObject runs no constructor, so every field stays at its default
            // except what is set by reflection here.
            var channel = (Channel)RuntimeHelpers.GetUninitializedObject(typeof(Channel));
            var source = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.Source"), new Dictionary<string, string> { { Source, Source } }, Source);
            typeof(Channel).GetProperty(nameof(Channel.Source)).SetValue(channel, source);
            // The static table maps each measurement type to a factory delegate. DynamicInvoke
            // calls that delegate with the simulated device and this channel.
            var strategies = (IDictionary)typeof(Channel).GetField("_strategyForMeasurementType", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (BaseMeasurementStrategy)((Delegate)strategies[measurementType]).DynamicInvoke(_device, channel);
        }

        /// <summary>What an update of the instrument changed.</summary>
        private sealed class Changes : IUpdateInformation
        {
            /// <summary>
            /// With no arguments, the update changed nothing. Otherwise the update lists the
            /// attributes it changed.
            /// </summary>
            public Changes(params IAttribute[] changedDriverAttributes)
            {
                ChangedDriverAttributes = changedDriverAttributes;
            }

            public IReadOnlyCollection<IAttribute> ChangedDriverAttributes { get; }
        }
    }
}
