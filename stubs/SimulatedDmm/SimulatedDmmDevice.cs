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
    /// device manager that lists it.
    /// </summary>
    public sealed class SimulatedDmmDevice : IDeviceManager, IDeviceInformation, IDeviceCapabilities
    {
        /// <summary>The range key of auto ranging; every other range is fixed.</summary>
        private const double AutoRangeKey = -1;

        private static readonly double[] Digits = { 3.5, 4.5, 5.5, 6.5 };

        private readonly string _name;

        private readonly Dictionary<MeasurementType, MeasurementCapabilities> _measurements = new Dictionary<MeasurementType, MeasurementCapabilities>
        {
            { MeasurementType.DCVoltage, new MeasurementCapabilities(Units.Volts, true, 10, new[] { 0.1, 1, 10, 100, 300 }, range => range <= 10 ? new List<double> { 10e6, 10e9 } : new List<double> { 10e6 }) },
            { MeasurementType.ACVoltage, new MeasurementCapabilities(Units.Volts, false, 10, new[] { 0.1, 1, 10, 100, 300 }, range => new List<double> { 1e6 }) },
            { MeasurementType.DCCurrent, new MeasurementCapabilities(Units.Amps, true, 0.1, new[] { 0.01, 0.1, 1, 3 }, range => new List<double>()) },
            { MeasurementType.TwoWireResistance, new MeasurementCapabilities(Units.Ohms, false, 1e3, new[] { 100, 1e3, 10e3, 100e3, 1e6, 10e6, 100e6 }, range => new List<double>()) },
            { MeasurementType.Capacitance, new MeasurementCapabilities(Units.Farads, false, 1e-6, new[] { 300e-12, 1e-9, 10e-9, 100e-9, 1e-6, 10e-6 }, range => new List<double>()) },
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

        public DevicePresence DevicePresence => DevicePresence.PhysicallyPresent;

        public bool IsSimulated => true;

        public IDeviceInformation GetDeviceInformation(DeviceIdentifier deviceIdentifier) => this;

        public IDeviceInformation GetDeviceInformation(string deviceName) => this;

        public NationalInstruments.InstrumentFramework.IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo) => this;

        /// <summary>
        /// Gets the fixed range the device measures <paramref name="value"/> of the measurement type with: the smallest
        /// that holds it, else the largest.
        /// </summary>
        internal IRange FixedRangeFor(MeasurementType measurementType, double value)
        {
            var ranges = _measurements[measurementType].FixedRanges;
            return ranges.FirstOrDefault(range => range.Maximum >= value) ?? ranges.Last();
        }

        public IDictionary<MeasurementType, IMeasurementCapabilities> CapabilitiesForMeasurement(SourceIdentificationInformation sourceIdInfo) =>
            _measurements.ToDictionary(pair => pair.Key, pair => (IMeasurementCapabilities)pair.Value);

        public IRange InputFrequencyForSource(SourceIdentificationInformation sourceIdInfo) =>
            RangeFactory.CreateRange(1, 300e3, UnitsFactory.CreateMetricUnits(Units.Hertz), "1 Hz - 300 kHz", new List<double>(), AutoRange.Off);

        public bool SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => true;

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

        /// <summary>
        /// The ranges of a measurement type (auto ranging first, then the fixed ranges from the smallest), its digits of resolution,
        /// and for voltage the input resistances each range offers.
        /// </summary>
        private sealed class MeasurementCapabilities : IMeasurementCapabilities
        {
            public MeasurementCapabilities(Units units, bool bipolar, double defaultRange, double[] ranges, Func<double, List<double>> inputResistances)
            {
                var metricUnits = UnitsFactory.CreateMetricUnits(units);
                FixedRanges = ranges.Select(range => RangeFactory.CreateRange(bipolar ? -range : 0, range, metricUnits, Describe(range, metricUnits.UnitsLabel), inputResistances(range), AutoRange.Off)).ToList();
                Ranges = FixedRanges.Prepend(RangeFactory.CreateRange(AutoRangeKey, AutoRangeKey, metricUnits, "Auto", inputResistances(ranges.Last()), AutoRange.On)).ToList();
                DefaultRange = FixedRanges.First(range => range.Maximum == defaultRange);
            }

            public IList<IRange> FixedRanges { get; }

            public IEnumerable<IRange> Ranges { get; }

            public IRange DefaultRange { get; }

            public IEnumerable<double> DigitsOfResolution => Digits;

            public double DefaultDigitsOfResolution => 5.5;

            public IEnumerable<IRange> FrequencyVoltageRanges => Enumerable.Empty<IRange>();

            public IRange DefaultFrequencyVoltageRange => null;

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
