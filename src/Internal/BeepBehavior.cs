namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// What the continuity tone should do.
    /// </summary>
    internal enum BeepBehavior
    {
        /// <summary>
        /// A running continuity channel has contact: play the tone.
        /// </summary>
        Beep,

        /// <summary>
        /// A continuity channel exists without contact: stop the tone.
        /// </summary>
        NoBeep,

        /// <summary>
        /// No continuity channel exists: leave the tone as it is.
        /// </summary>
        LeaveUntouched
    }
}
