// Stand-in for InstrumentStudio's SDK: channels, the collection that holds them, and the hardware channel a source of a device backs.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.Semiconductor.Specifications;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IChannel
    {
        IStringAttribute Name { get; }

        IBooleanAttribute Enabled { get; }

        IEnumAttribute<string> Source { get; }

        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    /// <summary>
    /// Holds channels (the instrument's memento).
    /// </summary>
    public interface IChannelCollection
    {
    }

    /// <summary>
    /// Told of the channels added to and removed from the collection, and of those shown anew after their device came back.
    /// </summary>
    public interface IChannelCollectionObserver
    {
        void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);

        void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);

        void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);
    }

    /// <summary>
    /// Queues the adding and removing of channels.
    /// </summary>
    public interface IChannelQueueManager
    {
    }

    /// <summary>
    /// What a new channel is made for.
    /// </summary>
    public interface IChannelSpecification
    {
        string Source { get; }

        string ProductIdentifier { get; }

        DevicePresence DevicePresence { get; }
    }

    /// <summary>
    /// Told of the sources found while looking for a channel's source.
    /// </summary>
    public delegate void SourceSearchNotificationHandler(string source);

    /// <summary>
    /// A connection of the pin map: a pin wired to a channel of an instrument.
    /// </summary>
    public interface IConnection
    {
        string Channel { get; }

        IPinMapInstrument Instrument { get; }
    }

    public interface IPinMapInstrument
    {
        string InstrumentType { get; }
    }

    public sealed class HardwareChannelConstructorParameters<TCapabilities>
    {
        public HardwareChannelConstructorParameters(
            string name,
            string alias,
            string source,
            int channelIndex,
            IChannelCollection channelCollection,
            INameValidator nameValidator,
            string productIdentifier,
            DevicePresence devicePresence,
            TCapabilities capabilities,
            IQueryService instrumentServices)
        {
            Name = name;
            Alias = alias;
            Source = source;
            ChannelIndex = channelIndex;
            DevicePresence = devicePresence;
            Capabilities = capabilities;
            InstrumentServices = instrumentServices;
        }

        public string Name { get; }

        public string Alias { get; }

        public string Source { get; }

        public int ChannelIndex { get; }

        public DevicePresence DevicePresence { get; }

        public TCapabilities Capabilities { get; }

        public IQueryService InstrumentServices { get; }
    }

    /// <summary>
    /// A channel backed by a source of a device: holds its source, the device's capabilities and presence,
    /// and its plot settings; the plug-in configures the driver through <see cref="ConfigureChannel"/>.
    /// </summary>
    public abstract class HardwareChannel<TDriverOperations, TCapabilities> : IChannel, IDeviceDiscoveryObserver
        where TDriverOperations : IDriverOperations
        where TCapabilities : IDeviceCapabilities
    {
        protected HardwareChannel(HardwareChannelConstructorParameters<TCapabilities> parameters)
        {
            Name = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.Name"), parameters.Name);
            Alias = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.Alias"), parameters.Alias);
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.Enabled"), true);
            PlotColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.PlotColor"), "#FF000000");
            PlotThickness = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.PlotThickness"), UnitsFactory.CreateMetricUnits(Units.None), 1, 10, 1);
            PlotVisible = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.PlotVisible"), true);
            DeviceCapabilities = parameters.Capabilities;
            DevicePresence = parameters.DevicePresence;
            PinMapService = parameters.InstrumentServices.PinMapService;
        }

        protected HardwareChannel(HardwareChannel<TDriverOperations, TCapabilities> clone, IChannelCollection channelCollection)
        {
            Name = clone.Name.Duplicate();
            Alias = clone.Alias.Duplicate();
            Enabled = clone.Enabled.Duplicate();
            PlotColor = clone.PlotColor.Duplicate();
            PlotThickness = clone.PlotThickness.Duplicate();
            PlotVisible = clone.PlotVisible.Duplicate();
            DeviceCapabilities = clone.DeviceCapabilities;
            DevicePresence = clone.DevicePresence;
            PinMapService = clone.PinMapService;
        }

        public IStringAttribute Name { get; }

        public IStringAttribute Alias { get; }

        public IBooleanAttribute Enabled { get; }

        public IStringAttribute PlotColor { get; }

        public IIntegerAttribute PlotThickness { get; }

        public IBooleanAttribute PlotVisible { get; }

        public abstract IEnumAttribute<string> Source { get; protected set; }

        public abstract IEnumAttribute<string> ActiveFunction { get; protected set; }

        public TCapabilities DeviceCapabilities { get; }

        public DevicePresence DevicePresence { get; private set; }

        public SourceIdentificationInformation SourceIdInfo => new SourceIdentificationInformation(Source.CurrentValue);

        public DeviceIdentifier DeviceIdInfo => new DeviceIdentifier(Source.CurrentValue.GetDeviceNameFromChannelSource());

        /// <summary>Whether the channel passes the user's pin and site filter; without a pin map, all do.</summary>
        public bool MatchesUserFilter => true;

        public PinSiteConfiguration PinSiteConfiguration { get; protected set; }

        protected IPinMapService PinMapService { get; }

        protected abstract Predicate<string> ShouldConsiderSource { get; }

        protected abstract bool PreventRenamesWhenPidsAreDifferent { get; }

        protected abstract bool UpdateSourceDropDownOnForceRename { get; }

        protected abstract bool AllowAutomaticSourceSwitchWhenSourceUnsupported { get; }

        public abstract IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        public abstract IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange();

        public abstract IChannel Duplicate(IChannelCollection channelCollection);

        /// <summary>Shows the channel's alias in the first tier of the settings panel.</summary>
        public void AddChannelNameToTier1SettingsPanel(ISettingsPanelViewModelAttributeBuilder builder) =>
            builder.AddItem(Alias.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty));

        public virtual bool MatchesPinMapConnection(IConnection connection) => connection.Channel == Source.CurrentValue;

        /// <summary>Configures the driver for this channel.</summary>
        public void Configure(TDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType) =>
            ConfigureChannel(driverOperations, null, updateInformation, preferredSessionType);

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export) =>
            ExchangeHardwareChannelConfiguration(lexicon, container, export);

        public void UpdateDevicePresence(DeviceListInformation deviceListInformation)
        {
            DevicePresence = deviceListInformation.DeviceManager.GetDeviceInformation(DeviceIdInfo).DevicePresence;
            UpdateSourceAttribute();
            OnDiscoveredChannelsChanged();
        }

        /// <summary>Creates the source attribute; <see cref="UpdateSourceAttribute"/> then offers the supported sources.</summary>
        protected IEnumAttribute<string> CreateSourceAttribute(string source, UpdateBehavior updateBehavior) =>
            AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, updateBehavior, new HelpSource("Channel.Source"), new Dictionary<string, string> { { source, source } }, source);

        protected void UpdateSourceAttribute() =>
            Source.UpdateSupportedEnumValuePairsAndValue(GetSupportedSources().Union(new[] { Source.CurrentValue }).ToDictionary(source => source, source => source), Source.CurrentValue);

        /// <summary>Called when the user's pin map preferences change; without a pin map there is nothing to do.</summary>
        protected void OnPinSiteAwarePreferencesChanged(IChannel channel)
        {
        }

        /// <summary>Called when the user's site filter changes; without a pin map there is nothing to do.</summary>
        protected void OnSiteFilterSettingsChanged(IChannel channel, int chosenSite)
        {
        }

        protected abstract IEnumerable<string> GetSupportedSources();

        protected abstract void OnDiscoveredChannelsChanged();

        protected abstract void ConfigureChannel(TDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes();

        protected abstract void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }
}

namespace NationalInstruments.Semiconductor.Specifications
{
    using NationalInstruments.InstrumentFramework;

    /// <summary>
    /// Which pins and sites of the pin map a channel shows; without a pin map it holds nothing.
    /// </summary>
    public sealed class PinSiteConfiguration
    {
        public PinSiteConfiguration(IChannel channel, IPinMapService pinMapService, int chosenSite)
        {
        }

        public PinSiteConfiguration Duplicate() => this;

        /// <summary>Without a pin map, no attribute of the pin configuration changes the layout.</summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange() => Enumerable.Empty<IAttribute>();
    }
}
