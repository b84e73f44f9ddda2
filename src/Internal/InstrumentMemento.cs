/*
 * Holds the multimeter's in-memory configuration: channels, power line frequency, run/stop state,
 * axis configurations and two display container attribute sets. The constructor builds these
 * attributes and a device discovery filter wired to this memento's own methods, and CreateChannel
 * passes the shared power line frequency, monitor mode, debug status and site attributes into
 * every channel it makes. Configuration import and export run through ExchangeMementoConfiguration
 * in a fixed order, after which double axis configurations have their allowed metric prefixes
 * taken from the channel they match. Channel count is capped by the number of sources across all
 * devices.
 */
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    using NationalInstruments.Core;
    using NationalInstruments.InstrumentFramework.Axis;
    using NationalInstruments.InstrumentFramework.Debug;
    using NationalInstruments.InstrumentFramework.Resources;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Strings = NationalInstruments.InstrumentFramework.Dmm.Resources.Strings;

    /// <summary>
    /// This class is the "memento" of the dmm,
    /// that maintains in memory the current configuration
    /// of the dmm device or simulated device.
    /// </summary>
    internal sealed class InstrumentMemento :
        BaseInstrumentMemento
    {
        /// <summary>
        /// Format for generated channel names, filled with a value by the base class.
        /// </summary>
        private const string UnlocalizedChannelNameFormat = "DMM {0}"; // DMM is a fixed name, should not be localized.

        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Capabilities combined over every device the manager knows; they cap CanAddChannel and
        /// are handed to each channel.
        /// </summary>
        private readonly IDeviceCapabilities _compositeDeviceCapabilities;
        /// <summary>
        /// The filter calls back into this memento to decide whether a device name is in the
        /// channel collection and which update behavior applies.
        /// </summary>
        private readonly DeviceDiscoveryNotificationFilter _notificationFilter;

        public InstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory,
            INameValidator nameValidator,
            IAxisConfigurationManager axisConfigurationManager,
            IQueryService instrumentServices)
            : base(
            Strings.Dmm,
            Converters.MonitorMode.ControllerMode,
            channelQueueManager,
            new EmptyDisplaySettings(),
            new DebugConfiguration(),
            driverAttributeFactory,
            nameValidator,
            instrumentServices,
            deviceManager)
        {
            _deviceManager = deviceManager;
            _compositeDeviceCapabilities = new CompositeDeviceCapabilities(deviceManager);

            // The run/stop attribute starts at Run.
            RunStopContent = CreateRunStopContentAttribute(NationalInstruments.InstrumentFramework.Dmm.Internal.RunStopContent.Run);

            PowerLineFrequency = CreatePowerLineFrequencyAttribute();
            AxisConfigurationManager = axisConfigurationManager;
            _notificationFilter = new DeviceDiscoveryNotificationFilter(IsDeviceNamePresentInChannelCollection, GetUpdateBehaviorForDeviceDiscoveryEvent);

            // The chart and statistics areas each get their own display container attributes,
            // which are included in synchronization and in configuration exchange.
            ChartAreaDisplayContainerAttributes = new DisplayContainerAttributes(600d);
            StatisticsAreaDisplayContainerAttributes = new DisplayContainerAttributes(150d);
        }

        /// <summary>
        /// Gets or sets the power line frequency user specified preference.
        /// </summary>
        public static PowerLineFrequency DefaultPowerLineFrequency
        {
            get
            {
                // The stored preference is read on each get, with sixty hertz as the fallback when
                // none is stored.
                return PreferencesHelper.GetPreference(typeof(PowerLineFrequency), Constants.DmmPowerLineFrequency, NationalInstruments.InstrumentFramework.Dmm.PowerLineFrequency.SixtyHertz);
            }

            set
            {
                PreferencesHelper.SetPreference(typeof(PowerLineFrequency), Constants.DmmPowerLineFrequency, value);
            }
        }

        /// <summary>
        /// Gets or sets the power line frequency attribute.
        /// </summary>
        public IEnumAttribute<PowerLineFrequency> PowerLineFrequency { get; private set; }

        /// <summary>
        /// Gets the RunStopContent.
        /// </summary>
        public IEnumAttribute<RunStopContent> RunStopContent { get; private set; }

        /// <summary>
        /// Gets the AxisConfigurationManager.
        /// </summary>
        public IAxisConfigurationManager AxisConfigurationManager { get; }

        /// <summary>
        /// Gets the filter for device discovery events.
        /// </summary>
        public IDeviceDiscoveryNotificationFilter NotificationFilter => _notificationFilter;

        /// <summary>
        /// Gets Shared widget configuration attributes.
        /// </summary>
        public IEnumerable<AxisConfiguration> AxisConfigurations => AttributeSources.OfType<AxisConfiguration>();

        /// <summary>
        /// Gets the double axis configuration attributes which have been added.
        /// </summary>
        public IEnumerable<DoubleAxisConfiguration> DoubleAxisConfigurations => AttributeSources.OfType<DoubleAxisConfiguration>();

        /// <summary>
        /// Gets the time axis configuration attributes which have been added.
        /// </summary>
        public IEnumerable<TimeAxisConfiguration> TimeAxisConfigurations => AttributeSources.OfType<TimeAxisConfiguration>();

        /// <summary>
        /// Gets the statistics area display container attributes.
        /// </summary>
        public DisplayContainerAttributes StatisticsAreaDisplayContainerAttributes
        {
            get;
        }

        /// <summary>
        /// Gets the chart area display container attributes.
        /// </summary>
        public DisplayContainerAttributes ChartAreaDisplayContainerAttributes
        {
            get;
        }

        public override bool CanAddChannel
        {
            get
            {
                // Adding is allowed while there are fewer channels than sources across all
                // devices; e.g. two channels and three sources allow one more.
                return Channels.Count() < _compositeDeviceCapabilities.Sources.Count();
            }
        }

        public override bool CanRemoveChannel
        {
            get
            {
                return true;
            }
        }

        public override bool CanEnableDisableChannel
        {
            get
            {
                return true;
            }
        }

        public override string ChannelType
        {
            get
            {
                return InstrumentFramework.Resources.Strings.Input;
            }
        }

        public override int PreferredNumberOfChannels
        {
            get
            {
                // No practical limit is asked for here; CanAddChannel still caps channels at the
                // source count.
                return int.MaxValue;
            }
        }

        protected override string ChannelNameFormat
        {
            get
            {
                return UnlocalizedChannelNameFormat;
            }
        }

        protected override string ChannelAliasFormat
        {
            get
            {
                return Strings.ChannelPrefix;
            }
        }

        protected override IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers
        {
            get
            {
                // Hardware channels are the ones told about device discovery events.
                return HardwareChannels;
            }
        }

        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents
        {
            get
            {
                return _notificationFilter;
            }
        }

        /// <summary>
        /// Gets the update behavior for device discovery event. If instrument mode is monitor or debug status is off, updates happen during idle only.
        /// Otherwise device list content is appended on all channels.
        /// </summary>
        /// <param name="devicesInvolvedInDiscoveryEvent">The devices involved in discovery event.</param>
        /// <returns>Update behavior for device discovery event.</returns>
        public UpdateBehavior GetUpdateBehaviorForDeviceDiscoveryEvent(IEnumerable<DeviceIdentifier> devicesInvolvedInDiscoveryEvent)
        {
            // The device list is not read. Monitor mode or debug status off gives DuringIdleOnly;
            // otherwise AppendDeviceListContent, e.g. controller mode with debug status on
            // appends.
            return MonitorMode.CurrentValue == Converters.MonitorMode.MonitorMode || DebugStatus.CurrentValue == Converters.DebugStatus.DebugStatusOff ?
                UpdateBehavior.DuringIdleOnly : UpdateBehavior.AppendDeviceListContent;
        }

        public override void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            // Adding and removing channels both refresh device presence from the supplied device
            // list information.
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        public override void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        public override void OnChannelsRelinked(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation, string oldDeviceName, string newDeviceName)
        {
            // In case of Dmm nothing needs to be done when devices are relinked.
        }

        protected override void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws InvalidCastException unless the lexicon is the multimeter
            // ConfigurationLexicon, which the instrument's CreateConfigurationLexicon returns.
            var specificLexicon = (ConfigurationLexicon)lexicon;
            // Channels are exchanged first, so the axis dependency refresh at the end sees both
            // the channels and the axis configurations.
            lexicon.ExchangeConfiguration(container, lexicon.Channels, Channels.Cast<Channel>().ToList(), export, ChannelQueueManager);

            lexicon.ExchangeConfiguration(container, specificLexicon.PowerLineFrequency, PowerLineFrequency, export);

            lexicon.ExchangeConfiguration(container, ConfigurationLexicon.AxisConfiguration, AxisConfigurations, AxisConfigurationManager, export);

            lexicon.ExchangeConfiguration(container, specificLexicon.ChartsDisplayContainer, ChartAreaDisplayContainerAttributes, export);
            lexicon.ExchangeConfiguration(container, specificLexicon.StatisticsDisplayContainer, StatisticsAreaDisplayContainerAttributes, export);

            // Runs after every exchange, import or export, so prefix limits follow the channels'
            // active measurement strategies.
            ExchangeAxisConfigurationDependenciesOnChannel();
        }

        /// <summary>
        /// Collects all attributes to synchronize in addition to the basic synchronized attributes.
        /// </summary>
        /// <returns>
        /// The additional synchronized attributes.
        /// </returns>
        protected override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // Run/stop state and power line frequency are added to the base synchronized set,
            // followed by each display container's own attributes.
            var synchronizedAttributes = new List<IAttribute>
            {
                RunStopContent,
                PowerLineFrequency
            };

            synchronizedAttributes.AddRange(ChartAreaDisplayContainerAttributes.CollectSynchronizedAttributes());
            synchronizedAttributes.AddRange(StatisticsAreaDisplayContainerAttributes.CollectSynchronizedAttributes());

            return synchronizedAttributes;
        }

        protected override IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification)
        {
            // Every channel receives the same power line frequency, monitor mode, debug status and
            // site attributes, so changes to them are seen by all channels.
            return new Channel(new HardwareChannelConstructorParameters<IDeviceCapabilities>(name, alias, specification.Source, channelIndex, channelCollection, NameValidator, specification.ProductIdentifier, specification.DevicePresence, _compositeDeviceCapabilities, InstrumentServices), PowerLineFrequency, MonitorMode, DebugStatus, ChosenSite);
        }

        protected override void UpdateAttributeAccessInternal(bool initialize)
        {
            // Each channel refreshes three kinds of access in turn, passing this memento where the
            // channel needs instrument state.
            foreach (Channel channel in Channels)
            {
                channel.UpdateInactiveInControllerModeAccess(this);
                channel.UpdateAttributeAccessOfDigitsOfResolution(this);
                channel.UpdateAttributeAccessForMeasurementStrategyAttributes();
            }
        }

        private static IEnumAttribute<PowerLineFrequency> CreatePowerLineFrequencyAttribute()
        {
            var powerLineFrequencyOptions = new Dictionary<PowerLineFrequency, string>
            {
                { NationalInstruments.InstrumentFramework.Dmm.PowerLineFrequency.FiftyHertz, Strings.FiftyHertz },
                { NationalInstruments.InstrumentFramework.Dmm.PowerLineFrequency.SixtyHertz, Strings.SixtyHertz }
            };

            // The default comes from the stored preference when the attribute is created; changing
            // the preference later does not alter an existing attribute's default. In monitor mode
            // the attribute is read-only.
            return AttributeFactory.CreateEnumAttribute<PowerLineFrequency>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ImmediateDuringIdleOnly,
                new HelpSource("Dmm.PowerLineFrequency"),
                powerLineFrequencyOptions,
                DefaultPowerLineFrequency);
        }

        private static IEnumAttribute<RunStopContent> CreateRunStopContentAttribute(RunStopContent defaultState)
        {
            var runStopOptions = new Dictionary<RunStopContent, string>
            {
                { NationalInstruments.InstrumentFramework.Dmm.Internal.RunStopContent.Run, InstrumentFramework.Resources.Strings.Run },
                { NationalInstruments.InstrumentFramework.Dmm.Internal.RunStopContent.Stop, InstrumentFramework.Resources.Strings.Stop },
            };

            // Always read-write, so run/stop can be changed in monitor mode as well.
            return AttributeFactory.CreateEnumAttribute<RunStopContent>(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ImmediateDuringIdleOnly,
                new HelpSource("Dmm.RunStopContent"),
                runStopOptions,
                defaultState);
        }

        /// <summary>
        /// For each double axis configuration, the first channel whose base measurement type with
        /// units equals the configuration's identifier supplies the supported metric prefixes for
        /// minimum and maximum; with no matching channel the configuration is left unchanged, and
        /// further matching channels are ignored.
        /// </summary>
        private void ExchangeAxisConfigurationDependenciesOnChannel()
        {
            foreach (var axisConfiguration in DoubleAxisConfigurations)
            {
                var channel = Channels.Cast<Channel>().FirstOrDefault(x => x.BaseMeasurementTypeWithUnits == axisConfiguration.Identifier.CurrentValue);
                if (channel != null)
                {
                    axisConfiguration.UpdateSupportedMetricPrefixForMinimumAndMaximum(channel.ActiveMeasurementStrategy.SupportedMetricPrefixes);
                }
            }
        }
    }
}
