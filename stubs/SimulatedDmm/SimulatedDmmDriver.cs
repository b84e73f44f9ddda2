// Stand-in for the NI-DMM device and its driver: the simulated driver, which keeps each source's settings and measures its simulated input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Dmm;
using IDriverOperations = NationalInstruments.InstrumentFramework.Dmm.IDriverOperations;

namespace SimulatedDmm
{
    /// <summary>
    /// The driver of a <see cref="SimulatedDmmDevice"/>: Configure* keeps a setting per source and Query* returns it; a reading is
    /// measured from the source's input (set with <see cref="SetInput"/>) for the measurement type, and is NaN, as NI-DMM returns
    /// it, when the input is past the range in use. While the device is removed, its sources cannot be reached.
    /// </summary>
    public sealed class SimulatedDmmDriver : IDriverFactory, IDriverOperations
    {
        /// <summary>The frequency of the simulated capacitance and inductance measurements, in hertz.</summary>
        private const double LcTestFrequency = 1e3;

        /// <summary>The settings of a source that nothing configured yet; the names end the plug-in's attribute identifiers.</summary>
        private static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
        {
            { "Input", 0.0 },
            { "SessionOpen", false },
            { "OverRange", false },
            { "UnderRange", false },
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
            { "CableCompensationType", CableCompensationType.None },
            { "OpenAdmittance", Complex.Zero },
            { "ShortImpedance", Complex.Zero },
        };

        private readonly SimulatedDmmDevice _device;
        private readonly Dictionary<string, Dictionary<string, object>> _settings = new Dictionary<string, Dictionary<string, object>>();

        public SimulatedDmmDriver(SimulatedDmmDevice device)
        {
            _device = device;
        }

        public object DriverUtility => null;

        /// <summary>
        /// Sets the value at the source's terminals, in the units of the measurement type; frequency and period take it as the
        /// signal's frequency.
        /// </summary>
        public void SetInput(string source, double value) => Keep(source, "Input", value);

        /// <summary>Sets what the source measures, as another program using the device would.</summary>
        public void SetMeasurementType(string source, MeasurementType measurementType)
        {
            _device.SetMeasurementType(source, measurementType);
            Keep(source, "SessionOpen", true);
        }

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

        public void ConfigureMeasurementType(string sourceName, MeasurementType measurementType)
        {
            ThrowIfRemoved();
            _device.SetMeasurementType(sourceName, measurementType);
        }

        public MeasurementType QueryMeasurementType(string sourceName)
        {
            ThrowIfRemoved();
            return _device.MeasurementTypeOf(sourceName);
        }

        /// <summary>A fixed range is coerced up to the device's range that holds it; ranging once fixes the range that holds the present input.</summary>
        public void ConfigureRange(string sourceName, AutoRange autoRange, double range)
        {
            if (autoRange == AutoRange.Once)
            {
                autoRange = AutoRange.Off;
                range = Math.Abs(Get<double>(sourceName, "Input"));
            }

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

        /// <summary>
        /// Measures the source's input now. Frequency reads it as it is and period as 1 / frequency, whatever the minimum frequency
        /// or maximum period (an input of no frequency is under range); the other types read it on the range in use, over range
        /// when its magnitude is past the range and under range when it is below a range that starts at 0 (a reading past the
        /// range is NaN); capacitance and inductance readings are corrected by the cable compensation configured.
        /// </summary>
        public bool TryFetch(SourceIdentificationInformation sourceIdInfo, out double reading, out PrecisionDateTime timestamp)
        {
            var source = sourceIdInfo.Source;
            var input = Get<double>(source, "Input");
            var measurementType = QueryMeasurementType(source);
            var overRange = false;
            var underRange = false;
            if (IsFrequencyOrPeriod(measurementType))
            {
                // A signal of no frequency has no frequency or period to read.
                underRange = input <= 0;
                reading = underRange ? double.NaN : measurementType == MeasurementType.Frequency ? input : 1 / input;
            }
            else
            {
                var range = RangeInUse(source);
                overRange = Math.Abs(input) > range.Maximum;
                underRange = !overRange && input < range.Minimum;
                reading = overRange || underRange ? double.NaN : Compensated(source, measurementType, input);
            }

            timestamp = new PrecisionDateTime(DateTime.Now);
            Set(source, "OverRange", overRange);
            Set(source, "UnderRange", underRange);
            return QueryChannelEnabled(source);
        }

        /// <summary>The maximum of the range in use; for frequency and period the minimum frequency or maximum period.</summary>
        public double QueryActualRange(string sourceName) =>
            IsFrequencyOrPeriod(QueryMeasurementType(sourceName)) ? Get<double>(sourceName, "Range") : RangeInUse(sourceName).Maximum;

        /// <summary>
        /// The voltage range the signal is measured on: the one configured, or in auto ranging the one that holds the signal; the
        /// signal's amplitude is not simulated, so auto ranging settles on the largest.
        /// </summary>
        public double QueryActualVoltageRangeForFrequency(SourceIdentificationInformation sourceIdInfo)
        {
            var source = sourceIdInfo.Source;
            var amplitude = Get<bool>(source, "FrequencyVoltageAutoRange") ? double.PositiveInfinity : Get<double>(source, "FrequencyVoltageRange");
            return _device.SignalVoltageRangeFor(amplitude).Maximum;
        }

        /// <summary>Whether the last input was past the range's maximum in either direction.</summary>
        public bool QueryOverRange(string sourceName, double reading) => Get<bool>(sourceName, "OverRange");

        /// <summary>Whether the last input was below a range that starts at 0.</summary>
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

        /// <summary>The auto range key sent as the range switches auto ranging on, as NI-DMM takes it.</summary>
        public void ConfigureFrequencyVoltageRange(string sourceName, bool autoRange, double range)
        {
            Set(sourceName, "FrequencyVoltageAutoRange", autoRange || range == SimulatedDmmDevice.AutoRangeKey);
            Set(sourceName, "FrequencyVoltageRange", range);
        }

        public void QueryFrequencyVoltageRange(string sourceName, out double range, out bool autoRange)
        {
            range = Get<double>(sourceName, "FrequencyVoltageRange");
            autoRange = Get<bool>(sourceName, "FrequencyVoltageAutoRange");
        }

        public void ConfigureNumberOfLcMeasurementsToAverage(string sourceName, long numberOfLcMeasurementsToAverage) => Set(sourceName, "NumberOfLcMeasurementsToAverage", numberOfLcMeasurementsToAverage);

        public long QueryNumberOfLcMeasurementsToAverage(string sourceName) => Get<long>(sourceName, "NumberOfLcMeasurementsToAverage");

        /// <summary>With the leads open, the input is the capacitance C between them: the open admittance is j 2 pi f C.</summary>
        public void PerformOpenCableCompensation(string sourceName, out double conductance, out double susceptance)
        {
            conductance = 0;
            susceptance = 2 * Math.PI * LcTestFrequency * Get<double>(sourceName, "Input");
        }

        /// <summary>With the leads shorted, the input is the inductance L of the loop they make: the short impedance is j 2 pi f L.</summary>
        public void PerformShortCableCompensation(string sourceName, out double resistance, out double reactance)
        {
            resistance = 0;
            reactance = 2 * Math.PI * LcTestFrequency * Get<double>(sourceName, "Input");
        }

        public void ConfigureCableCompensationType(string sourceName, CableCompensationType cableCompensationType) => Set(sourceName, "CableCompensationType", cableCompensationType);

        public void ConfigureOpenCableCompensationCoefficients(string sourceName, double conductance, double susceptance) => Set(sourceName, "OpenAdmittance", new Complex(conductance, susceptance));

        public void ConfigureShortCableCompensationCoefficients(string sourceName, double resistance, double reactance) => Set(sourceName, "ShortImpedance", new Complex(resistance, reactance));

        public void ConfigureEventDestination<TEvent>(SourceIdentificationInformation sourceIdInfo, TEvent hardwareEvent, string destinationTerminal, EventDestinationLevelBehavior levelBehavior)
        {
            Set(sourceIdInfo.Source, "EventDestination." + hardwareEvent, destinationTerminal);
            Set(sourceIdInfo.Source, "EventLevelBehavior." + hardwareEvent, levelBehavior);
        }

        /// <summary>An event nothing routed goes nowhere (an empty terminal), active high.</summary>
        public void QueryEventDestination<TEvent>(SourceIdentificationInformation sourceIdInfo, TEvent hardwareEvent, out string destinationTerminal, out EventDestinationLevelBehavior levelBehavior)
        {
            destinationTerminal = Get(sourceIdInfo.Source, "EventDestination." + hardwareEvent, string.Empty);
            levelBehavior = Get(sourceIdInfo.Source, "EventLevelBehavior." + hardwareEvent, EventDestinationLevelBehavior.ActiveHigh);
        }

        private static bool IsFrequencyOrPeriod(MeasurementType measurementType) => measurementType == MeasurementType.Frequency || measurementType == MeasurementType.Period;

        /// <summary>
        /// Takes the cable out of a capacitance or inductance reading: the input is the component at the far end of leads with the
        /// short impedance Zs in series and the open admittance Yo across, so the component's impedance is Z = Zm - Zs and its
        /// admittance Y = 1 / Z - Yo. Capacitance is worked out as an admittance (j 2 pi f C) and inductance as an impedance
        /// (j 2 pi f L), so that an input of 0 stays finite.
        /// </summary>
        private double Compensated(string source, MeasurementType measurementType, double input)
        {
            if (measurementType != MeasurementType.Capacitance && measurementType != MeasurementType.Inductance)
            {
                return input;
            }

            var compensation = Get<CableCompensationType>(source, "CableCompensationType");
            var open = compensation == CableCompensationType.Open || compensation == CableCompensationType.OpenAndShort;
            var shorted = compensation == CableCompensationType.Short || compensation == CableCompensationType.OpenAndShort;
            var openAdmittance = open ? Get<Complex>(source, "OpenAdmittance") : Complex.Zero;
            var shortImpedance = shorted ? Get<Complex>(source, "ShortImpedance") : Complex.Zero;
            var omega = 2 * Math.PI * LcTestFrequency;
            var value = new Complex(0, omega * input);
            if (measurementType == MeasurementType.Capacitance)
            {
                value = value / (1 - shortImpedance * value) - openAdmittance;
            }
            else
            {
                value -= shortImpedance;
                value /= 1 - value * openAdmittance;
            }

            return value.Imaginary / omega;
        }

        /// <summary>The fixed range configured, or in auto ranging the one that holds the input.</summary>
        private IRange RangeInUse(string source) =>
            _device.FixedRangeFor(QueryMeasurementType(source), Get<AutoRange>(source, "AutoRange") == AutoRange.Off ? Get<double>(source, "Range") : Math.Abs(Get<double>(source, "Input")));

        private void ThrowIfRemoved()
        {
            if (!_device.IsPresent)
            {
                throw new MissingDeviceException();
            }
        }

        private T Get<T>(string source, string name) => Get(source, name, (T)Defaults[name]);

        private T Get<T>(string source, string name, T defaultValue)
        {
            ThrowIfRemoved();
            lock (_settings)
            {
                return _settings.TryGetValue(source, out var settings) && settings.TryGetValue(name, out var value) ? (T)value : defaultValue;
            }
        }

        private void Set(string source, string name, object value)
        {
            ThrowIfRemoved();
            Keep(source, name, value);
        }

        /// <summary>Keeps a setting of the source, whether or not the device is present.</summary>
        private void Keep(string source, string name, object value)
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
