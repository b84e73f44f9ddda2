// Stand-in for the NI-DMM device and its driver: the simulated driver, which keeps each source's settings and measures its simulated input.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Dmm;
using IDriverOperations = NationalInstruments.InstrumentFramework.Dmm.IDriverOperations;

namespace SimulatedDmm
{
    /// <summary>
    /// The driver of a <see cref="SimulatedDmmDevice"/>: Configure* keeps a setting per source and Query* returns it; a reading is
    /// the source's input (set with <see cref="SetInput"/>) limited to the range in use, past which it is over or under range.
    /// </summary>
    public sealed class SimulatedDmmDriver : IDriverFactory, IDriverOperations
    {
        /// <summary>The frequency of the simulated capacitance measurements, in hertz.</summary>
        private const double LcTestFrequency = 1e3;

        /// <summary>The settings of a source that nothing configured yet; the names end the plug-in's attribute identifiers.</summary>
        private static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
        {
            { "Input", 0.0 },
            { "SessionOpen", false },
            { "OverRange", false },
            { "UnderRange", false },
            { "MeasurementType", MeasurementType.DCVoltage },
            { "AutoRange", AutoRange.Off },
            { "Range", 10.0 },
            { "DigitsOfResolution", 5.5 },
            { "PowerLineFrequency", PowerLineFrequency.SixtyHertz },
            { "AutoZero", AutoZeroMode.Auto },
            { "DcNoiseRejection", DCNoiseRejectionMode.Auto },
            { "ADCCalibration", ADCCalibrationMode.Auto },
            { "NumberOfAverages", 1L },
            { "ApertureTimeUnit", ApertureTimeUnit.Seconds },
            { "ApertureTime", 0.1 },
            { "InputResistance", 10e6 },
            { "MinimumFrequency", 20.0 },
            { "OffsetCompensatedOhms", OffsetCompensatedOhms.Off },
            { "FrequencyVoltageAutoRange", false },
            { "FrequencyVoltageRange", 10.0 },
            { "NumberOfLcMeasurementsToAverage", 1L },
        };

        private readonly SimulatedDmmDevice _device;
        private readonly Dictionary<string, Dictionary<string, object>> _settings = new Dictionary<string, Dictionary<string, object>>();

        public SimulatedDmmDriver(SimulatedDmmDevice device)
        {
            _device = device;
        }

        public object DriverUtility => null;

        /// <summary>Sets the value at the source's terminals, in the units of the measurement type.</summary>
        public void SetInput(string source, double value) => Set(source, "Input", value);

        public NationalInstruments.InstrumentFramework.IDriverOperations CreateDriverOperations() => this;

        public INameValidator CreateNameValidator() => null;

        public IExceptionTranslator CreateDriverExceptionTranslator() => null;

        public void CreateSessionForDevice(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType) => Set(sourceIdInfo.Source, "SessionOpen", true);

        public void CloseSession(string sourceName) => Set(sourceName, "SessionOpen", false);

        public bool QueryChannelEnabled(string sourceName) => Get<bool>(sourceName, "SessionOpen");

        /// <summary>Readings are taken when fetched, so nothing is in progress.</summary>
        public void Abort()
        {
        }

        public void ConfigureMeasurementType(string sourceName, MeasurementType measurementType) => Set(sourceName, "MeasurementType", measurementType);

        public MeasurementType QueryMeasurementType(string sourceName) => Get<MeasurementType>(sourceName, "MeasurementType");

        /// <summary>A fixed range is coerced up to the device's range that holds it.</summary>
        public void ConfigureRange(string sourceName, AutoRange autoRange, double range)
        {
            Set(sourceName, "AutoRange", autoRange);
            Set(sourceName, "Range", autoRange == AutoRange.Off ? _device.FixedRangeFor(QueryMeasurementType(sourceName), range).Maximum : range);
        }

        public void ConfigureMeasurement(string sourceName, MeasurementType measurementType, AutoRange autoRange, double range, double digitsOfResolution)
        {
            ConfigureMeasurementType(sourceName, measurementType);
            ConfigureRange(sourceName, autoRange, range);
            Set(sourceName, "DigitsOfResolution", digitsOfResolution);
        }

        public void QueryRange(string sourceName, out double range, out AutoRange autoRange)
        {
            range = Get<double>(sourceName, "Range");
            autoRange = Get<AutoRange>(sourceName, "AutoRange");
        }

        public double QueryDigitsOfResolution(string sourceName) => Get<double>(sourceName, "DigitsOfResolution");

        public bool HaveAnyCustomDigitsOfResolutionAttributesChanged(string sourceName, IEnumerable<string> attributeIdentifiers) =>
            attributeIdentifiers.Select(identifier => identifier.Substring(identifier.LastIndexOf('.') + 1)).Any(name => !Equals(Get<object>(sourceName, name), Defaults[name]));

        /// <summary>Measures the source's input now: the reading is limited to the range in use.</summary>
        public bool TryFetch(SourceIdentificationInformation sourceIdInfo, out double reading, out PrecisionDateTime timestamp)
        {
            var source = sourceIdInfo.Source;
            var input = Get<double>(source, "Input");
            var range = RangeInUse(source);
            reading = Math.Min(Math.Max(input, range.Minimum), range.Maximum);
            timestamp = new PrecisionDateTime(DateTime.Now);
            Set(source, "OverRange", input > range.Maximum);
            Set(source, "UnderRange", input < range.Minimum);
            return QueryChannelEnabled(source);
        }

        public double QueryActualRange(string sourceName) => RangeInUse(sourceName).Maximum;

        public double QueryActualVoltageRangeForFrequency(SourceIdentificationInformation sourceIdInfo) => Get<double>(sourceIdInfo.Source, "FrequencyVoltageRange");

        /// <summary>Whether the last reading was past the range's maximum.</summary>
        public bool QueryOverRange(string sourceName, double reading) => Get<bool>(sourceName, "OverRange");

        /// <summary>Whether the last reading was below the range's minimum.</summary>
        public bool QueryUnderRange(string sourceName, double reading) => Get<bool>(sourceName, "UnderRange");

        public void ConfigurePowerLineFrequency(string sourceName, PowerLineFrequency powerLineFrequency) => Set(sourceName, "PowerLineFrequency", powerLineFrequency);

        public PowerLineFrequency QueryPowerLineFrequency(string sourceName) => Get<PowerLineFrequency>(sourceName, "PowerLineFrequency");

        public void ConfigureAutoZeroMode(string sourceName, AutoZeroMode autoZeroMode) => Set(sourceName, "AutoZero", autoZeroMode);

        public AutoZeroMode QueryAutoZeroMode(string sourceName) => Get<AutoZeroMode>(sourceName, "AutoZero");

        public void ConfigureDcNoiseRejectionMode(string sourceName, DCNoiseRejectionMode dcNoiseRejectionMode) => Set(sourceName, "DcNoiseRejection", dcNoiseRejectionMode);

        public DCNoiseRejectionMode QueryDcNoiseRejectionMode(string sourceName) => Get<DCNoiseRejectionMode>(sourceName, "DcNoiseRejection");

        public void ConfigureADCCalibrationMode(string sourceName, ADCCalibrationMode adcCalibrationMode) => Set(sourceName, "ADCCalibration", adcCalibrationMode);

        public ADCCalibrationMode QueryADCCalibrationMode(string sourceName) => Get<ADCCalibrationMode>(sourceName, "ADCCalibration");

        public void ConfigureNumberOfAverages(string sourceName, long numberOfAverages) => Set(sourceName, "NumberOfAverages", numberOfAverages);

        public long QueryNumberOfAverages(string sourceName) => Get<long>(sourceName, "NumberOfAverages");

        public void ConfigureApertureTimeUnit(string sourceName, ApertureTimeUnit apertureTimeUnit) => Set(sourceName, "ApertureTimeUnit", apertureTimeUnit);

        public ApertureTimeUnit QueryApertureTimeUnit(string sourceName) => Get<ApertureTimeUnit>(sourceName, "ApertureTimeUnit");

        public void ConfigureApertureTime(string sourceName, double apertureTime) => Set(sourceName, "ApertureTime", apertureTime);

        public double QueryApertureTime(string sourceName) => Get<double>(sourceName, "ApertureTime");

        public void ConfigureInputResistance(string sourceName, double inputResistance) => Set(sourceName, "InputResistance", inputResistance);

        public double QueryInputResistance(string sourceName) => Get<double>(sourceName, "InputResistance");

        public void ConfigureMinimumFrequency(string sourceName, double minimumFrequency) => Set(sourceName, "MinimumFrequency", minimumFrequency);

        public double QueryMinimumFrequency(string sourceName) => Get<double>(sourceName, "MinimumFrequency");

        public void ConfigureOffsetCompensatedOhms(string sourceName, OffsetCompensatedOhms offsetCompensatedOhms) => Set(sourceName, "OffsetCompensatedOhms", offsetCompensatedOhms);

        public OffsetCompensatedOhms QueryOffsetCompensatedOhms(string sourceName) => Get<OffsetCompensatedOhms>(sourceName, "OffsetCompensatedOhms");

        public void ConfigureFrequencyOrPeriodMeasurement(string sourceName, MeasurementType measurementType, double minimumFrequencyOrMaximumPeriod, double digitsOfResolution)
        {
            ConfigureMeasurementType(sourceName, measurementType);
            Set(sourceName, "AutoRange", AutoRange.Off);
            Set(sourceName, "Range", minimumFrequencyOrMaximumPeriod);
            Set(sourceName, "DigitsOfResolution", digitsOfResolution);
        }

        public void ConfigureFrequencyVoltageRange(string sourceName, bool autoRange, double range)
        {
            Set(sourceName, "FrequencyVoltageAutoRange", autoRange);
            Set(sourceName, "FrequencyVoltageRange", range);
        }

        public void QueryFrequencyVoltageRange(string sourceName, out double range, out bool autoRange)
        {
            range = Get<double>(sourceName, "FrequencyVoltageRange");
            autoRange = Get<bool>(sourceName, "FrequencyVoltageAutoRange");
        }

        public void ConfigureNumberOfLcMeasurementsToAverage(string sourceName, long numberOfLcMeasurementsToAverage) => Set(sourceName, "NumberOfLcMeasurementsToAverage", numberOfLcMeasurementsToAverage);

        public long QueryNumberOfLcMeasurementsToAverage(string sourceName) => Get<long>(sourceName, "NumberOfLcMeasurementsToAverage");

        /// <summary>With the leads open, the input is their capacitance C: the open admittance is j 2 pi f C.</summary>
        public void PerformOpenCableCompensation(string sourceName, out double conductance, out double susceptance)
        {
            conductance = 0;
            susceptance = 2 * Math.PI * LcTestFrequency * Get<double>(sourceName, "Input");
        }

        /// <summary>With the leads shorted, the input is the capacitance C they show: the short impedance is 1 / (j 2 pi f C).</summary>
        public void PerformShortCableCompensation(string sourceName, out double resistance, out double reactance)
        {
            resistance = 0;
            reactance = -1 / (2 * Math.PI * LcTestFrequency * Get<double>(sourceName, "Input"));
        }

        /// <summary>Readings are not compensated, so the compensation is not kept.</summary>
        public void ConfigureCableCompensationType(string sourceName, CableCompensationType cableCompensationType)
        {
        }

        public void ConfigureOpenCableCompensationCoefficients(string sourceName, double conductance, double susceptance)
        {
        }

        public void ConfigureShortCableCompensationCoefficients(string sourceName, double resistance, double reactance)
        {
        }

        /// <summary>The fixed range configured, or in auto ranging the one that holds the input.</summary>
        private IRange RangeInUse(string source) =>
            _device.FixedRangeFor(QueryMeasurementType(source), Get<AutoRange>(source, "AutoRange") == AutoRange.Off ? Get<double>(source, "Range") : Math.Abs(Get<double>(source, "Input")));

        private T Get<T>(string source, string name)
        {
            lock (_settings)
            {
                return (T)(_settings.TryGetValue(source, out var settings) && settings.TryGetValue(name, out var value) ? value : Defaults[name]);
            }
        }

        private void Set(string source, string name, object value)
        {
            lock (_settings)
            {
                if (!_settings.TryGetValue(source, out var settings))
                {
                    _settings[source] = settings = new Dictionary<string, object>();
                }

                settings[name] = value;
            }
        }
    }
}
