using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Configuration and query cover every channel, but execution covers only enabled channels.
    /// </summary>
    internal sealed class ControllerModeInstrumentOperationsStrategy : DebugModeInstrumentOperationsStrategy
    {
        /// <summary>
        /// Called when an update requires configuring the driver. For Controller mode, the driver should be
        /// configured with all the attributes while configure is called on only active channels.
        /// </summary>
        /// <param name="instrumentOperations"> Current instrument operations</param>
        /// <param name="instrumentMemento">Current instrument memento</param>
        /// <param name="updateInformation">Type of update for this configuration.</param>
        /// <param name="preferredSessionType">Preferred session type to use for this configuration if possible.</param>
        public override void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            // Every channel is configured, not only enabled ones. The cast throws if any channel
            // is not a Channel.
            foreach (IChannel channel in instrumentMemento.Channels)
            {
                ((Channel)channel).Configure(instrumentOperations.DriverOperations, updateInformation, preferredSessionType);
            }
        }

        /// <summary>
        /// Called when driver attributes should be queried. For controller mode, we query the configuration for all the channels.
        /// </summary>
        /// <param name="instrumentOperations"> Current instrument operations</param>
        /// <param name="instrumentMemento">Current instrument memento</param>
        public override void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // Every channel is queried regardless of Enabled. The typed foreach casts each element
            // and throws on a non-Channel.
            foreach (Channel channel in instrumentMemento.Channels)
            {
                // The setter is disposed at the end of each iteration, so one batch never spans
                // two channels.
                using var attributeSetter = new BatchedAttributeSetter(instrumentMemento);
                channel.QueryConfigurationInStandaloneMode(instrumentOperations.DriverOperations, attributeSetter);
            }

            // This runs once, after the loop has disposed every per-channel setter.
            InstrumentOperations.UpdateAxesConfiguration(instrumentMemento);
        }

        /// <summary>
        /// Executes the instrument for the active channels.
        /// </summary>
        /// <param name="instrumentOperations">The current instrument operations.</param>
        /// <param name="instrumentMemento">The current instrument memento.</param>
        public override void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // Only channels whose Enabled value is currently true are executed.
            foreach (Channel channel in instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue))
            {
                using var attributeSetter = new BatchedAttributeSetter(instrumentMemento);
                channel.Execute(instrumentOperations.DriverOperations, attributeSetter);
            }
        }

        /// <summary>
        /// Configures the immediate attributes that were changed.
        /// </summary>
        /// <param name="instrumentMemento">The current memento object.</param>
        /// <param name="changedImmediateDriverAttributes">The changed immediate attributes.</param>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            // Every channel receives the changed attributes, even disabled ones.
            foreach (IChannel channel in instrumentMemento.Channels)
            {
                ((Channel)channel).UpdateImmediateAttributes(instrumentMemento, changedImmediateDriverAttributes);
            }
        }
    }
}
