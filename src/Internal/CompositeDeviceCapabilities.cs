/*
 * Answers DMM capability queries by forwarding each one to the capabilities of the device that
 * owns the given source. The device manager looks up that device on every call, and the result is
 * cast to the DMM interface; this class stores no state of its own. The remote debug members
 * report that debug sessions are unsupported and disabled, and their setters return completed
 * tasks without acting.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Plugins;
using System.Threading.Tasks;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Implements both the DMM capability interface and the framework-wide one, plus the remote
    /// debug accessor.
    /// </summary>
    internal sealed class CompositeDeviceCapabilities : BaseCompositeDeviceCapabilities<IDeviceCapabilities>, IDeviceCapabilities, NationalInstruments.InstrumentFramework.IDeviceCapabilities, IRemoteDebugAttributeAccessor
    {
        public CompositeDeviceCapabilities(IDeviceManager deviceManager) : base(deviceManager)
        {
        }

        /// <summary>
        /// Each forwarding member resolves the device again, so results follow whichever device
        /// currently owns the source.
        /// </summary>
        public IRange InputFrequencyForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).InputFrequencyForSource(sourceIdInfo);

        public bool SupportsConfigurableDigitsDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).SupportsConfigurableDigitsDuringAutoRangeForSource(sourceIdInfo);

        public bool SupportsOffsetCompensatedOhms(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).SupportsOffsetCompensatedOhms(sourceIdInfo);

        public IList<double> DigitsOfResolutionDuringAutoRangeForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).DigitsOfResolutionDuringAutoRangeForSource(sourceIdInfo);

        public bool SupportsFetchDuringAutoRange(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).SupportsFetchDuringAutoRange(sourceIdInfo);

        public IEnumerable<AutoZeroMode> AutoZeroModesForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).AutoZeroModesForSource(sourceIdInfo);

        public int NumberOfAveragesForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).NumberOfAveragesForSource(sourceIdInfo);

        public int NumberOfLcMeasurementsToAverageForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).NumberOfLcMeasurementsToAverageForSource(sourceIdInfo);

        public IEnumerable<DCNoiseRejectionMode> DcNoiseRejectionModesForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).DcNoiseRejectionModesForSource(sourceIdInfo);

        public bool SupportsADCCalibrationForSource(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).SupportsADCCalibrationForSource(sourceIdInfo);

        public IDictionary<MeasurementType, IMeasurementCapabilities> CapabilitiesForMeasurement(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).CapabilitiesForMeasurement(sourceIdInfo);

        public double MaximumApertureTime(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).MaximumApertureTime(sourceIdInfo);

        public IEnumerable<Event> Events(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).Events(sourceIdInfo);

        public IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdInfo) => DeviceCapabilitiesForSource(sourceIdInfo).EventDestinationTerminals(sourceIdInfo);

        /// <summary>
        /// The cast throws InvalidCastException if the manager returns capabilities that do not
        /// implement the DMM interface.
        /// </summary>
        private IDeviceCapabilities DeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo) => (IDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(sourceIdInfo);

        /// <summary>
        /// Always false, so callers see debug sessions as unavailable for this instrument.
        /// </summary>
        public bool IsDebugSessionSupported()
        {
            return false;
        }

        public bool IsDebugSessionEnabled()
        {
            return false;
        }

        public bool IsDebugSessionServerOutOfProcess()
        {
            return false;
        }

        public Task SetDebugSessionEnabledAsync(bool newValue)
        {
            // Returns an already completed task; newValue is ignored.
            return Task.FromResult<object>(null!);
        }

        public Task SetDebugSessionServerOutOfProcessAsync(bool newValue)
        {
            // Like the other setter, this completes at once and discards newValue.
            return Task.FromResult<object>(null!);
        }
    }
}
