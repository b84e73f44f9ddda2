using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// This digits of resolution strategy will be used if
    /// there is no other strategy defined. This strategy will
    /// add custom value of -1 in the selection list for the
    /// digits of resolution attribute and mark it as read/write.
    /// </summary>
    internal class DefaultDigitsOfResolutionStrategy : IDigitsOfResolutionUpdateStrategy
    {
        /// <summary>
        /// Gets the number of digits on display depending on the digits of resolution value.
        /// </summary>
        /// <param name="digitsOfResolution">The value of digits of resolution.</param>
        public static int NumberOfDigitsFromResolution(double digitsOfResolution)
        {
            // Displayed digits = no of digits - 0.5
            return (int)Math.Round(digitsOfResolution, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Gets the supported digits of resolution list and the supported
        /// enum value pairs from the device capabilities for this instrument families.
        /// </summary>
        /// <param name="sourceIdInfo">The source identification information.</param>
        /// <param name="activeMeasurementStrategy">The measurement strategy for which the digits of resolution need to be updated.</param>
        /// <param name="deviceCapabilities">Device specific capabilities for this instrument family.</param>
        /// <param name="desiredValueForDigitsOfResolution">The current digits of resolution will continue to be used if the new list contains it.</param>
        /// <param name="supportedEnumValuePairs">The new list of enum strings with their values.</param>
        public virtual void GetSupportedDigitsOfResolution(SourceIdentificationInformation sourceIdInfo, BaseMeasurementStrategy activeMeasurementStrategy, IDeviceCapabilities deviceCapabilities, out double desiredValueForDigitsOfResolution, out IDictionary<double, string> supportedEnumValuePairs)
        {
            // If the active measurement type has no capabilities, the first measurement's
            // capabilities are used instead. First() throws if the source has no capabilities at
            // all.
            IMeasurementCapabilities measurementSpecificCapabilities = deviceCapabilities.CapabilitiesForMeasurement(sourceIdInfo).TryGetValue(activeMeasurementStrategy.MeasurementType, out var capability) ? capability : deviceCapabilities.CapabilitiesForMeasurement(sourceIdInfo).First().Value;
            var supportedDigitsOfResolution = measurementSpecificCapabilities.DigitsOfResolution.ToList();
            // The desired value starts at the capability default, not the attribute's current
            // value.
            desiredValueForDigitsOfResolution = measurementSpecificCapabilities.DefaultDigitsOfResolution;

            supportedEnumValuePairs = new Dictionary<double, string>();
            if (activeMeasurementStrategy.SupportsDigitsOfResolution)
            {
                // The Custom entry is added only when the measurement supports digits of
                // resolution. Add throws if a listed resolution equals the custom value.
                supportedEnumValuePairs.Add(Constants.CustomDigitsOfResolutionValue, Strings.Custom);
            }

            foreach (var digitsOfResolution in supportedDigitsOfResolution)
            {
                // Displayed digits = no of digits - 0.5
                string displayLabel = string.Format(Resources.Strings.DigitsOfResolutionValue, NumberOfDigitsFromResolution(digitsOfResolution - Constants.DigitsOfResolutionRoundingFactor));
                // A repeated resolution value in the capabilities makes Add throw
                // ArgumentException.
                supportedEnumValuePairs.Add(digitsOfResolution, displayLabel);
            }

            // With nothing to list, a NaN entry with an empty label keeps the dictionary
            // non-empty. The desired value is set to NaN so it matches that single key. That
            // single entry then makes UpdateDigitsOfResolutionAttributeAccess mark the attribute
            // read-only.
            if (supportedEnumValuePairs.Count == 0)
            {
                supportedEnumValuePairs.Add(double.NaN, "");
                desiredValueForDigitsOfResolution = double.NaN;
            }
        }

        /// <summary>
        /// Set the access setting for the digits of resolution eum attribute.
        /// </summary>
        /// <param name="digitsOfResolutionAttribute">The digits of resolution attribute</param>
        public void UpdateDigitsOfResolutionAttributeAccess(IEnumAttribute<double> digitsOfResolutionAttribute)
        {
            // More than 1 values since additional option of Custom DoR can be present
            if (digitsOfResolutionAttribute.SupportedEnumValueInformationPairs.Count > 1)
            {
                // For example, Custom plus one resolution gives a count of 2, which makes the
                // attribute read/write.
                digitsOfResolutionAttribute.UpdateReadWriteAccess();
            }
            else
            {
                digitsOfResolutionAttribute.MarkReadOnly();
            }
        }
    }
}
