/*
 * Abstract base for instrument operation strategies. Derived classes supply configuration,
 * querying, execution and immediate attribute updates. This class handles monitor mode switches
 * for every channel and offers a shared routine that queries each channel through one batched
 * attribute setter, optionally executes it, and queues an axes update that runs only if some
 * channel query requested it.
 */
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal abstract class DebugModeInstrumentOperationsStrategy : IInstrumentOperationsStrategy
    {
        public abstract void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType);

        public abstract void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento);

        public abstract void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento);

        public abstract void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        /// <summary>
        /// Called when the instrument is changed to/from monitor mode.
        /// </summary>
        /// <param name="instrumentMemento">The current memento object.</param>
        public void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento)
        {
            foreach (Channel channel in instrumentMemento.Channels.Cast<Channel>())
            {
                // On every mode switch, the null offset is cleared and then locked read-only.
                channel.ResetNullOffset();
                channel.NullOffset.MarkReadOnly();
                channel.UpdateMeasurementTypeAttribute(instrumentMemento.MonitorMode.CurrentValue, instrumentMemento.DebugStatus.CurrentValue);
                channel.UpdateNumberOfAveragesAttributeOnInstrumentModeChange(int.MaxValue);
                // True is passed only when the monitor mode is Off, and false for any other
                // monitor mode value.
                channel.UpdateApertureTimeAttributeOnInstrumentModeChange(instrumentMemento.MonitorMode.CurrentValue == Converters.MonitorMode.Off);
            }
        }

        protected void QueryConfigurationAndTakeMeasurements(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, bool shouldCallExecute)
        {
            // Passed by ref to every channel query, so any single channel can set it to true; no
            // channel resets it to false.
            bool shouldCallUpdateAxes = false;

            IEnumerable<IChannel> channelsToQuery = instrumentMemento.Channels;

            using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
            {
                foreach (Channel channel in channelsToQuery)
                {
                    channel.QueryConfigurationInDebugMode(instrumentOperations, attributeSetter, ref shouldCallUpdateAxes);
                    if (shouldCallExecute)
                    {
                        channel.Execute(instrumentOperations.DriverOperations, attributeSetter);
                    }
                }

                // Queued after the loop, so it lands behind every channel's actions. The lambda
                // captures the variable, so it reads the flag as left by all channel queries.
                attributeSetter.AddAction(() =>
                {
                    if (shouldCallUpdateAxes)
                    {
                        InstrumentOperations.UpdateAxesConfiguration(instrumentMemento);
                    }
                });
            }
        }
    }
}
