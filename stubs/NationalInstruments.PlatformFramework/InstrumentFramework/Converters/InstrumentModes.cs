// Stand-in for InstrumentStudio's SDK: the instrument's modes (who drives the device) and their tests.
namespace NationalInstruments.InstrumentFramework.Converters
{
    /// <summary>
    /// Whether the panel controls the device or monitors a session that another program drives.
    /// Aliases: ControllerMode and Off are ControlMode (monitoring off).
    /// </summary>
    public enum MonitorMode
    {
        ControlMode,
        ControllerMode = ControlMode,
        Off = ControlMode,
        MonitorMode,
        TraceHistory
    }

    /// <summary>
    /// Whether a controlling program (a debug session) drives the instrument.
    /// Alias: DebugStatusOff is StandaloneMode (no controller).
    /// </summary>
    public enum DebugStatus
    {
        StandaloneMode,
        DebugStatusOff = StandaloneMode,
        ControllerMode
    }

    public static class MonitorModeExtensions
    {
        public static bool IsControlMode(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            monitorMode == MonitorMode.ControlMode && debugStatus == DebugStatus.ControllerMode;

        public static bool IsStandaloneMode(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            monitorMode == MonitorMode.ControlMode && debugStatus == DebugStatus.StandaloneMode;

        public static bool IsMonitorMode(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            monitorMode == MonitorMode.MonitorMode && debugStatus == DebugStatus.ControllerMode;

        public static bool IsWaitingForSessions(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            monitorMode == MonitorMode.MonitorMode && debugStatus == DebugStatus.StandaloneMode;
    }
}
