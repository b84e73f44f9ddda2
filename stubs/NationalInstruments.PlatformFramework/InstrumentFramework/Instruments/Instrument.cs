// Stand-in for InstrumentStudio's SDK: an instrument's life cycle (creation, start, polling, stop, configuration).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.DataCapture;
using NationalInstruments.InstrumentFramework.TestStandIntegration;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Creates the instruments of a plug-in; the host finds it through MEF.
    /// </summary>
    public interface IInstrumentFactory
    {
        IInstrument CreateInstrument(InstrumentConstructorParameters parameters);
    }

    /// <summary>
    /// What the host hands to a new instrument: its devices and their driver.
    /// </summary>
    public sealed class InstrumentConstructorParameters
    {
        public InstrumentConstructorParameters(IDeviceManager deviceManager, IDriverFactory driverFactory)
        {
            DeviceManager = deviceManager;
            DriverFactory = driverFactory;
        }

        public IDeviceManager DeviceManager { get; }

        public IDriverFactory DriverFactory { get; }
    }

    public interface IInstrument : IAttributeUpdateStrategy
    {
        IInstrumentMemento Memento { get; }

        IDeviceManager DeviceManager { get; }

        IInstrumentNotificationCollection NotificationCollection { get; }

        IPinMapService PinMapService { get; }

        ITestStandIntegrationOperations TestStandIntegrationOperations { get; }

        bool IsStopped { get; }

        IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);

        /// <summary>Starts the instrument: it then takes measurements until stopped.</summary>
        void StartInstrument();

        void StopInstrument();

        void UpdateHardwareWithAction(UpdateAction updateAction);

        /// <summary>From now on the observer is told of channels added; it is told of the present ones at once.</summary>
        void AddChannelCollectionObserver(IChannelCollectionObserver observer);

        void RemoveChannelCollectionObserver(IChannelCollectionObserver observer);

        /// <summary>Adds a channel on the next source without one, if the memento allows another.</summary>
        void AddChannel();

        /// <summary>Removes the channel, if the memento allows it.</summary>
        void RemoveChannel(IChannel channel);

        /// <summary>The host's device discovery: the devices were removed or came back.</summary>
        void UpdateDevicePresence(IEnumerable<DeviceIdentifier> devicesInvolved);

        void CollectDataForDataCapture(IList<IDataItem> dataItems);

        JObject ExportConfiguration();

        void ImportConfiguration(JObject configuration);
    }

    /// <summary>
    /// An action that changes the instrument's attributes, run while no other work is done on the instrument.
    /// </summary>
    public sealed class UpdateAction
    {
        public UpdateAction(Action action, UpdateBehavior updateBehavior)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    public enum ViewType
    {
        FormatViewVertical
    }

    /// <summary>
    /// What the instrument does when its document opens.
    /// </summary>
    public enum StartupBehavior
    {
        None
    }

    /// <summary>
    /// How an instrument runs (the plug-in describes it).
    /// </summary>
    public interface IRunModeInformation
    {
    }

    /// <summary>
    /// Serializes the work done on an instrument.
    /// </summary>
    public interface IWorkSequencer
    {
    }

    public interface IMonitorModeChangeObserver
    {
    }

    public interface IConnectionStatusChangeObserver
    {
    }

    public interface IInstrumentDebugInformation
    {
    }

    /// <summary>
    /// Makes the objects that hold the attributes of a whole instrument (e.g. the axis configurations).
    /// </summary>
    public interface IAttributeSourceManager
    {
        IEnumerable<object> AttributeSources { get; }
    }

    public interface IDriverAttributeFactory
    {
    }

    /// <summary>
    /// Turns an exception into the message shown to the user.
    /// </summary>
    public interface IExceptionTranslator
    {
    }

    public interface IInstrumentErrorStrategy
    {
        string GetErrorMessage(Exception exception);
    }

    /// <summary>
    /// Pin map of the system, naming the pins wired to the instruments' channels.
    /// </summary>
    public interface IPinMapService
    {
        bool FileIsValid { get; }
    }

    public sealed class MissingDeviceException : Exception
    {
        public MissingDeviceException()
            : base("A device of the instrument is missing.")
        {
        }
    }

    /// <summary>
    /// What the host tells the instrument's view models: the instrument started, stopped (whether it had been started)
    /// or had its attributes updated.
    /// </summary>
    internal interface IInstrumentRunState
    {
        event Action Started;

        event Action<bool> Stopped;

        event Action<IReadOnlyCollection<IAttribute>> AttributesChanged;
    }

    /// <summary>
    /// An instrument: creates its memento and operations through the plug-in's overrides, adds a channel per source
    /// of its devices, and while started polls the operations at their poll interval. It carries out the host's commands:
    /// adding and removing channels, device discovery, and loading a configuration.
    /// </summary>
    public abstract class BaseInstrument<TMemento, TDriverOperations, TCapabilities> :
        IInstrument, IInstrumentRunState, IQueryService, IWorkSequencer, IMonitorModeChangeObserver, IConnectionStatusChangeObserver, IInstrumentDebugInformation
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
        where TCapabilities : IDeviceCapabilities
    {
        private readonly List<IChannelCollectionObserver> _channelCollectionObservers = new List<IChannelCollectionObserver>();
        private readonly List<DeviceIdentifier> _devicesChangedWhileStarted = new List<DeviceIdentifier>();
        private CancellationTokenSource _polling;

        public event Action Started;

        public event Action<bool> Stopped;

        public event Action<IReadOnlyCollection<IAttribute>> AttributesChanged;

        protected BaseInstrument(InstrumentConstructorParameters parameters)
        {
            DeviceManager = parameters.DeviceManager;
            DriverFactory = parameters.DriverFactory;
            var driverOperations = (TDriverOperations)DriverFactory.CreateDriverOperations();
            var attributeSourceManagers = CreateAttributeSourceManagersForInstruments().ToList();
            Memento = CreateInstrumentMemento(DeviceManager, null, null);
            Memento.AttributeSourceManagers = attributeSourceManagers;
            InstrumentOperations = CreateInstrumentOperations(DriverFactory, driverOperations, NotificationCollection);
            Lexicon = CreateConfigurationLexicon();
            TestStandIntegrationOperations = CreateTestStandIntegrationOperations(Memento, driverOperations);
            RunModeInformation = CreateRunModeInformation();

            var channels = DeviceManager.Sources.Take(DefaultNumberOfChannelsToAdd).Select(AddChannelForSource).ToList();
            Memento.OnChannelsAdded(channels, new DeviceListInformation(DeviceManager));
            Memento.UpdateAttributeAccess(true);
            UpdateAttributes(Enumerable.Empty<IAttribute>());
        }

        public TMemento Memento { get; }

        IInstrumentMemento IInstrument.Memento => Memento;

        public IDeviceManager DeviceManager { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; } = new InstrumentNotificationCollection();

        public IPinMapService PinMapService { get; } = new NoPinMap();

        public bool IsStopped { get; private set; } = true;

        public ITestStandIntegrationOperations TestStandIntegrationOperations { get; }

        public IRunModeInformation RunModeInformation { get; }

        public abstract bool SupportsMultipleChannels { get; }

        public abstract bool ShowTargetSelector { get; }

        public abstract ViewType SupportedViewTypes { get; }

        public abstract bool SupportsSavingRunState { get; }

        public abstract StartupBehavior StartupBehavior { get; }

        public abstract bool SupportsExportConfigurationFile { get; }

        public abstract UpdateBehavior HardwareChangeUpdateBehavior { get; }

        protected IDriverFactory DriverFactory { get; }

        protected IInstrumentOperations<TMemento, TDriverOperations> InstrumentOperations { get; }

        protected IConfigurationLexicon Lexicon { get; }

        protected IWorkSequencer WorkSequencer => this;

        protected abstract int DefaultNumberOfChannelsToAdd { get; }

        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        protected abstract int HackWaitInMillisecondsForConnectionStatusUpdate { get; }

        public abstract IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);

        public abstract void CollectDataForDataCapture(IList<IDataItem> dataItems);

        public abstract IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments();

        /// <summary>Called after each update of the configuration.</summary>
        public abstract void OnNotifyUpdateConfiguration();

        public void StartInstrument()
        {
            lock (Memento)
            {
                try
                {
                    InstrumentOperations.Start(Memento);
                }
                catch (Exception e)
                {
                    // E.g. a device of a channel is missing (MissingDeviceException): the instrument stays stopped.
                    ReportError(e);
                    return;
                }

                IsStopped = false;
                Started?.Invoke();
            }

            if (InstrumentOperations is IPollingInstrumentOperations<TMemento, TDriverOperations> polling
                && InstrumentOperations is ITriggeredInstrumentOperations<TMemento, TDriverOperations> triggered)
            {
                var interval = TimeSpan.FromMilliseconds(polling.GetPollInterval(Memento));
                var cancellation = _polling = new CancellationTokenSource();
                var starter = SynchronizationContext.Current;
                Task.Run(async () =>
                {
                    while (!cancellation.IsCancellationRequested)
                    {
                        Poll(triggered, cancellation, starter);
                        await Task.Delay(interval);
                    }
                });
            }
        }

        public void StopInstrument()
        {
            var wasStarted = !IsStopped;
            lock (Memento)
            {
                _polling?.Cancel();
                InstrumentOperations.Stop(Memento);
                IsStopped = true;
            }

            Stopped?.Invoke(wasStarted);

            var devicesChanged = _devicesChangedWhileStarted.ToList();
            _devicesChangedWhileStarted.Clear();
            if (devicesChanged.Any())
            {
                UpdateDevicePresence(devicesChanged);
            }
        }

        public void UpdateAttributes(IEnumerable<IAttribute> changedAttributes)
        {
            var changed = changedAttributes.ToList();
            lock (Memento)
            {
                try
                {
                    InstrumentOperations.UpdateImmediateAttributes(Memento, changed);
                    InstrumentOperations.UpdateConfiguration(Memento, new UpdateInformation(changed));
                    InstrumentOperations.QueryConfiguration(Memento);
                }
                catch (Exception e)
                {
                    // E.g. the device of a channel is missing: the user is told, as of a failed poll.
                    ReportError(e);
                }

                Memento.UpdateAttributeAccess(false);
                Controls.InstrumentMode.Current.Update(Memento.MonitorMode.CurrentValue, Memento.DebugStatus.CurrentValue);
            }

            OnNotifyUpdateConfiguration();
            AttributesChanged?.Invoke(changed);
        }

        public void UpdateHardwareWithAction(UpdateAction updateAction)
        {
            lock (Memento)
            {
                updateAction.Action();
            }
        }

        public void AddChannelCollectionObserver(IChannelCollectionObserver observer)
        {
            _channelCollectionObservers.Add(observer);
            observer.OnAddChannels(Memento, Memento.Channels);
        }

        public void RemoveChannelCollectionObserver(IChannelCollectionObserver observer) => _channelCollectionObservers.Remove(observer);

        /// <summary>
        /// Adds a channel on the next source without one, if the memento allows another, as at creation; the observers
        /// are told of it before the device is configured, so that its views follow the configuration.
        /// </summary>
        public void AddChannel()
        {
            lock (Memento)
            {
                if (!Memento.CanAddChannel)
                {
                    return;
                }

                var source = DeviceManager.Sources.First(candidate => Memento.Channels.All(channel => channel.Source.CurrentValue != candidate));
                var channels = new[] { AddChannelForSource(source) };
                _channelCollectionObservers.ForEach(observer => observer.OnAddChannels(Memento, channels));
                Memento.OnChannelsAdded(channels, new DeviceListInformation(DeviceManager));
            }

            UpdateAttributes(Enumerable.Empty<IAttribute>());
        }

        /// <summary>Removes the channel, if the memento allows it, and tells the observers; the axes then follow the channels left.</summary>
        public void RemoveChannel(IChannel channel)
        {
            lock (Memento)
            {
                if (!Memento.CanRemoveChannel)
                {
                    return;
                }

                var channels = new[] { channel };
                Memento.RemoveChannel(channel);
                _channelCollectionObservers.ForEach(observer => observer.OnRemoveChannels(Memento, channels));
                Memento.OnChannelsRemoved(channels, new DeviceListInformation(DeviceManager));
            }

            UpdateAttributes(Enumerable.Empty<IAttribute>());
        }

        /// <summary>
        /// The host's device discovery, called after devices were removed or came back (the device manager answers their presence).
        /// Only devices of the channels concern the instrument (the predicate the plug-in gives its filter); while started, an update
        /// that <see cref="FilterForDeviceEvents"/> or <see cref="HardwareChangeUpdateBehavior"/> holds to idle waits until it stops.
        /// The channels learn their device's presence; those whose device came back are relinked: the memento is told, the observers
        /// show them anew (their old views removed), and the device gets the configuration again.
        /// </summary>
        public void UpdateDevicePresence(IEnumerable<DeviceIdentifier> devicesInvolved)
        {
            var devices = devicesInvolved.Where(device => FilterForDeviceEvents.IsDeviceOfInterest(device.DeviceName)).ToList();
            if (!devices.Any())
            {
                return;
            }

            if (!IsStopped && (FilterForDeviceEvents.GetUpdateBehavior(devices) == UpdateBehavior.DuringIdleOnly || HardwareChangeUpdateBehavior == UpdateBehavior.DuringIdleOnly))
            {
                _devicesChangedWhileStarted.AddRange(devices);
                return;
            }

            var relinkedChannels = new List<IChannel>();
            lock (Memento)
            {
                var deviceListInformation = new DeviceListInformation(DeviceManager);
                var missingChannels = Memento.Channels.OfType<HardwareChannel<TDriverOperations, TCapabilities>>()
                    .Where(channel => channel.DevicePresence != DevicePresence.PhysicallyPresent)
                    .ToList();
                Memento.UpdateDevicePresenceForChannels(deviceListInformation);
                foreach (var device in devices)
                {
                    var channels = missingChannels
                        .Where(channel => channel.DeviceIdInfo.DeviceName == device.DeviceName && channel.DevicePresence == DevicePresence.PhysicallyPresent)
                        .ToList<IChannel>();
                    if (channels.Any())
                    {
                        Memento.OnChannelsRelinked(channels, deviceListInformation, device.DeviceName, device.DeviceName);
                        relinkedChannels.AddRange(channels);
                    }
                }

                if (relinkedChannels.Any())
                {
                    _channelCollectionObservers.ForEach(observer => observer.OnRemoveChannels(Memento, relinkedChannels));
                    _channelCollectionObservers.ForEach(observer => observer.UpdateChannels(Memento, relinkedChannels));
                }
            }

            if (relinkedChannels.Any())
            {
                UpdateAttributes(Enumerable.Empty<IAttribute>());
            }
        }

        public JObject ExportConfiguration()
        {
            var configuration = new JObject();
            lock (Memento)
            {
                Memento.ExchangeConfiguration(Lexicon, configuration, true);
            }

            return new JObject { [Lexicon.InstrumentCategory] = configuration };
        }

        /// <summary>Loads what the configuration has of the instrument (nothing without its block), then configures the device.</summary>
        public void ImportConfiguration(JObject configuration)
        {
            if (!(configuration[Lexicon.InstrumentCategory] is JContainer instrumentConfiguration))
            {
                return;
            }

            lock (Memento)
            {
                Memento.ExchangeConfiguration(Lexicon, instrumentConfiguration, false);
            }

            UpdateAttributes(Enumerable.Empty<IAttribute>());
        }

        protected abstract TMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory);

        protected abstract IInstrumentOperations<TMemento, TDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection);

        protected abstract ITestStandIntegrationOperations CreateTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations);

        protected abstract IRunModeInformation CreateRunModeInformation();

        protected abstract IConfigurationLexicon CreateConfigurationLexicon();

        protected abstract bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy);

        protected abstract string GetDefaultFunctionForDevice(TCapabilities deviceCapabilities);

        protected abstract IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager);

        protected abstract IExceptionTranslator GetCustomExceptionTranslator();

        private IChannel AddChannelForSource(string source) =>
            Memento.AddChannel(source, DeviceManager.GetDeviceInformation(source.GetDeviceNameFromChannelSource()).DevicePresence);

        /// <summary>
        /// Takes one set of measurements; on an error, stops polling, tells the user, and stops the instrument on the thread that
        /// started it (the observers of its stop are the views).
        /// </summary>
        private void Poll(ITriggeredInstrumentOperations<TMemento, TDriverOperations> triggered, CancellationTokenSource cancellation, SynchronizationContext starter)
        {
            lock (Memento)
            {
                if (cancellation.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    triggered.Execute(Memento);
                }
                catch (Exception e)
                {
                    cancellation.Cancel();
                    ReportError(e);
                    starter?.Post(state => StopInstrument(), null);
                }
            }
        }

        /// <summary>Tells the user of an error, in the plug-in's words where it has an error strategy.</summary>
        private void ReportError(Exception e)
        {
            var message = TryGetCustomInstrumentErrorStrategy(e, out var errorStrategy) ? errorStrategy.GetErrorMessage(e) : e.Message;
            NotificationCollection.Add(NotificationFactory.AnnounceMessage(string.Empty, message, NotificationCollection, NotificationIdentifier.Custom));
        }

        private sealed class UpdateInformation : IUpdateInformation
        {
            public UpdateInformation(IReadOnlyCollection<IAttribute> changedDriverAttributes)
            {
                ChangedDriverAttributes = changedDriverAttributes;
            }

            public IReadOnlyCollection<IAttribute> ChangedDriverAttributes { get; }
        }

        private sealed class NoPinMap : IPinMapService
        {
            public bool FileIsValid => false;
        }
    }

    /// <summary>
    /// The messages an instrument shows to the user.
    /// </summary>
    public interface IInstrumentNotificationCollection : IEnumerable<INotification>
    {
        void Add(INotification notification);

        /// <summary>Removes the notifications of this identifier.</summary>
        void Remove(NotificationIdentifier identifier);
    }

    public enum NotificationIdentifier
    {
        Custom
    }

    public interface INotification
    {
        NotificationIdentifier Identifier { get; }

        string Title { get; }

        string Message { get; }
    }

    public static class NotificationFactory
    {
        public static INotification AnnounceMessage(string title, string message, IInstrumentNotificationCollection notificationCollection, NotificationIdentifier identifier) =>
            new Notification(identifier, title, message);

        public static INotification AnnounceFromWarning(string title, string message, IInstrumentNotificationCollection notificationCollection, NotificationIdentifier identifier) =>
            new Notification(identifier, title, message);

        private sealed class Notification : INotification
        {
            public Notification(NotificationIdentifier identifier, string title, string message)
            {
                Identifier = identifier;
                Title = title;
                Message = message;
            }

            public NotificationIdentifier Identifier { get; }

            public string Title { get; }

            public string Message { get; }
        }
    }

    internal sealed class InstrumentNotificationCollection : IInstrumentNotificationCollection
    {
        private readonly List<INotification> _notifications = new List<INotification>();

        /// <summary>Adds the notification, unless the same one is shown already (a warning given at each reading shows once).</summary>
        public void Add(INotification notification)
        {
            lock (_notifications)
            {
                if (!_notifications.Any(shown => shown.Identifier == notification.Identifier && shown.Title == notification.Title && shown.Message == notification.Message))
                {
                    _notifications.Add(notification);
                }
            }
        }

        public void Remove(NotificationIdentifier identifier)
        {
            lock (_notifications)
            {
                _notifications.RemoveAll(notification => notification.Identifier == identifier);
            }
        }

        public IEnumerator<INotification> GetEnumerator()
        {
            lock (_notifications)
            {
                return _notifications.ToList().GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
