using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Supplies the JSON key names used to export and import DMM configuration. Each string is
    /// written to and looked up in the JSON exactly as spelled here. Renaming one means
    /// configurations exported under the old name will no longer be found on import.
    /// </summary>
    internal sealed class ConfigurationLexicon : BaseConfigurationLexicon
    {
        /// <summary>
        /// The spelling and casing of these values vary (for example "AutoZero" against "Number of
        /// LC Measurements To Average"). Keep each one as written, because the value is the
        /// persisted key itself.
        /// </summary>
        private const string AutoZeroModeKey = "AutoZero";
        private const string ADCCalibrationModeKey = "ADC Calibration";
        private const string NumberOfAveragesKey = "Number Of Averages";
        private const string NumberOfLcMeasurementsToAverageKey = "Number of LC Measurements To Average";
        private const string DigitsOfResolutionKey = "Digits Of Resolution";
        private const string DcNoiseRejectionModeKey = "Dc Noise Rejection";
        private const string InputResistanceKey = "Input Resistance";
        private const string InstrumentCategoryKey = "Digital Multimeter";
        private const string MeasurementsKey = "Measurements";
        private const string MeasurementTypeKey = "Measurement Type";
        private const string RequestedRangeKey = "Requested Range";
        private const string RequestedFrequencyVoltageRangeKey = "Requested Frequency Voltage Range";
        private const string MaximumPeriodKey = "Maximum Period";
        private const string MinimumFrequencyKey = "Minimum Frequency";
        private const string PowerLineFrequencyKey = "Power Line Frequency";
        private const string StatisticsEnabledKey = "StatisticsEnabled";
        private const string ApertureTimeKey = "Aperture Time";
        private const string ApertureTimeUnitsKey = "Aperture Time Units";
        private const string OffsetCompensatedOhmsKey = "Offset Compensated Ohms";
        private const string AxisConfigurationKey = "Axis Configuration";
        private const string ConductanceKey = "Conductance";
        private const string SusceptanceKey = "Susceptance";
        private const string ResistanceKey = "Resistance";
        private const string ReactanceKey = "Reactance";
        private const string OpenCableCompensationDateKey = "OpenCableCompensationDate";
        private const string ShortCableCompensationDateKey = "ShortCableCompensationDate";
        private const string ChartsDisplayContainerKey = "Charts Display Container";
        private const string StatisticsDisplayContainerKey = "Statistics Display Container";

        /// <summary>
        /// Gets the value for the Axis Configuration key.
        /// </summary>
        public static string AxisConfiguration => AxisConfigurationKey;

        /// <summary>
        /// Gets the value for the Digits Of Resolution key.
        /// </summary>
        public string DigitsOfResolution => DigitsOfResolutionKey;

        /// <summary>
        /// Gets the value for the Input Resistance key.
        /// </summary>
        public string InputResistance => InputResistanceKey;

        /// <inheritdoc/>
        public override string InstrumentCategory => InstrumentCategoryKey;

        /// <summary>
        /// Gets the value for the Measurements key.
        /// </summary>
        public string Measurements => MeasurementsKey;

        /// <summary>
        /// Gets the value for the Measurement Type key.
        /// </summary>
        public string MeasurementType => MeasurementTypeKey;

        /// <summary>
        /// Gets the value for the Requested Range key.
        /// </summary>
        public string RequestedRange => RequestedRangeKey;

        /// <summary>
        /// Gets the value for the Requested Frequency Voltage Range key.
        /// </summary>
        public string RequestedFrequencyVoltageRange => RequestedFrequencyVoltageRangeKey;

        /// <summary>
        /// Gets the value for the Maximum Period key.
        /// </summary>
        public string MaximumPeriod => MaximumPeriodKey;

        /// <summary>
        /// Gets the value for the Minimum Frequency key.
        /// </summary>
        public string MinimumFrequency => MinimumFrequencyKey;

        /// <summary>
        /// Gets the value for the Power Line Frequency key.
        /// </summary>
        public string PowerLineFrequency => PowerLineFrequencyKey;

        /// <summary>
        /// Gets the value for the Statistics Enabled key.
        /// </summary>
        public string StatisticsEnabled => StatisticsEnabledKey;

        /// <summary>
        /// Gets the value for the AutoZero Mode key.
        /// </summary>
        public string AutoZeroMode => AutoZeroModeKey;

        /// <summary>
        /// Gets the value for the Dc Noise Rejection Mode key.
        /// </summary>
        public string DcNoiseRejectionMode => DcNoiseRejectionModeKey;

        /// <summary>
        /// Gets the value for the ADC Calibration Mode key.
        /// </summary>
        public string ADCCalibrationMode => ADCCalibrationModeKey;

        /// <summary>
        /// Gets the value for the Number Of Averages key.
        /// </summary>
        public string NumberOfAverages => NumberOfAveragesKey;

        /// <summary>
        /// Gets the value for the Number Of LC Measurements To Average key.
        /// </summary>
        public string NumberOfLcMeasurementsToAverage => NumberOfLcMeasurementsToAverageKey;

        /// <summary>
        /// Gets the value for the Aperture Time key.
        /// </summary>
        public string ApertureTime => ApertureTimeKey;

        /// <summary>
        /// Gets the value for the Aperture Time Units key.
        /// </summary>
        public string ApertureTimeUnits => ApertureTimeUnitsKey;

        /// <summary>
        /// Gets the value for the Offset Compensated Ohms key.
        /// </summary>
        public string OffsetCompensatedOhms => OffsetCompensatedOhmsKey;

        /// <summary>
        /// Gets the value for the Conductance key.
        /// </summary>
        public string Conductance => ConductanceKey;

        /// <summary>
        /// Gets the value for the Susceptance key.
        /// </summary>
        public string Susceptance => SusceptanceKey;

        /// <summary>
        /// Gets the value for the Resistance key.
        /// </summary>
        public string Resistance => ResistanceKey;

        /// <summary>
        /// Gets the value for the Reactance key.
        /// </summary>
        public string Reactance => ReactanceKey;

        /// <summary>
        /// Gets the value for the OpenCableCompensationDate key.
        /// </summary>
        public string OpenCableCompensationDate => OpenCableCompensationDateKey;

        /// <summary>
        /// Gets the value for the ShortCableCompensationDate key.
        /// </summary>
        public string ShortCableCompensationDate => ShortCableCompensationDateKey;

        /// <summary>
        /// Gets the value for the Charts DisplayContainer key.
        /// </summary>
        public string ChartsDisplayContainer => ChartsDisplayContainerKey;

        /// <summary>
        /// Gets the value for the Statistics DisplayContainer key.
        /// </summary>
        public string StatisticsDisplayContainer => StatisticsDisplayContainerKey;

        /// <summary>
        /// On export, builds one object under key holding one child object per strategy. On import,
        /// hands each strategy its child from the same object. Either way, container must be a
        /// JObject or the cast below throws InvalidCastException.
        /// </summary>
        public void ExchangeConfiguration(IList<BaseMeasurementStrategy> measurementStrategyList, string key, JContainer container, bool export)
        {
            var jObject = (JObject)container;

            // Export
            if (export)
            {
                JObject strategies = new JObject();
                foreach (var strategy in measurementStrategyList)
                {
                    JObject json = new JObject();
                    strategy.ExchangeChannelConfiguration(this, json, export);
                    // Keyed by MeasurementTypeForInformationExchange, not MeasurementType.
                    // Continuity configures the driver as TwoWireResistance but reports Continuity
                    // here, so it gets its own entry. If two strategies report the same value, the
                    // later one overwrites the earlier.
                    strategies[strategy.MeasurementTypeForInformationExchange.ToString()] = json;
                }
                // Replaces whatever was already stored under key.
                jObject[key] = strategies;
            }

                // Import
            else
            {
                // A missing key gives null. Each strategy is then still called, with a null
                // container, so ExchangeChannelConfiguration must tolerate null on import.
                var strategies = jObject[key];

                foreach (var strategy in measurementStrategyList)
                {
                    // A missing entry for a strategy also gives null. An entry that is present but
                    // is not a JSON object makes this cast throw.
                    var json = (JObject)strategies?[strategy.MeasurementTypeForInformationExchange.ToString()];
                    strategy.ExchangeChannelConfiguration(this, json, export);
                }
            }
        }
    }
}
