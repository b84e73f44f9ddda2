namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Selects how custom digits of resolution are offered; each mode has its own <see cref="IDigitsOfResolutionUpdateStrategy"/>.
    /// </summary>
    internal enum CustomDigitsOfResolutionSupportMode
    {
        /// <summary>
        /// Members take the implicit values 0 to 3, so inserting a member shifts every later value.
        /// </summary>
        Default,
        NotSupportCustomInAutoRange,
        SupportedCustomInAnyRange,
        MonitorMode
    }
}
