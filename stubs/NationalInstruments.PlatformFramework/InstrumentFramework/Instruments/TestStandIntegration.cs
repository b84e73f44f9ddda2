// Stand-in for InstrumentStudio's SDK: export to TestStand, the sessions and settings a test step takes from the instrument.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.TestStandIntegration;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// A setting as shown to TestStand: its value and name, and the channel it belongs to (empty for the instrument).
    /// </summary>
    public interface IAttributeDisplayInformation
    {
        string Value { get; }

        string Name { get; }

        string Channel { get; }
    }

    public static class AttributeDisplayInformationFactory
    {
        public static IAttributeDisplayInformation CreateAttributeDisplayInformation(string value, string name) =>
            new AttributeDisplayInformation(value, name, string.Empty);

        public static IAttributeDisplayInformation CreateChannelAttributeDisplayInformation(string value, string name, string channel) =>
            new AttributeDisplayInformation(value, name, channel);

        private sealed class AttributeDisplayInformation : IAttributeDisplayInformation
        {
            public AttributeDisplayInformation(string value, string name, string channel)
            {
                Value = value;
                Name = name;
                Channel = channel;
            }

            public string Value { get; }

            public string Name { get; }

            public string Channel { get; }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.TestStandIntegration
{
    /// <summary>
    /// A driver session that a TestStand step can use.
    /// </summary>
    public interface ITestStandSessionExportInformation
    {
        bool CanExport { get; }

        string ExportErrorMessage { get; }

        string DriverName { get; }

        string Source { get; }

        string Channel { get; }
    }

    public sealed class TestStandSessionExportInformation : ITestStandSessionExportInformation
    {
        public TestStandSessionExportInformation(IDeviceInformation deviceInformation, bool canExport, string exportErrorMessage, string driverName, string source, string channel)
        {
            CanExport = canExport;
            ExportErrorMessage = exportErrorMessage;
            DriverName = driverName;
            Source = source;
            Channel = channel;
        }

        public bool CanExport { get; }

        public string ExportErrorMessage { get; }

        public string DriverName { get; }

        public string Source { get; }

        public string Channel { get; }
    }

    public interface ITestStandIntegrationOperations
    {
        IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation();

        /// <summary>The instrument's settings, then those of each enabled channel.</summary>
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();
    }

    public abstract class BaseTestStandIntegrationOperations<TMemento, TDriverOperations> : ITestStandIntegrationOperations
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        protected BaseTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations)
        {
            Memento = memento;
        }

        protected TMemento Memento { get; }

        protected IDeviceManager DeviceManager => Memento.DeviceManager;

        public IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation() =>
            OnCollectTestStandSessionExportInformation(true, string.Empty);

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport() =>
            CollectSessionAttributesForTestStandExport().Concat(Memento.Channels.Where(channel => channel.Enabled.CurrentValue).SelectMany(channel => channel.CollectAttributesForTestStandExport()));

        protected abstract IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage);

        protected abstract IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport();
    }
}
