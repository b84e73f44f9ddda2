namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// A frequency or period measurement, which has a voltage range besides its own range.
    /// </summary>
    internal interface IFrequencyVoltageRangeProvider
    {
        /// <summary>
        /// The requested and actual voltage ranges are held as separate attributes.
        /// </summary>
        IEnumAttribute<double> RequestedFrequencyVoltageRange { get; }

        IEnumAttribute<double> ActualFrequencyVoltageRange { get; }
    }
}
