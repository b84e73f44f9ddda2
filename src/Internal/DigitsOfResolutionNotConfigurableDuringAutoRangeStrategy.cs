/*
 * Supplies the digits of resolution choices used while auto range is on. The choices come from the
 * device's auto range list for the source, not from per-measurement capabilities, and no Custom
 * entry is added. The current value is kept only if that list contains it.
 */
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// The digits of resolution setting is not configurable while Auto Range is on.
    /// </summary>
    internal sealed class DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy : IDigitsOfResolutionUpdateStrategy
    {
        public void GetSupportedDigitsOfResolution(SourceIdentificationInformation sourceIdInfo, BaseMeasurementStrategy activeMeasurementStrategy, IDeviceCapabilities deviceCapabilities, out double desiredValueForDigitsOfResolution, out IDictionary<double, string> supportedEnumValuePairs)
        {
            var supportedDigitsOfResolution = deviceCapabilities.DigitsOfResolutionDuringAutoRangeForSource(sourceIdInfo);
            desiredValueForDigitsOfResolution = activeMeasurementStrategy.DigitsOfResolution.CurrentValue;

            supportedEnumValuePairs = new Dictionary<double, string>();

            // For example, with a list of 5.5 and 6.5 and a current value of 7.5, the value
            // becomes 5.5. First throws if the list is empty.
            desiredValueForDigitsOfResolution = (!supportedDigitsOfResolution.Contains(desiredValueForDigitsOfResolution)) ? supportedDigitsOfResolution.First() : desiredValueForDigitsOfResolution;

            foreach (var digitsOfResolution in supportedDigitsOfResolution)
            {
                // Displayed digits = no of digits - 0.5
                string displayLabel = string.Format(Resources.Strings.DigitsOfResolutionValue, DefaultDigitsOfResolutionStrategy.NumberOfDigitsFromResolution(digitsOfResolution - Constants.DigitsOfResolutionRoundingFactor));
                // Dictionary.Add throws if the auto range list contains the same value twice.
                supportedEnumValuePairs.Add(digitsOfResolution, displayLabel);
            }
        }

        /// <summary>
        /// Because no Custom entry is added, a single choice already means nothing can be changed.
        /// So the attribute becomes read-only with zero or one entry and writable with two or more.
        /// </summary>
        public void UpdateDigitsOfResolutionAttributeAccess(IEnumAttribute<double> digitsOfResolutionAttribute)
        {
            // More than 1 value since only more than one digits of resolution is configurable
            if (digitsOfResolutionAttribute.SupportedEnumValueInformationPairs.Count <= 1)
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
