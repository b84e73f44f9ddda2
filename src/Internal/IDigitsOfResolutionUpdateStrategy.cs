using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Decides which digits of resolution a measurement offers and whether they can be changed.
    /// </summary>
    internal interface IDigitsOfResolutionUpdateStrategy
    {
        /// <summary>
        /// Reports which digits of resolution the active measurement and device allow, as
        /// value-to-label pairs, and the value to select among them.
        /// </summary>
        void GetSupportedDigitsOfResolution(SourceIdentificationInformation sourceIdInfo, BaseMeasurementStrategy activeMeasurementStrategy, IDeviceCapabilities deviceCapabilities, out double desiredValueForDigitsOfResolution, out IDictionary<double, string> supportedEnumValuePairs);

        void UpdateDigitsOfResolutionAttributeAccess(IEnumAttribute<double> digitsOfResolutionAttribute);
    }
}
