/*
 * Declares the operations an instrument strategy performs against an InstrumentMemento.
 * Configuring, querying and executing also receive the InstrumentOperations instance, and
 * configuring also takes update information and a preferred session type. Immediate-attribute
 * updates and monitor-mode changes receive only the memento.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Performs the instrument operations for one combination of monitor mode and debug status.
    /// </summary>
    internal interface IInstrumentOperationsStrategy
    {
        void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType);

        void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento);

        void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento);

        void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento);
    }
}
