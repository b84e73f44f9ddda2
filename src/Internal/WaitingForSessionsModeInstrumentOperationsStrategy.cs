/*
 * Overrides the inherited debug-mode operations so that updating instrument configuration,
 * executing and applying immediate attributes do nothing. Querying configuration still goes
 * through the inherited query helper. A caller may therefore query settings in this mode, but no
 * writes or execution reach the driver through this class.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Handles instrument operations while in debug mode after a reservation but before all sessions have connected.
    /// </summary>
    sealed internal class WaitingForSessionsModeInstrumentOperationsStrategy : DebugModeInstrumentOperationsStrategy
    {
        /// <inheritdoc/>
        public override void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType) { }

        /// <inheritdoc/>
        public override void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // The helper is called with shouldCallExecute set to false so that this query does not
            // ask it to execute, which matches the empty Execute override below.
            QueryConfigurationAndTakeMeasurements(instrumentOperations, instrumentMemento, shouldCallExecute: false);
        }

        /// <inheritdoc/>
        public override void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento) { }

        /// <inheritdoc/>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes) { }
    }
}
