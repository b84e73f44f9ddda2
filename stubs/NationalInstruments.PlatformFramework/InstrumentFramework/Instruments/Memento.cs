// Stand-in for InstrumentStudio's SDK: an instrument's memento, the configuration it holds in memory with its channels.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IInstrumentMemento : IChannelCollection
    {
        IEnumerable<IChannel> Channels { get; }

        /// <summary>The objects holding attributes of the whole instrument, e.g. the axis configurations.</summary>
        IEnumerable<object> AttributeSources { get; }
    }

    public abstract class BaseInstrumentMemento : IInstrumentMemento
    {
        private readonly List<IChannel> _channels = new List<IChannel>();

        protected BaseInstrumentMemento(
            string instrumentName,
            MonitorMode monitorMode,
            IChannelQueueManager channelQueueManager,
            EmptyDisplaySettings displaySettings,
            DebugConfiguration debugConfiguration,
            IDriverAttributeFactory driverAttributeFactory,
            INameValidator nameValidator,
            IQueryService instrumentServices,
            IDeviceManager deviceManager)
        {
            MonitorMode = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ImmediateDuringIdleOnly,
                new HelpSource("Instrument.MonitorMode"),
                new Dictionary<MonitorMode, string> { { Converters.MonitorMode.ControlMode, nameof(Converters.MonitorMode.ControlMode) }, { Converters.MonitorMode.MonitorMode, nameof(Converters.MonitorMode.MonitorMode) } },
                monitorMode);
            DebugStatus = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ImmediateDuringIdleOnly,
                new HelpSource("Instrument.DebugStatus"),
                new Dictionary<DebugStatus, string> { { Converters.DebugStatus.StandaloneMode, nameof(Converters.DebugStatus.StandaloneMode) }, { Converters.DebugStatus.ControllerMode, nameof(Converters.DebugStatus.ControllerMode) } },
                Converters.DebugStatus.StandaloneMode);
            ChannelQueueManager = channelQueueManager;
            DebugConfiguration = debugConfiguration;
            NameValidator = nameValidator;
            InstrumentServices = instrumentServices;
            DeviceManager = deviceManager;
        }

        public IEnumAttribute<MonitorMode> MonitorMode { get; }

        public IEnumAttribute<DebugStatus> DebugStatus { get; }

        public DebugConfiguration DebugConfiguration { get; }

        public IDeviceManager DeviceManager { get; }

        public IEnumerable<IChannel> Channels => _channels;

        public IEnumerable<object> AttributeSources => AttributeSourceManagers.SelectMany(manager => manager.AttributeSources);

        /// <summary>The site of the pin map the user chose.</summary>
        public int ChosenSite => 0;

        public abstract bool CanAddChannel { get; }

        public abstract bool CanRemoveChannel { get; }

        public abstract bool CanEnableDisableChannel { get; }

        public abstract string ChannelType { get; }

        public abstract int PreferredNumberOfChannels { get; }

        internal IEnumerable<IAttributeSourceManager> AttributeSourceManagers { get; set; } = Enumerable.Empty<IAttributeSourceManager>();

        protected IChannelQueueManager ChannelQueueManager { get; }

        protected INameValidator NameValidator { get; }

        protected IQueryService InstrumentServices { get; }

        protected IEnumerable<IDeviceDiscoveryObserver> HardwareChannels => _channels.OfType<IDeviceDiscoveryObserver>();

        protected abstract string ChannelNameFormat { get; }

        protected abstract string ChannelAliasFormat { get; }

        protected abstract IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers { get; }

        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        public abstract void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);

        public abstract void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);

        public abstract void OnChannelsRelinked(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation, string oldDeviceName, string newDeviceName);

        /// <summary>Exports the configuration to the container, or imports it from there.</summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export) =>
            ExchangeMementoConfiguration(lexicon, container, export);

        /// <summary>Adds a channel for the source, named after the first position whose name no channel has; its alias is the plug-in's prefix and that number.</summary>
        internal IChannel AddChannel(string source, DevicePresence devicePresence)
        {
            var channelIndex = Enumerable.Range(0, _channels.Count + 1)
                .First(index => _channels.All(channel => channel.Name.CurrentValue != string.Format(ChannelNameFormat, index + 1)));
            var channel = CreateChannel(
                string.Format(ChannelNameFormat, channelIndex + 1),
                ChannelAliasFormat + (channelIndex + 1),
                channelIndex,
                this,
                new ChannelSpecification(source, devicePresence));
            _channels.Add(channel);
            return channel;
        }

        internal void RemoveChannel(IChannel channel) => _channels.Remove(channel);

        internal void UpdateAttributeAccess(bool initialize) => UpdateAttributeAccessInternal(initialize);

        protected bool IsDeviceNamePresentInChannelCollection(string deviceName) =>
            _channels.Any(channel => channel.Source.CurrentValue.GetDeviceNameFromChannelSource() == deviceName);

        /// <summary>Tells the device discovery observers (the plug-in's, e.g. the hardware channels) of the devices present.</summary>
        protected internal void UpdateDevicePresenceForChannels(DeviceListInformation deviceListInformation)
        {
            foreach (var observer in DeviceDiscoveryObservers)
            {
                observer.UpdateDevicePresence(deviceListInformation);
            }
        }

        protected abstract void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedAttributes();

        protected abstract IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification);

        protected abstract void UpdateAttributeAccessInternal(bool initialize);

        private sealed class ChannelSpecification : IChannelSpecification
        {
            public ChannelSpecification(string source, DevicePresence devicePresence)
            {
                Source = source;
                DevicePresence = devicePresence;
            }

            public string Source { get; }

            public string ProductIdentifier => string.Empty;

            public DevicePresence DevicePresence { get; }
        }
    }
}
