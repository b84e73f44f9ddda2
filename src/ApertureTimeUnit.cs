namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the ApertureTime units.
    /// </summary>
    public enum ApertureTimeUnit
    {
        /// <summary>
        /// Aperture time unit is not supported.
        /// </summary>
        None = 0,

        /// <summary>
        /// Aperture time unit is Seconds.
        /// </summary>
        Seconds = 1,

        /// <summary>
        /// Specifies Power Line Cycles aperture time unit.
        /// </summary>
        PowerLineCycles = 2
    }
}
