/*
 * Checks the instrument's memento and its operation classes without creating the instrument. Each
 * test builds a fresh memento through Make.Memento, with fake devices where it needs them, and
 * drives one behavior through InstrumentOperations, the memento, the capabilities composite, the
 * configuration lexicon or the TestStand operations. The only state shared between tests is the
 * static InstrumentMemento.DefaultPowerLineFrequency; the last test changes it and puts it back in
 * a finally block.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Internal;
using Newtonsoft.Json.Linq;
using Xunit;
using Strings = NationalInstruments.InstrumentFramework.Dmm.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    /// <summary>
    /// The instrument's memento and operations without channels (a channel needs WPF for its measurement icons).
    /// The instrument itself cannot be created here: its first configuration update reaches
    /// InstrumentOperations.UpdateAxesConfiguration, which names the WPF Orientation.
    /// </summary>
    public class InstrumentTests
    {
        [Fact]
        public void TheHostFindsTheInstrumentFactoryThroughMef()
        {
            // The catalog holds only InstrumentFactory, so the IInstrumentFactory export it
            // resolves can come only from that type's own MEF attributes. The `using var` disposes
            // the container when the test ends.
            using var container = new CompositionContainer(new TypeCatalog(typeof(InstrumentFactory)));

            Assert.IsType<InstrumentFactory>(container.GetExportedValue<IInstrumentFactory>());
        }

        [Fact]
        public void StartingLabelsTheRunButtonStopAndStoppingLabelsItRun()
        {
            var memento = Make.Memento();
            // Only the fake driver factory is supplied; the three trailing collaborators are left
            // null for these calls.
            var operations = new InstrumentOperations(new FakeDriverFactory(), null, null, null);

            // The run/stop label lives on the memento, so the assertions read it there rather than
            // from the operations object.
            operations.Start(memento);
            Assert.Equal(RunStopContent.Stop, memento.RunStopContent.CurrentValue);

            operations.Stop(memento);
            Assert.Equal(RunStopContent.Run, memento.RunStopContent.CurrentValue);
        }

        /// <summary>
        /// The four rows cover every pairing of control or monitor mode with standalone or
        /// controller debug status. Record.Exception catches anything Execute or
        /// UpdateImmediateAttributes throws, so a throw shows up as a failed Assert.Null rather
        /// than an unhandled error.
        /// </summary>
        [Theory]
        [InlineData(MonitorMode.ControlMode, DebugStatus.StandaloneMode)]
        [InlineData(MonitorMode.ControlMode, DebugStatus.ControllerMode)]
        [InlineData(MonitorMode.MonitorMode, DebugStatus.StandaloneMode)]
        [InlineData(MonitorMode.MonitorMode, DebugStatus.ControllerMode)]
        public void EveryInstrumentModeHasItsOperationsStrategy(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            var memento = Make.Memento();
            memento.MonitorMode.CurrentValue = monitorMode;
            memento.DebugStatus.CurrentValue = debugStatus;
            var operations = new InstrumentOperations(new FakeDriverFactory(), null, null, null);

            var error = Record.Exception(() =>
            {
                operations.Execute(memento);
                operations.UpdateImmediateAttributes(memento, Array.Empty<IAttribute>());
            });

            Assert.Null(error);
        }

        /// <summary>
        /// The rows expect that only control mode with a controller debug status appends discovered
        /// devices at once. Monitor mode, or debugging off, waits for idle.
        /// </summary>
        [Theory]
        [InlineData(MonitorMode.MonitorMode, DebugStatus.ControllerMode, UpdateBehavior.DuringIdleOnly)]
        [InlineData(MonitorMode.ControlMode, DebugStatus.DebugStatusOff, UpdateBehavior.DuringIdleOnly)]
        [InlineData(MonitorMode.ControlMode, DebugStatus.ControllerMode, UpdateBehavior.AppendDeviceListContent)]
        public void DeviceDiscoveryUpdatesWaitForIdleWhileMonitoringOrWithoutDebugging(MonitorMode monitorMode, DebugStatus debugStatus, UpdateBehavior expected)
        {
            var memento = Make.Memento();
            memento.MonitorMode.CurrentValue = monitorMode;
            memento.DebugStatus.CurrentValue = debugStatus;

            // The device list is empty, so the behavior chosen here comes from the two modes
            // alone.
            Assert.Equal(expected, memento.GetUpdateBehaviorForDeviceDiscoveryEvent(Enumerable.Empty<DeviceIdentifier>()));
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void AChannelCanBeAddedWhileASourceIsWithoutOne(int numberOfDevices, bool expected)
        {
            // Range(1, 0) is empty, so the zero row builds a memento with no devices. The one row
            // has a single device, "Dev1".
            var devices = Enumerable.Range(1, numberOfDevices).Select(i => new FakeDeviceCapabilities("Dev" + i, 1)).ToArray();

            Assert.Equal(expected, Make.Memento(devices).CanAddChannel);
        }

        [Fact]
        public void EachSourceIsAnsweredByItsOwnDevice()
        {
            // Each fake device offers two sources, "<name>/0" and "<name>/1", and the composite
            // lists them in device order. The second constructor argument is what
            // NumberOfAveragesForSource reports for that device's sources.
            var capabilities = new CompositeDeviceCapabilities(new FakeDeviceManager(new FakeDeviceCapabilities("Dev1", 10), new FakeDeviceCapabilities("Dev2", 20)));

            Assert.Equal(new[] { "Dev1/0", "Dev1/1", "Dev2/0", "Dev2/1" }, capabilities.Sources);
            // A per-source query reaches the device that owns the source: "Dev2/1" gives Dev2's 20
            // and "Dev1/0" gives Dev1's 10.
            Assert.Equal(20, capabilities.NumberOfAveragesForSource(new SourceIdentificationInformation("Dev2/1")));
            Assert.Equal(10, capabilities.NumberOfAveragesForSource(new SourceIdentificationInformation("Dev1/0")));
            Assert.Equal(new[] { "Dev2/0" }, capabilities.EventDestinationTerminals(new SourceIdentificationInformation("Dev2/0")));
        }

        [Fact]
        public void TheSavedConfigurationCarriesThePowerLineFrequencyAndPanelHeights()
        {
            var lexicon = new ConfigurationLexicon();
            var saved = Make.Memento();
            saved.PowerLineFrequency.CurrentValue = PowerLineFrequency.FiftyHertz;
            var json = new JObject();

            // Saving (true) fills the empty JObject. Loading (false) then reads the same object
            // into a memento preset to 60 Hz, so a 50 Hz result can only come from the file.
            saved.ExchangeConfiguration(lexicon, json, true);
            var loaded = Make.Memento();
            loaded.PowerLineFrequency.CurrentValue = PowerLineFrequency.SixtyHertz;
            loaded.ExchangeConfiguration(lexicon, json, false);

            Assert.Equal("FiftyHertz", (string)json["Power Line Frequency"]);
            Assert.Equal(PowerLineFrequency.FiftyHertz, loaded.PowerLineFrequency.CurrentValue);
            // No test sets the panel height, so the 600 written here is the memento's starting
            // height.
            Assert.Equal(600d, (double)json["Charts Display Container"]["Height"]);
        }

        [Fact]
        public void TestStandGetsThePowerLineFrequencyAsASessionSetting()
        {
            var memento = Make.Memento();
            memento.PowerLineFrequency.CurrentValue = PowerLineFrequency.FiftyHertz;
            var testStand = new TestStandIntegrationOperations(memento, null);

            // Assert.Single fails unless exactly one setting is exported.
            var setting = Assert.Single(testStand.CollectAttributesForTestStandExport());

            Assert.Equal(Strings.PowerLineFrequency, setting.Name);
            // The exported value is the resource string for 50 Hz, not the enum name "FiftyHertz"
            // that the saved file holds.
            Assert.Equal(Strings.FiftyHertz, setting.Value);
            Assert.Empty(testStand.CollectTestStandSessionExportInformation());
        }

        [Fact]
        public void ANewInstrumentTakesThePreferredPowerLineFrequency()
        {
            // The default is static and shared by every memento. It is saved here and restored in
            // finally, so a failed assertion cannot leave 50 Hz for later tests.
            var preferred = InstrumentMemento.DefaultPowerLineFrequency;
            try
            {
                InstrumentMemento.DefaultPowerLineFrequency = PowerLineFrequency.FiftyHertz;

                // A memento takes the default when it is made, so one made after the change starts
                // at 50 Hz.
                Assert.Equal(PowerLineFrequency.FiftyHertz, Make.Memento().PowerLineFrequency.CurrentValue);
            }
            finally
            {
                InstrumentMemento.DefaultPowerLineFrequency = preferred;
            }
        }
    }
}
