using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// The operations that the DMM plug-in performs on a DMM driver. A source name selects the channel.
    /// </summary>
    public interface IDriverOperations : NationalInstruments.InstrumentFramework.IDriverOperations
    {
        /// <summary>
        /// Gets whether the channel is enabled; a disabled channel is shown as Idle.
        /// </summary>
        bool QueryChannelEnabled(string sourceName);

        /// <summary>
        /// Gets the measurement type; continuity is reported as two-wire resistance.
        /// </summary>
        MeasurementType QueryMeasurementType(string sourceName);

        /// <summary>
        /// Sets the measurement type.
        /// </summary>
        void ConfigureMeasurementType(string sourceName, MeasurementType measurementType);

        /// <summary>
        /// Sets the auto range mode and the range.
        /// </summary>
        void ConfigureRange(string sourceName, AutoRange autoRange, double range);

        /// <summary>
        /// Sets the measurement type, the auto range mode, the range and the digits of resolution at once.
        /// </summary>
        void ConfigureMeasurement(string sourceName, MeasurementType measurementType, AutoRange autoRange, double range, double digitsOfResolution);

        /// <summary>
        /// Gets the range (minimum frequency for frequency, maximum period for period) and the auto range mode.
        /// </summary>
        void QueryRange(string sourceName, out double range, out AutoRange autoRange);

        /// <summary>
        /// Gets the digits of resolution.
        /// </summary>
        double QueryDigitsOfResolution(string sourceName);

        /// <summary>
        /// Gets whether any of the given custom digits of resolution attributes has a value other than its default.
        /// </summary>
        bool HaveAnyCustomDigitsOfResolutionAttributesChanged(string sourceName, IEnumerable<string> attributeIdentifiers);

        /// <summary>
        /// Fetches a new reading without waiting; returns false when there is none.
        /// </summary>
        bool TryFetch(SourceIdentificationInformation sourceIdInfo, out double reading, out PrecisionDateTime timestamp);

        /// <summary>
        /// Gets the range in use (minimum frequency for frequency, maximum period for period).
        /// </summary>
        double QueryActualRange(string sourceName);

        /// <summary>
        /// Gets the voltage range in use by a frequency or period measurement.
        /// </summary>
        double QueryActualVoltageRangeForFrequency(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets whether the reading is over the range.
        /// </summary>
        bool QueryOverRange(string sourceName, double reading);

        /// <summary>
        /// Gets whether the reading is under the range.
        /// </summary>
        bool QueryUnderRange(string sourceName, double reading);

        /// <summary>
        /// Closes the session of the source.
        /// </summary>
        void CloseSession(string sourceName);

        /// <summary>
        /// Opens a session to the device of the source.
        /// </summary>
        void CreateSessionForDevice(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType);

        /// <summary>
        /// Sets the power line frequency.
        /// </summary>
        void ConfigurePowerLineFrequency(string sourceName, PowerLineFrequency powerLineFrequency);

        /// <summary>
        /// Gets the power line frequency.
        /// </summary>
        PowerLineFrequency QueryPowerLineFrequency(string sourceName);

        /// <summary>
        /// Sets the auto zero mode.
        /// </summary>
        void ConfigureAutoZeroMode(string sourceName, AutoZeroMode autoZeroMode);

        /// <summary>
        /// Gets the auto zero mode.
        /// </summary>
        AutoZeroMode QueryAutoZeroMode(string sourceName);

        /// <summary>
        /// Sets the DC noise rejection mode.
        /// </summary>
        void ConfigureDcNoiseRejectionMode(string sourceName, DCNoiseRejectionMode dcNoiseRejectionMode);

        /// <summary>
        /// Gets the DC noise rejection mode.
        /// </summary>
        DCNoiseRejectionMode QueryDcNoiseRejectionMode(string sourceName);

        /// <summary>
        /// Sets the ADC calibration mode.
        /// </summary>
        void ConfigureADCCalibrationMode(string sourceName, ADCCalibrationMode adcCalibrationMode);

        /// <summary>
        /// Gets the ADC calibration mode.
        /// </summary>
        ADCCalibrationMode QueryADCCalibrationMode(string sourceName);

        /// <summary>
        /// Sets the number of averages.
        /// </summary>
        void ConfigureNumberOfAverages(string sourceName, long numberOfAverages);

        /// <summary>
        /// Gets the number of averages.
        /// </summary>
        long QueryNumberOfAverages(string sourceName);

        /// <summary>
        /// Sets the unit of the aperture time.
        /// </summary>
        void ConfigureApertureTimeUnit(string sourceName, ApertureTimeUnit apertureTimeUnit);

        /// <summary>
        /// Gets the unit of the aperture time.
        /// </summary>
        ApertureTimeUnit QueryApertureTimeUnit(string sourceName);

        /// <summary>
        /// Sets the aperture time, in the aperture time unit.
        /// </summary>
        void ConfigureApertureTime(string sourceName, double apertureTime);

        /// <summary>
        /// Gets the aperture time, in the aperture time unit.
        /// </summary>
        double QueryApertureTime(string sourceName);

        /// <summary>
        /// Sets the input resistance, in ohms.
        /// </summary>
        void ConfigureInputResistance(string sourceName, double inputResistance);

        /// <summary>
        /// Gets the input resistance, in ohms.
        /// </summary>
        double QueryInputResistance(string sourceName);

        /// <summary>
        /// Sets the minimum frequency of AC measurements.
        /// </summary>
        void ConfigureMinimumFrequency(string sourceName, double minimumFrequency);

        /// <summary>
        /// Gets the minimum frequency of AC measurements.
        /// </summary>
        double QueryMinimumFrequency(string sourceName);

        /// <summary>
        /// Sets offset-compensated ohms.
        /// </summary>
        void ConfigureOffsetCompensatedOhms(string sourceName, OffsetCompensatedOhms offsetCompensatedOhms);

        /// <summary>
        /// Gets offset-compensated ohms.
        /// </summary>
        OffsetCompensatedOhms QueryOffsetCompensatedOhms(string sourceName);

        /// <summary>
        /// Sets a frequency or period measurement with its minimum frequency or maximum period and its digits of resolution.
        /// </summary>
        void ConfigureFrequencyOrPeriodMeasurement(string sourceName, MeasurementType measurementType, double minimumFrequencyOrMaximumPeriod, double digitsOfResolution);

        /// <summary>
        /// Sets the voltage range of a frequency or period measurement.
        /// </summary>
        void ConfigureFrequencyVoltageRange(string sourceName, bool autoRange, double range);

        /// <summary>
        /// Gets the voltage range of a frequency or period measurement.
        /// </summary>
        void QueryFrequencyVoltageRange(string sourceName, out double range, out bool autoRange);

        /// <summary>
        /// Sets the number of LC measurements to average.
        /// </summary>
        void ConfigureNumberOfLcMeasurementsToAverage(string sourceName, long numberOfLcMeasurementsToAverage);

        /// <summary>
        /// Gets the number of LC measurements to average.
        /// </summary>
        long QueryNumberOfLcMeasurementsToAverage(string sourceName);

        /// <summary>
        /// Performs open cable compensation; throws when it fails.
        /// </summary>
        void PerformOpenCableCompensation(string sourceName, out double conductance, out double susceptance);

        /// <summary>
        /// Performs short cable compensation; throws when it fails.
        /// </summary>
        void PerformShortCableCompensation(string sourceName, out double resistance, out double reactance);

        /// <summary>
        /// Sets the cable compensation type.
        /// </summary>
        void ConfigureCableCompensationType(string sourceName, CableCompensationType cableCompensationType);

        /// <summary>
        /// Sets the open cable compensation coefficients.
        /// </summary>
        void ConfigureOpenCableCompensationCoefficients(string sourceName, double conductance, double susceptance);

        /// <summary>
        /// Sets the short cable compensation coefficients.
        /// </summary>
        void ConfigureShortCableCompensationCoefficients(string sourceName, double resistance, double reactance);

        /// <summary>
        /// Aborts the measurements in progress.
        /// </summary>
        void Abort();
    }
}
