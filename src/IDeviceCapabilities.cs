using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Describes what a DMM device supports for each of its sources.
    /// </summary>
    public interface IDeviceCapabilities : NationalInstruments.InstrumentFramework.IDeviceCapabilities
    {
        /// <summary>
        /// Gets the capabilities of each supported measurement type, Idle and Continuity excluded.
        /// </summary>
        IDictionary<MeasurementType, IMeasurementCapabilities> CapabilitiesForMeasurement(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the range of the minimum input frequency of AC measurements.
        /// </summary>
        IRange InputFrequencyForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets whether digits of resolution can be configured while auto ranging.
        /// </summary>
        bool SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets whether offset-compensated ohms is supported.
        /// </summary>
        bool SupportsOffsetCompensatedOhms(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the digits of resolution supported while auto ranging.
        /// </summary>
        IList<double> DigitsOfResolutionDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets whether readings can be fetched while auto ranging.
        /// </summary>
        bool SupportsFetchDuringAutoRange(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the supported auto zero modes; none means auto zero is not supported.
        /// </summary>
        IEnumerable<AutoZeroMode> AutoZeroModesForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the default number of averages.
        /// </summary>
        int NumberOfAveragesForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the default number of LC measurements to average.
        /// </summary>
        int NumberOfLcMeasurementsToAverageForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the supported DC noise rejection modes; none means DC noise rejection is not supported.
        /// </summary>
        IEnumerable<DCNoiseRejectionMode> DcNoiseRejectionModesForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets whether ADC calibration is supported.
        /// </summary>
        bool SupportsADCCalibrationForSource(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the maximum aperture time, in seconds.
        /// </summary>
        double MaximumApertureTime(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the supported events.
        /// </summary>
        IEnumerable<Event> Events(SourceIdentificationInformation sourceIdInfo);

        /// <summary>
        /// Gets the terminals that events can be routed to.
        /// </summary>
        IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdInfo);
    }
}
