// Stand-in for InstrumentStudio's SDK: an instrument's operations, which carry its memento to the driver and back.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// The kind of session a channel opens on its device.
    /// </summary>
    public enum SessionType
    {
        Default
    }

    /// <summary>
    /// The driver's operations on its sessions.
    /// </summary>
    public interface ISessionOperations
    {
    }

    public interface IInstrumentOperations<TMemento, TDriverOperations>
    {
        TDriverOperations DriverOperations { get; }

        void Start(TMemento memento);

        void Stop(TMemento memento);

        /// <summary>Reads the configuration of the device into the memento.</summary>
        void QueryConfiguration(TMemento memento);

        void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        /// <summary>Sends the configuration of the memento to the device, changing the instrument mode first if asked.</summary>
        void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation);
    }

    /// <summary>
    /// Operations that the instrument polls while started.
    /// </summary>
    public interface IPollingInstrumentOperations<TMemento, TDriverOperations>
    {
        /// <returns>The interval between two polls, in milliseconds.</returns>
        double GetPollInterval(TMemento memento);
    }

    /// <summary>
    /// Operations that take measurements when triggered (at each poll).
    /// </summary>
    public interface ITriggeredInstrumentOperations<TMemento, TDriverOperations>
    {
        void Execute(TMemento memento);
    }

    public abstract class InstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        protected InstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection, IWorkSequencer workSequencer)
        {
            DriverOperations = driverOperations;
            NotificationCollection = notificationCollection;
        }

        public TDriverOperations DriverOperations { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; }

        public IMonitorModeChangeObserver MonitorModeChangeObserver { get; set; }

        public IConnectionStatusChangeObserver ConnectionStatusChangeObserver { get; set; }

        public IInstrumentDebugInformation InstrumentDebugInformation { get; set; }

        /// <summary>Gets whether the device has been configured from the memento.</summary>
        protected bool Validated { get; private set; }

        protected abstract bool SupportsAutoMonitoring { get; }

        /// <summary>Resets the statistics.</summary>
        public virtual void Start(TMemento memento) => ResetInstrumentStatistics(memento);

        public virtual void Stop(TMemento memento)
        {
        }

        public abstract void QueryConfiguration(TMemento memento);

        public abstract void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        public abstract bool ShouldClearConfiguration(IUpdateInformation updateInformation);

        public void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation)
        {
            var changed = updateInformation.ChangedDriverAttributes;
            if (changed.Contains(memento.MonitorMode) || changed.Contains(memento.DebugStatus))
            {
                var validation = DebugControlSupported(memento);
                if (!validation.IsValid)
                {
                    NotificationCollection.Add(NotificationFactory.AnnounceFromWarning(string.Empty, validation.ErrorMessage, NotificationCollection, NotificationIdentifier.Custom));
                }

                ChangeInstrumentMonitorMode(memento, updateInformation);
            }

            PreUpdateInstrumentConfiguration(memento, updateInformation);
            UpdateInstrumentConfiguration(memento, updateInformation, SessionType.Default);
            Validated = true;
        }

        /// <summary>The default answer to <see cref="ShouldClearConfiguration"/>: the configuration is kept.</summary>
        protected bool DefaultShouldClearConfiguration(IUpdateInformation updateInformation) => false;

        protected virtual void PreUpdateInstrumentConfiguration(TMemento memento, IUpdateInformation updateInformation)
        {
        }

        protected abstract void UpdateInstrumentConfiguration(TMemento memento, IUpdateInformation updateInformation, SessionType preferredSessionType);

        protected abstract void ChangeInstrumentMonitorMode(TMemento memento, IUpdateInformation updateInformation);

        protected abstract ValidationResult DebugControlSupported(TMemento memento);

        protected abstract void ResetInstrumentStatistics(TMemento memento);

        protected abstract ISessionOperations CreateSessionOperations(IDriverFactory driverFactory, IDriverOperations driverOperations);
    }
}
