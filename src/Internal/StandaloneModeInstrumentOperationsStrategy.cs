/*
 * Carries out instrument operations in standalone mode by looping over the memento's channels and
 * handing each one to the channel along with the driver operations. Configuration, queries,
 * immediate-attribute updates and mode changes reach every channel, while Execute visits only
 * enabled ones. Query and Execute give each channel its own BatchedAttributeSetter, which is
 * disposed before the next channel starts.
 */
using NationalInstruments.InstrumentFramework.Converters;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class StandaloneModeInstrumentOperationsStrategy : IInstrumentOperationsStrategy
    {
        public void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            // A foreach over Channel casts each element, so a non-Channel element throws here.
            foreach (Channel channel in instrumentMemento.Channels)
            {
                channel.Configure(instrumentOperations.DriverOperations, updateInformation, preferredSessionType);
            }
        }

        public void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            foreach (var channel in instrumentMemento.Channels.Cast<Channel>())
            {
                // A new setter is made per channel, so each channel's batch ends when its using
                // block ends, rather than when all channels are done.
                using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
                {
                    channel.QueryConfigurationInStandaloneMode(instrumentOperations.DriverOperations, attributeSetter);
                }
            }
        }

        public void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // Filtering happens before the cast, so disabled channels are skipped without being
            // cast.
            foreach (var channel in instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue).Cast<Channel>())
            {
                using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
                {
                    channel.Execute(instrumentOperations.DriverOperations, attributeSetter);
                }
            }
        }

        public void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            foreach (IChannel channel in instrumentMemento.Channels)
            {
                ((Channel)channel).UpdateImmediateAttributes(instrumentMemento, changedImmediateDriverAttributes);
            }
        }

        /// <summary>
        /// The null offset is reset before its access rules and the measurement type are updated.
        /// Averages are then capped by Constants.MaxNumberofAverages, and aperture time is updated
        /// with true, for every channel.
        /// </summary>
        public void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento)
        {
            foreach(var channel in instrumentMemento.Channels.Cast<Channel>())
            {
                channel.ResetNullOffset();
                channel.NullOffset.UpdateReadWriteAccess();
                channel.UpdateMeasurementTypeAttribute(instrumentMemento.MonitorMode.CurrentValue, instrumentMemento.DebugStatus.CurrentValue);
                channel.UpdateNumberOfAveragesAttributeOnInstrumentModeChange(Constants.MaxNumberofAverages);
                channel.UpdateApertureTimeAttributeOnInstrumentModeChange(true);
            }
        }
    }
}
