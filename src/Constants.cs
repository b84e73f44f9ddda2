using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NationalInstruments.InstrumentFramework.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Xml.Serialization;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Constant class for DMM instrument
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Tier two window identifier for Channel settings
        /// </summary>
        public const string ChannelSettingsTierTwoWindowIdentifier = "ChannelSettingsIdentifier";

        /// <summary>
        /// Tier two window identifier for XAxis configuration
        /// </summary>
        public const string XAxisConfigurationTierTwoIdentifier = "XAxisConfigurationIdentifier";

        /// <summary>
        /// Tier two window identifier for YAxis configuration
        /// </summary>
        public const string YAxisConfigurationTierTwoIdentifier = "YAxisConfigurationIdentifier";

        /// <summary>
        /// Tier two window identifier for open cable compensation
        /// </summary>
        public const string OpenCableCompensationIdentifier = "OpenCableCompensationIdentifier";

        /// <summary>
        /// Tier two window identifier for short cable compensation
        /// </summary>
        public const string ShortCableCompensationIdentifier = "ShortCableCompensationIdentifier";


        /// <summary>
        /// Readback value when measurements information is not available
        /// </summary>
        public const double DefaultReadbackValue = Double.NaN;

        /// <summary>
        /// Minimum Frequency value for Ac
        /// </summary>
        public const double DefaultMinimumFrequencyValueForAC = 40.0;

        /// <summary>
        /// Custom digits of resolution value.
        /// </summary>
        public const double CustomDigitsOfResolutionValue = -1.0;

        /// <summary>
        /// Default value for minimum frequency.
        /// </summary>
        public const double DefaultMinimumFrequencyValue = 20.0;

        /// <summary>
        /// Rounding factor for digits of resolution.
        /// </summary>
        public const double DigitsOfResolutionRoundingFactor = 0.5;

        /// <summary>
        /// Gets the powerline frequency configuration identifier
        /// </summary>
        public const string DmmPowerLineFrequency = "DmmPowerLineFrequency";

        /// <summary>
        /// Default value for attributes the device does not support.
        /// </summary>
        public const double DefaultValueForUnsupportedAttributes = Double.NaN;

        /// <summary>
        /// Label for attributes the device does not support.
        /// </summary>
        public const string LabelForUnsupportedAttributes = "";

        /// <summary>
        /// Value marking an invalid cable compensation.
        /// </summary>
        public const double InvalidCableCompensationValue = -1.0;

        /// <summary>
        /// 1 Mega Ohm.
        /// </summary>
        public const double OneMOhmInputResistanceValue = 1e6;

        /// <summary>
        /// 10 Mega Ohm.
        /// </summary>
        public const double TenMOhmInputResistanceValue = 1e7;

        /// <summary>
        /// 10 Giga Ohm.
        /// </summary>
        public const double TenGOhmInputResistanceValue = 1e10;

        /// <summary>
        /// Plot color offset for 10 starting plots.
        /// </summary>
        public const int StartingPlotColorOffset = 10;

        /// <summary>
        /// Poll interval in milli seconds
        /// </summary>
        public const double PollIntervalInMilliSeconds = 40;

        /// <summary>
        /// Default plot thickness in horizontal direction (in pixels).
        /// </summary>
        public const int DefaultPlotThicknessInPixels = 3;

        /// <summary>
        /// Default chart length, in seconds.
        /// </summary>
        public const int DefaultChartLengthInSeconds = 20;

        /// <summary>
        /// Sampling multiplier, if sampling is ON.
        /// The total number of waveform readings to fetch will be
        /// determined by drawing samling : 25 times the wave form poll interval
        /// </summary>
        public const double SamplingMultiplier = 25;

        /// <summary>
        /// Force 500 samples approx. in the history.
        /// Given the drawing samples are 25 times the wave polling :i.e.
        /// Actual history length is 25*
        /// </summary>
        public const double ChartHistoryInSamples = 500;

        /// <summary>
        /// Default significant digits.
        /// </summary>
        public const int NumberOfSignificantDigits = 6;

        /// <summary>
        /// Upper limit for Number of Averages
        /// </summary>
        public const int MaxNumberofAverages = 10000;

        /// <summary>
        /// Lower limit for Number of Averages
        /// </summary>
        public const int MinNumberofAverages = -1;

        /// <summary>
        /// Upper limit for Number of LC Measurements to Average
        /// </summary>
        public const int MaxNumberOfLcMeasurementstoAverage = 10000;

        /// <summary>
        /// Lower limit for Number of LC Measurements to Average
        /// </summary>
        public const int MinNumberOfLcMeasurementstoAverage = -1;

        /// <summary>
        /// Continuity threshhold percentage
        /// </summary>
        public const double ContinuityThreshholdPercentage = 10.0;

        #region Units

        /// <summary>
        /// Gets the set of physical units used for defining aperture time.
        /// </summary>
        public static IUnits UnitsForApertureTimeInSeconds
        {
            get
            {
                // A new units object is built through the factory on every read; nothing is cached
                // here. Seconds are offered with the milli, micro and nano prefixes.
                return UnitsFactory.CreateMetricUnits(
                    Units.Seconds,
                    new List<MetricPrefix>()
                    {
                        MetricPrefix.Milli,
                        MetricPrefix.Micro,
                        MetricPrefix.Nano
                    });
            }
        }

        /// <summary>
        /// Gets the set of physical units used for defining aperture time in power line cycles.
        /// </summary>
        public static IUnits UnitsForApertureTimeInPowerLineCycles
        {
            get
            {
                // Power line cycles are offered with the nano prefix alone, and the factory is
                // called on every read.
                return UnitsFactory.CreateMetricUnits(
                    Units.PowerLineCyclesPowerLineCycles,
                    new List<MetricPrefix>() { MetricPrefix.Nano });
            }
        }

        /// <summary>
        /// Minimum value for aperture time
        /// </summary>
        public const double MinimumValueForApertureTime = 0.0;

        /// <summary>
        /// Gets the integer units used for values without a physical unit.
        /// </summary>
        public static IUnits NoUnits
        {
            // Integer units are used for values with no physical unit, and the factory is called
            // on every read.
            get { return UnitsFactory.CreateIntegerUnits(Units.None); }
        }

        #endregion Units


        /// <summary>
        /// Hardware events in display order, with their localized names.
        /// </summary>
        public static readonly IEnumerable<KeyValuePair<Event, string>> OrderedHardwareEvents = new KeyValuePair<Event, string>[]
        {
            new KeyValuePair<Event, string>(Event.MeasurementComplete, Strings.MeasurementCompleteEvent),
        };

        /// <summary>
        /// Gets the double value formatter for frequency inputs.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForFrequencyInputs = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix>() { MetricPrefix.Nano, MetricPrefix.Pico }), 5, MetricValueFormat.Implied);

        /// <summary>
        /// Gets the double value formatter for period inputs.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForPeriodInputs = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix>() { MetricPrefix.Milli, MetricPrefix.Micro, MetricPrefix.Nano }), 5, MetricValueFormat.Implied);

        /// <summary>
        /// DMM Units for Measurement type
        /// </summary>
        public static readonly Dictionary<MeasurementType, Units> UnitsForMeasurementType = new Dictionary<MeasurementType, Units>()
        {
            {MeasurementType.Idle, Units.None},
            {MeasurementType.ACVoltage, Units.Volts},
            {MeasurementType.DCVoltage, Units.Volts},
            {MeasurementType.ACCurrent, Units.Amps},
            {MeasurementType.DCCurrent, Units.Amps},
            {MeasurementType.TwoWireResistance, Units.Ohms},
            {MeasurementType.FourWireResistance, Units.Ohms},
            {MeasurementType.Diode, Units.Volts},
            {MeasurementType.Continuity, Units.Ohms},
            {MeasurementType.Frequency, Units.Hertz},
            {MeasurementType.Period, Units.Seconds},
            {MeasurementType.ACVoltageDCCoupled, Units.Volts },
            {MeasurementType.Capacitance, Units.Farads },
            {MeasurementType.Inductance, Units.Henries },
            {MeasurementType.Temperature, Units.Celsius },
            {MeasurementType.WaveformCurrent, Units.Amps },
            {MeasurementType.WaveformVoltage, Units.Volts },
        };
    }
}
