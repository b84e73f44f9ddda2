// Stand-in for the NI-DMM device and its driver: the simulated device, its sources and what it can measure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Dmm.IDeviceCapabilities;

namespace SimulatedDmm
{
    /// <summary>
    /// A simulated DMM: one device whose sources are named "Device/Index", each able to do the same; it is also the
    /// device manager that lists it, present until <see cref="SetPresent"/> removes it.
    /// </summary>
    public sealed class SimulatedDmmDevice : IDeviceManager, IDeviceInformation, IDeviceCapabilities
    {
        /// <summary>The range key of auto ranging, as NI-DMM takes it.</summary>
        internal const double AutoRangeKey = -1;

        /// <summary>The range value that ranges once on the present input, then keeps that range, as NI-DMM takes it.</summary>
        private const double AutoRangeOnceKey = -3;

        private static readonly double[] Digits = { 3.5, 4.5, 5.5, 6.5 };

        private static readonly double[] VoltageRanges = { 0.1, 1, 10, 100, 300 };

        private static readonly double[] CurrentRanges = { 0.01, 0.1, 1, 3 };

        private static readonly Func<double, List<double>> DcInputResistances = range => range <= 10 ? new List<double> { 10e6, 10e9 } : new List<double> { 10e6 };

        private static readonly Func<double, List<double>> AcInputResistances = range => new List<double> { 1e6 };

        private static readonly Func<double, List<double>> NoInputResistances = range => new List<double>();

        /// <summary>The voltage ranges of the signal whose frequency or period is measured: those of AC voltage.</summary>
        private static readonly MeasurementCapabilities SignalVoltage = new MeasurementCapabilities(Units.Volts, false, true, 10, VoltageRanges, AcInputResistances);

        private readonly string _name;
        private readonly Dictionary<string, MeasurementType> _measurementTypes = new Dictionary<string, MeasurementType>();
        private volatile bool _present = true;

        private readonly Dictionary<MeasurementType, MeasurementCapabilities> _measurements = new Dictionary<MeasurementType, MeasurementCapabilities>
        {
            { MeasurementType.DCVoltage, new MeasurementCapabilities(Units.Volts, true, true, 10, VoltageRanges, DcInputResistances) },
            { MeasurementType.ACVoltage, new MeasurementCapabilities(Units.Volts, false, true, 10, VoltageRanges, AcInputResistances) },
            { MeasurementType.DCCurrent, new MeasurementCapabilities(Units.Amps, true, true, 0.1, CurrentRanges, NoInputResistances) },
            { MeasurementType.ACCurrent, new MeasurementCapabilities(Units.Amps, false, true, 0.1, CurrentRanges, NoInputResistances) },
            { MeasurementType.TwoWireResistance, new MeasurementCapabilities(Units.Ohms, false, true, 1e3, new[] { 100, 1e3, 10e3, 100e3, 1e6, 10e6, 100e6 }, NoInputResistances) },
            { MeasurementType.FourWireResistance, new MeasurementCapabilities(Units.Ohms, false, true, 1e3, new[] { 100, 1e3, 10e3, 100e3, 1e6, 10e6 }, NoInputResistances) },
            { MeasurementType.Frequency, new MeasurementCapabilities(Units.Hertz, 1, 300e3, 20, SignalVoltage) },
            { MeasurementType.Period, new MeasurementCapabilities(Units.Seconds, 1 / 300e3, 1, 1 / 20.0, SignalVoltage) },
            { MeasurementType.ACVoltageDCCoupled, new MeasurementCapabilities(Units.Volts, false, true, 10, VoltageRanges, AcInputResistances) },
            { MeasurementType.Diode, new MeasurementCapabilities(Units.Volts, false, false, 10, new double[] { 10 }, NoInputResistances) },
            { MeasurementType.Capacitance, new MeasurementCapabilities(Units.Farads, false, true, 1e-6, new[] { 300e-12, 1e-9, 10e-9, 100e-9, 1e-6, 10e-6 }, NoInputResistances) },
            { MeasurementType.Inductance, new MeasurementCapabilities(Units.Henries, false, true, 1e-3, new[] { 10e-6, 100e-6, 1e-3, 10e-3, 100e-3, 1 }, NoInputResistances) },
            { MeasurementType.Temperature, new MeasurementCapabilities(Units.Celsius, true, false, 1000, new double[] { 1000 }, NoInputResistances) },
            { MeasurementType.WaveformVoltage, new MeasurementCapabilities(Units.Volts, true, false, 10, VoltageRanges, DcInputResistances) },
            { MeasurementType.WaveformCurrent, new MeasurementCapabilities(Units.Amps, true, false, 0.1, CurrentRanges, NoInputResistances) },
        };

        public SimulatedDmmDevice(string name, int numberOfSources)
        {
            _name = name;
            Sources = Enumerable.Range(0, numberOfSources).Select(index => name + "/" + index).ToList();
        }

        public IEnumerable<string> Sources { get; }

        public IEnumerable<IDeviceInformation> PreferredDevices => Enumerable.Empty<IDeviceInformation>();

        public IEnumerable<DeviceIdentifier> DeviceIdentificationInformations => new[] { new DeviceIdentifier(_name) };

        NationalInstruments.InstrumentFramework.IDeviceCapabilities IDeviceInformation.DeviceCapabilities => this;

        public DevicePresence DevicePresence => _present ? DevicePresence.PhysicallyPresent : DevicePresence.Removed;

        /// <summary>The simulated DMM stands for a device that is there: cable compensation and everything else work on it.</summary>
        public bool IsSimulated => false;

        /// <summary>Gets whether the device is present; the driver cannot reach a removed device's sources.</summary>
        internal bool IsPresent => _present;

        public IDeviceInformation GetDeviceInformation(DeviceIdentifier deviceIdentifier) => this;

        public IDeviceInformation GetDeviceInformation(string deviceName) => this;

        public NationalInstruments.InstrumentFramework.IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo) => this;

        /// <summary>Removes the named device (as when it is unplugged) or brings it back.</summary>
        public void SetPresent(string deviceName, bool present)
        {
            if (deviceName == _name)
            {
                _present = present;
            }
        }

        /// <summary>Gets what the source measures: DC voltage until something sets another measurement type.</summary>
        internal MeasurementType MeasurementTypeOf(string source)
        {
            lock (_measurementTypes)
            {
                return _measurementTypes.TryGetValue(source, out var measurementType) ? measurementType : MeasurementType.DCVoltage;
            }
        }

        internal void SetMeasurementType(string source, MeasurementType measurementType)
        {
            lock (_measurementTypes)
            {
                _measurementTypes[source] = measurementType;
            }
        }

        /// <summary>
        /// Gets the fixed range the device measures <paramref name="value"/> of the measurement type with: the smallest
        /// that holds it, else the largest.
        /// </summary>
        internal IRange FixedRangeFor(MeasurementType measurementType, double value) => RangeFor(_measurements[measurementType].FixedRanges, value);

        /// <summary>Gets the fixed voltage range a frequency or period measurement takes a signal of <paramref name="amplitude"/> on.</summary>
        internal IRange SignalVoltageRangeFor(double amplitude) => RangeFor(SignalVoltage.FixedRanges, amplitude);

        public IDictionary<MeasurementType, IMeasurementCapabilities> CapabilitiesForMeasurement(SourceIdentificationInformation sourceIdInfo) =>
            _measurements.ToDictionary(pair => pair.Key, pair => (IMeasurementCapabilities)pair.Value);

        public IRange InputFrequencyForSource(SourceIdentificationInformation sourceIdInfo) =>
            RangeFactory.CreateRange(1, 300e3, UnitsFactory.CreateMetricUnits(Units.Hertz), "1 Hz - 300 kHz", new List<double>(), AutoRange.Off);

        /// <summary>
        /// An AC measurement sets its aperture from the minimum frequency, so while it auto ranges its digits of resolution are
        /// only those of <see cref="DigitsOfResolutionDuringAutoRangeForSource"/>; the other measurement types can have custom digits.
        /// </summary>
        public bool SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) =>
            !new[] { MeasurementType.ACVoltage, MeasurementType.ACCurrent, MeasurementType.ACVoltageDCCoupled }.Contains(MeasurementTypeOf(sourceIdInfo.Source));

        public bool SupportsOffsetCompensatedOhms(SourceIdentificationInformation sourceIdInfo) => true;

        public IList<double> DigitsOfResolutionDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => Digits.ToList();

        public bool SupportsFetchDuringAutoRange(SourceIdentificationInformation sourceIdInfo) => true;

        public IEnumerable<AutoZeroMode> AutoZeroModesForSource(SourceIdentificationInformation sourceIdInfo) =>
            new[] { AutoZeroMode.Auto, AutoZeroMode.Off, AutoZeroMode.On, AutoZeroMode.Once };

        public int NumberOfAveragesForSource(SourceIdentificationInformation sourceIdInfo) => 1;

        public int NumberOfLcMeasurementsToAverageForSource(SourceIdentificationInformation sourceIdInfo) => 1;

        public IEnumerable<DCNoiseRejectionMode> DcNoiseRejectionModesForSource(SourceIdentificationInformation sourceIdInfo) =>
            new[] { DCNoiseRejectionMode.Auto, DCNoiseRejectionMode.Normal, DCNoiseRejectionMode.SecondOrder, DCNoiseRejectionMode.HighOrder };

        public bool SupportsADCCalibrationForSource(SourceIdentificationInformation sourceIdInfo) => true;

        public double MaximumApertureTime(SourceIdentificationInformation sourceIdInfo) => 1;

        public IEnumerable<Event> Events(SourceIdentificationInformation sourceIdInfo) => new[] { Event.MeasurementComplete };

        public IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdInfo) => new[] { "PXI_Trig0", "PXI_Trig1" };

        private static IRange RangeFor(IList<IRange> ranges, double value) => ranges.FirstOrDefault(range => range.Maximum >= value) ?? ranges.Last();

        /// <summary>
        /// The ranges of a measurement type (auto ranging first where the type auto ranges, then the fixed ranges from the smallest),
        /// its digits of resolution, for voltage the input resistances each range offers, and for frequency and period the voltage
        /// ranges of the signal.
        /// </summary>
        private sealed class MeasurementCapabilities : IMeasurementCapabilities
        {
            public MeasurementCapabilities(Units units, bool bipolar, bool autoRanging, double defaultRange, double[] ranges, Func<double, List<double>> inputResistances)
            {
                var metricUnits = UnitsFactory.CreateMetricUnits(units);
                FixedRanges = ranges.Select(range => RangeFactory.CreateRange(bipolar ? -range : 0, range, metricUnits, Describe(range, metricUnits.UnitsLabel), inputResistances(range), AutoRange.Off)).ToList();
                var autoRange = RangeFactory.CreateRange(AutoRangeKey, AutoRangeKey, metricUnits, "Auto", inputResistances(ranges.Last()), AutoRange.On);
                var autoRangeOnce = RangeFactory.CreateRange(AutoRangeOnceKey, AutoRangeOnceKey, metricUnits, "Auto Range Once", inputResistances(ranges.Last()), AutoRange.Once);
                Ranges = autoRanging ? FixedRanges.Prepend(autoRangeOnce).Prepend(autoRange).ToList() : FixedRanges;
                DefaultRange = FixedRanges.First(range => range.Maximum == defaultRange);
            }

            /// <summary>
            /// Frequency or period: its one range holds the minimum frequency or maximum period the user may set, whose default is
            /// the default range's minimum and maximum; the signal is measured on the voltage ranges of <paramref name="signalVoltage"/>.
            /// </summary>
            public MeasurementCapabilities(Units units, double minimum, double maximum, double defaultValue, MeasurementCapabilities signalVoltage)
            {
                var metricUnits = UnitsFactory.CreateMetricUnits(units);
                var description = Describe(minimum, metricUnits.UnitsLabel) + " - " + Describe(maximum, metricUnits.UnitsLabel);
                FixedRanges = new List<IRange> { RangeFactory.CreateRange(minimum, maximum, metricUnits, description, new List<double>(), AutoRange.Off) };
                Ranges = FixedRanges;
                DefaultRange = RangeFactory.CreateRange(defaultValue, defaultValue, metricUnits, Describe(defaultValue, metricUnits.UnitsLabel), new List<double>(), AutoRange.Off);
                FrequencyVoltageRanges = signalVoltage.Ranges;
                DefaultFrequencyVoltageRange = signalVoltage.DefaultRange;
            }

            public IList<IRange> FixedRanges { get; }

            public IEnumerable<IRange> Ranges { get; }

            public IRange DefaultRange { get; }

            public IEnumerable<double> DigitsOfResolution => Digits;

            public double DefaultDigitsOfResolution => 5.5;

            public IEnumerable<IRange> FrequencyVoltageRanges { get; } = Enumerable.Empty<IRange>();

            public IRange DefaultFrequencyVoltageRange { get; }

            /// <summary>Writes a range with its metric prefix, e.g. "100 mV".</summary>
            private static string Describe(double range, string unitsLabel)
            {
                var thousands = (int)Math.Floor(Math.Log10(range) / 3 + 1e-9);
                var value = (range / Math.Pow(1000, thousands)).ToString("0.###", CultureInfo.InvariantCulture);
                return value + " " + "pnum kMG"[thousands + 4].ToString().Trim() + unitsLabel;
            }
        }
    }
}
