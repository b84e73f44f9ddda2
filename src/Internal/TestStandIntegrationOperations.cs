using NationalInstruments.InstrumentFramework.TestStandIntegration;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// TestStand integration operations.
    /// </summary>
    internal sealed class TestStandIntegrationOperations : BaseTestStandIntegrationOperations<InstrumentMemento, IDriverOperations>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TestStandIntegrationOperations"/> class.
        /// </summary>
        /// <param name="memento">The memento being wrapped.</param>
        /// <param name="driverOperations">The driver operations object.</param>
        public TestStandIntegrationOperations(InstrumentMemento memento, IDriverOperations driverOperations) :
            base(memento, driverOperations)
        {
        }

        /// <summary>
        /// This function returns a collection of data that is needed in order to create the export information object for TestStand.
        /// </summary>
        /// <param name="canExport">Indicates whether the instrument can exported or not.</param>
        /// <param name="exportErrorMessage">error message if the instrument cannot be exported.</param>
        /// <returns>Collection of export information.</returns>
        override protected IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage)
        {
            var testStandSessionExportInformation = new List<ITestStandSessionExportInformation>();
            // Disabled channels are left out, so they get no session export entry.
            foreach (var channel in Memento.Channels.Where(c => c.Enabled.CurrentValue))
            {
                // The device is looked up from the channel source to describe the session's
                // hardware.
                string deviceName = channel.Source.CurrentValue.GetDeviceNameFromChannelSource();
                IDeviceInformation deviceInformation = DeviceManager.GetDeviceInformation(deviceName);

                // For the NI-DMM, sessions are not retrieved on a per-channel basis, so we leave the channel argument empty
                string channelName = "";

                // One entry per enabled channel, so two enabled channels on one device give two
                // entries with the same device information.
                testStandSessionExportInformation.Add(
                    new TestStandSessionExportInformation(
                        deviceInformation,
                        canExport,
                        exportErrorMessage,
                        "NI-DMM",
                        channel.Source.CurrentValue,
                        channelName));
            }
            return testStandSessionExportInformation;
        }

        /// <summary>
        /// Collects the attribute display information for TestStand export.
        /// </summary>
        override protected IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport()
        {
            // Power line frequency is the only session-level attribute exported.
            return new[]
            {
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Memento.PowerLineFrequency.CurrentValueAsString, Resources.Strings.PowerLineFrequency)
            };
        }
    }
}
