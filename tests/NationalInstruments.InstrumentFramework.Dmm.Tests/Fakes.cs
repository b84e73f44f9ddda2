/*
 * Test fakes for the DMM plug-in. A device manager keyed by device name resolves each source to a
 * FakeDeviceCapabilities, and the memento built from those devices hands that manager to the code
 * under test. Each device answers its average count with its own number, so a test can tell which
 * device a source was routed to. RecordingUpdater keeps every attribute it is given.
 * Make.RangeAttribute builds a range attribute from the measurement strategy's private pair
 * builder, reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Dmm.Internal;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    /// <summary>The host's driver factory for a driver that is never called.</summary>
    internal sealed class FakeDriverFactory : IDriverFactory
    {
        public object DriverUtility => null;

        public InstrumentFramework.IDriverOperations CreateDriverOperations() => null;

        public INameValidator CreateNameValidator() => null;

        public IExceptionTranslator CreateDriverExceptionTranslator() => null;
    }

    /// <summary>The host's device manager: each source ("Device/Input") answered by its device's capabilities.</summary>
    internal sealed class FakeDeviceManager : IDeviceManager
    {
        private readonly Dictionary<string, FakeDeviceCapabilities> _devices;

        public FakeDeviceManager(params FakeDeviceCapabilities[] devices)
        {
            // ToDictionary throws ArgumentException on a repeated name, so every device given to
            // one manager needs its own name.
            _devices = devices.ToDictionary(device => device.Name);
        }

        /// <summary>
        /// Flattens the two inputs of every device; the order follows the dictionary's enumeration.
        /// </summary>
        public IEnumerable<string> Sources => _devices.Values.SelectMany(device => device.Sources);

        public IEnumerable<IDeviceInformation> PreferredDevices => Enumerable.Empty<IDeviceInformation>();

        public IEnumerable<DeviceIdentifier> DeviceIdentificationInformations => _devices.Keys.Select(name => new DeviceIdentifier(name));

        public IDeviceInformation GetDeviceInformation(DeviceIdentifier deviceIdentifier) => GetDeviceInformation(deviceIdentifier.DeviceName);

        /// <summary>
        /// Gives null for every name, and the identifier overload above forwards here, so no device
        /// information is ever available.
        /// </summary>
        public IDeviceInformation GetDeviceInformation(string deviceName) => null;

        /// <summary>
        /// The device part of the source picks the device; a source whose device was not given
        /// throws KeyNotFoundException from the indexer.
        /// </summary>
        public InstrumentFramework.IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo) =>
            _devices[sourceIdInfo.Source.GetDeviceNameFromChannelSource()];
    }

    /// <summary>A device with two inputs whose answers tell which device gave them.</summary>
    internal sealed class FakeDeviceCapabilities : IDeviceCapabilities
    {
        public FakeDeviceCapabilities(string name, int numberOfAverages)
        {
            Name = name;
            NumberOfAverages = numberOfAverages;
        }

        public string Name { get; }

        public int NumberOfAverages { get; }

        /// <summary>
        /// A device named "A" has the sources "A/0" and "A/1".
        /// </summary>
        public IEnumerable<string> Sources => new[] { Name + "/0", Name + "/1" };

        /// <summary>
        /// The same count for both inputs, so the number shows the device rather than the input.
        /// </summary>
        public int NumberOfAveragesForSource(SourceIdentificationInformation sourceIdInfo) => NumberOfAverages;

        /// <summary>
        /// The only terminal offered is the source itself, so a test can check which source the
        /// terminals were asked for.
        /// </summary>
        public IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdInfo) => new[] { sourceIdInfo.Source };

        /// <summary>
        /// This and the queries below throw NotSupportedException, so a test that reaches them
        /// fails at once.
        /// </summary>
        public IDictionary<MeasurementType, IMeasurementCapabilities> CapabilitiesForMeasurement(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public IRange InputFrequencyForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public bool SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public bool SupportsOffsetCompensatedOhms(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public IList<double> DigitsOfResolutionDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public bool SupportsFetchDuringAutoRange(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public IEnumerable<AutoZeroMode> AutoZeroModesForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public int NumberOfLcMeasurementsToAverageForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public IEnumerable<DCNoiseRejectionMode> DcNoiseRejectionModesForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public bool SupportsADCCalibrationForSource(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public double MaximumApertureTime(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();

        public IEnumerable<Event> Events(SourceIdentificationInformation sourceIdInfo) => throw new NotSupportedException();
    }

    /// <summary>The host's instrument view model, reduced to running the attribute action lists it is given.</summary>
    internal sealed class FakeInstrumentViewModel : BaseInstrumentViewModel
    {
        public FakeInstrumentViewModel()
            : base(null, null)
        {
        }

        /// <summary>
        /// The action list is created with a callback that does nothing.
        /// </summary>
        protected override IModelAttributeActionList CreateModelAttributeActionList() => AttributeActionListFactory.CreateModelAttributeActionList(_ => { });
    }

    /// <summary>Stands for the instrument that sends the attributes changed in a panel to the device.</summary>
    internal sealed class RecordingUpdater : IAttributeUpdateStrategy
    {
        public List<IAttribute> Updated { get; } = new List<IAttribute>();

        /// <summary>
        /// Appends in the order given and is never cleared, so a test sees every attribute from
        /// every call.
        /// </summary>
        public void UpdateAttributes(IEnumerable<IAttribute> changedAttributes) => Updated.AddRange(changedAttributes);
    }

    internal static class Make
    {
        /// <summary>A memento as the instrument creates it (Instrument.CreateInstrumentMemento).</summary>
        public static InstrumentMemento Memento(params FakeDeviceCapabilities[] devices) =>
            new InstrumentMemento(new FakeDeviceManager(devices), null, null, null, new AxisConfigurationManager(), null);

        /// <summary>A range attribute as a measurement strategy creates it (BaseMeasurementStrategy.CreateRangeAttribute).</summary>
        public static IEnumAttribute<double> RangeAttribute(double value, params IRange[] ranges)
        {
            // GetMethod finds the private static method by name alone; if it is renamed, it
            // returns null and Invoke throws NullReferenceException.
            var createPairs = typeof(BaseMeasurementStrategy).GetMethod("CreateRangeEnumValuePairs", BindingFlags.NonPublic | BindingFlags.Static);
            // The ranges array is wrapped in an object array so it is passed as the method's
            // single argument rather than spread into several arguments.
            var pairs = (Dictionary<double, IEnumValueInformation>)createPairs.Invoke(null, new object[] { ranges });
            // The pairs become the attribute's choices and value its starting selection, with the
            // same access, update behavior and help source as the strategy's own range attribute.
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.OverridesOutputImmediately, new HelpSource("Dmm.Channel.MeasurementRange"), pairs, value);
        }
    }
}
