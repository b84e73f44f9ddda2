using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// In monitor mode, the panel is running and attributes are monitored for any updates from change in hardware.
    /// No driver calls are made during monitor mode.
    /// </summary>
    internal sealed class MonitorModeInstrumentOperationsStrategy : DebugModeInstrumentOperationsStrategy
    {
        /// <inheritdoc />
        public override void UpdateInstrumentConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            // In monitor mode, we can expect that any configuration made via IVI in another process
            // will be reflected via the attributes through hardware monitoring.
        }

        /// <inheritdoc />
        public override void QueryConfiguration(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // This uses the same shared routine as Execute and differs only in passing false as
            // the final flag.
            QueryConfigurationAndTakeMeasurements(instrumentOperations, instrumentMemento, false);
        }

        /// <inheritdoc />
        public override void Execute(InstrumentOperations instrumentOperations, InstrumentMemento instrumentMemento)
        {
            // This passes true where QueryConfiguration passes false. No configuration is sent
            // first, because UpdateInstrumentConfiguration does nothing in this mode.
            QueryConfigurationAndTakeMeasurements(instrumentOperations, instrumentMemento, true);
        }

        /// <inheritdoc/>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            // Do nothing. In monitor mode we cannot send commands to the instrument.
        }
    }
}
