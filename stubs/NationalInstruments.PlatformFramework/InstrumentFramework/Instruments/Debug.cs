// Stand-in for InstrumentStudio's SDK: debugging, where a test program drives the instrument and the panel follows it.
using System;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Debug
{
    public enum InstrumentDebugState
    {
        NotDebugging,
        Debugging
    }

    /// <summary>
    /// The debug state of an instrument, followed from its instrument mode.
    /// </summary>
    public sealed class DebugConfiguration
    {
        public DebugConfiguration()
        {
            InstrumentDebugState = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.ImmediateOnly,
                new HelpSource("Instrument.DebugState"),
                new Dictionary<InstrumentDebugState, string> { { Debug.InstrumentDebugState.NotDebugging, nameof(Debug.InstrumentDebugState.NotDebugging) }, { Debug.InstrumentDebugState.Debugging, nameof(Debug.InstrumentDebugState.Debugging) } },
                Debug.InstrumentDebugState.NotDebugging);
        }

        public IEnumAttribute<InstrumentDebugState> InstrumentDebugState { get; }

        /// <summary>A controlling program (debug status ControllerMode) means the instrument is being debugged.</summary>
        public void UpdateInstrumentDebugState(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            InstrumentDebugState.CurrentValue = debugStatus == DebugStatus.ControllerMode ? Debug.InstrumentDebugState.Debugging : Debug.InstrumentDebugState.NotDebugging;
        }
    }

    /// <summary>
    /// Reports an instrument's errors with the exception's message (no exception translator exists here).
    /// </summary>
    public sealed class DebugInstrumentErrorStrategy : IInstrumentErrorStrategy
    {
        public DebugInstrumentErrorStrategy(IExceptionTranslator driverExceptionTranslator, IDriverOperations driverOperations, IExceptionTranslator customExceptionTranslator)
        {
        }

        public string GetErrorMessage(Exception exception) => exception.Message;
    }

    /// <summary>
    /// Access to the remote debug session of a device, where the device has one.
    /// </summary>
    public interface IRemoteDebugAttributeAccessor
    {
    }
}
