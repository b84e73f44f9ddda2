namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// The command that the run button offers: Run while the instrument is stopped, Stop while it runs.
    /// </summary>
    internal enum RunStopContent
    {
        /// <summary>
        /// Declaration order sets the underlying values: Run is 0, Stop is 1.
        /// </summary>
        Run,
        Stop
    }
}
