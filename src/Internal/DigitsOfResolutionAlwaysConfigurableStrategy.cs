using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Digits Of resolution is configurable in monitor mode as well as in the control mode.
    /// Hence, the digits of resolution value should be the same for both modes.
    /// </summary>
    internal sealed class DigitsOfResolutionAlwaysConfigurableStrategy : IDigitsOfResolutionUpdateStrategy
    {
        /// <summary>
        /// Rounding example for the display label: a resolution of 6.5 gives 7 and 5.5 gives 6,
        /// because midpoints round away from zero.
        /// </summary>
        public void GetSupportedDigitsOfResolution(SourceIdentificationInformation sourceIdInfo, BaseMeasurementStrategy activeMeasurementStrategy, IDeviceCapabilities deviceCapabilities, out double desiredValueForDigitsOfResolution, out IDictionary<double, string> supportedEnumValuePairs)
        {
            // The indexer throws KeyNotFoundException if the active measurement type has no
            // capabilities. Unlike the default strategy, there is no fallback here.
            var supportedDigitsOfResolution = deviceCapabilities.CapabilitiesForMeasurement(sourceIdInfo)[activeMeasurementStrategy.MeasurementType].DigitsOfResolution.ToList();
            // The current value is kept, so the same setting carries across monitor and control
            // modes.
            desiredValueForDigitsOfResolution = activeMeasurementStrategy.DigitsOfResolution.CurrentValue;

            supportedEnumValuePairs = new Dictionary<double, string>();
            // Custom is always added, whatever SupportsDigitsOfResolution says.
            supportedEnumValuePairs.Add(Constants.CustomDigitsOfResolutionValue, Strings.Custom);

            foreach (var digitsOfResolution in supportedDigitsOfResolution)
            {
                // Displayed digits = no of digits - 0.5
                string displayLabel = string.Format(Resources.Strings.DigitsOfResolutionValue, DefaultDigitsOfResolutionStrategy.NumberOfDigitsFromResolution(digitsOfResolution - Constants.DigitsOfResolutionRoundingFactor));
                supportedEnumValuePairs.Add(digitsOfResolution, displayLabel);
            }
        }

        public void UpdateDigitsOfResolutionAttributeAccess(IEnumAttribute<double> digitsOfResolutionAttribute)
        {
            // More than 2 values since additional option of Custom DoR can be present
            if (digitsOfResolutionAttribute.SupportedEnumValueInformationPairs.Count <= 2)
            {
                digitsOfResolutionAttribute.MarkReadOnly();
            }
            else
            {
                digitsOfResolutionAttribute.UpdateReadWriteAccess();
            }
        }
    }
}
