using System.Collections.Generic;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// In the monitor mode the digits of resolution is configurable but it's not
    /// being used by the driver. Therefore in the monitor mode, the digits of resolution
    /// does not relies on the hardware.
    /// </summary>
    internal sealed class DigitsOfResolutionInMonitorModeStrategy : DefaultDigitsOfResolutionStrategy
    {
        public override void GetSupportedDigitsOfResolution(SourceIdentificationInformation sourceIdInfo, BaseMeasurementStrategy activeMeasurementStrategy, IDeviceCapabilities deviceCapabilities, out double desiredValueForDigitsOfResolution, out IDictionary<double, string> supportedEnumValuePairs)
        {
            // The value is read before the base call, so the base's hardware-derived desired value
            // is discarded.
            var currentValue = activeMeasurementStrategy.DigitsOfResolution.CurrentValue;
            base.GetSupportedDigitsOfResolution(sourceIdInfo, activeMeasurementStrategy, deviceCapabilities, out desiredValueForDigitsOfResolution, out supportedEnumValuePairs);
            // The supported pairs still come from the base; only the desired value keeps the
            // current setting.
            desiredValueForDigitsOfResolution = currentValue;
        }
    }
}
