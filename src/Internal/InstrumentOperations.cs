using NationalInstruments.Core;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Dmm;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

// There is not much we can do to lower the complexity since most complexity comes from complex
// combinations of MonitorMode and DebugStatus
#pragma warning disable S3776

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Instrument operations.
    /// </summary>
    internal sealed class InstrumentOperations : InstrumentOperations<InstrumentMemento, IDriverOperations>,
    IPollingInstrumentOperations<InstrumentMemento, IDriverOperations>,
    ITriggeredInstrumentOperations<InstrumentMemento, IDriverOperations>
    {
        #region Member Variables
        /// <summary>
        /// A dictionary from an instrument mode to the operation strategy object that will perform the corresponding operation.
        /// </summary>
        readonly IReadOnlyDictionary<MonitorMode, IReadOnlyDictionary<DebugStatus, IInstrumentOperationsStrategy>> _instrumentOperationsStrategyForInstrumentMode;
        #endregion

        #region Constructor
        /// <summary>
        /// Instantiates an instance of the InstrumentOperations class.
        /// </summary>
        /// <param name="driverFactory">The driver factory.</param>
        /// <param name="driverOperations">The driver operation.</param>
        /// <param name="notificationCollection">The instrument notification collection.</param>
        /// <param name="workSequencer">The work sequencer object.</param>
        public InstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection, IWorkSequencer workSequencer) : base(
            driverFactory,
            driverOperations,
            notificationCollection,
            workSequencer)
        {
            // The strategy table is built once per instance. Every dispatch below looks up
            // MonitorMode first and then DebugStatus, and only the pairs registered here exist.
            // Any other pair makes the indexer throw KeyNotFoundException.
            _instrumentOperationsStrategyForInstrumentMode = InitializeInstrumentOperationsStrategyForInstrumentModeDictionary();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Turns on the base class's auto-monitoring support for this instrument.
        /// </summary>
        protected override bool SupportsAutoMonitoring { get; } = true;
        #endregion

        #region Methods

        /// <summary>
        /// Updates the axes configuration of the instrument memento for the active measurement types.
        /// </summary>
        public static void UpdateAxesConfiguration(InstrumentMemento instrumentMemento)
        {
            // A single time axis is created the first time through. Later calls reuse it, so there
            // is never more than one.
            if (!instrumentMemento.TimeAxisConfigurations.Any())
            {
                instrumentMemento.AxisConfigurationManager.AddAxisConfiguration(new TimeAxisSpecification(string.Empty));
            }

            // Both queries are deferred. allActiveMeasurementTypesWithUnits is evaluated again in
            // the removal loop below, so it reflects the channels at that point, not a snapshot.
            // Idle channels are skipped and Distinct leaves one entry per base measurement type
            // with units.
            var channels = instrumentMemento.Channels.Cast<Channel>();
            var allActiveMeasurementTypesWithUnits = channels
                .Where(x => x.MeasurementType.CurrentValue != MeasurementType.Idle)
                .Select(x => x.BaseMeasurementTypeWithUnits)
                .Distinct();

            // The predicate re-reads DoubleAxisConfigurations for each candidate. Only types with
            // no axis yet get one, so repeated calls do not create duplicate axes.
            foreach (var measurementTypeWithUnit in allActiveMeasurementTypesWithUnits.Where(
                measurementTypeWithUnit => !instrumentMemento.DoubleAxisConfigurations.Select(x => x.Identifier.CurrentValue).Contains(measurementTypeWithUnit)))
            {
                // Several channels can share a base type. The first match supplies the units and
                // metric prefixes for the shared axis.
                var channel = channels.First(x => x.BaseMeasurementTypeWithUnits == measurementTypeWithUnit);

                var id = channel.BaseMeasurementTypeWithUnits;
                var units = Constants.UnitsForMeasurementType[channel.MeasurementType.CurrentValue];
                var supportedMetricPrefixes = channel.ActiveMeasurementStrategy.SupportedMetricPrefixes;

                // The new index is one past the highest existing ConfigurationIndex, or 1 when no
                // double axis exists. For example, indexes 1 and 3 give 4. The id serves as both
                // identifier and display name.
                var specification = new DoubleAxisSpecification(
                    (instrumentMemento.DoubleAxisConfigurations.Any() ? (int)instrumentMemento.DoubleAxisConfigurations.Select(x => x.ConfigurationIndex.CurrentValue).Max() : 0) + 1,
                    id,
                    id,
                    units,
                    supportedMetricPrefixes,
                    RangeAdjuster.FitVisibleLoosely,
                    Orientation.Vertical,
                    ScaleKind.Linear);
                instrumentMemento.AxisConfigurationManager.AddAxisConfiguration(specification);
            }

            //remove extra
            foreach (var axisConfiguration in instrumentMemento.DoubleAxisConfigurations.Where(
                axisConfiguration => !allActiveMeasurementTypesWithUnits.Contains(axisConfiguration.Identifier.CurrentValue)))
            {
                // Any double axis whose identifier no longer matches an active, non-idle
                // measurement type is dropped. A channel switched to Idle therefore loses its axis
                // if no other channel uses that type.
                instrumentMemento.AxisConfigurationManager.RemoveAxisConfiguration(axisConfiguration);
            }
        }

        /// <summary>
        /// Implements <see cref="IPollingInstrumentOperations{T, D}.GetPollInterval(T)"/>.
        /// </summary>
        public double GetPollInterval(InstrumentMemento instrumentMemento)
        {
            // The interval is a fixed constant and does not depend on the memento.
            return Constants.PollIntervalInMilliSeconds;
        }

        /// <summary>
        /// Overriden to query the configuration of the instrument.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        public override void QueryConfiguration(InstrumentMemento instrumentMemento)
        {
            // Until the instrument is validated, no strategy is consulted and the memento is left
            // unchanged.
            if(!this.Validated)
            {
                return;
            }

            var instrumentMode = instrumentMemento.MonitorMode.CurrentValue;
            var executionMode = instrumentMemento.DebugStatus.CurrentValue;
            // Uses the strategy for the current monitor mode and debug status, looked up on every
            // call so that mode changes take effect immediately.
            _instrumentOperationsStrategyForInstrumentMode[instrumentMode][executionMode].QueryConfiguration(this, instrumentMemento);
        }

        /// <summary>
        /// Implement UpdateImmediateAttributes for the new immediate attributes behavior.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <param name="changedImmediateDriverAttributes">The changed immediate driver attribute identifiers.</param>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            var instrumentMode = instrumentMemento.MonitorMode.CurrentValue;
            var executionMode = instrumentMemento.DebugStatus.CurrentValue;
            // Unlike the other dispatches, this strategy call does not receive this operations
            // object.
            _instrumentOperationsStrategyForInstrumentMode[instrumentMode][executionMode].UpdateImmediateAttributes(instrumentMemento, changedImmediateDriverAttributes);
        }
        /// <summary>
        /// Implements <see cref="InstrumentOperations.Start(IInstrumentMemento)"/> to start fetching active channel measurements
        /// when the instrument state changes from <see cref="InstrumentState.Ready"/> to <see cref="InstrumentState.Measuring"/>.
        /// If instrument state change does not apply to this instrument for some reason this method can ignore the invocation and just call the base implementation.
        /// </summary>
        /// <param name="instrumentMemento">Information about the instrument.</param>
        public override void Start(InstrumentMemento instrumentMemento)
        {
            // Every channel is checked before anything changes. A changed or removed device aborts
            // the start with RunStopContent and base state untouched.
            foreach (Channel channel in instrumentMemento.Channels)
            {
                if (channel.DevicePresence == DevicePresence.DeviceIsChanged || channel.DevicePresence == DevicePresence.Removed)
                {
                    throw new MissingDeviceException();
                }
            }
            // While measuring, the run/stop content offers Stop. It is set before base.Start runs.
            instrumentMemento.RunStopContent.CurrentValue = RunStopContent.Stop;
            base.Start(instrumentMemento);
        }

        /// <summary>
        /// Implements <see cref="InstrumentOperations.Stop(IInstrumentMemento)"/> to stop measurements
        /// when the instrument state changes from <see cref="InstrumentState.Measuring"/> to <see cref="InstrumentState.Ready"/>.
        /// If instrument state change does not apply to this instrument for some reason this method can ignore the invocation and just call the base implementation.
        /// </summary>
        /// <param name="instrumentMemento">Information about the instrument.</param>
        public override void Stop(InstrumentMemento instrumentMemento)
        {
            // After stopping, the content offers Run again. This mirrors Start.
            instrumentMemento.RunStopContent.CurrentValue = RunStopContent.Run;
            base.Stop(instrumentMemento);
        }

        /// <summary>
        /// Implements <see cref="ITriggeredInstrumentOperations{TInstrumentMemento,TDriverOperations}.Execute(TInstrumentMemento)"/> to perform non-attribute-based operation described abstractly by this object.
        /// </summary>
        /// <remarks>
        /// Delegates to the operation strategy of the current monitor mode and debug status.
        /// </remarks>
        public void Execute(InstrumentMemento instrumentMemento)
        {
            var instrumentMode = instrumentMemento.MonitorMode.CurrentValue;
            var executionMode = instrumentMemento.DebugStatus.CurrentValue;
            _instrumentOperationsStrategyForInstrumentMode[instrumentMode][executionMode].Execute(this, instrumentMemento);
        }

        /// <summary>
        /// Implements <see cref="IInstrumentControl.Cancel"/> to cancel any pending operations associated with
        /// this object. This method is called only from within <see cref="IInstrumentControl.Cancel"/>.
        /// </summary>
        public void Cancel()
        {
            // Cancelling aborts the driver operation directly and does not go through a strategy.
            DriverOperations.Abort();
        }
        /// <inheritdoc />
        public override bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            return DefaultShouldClearConfiguration(updateInformation);
        }

        /// <inheritdoc />
        protected override void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            var instrumentMode = instrumentMemento.MonitorMode.CurrentValue;
            var executionMode = instrumentMemento.DebugStatus.CurrentValue;
            // The order matters. The debug state is updated first, and the view model reacts to
            // InstrumentDebugState by updating the channel measurement types. Then the strategy
            // switches mode, measurements are reset, and the axes are rebuilt from the resulting
            // measurement types.
            instrumentMemento.DebugConfiguration.UpdateInstrumentDebugState(instrumentMode, executionMode);
            _instrumentOperationsStrategyForInstrumentMode[instrumentMode][executionMode].ChangeInstrumentMonitorMode(instrumentMemento);
            ResetMeasurements(instrumentMemento);
            UpdateAxesConfiguration(instrumentMemento);
        }

        /// <inheritdoc />
        protected override ValidationResult DebugControlSupported(InstrumentMemento instrumentMemento)
        {
            // The restriction applies only when the monitor mode counts as control mode for the
            // current debug status. Every other combination passes.
            if (!instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                return ValidationResult.Success;
            }
            // Passes when every channel's active strategy supports control mode. An empty channel
            // list also passes.
            if (!instrumentMemento.Channels.Cast<Channel>().Any(channel => !channel.ActiveMeasurementStrategy.SupportedInControlMode))
            {
                return ValidationResult.Success;
            }

            // The message lists each unsupported measurement type once, joined with ", ". For
            // example, two channels on the same unsupported type produce a single name.
            return new ValidationResult(string.Format(Strings.UnsupportedMeasurementTypeControlExceptionMessage, string.Join(", ", instrumentMemento.Channels.Cast<Channel>()
                .Where(channel => !channel.ActiveMeasurementStrategy.SupportedInControlMode).Select(channel => channel.MeasurementType.CurrentValueAsString).Distinct())));
        }

        /// <inheritdoc />
        protected override void UpdateInstrumentConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            var instrumentMode = instrumentMemento.MonitorMode.CurrentValue;
            var executionMode = instrumentMemento.DebugStatus.CurrentValue;
            _instrumentOperationsStrategyForInstrumentMode[instrumentMode][executionMode].UpdateInstrumentConfiguration(this, instrumentMemento, updateInformation, preferredSessionType);
        }
        /// <inheritdoc />
        protected override void ResetInstrumentStatistics(InstrumentMemento instrumentMemento)
        {
            foreach (Channel channel in instrumentMemento.Channels)
            {
                channel.ResetStatistics();
            }
        }
        /// <inheritdoc/>
        protected override ISessionOperations CreateSessionOperations(IDriverFactory driverFactory,
            NationalInstruments.InstrumentFramework.IDriverOperations driverOperation)
        {
            // The as cast yields null when DriverUtility does not implement ISessionOperations.
            // driverOperation is not used.
            return driverFactory.DriverUtility as ISessionOperations;
        }

        /// <summary>
        /// Optional workflow-helper implementation.
        /// </summary>
        protected override void PreUpdateInstrumentConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            // Axes are synchronized with the channels before every configuration update.
            UpdateAxesConfiguration(instrumentMemento);
        }

        /// <summary>
        /// Initializes a dictionary for each instrument mode to the operation strategy object that will perform the corresponding operation.
        /// </summary>
        /// <returns>An IReadOnlyDictionary mapping each instrument mode to an operation strategy.</returns>
        private static IReadOnlyDictionary<MonitorMode, IReadOnlyDictionary<DebugStatus, IInstrumentOperationsStrategy>> InitializeInstrumentOperationsStrategyForInstrumentModeDictionary()
        {
            // ControlMode maps ControllerMode and StandaloneMode to their same-named strategies.
            // MonitorMode maps StandaloneMode to the waiting-for-sessions strategy and
            // ControllerMode to the monitor strategy.
            var controlModeDictionary = new Dictionary<DebugStatus, IInstrumentOperationsStrategy>
            {
                {DebugStatus.ControllerMode, new ControllerModeInstrumentOperationsStrategy()},
                {DebugStatus.StandaloneMode, new StandaloneModeInstrumentOperationsStrategy()}
            };
            var monitorModeDictionary = new Dictionary<DebugStatus, IInstrumentOperationsStrategy>
            {
                {DebugStatus.StandaloneMode, new WaitingForSessionsModeInstrumentOperationsStrategy()},
                {DebugStatus.ControllerMode, new MonitorModeInstrumentOperationsStrategy()}
            };
            return new Dictionary<MonitorMode, IReadOnlyDictionary<DebugStatus, IInstrumentOperationsStrategy>>
            {
                {MonitorMode.ControlMode, controlModeDictionary},
                {MonitorMode.MonitorMode, monitorModeDictionary}
            };
        }

        /// <summary>
        /// Resets the instrument measurements.
        /// </summary>
        private void ResetMeasurements(IInstrumentMemento instrumentMemento)
        {
            // Every channel must be a Channel, or the cast throws InvalidCastException.
            foreach (var channel in (instrumentMemento.Channels))
            {
                ((Channel)channel).ResetMeasurements();
            }
        }
        #endregion
    }
}
