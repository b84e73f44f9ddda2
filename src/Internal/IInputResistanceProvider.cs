namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// A measurement whose input resistance can be chosen.
    /// </summary>
    internal interface IInputResistanceProvider
    {
        /// <summary>
        /// The selectable input resistances, offered as an enumerated attribute of doubles.
        /// </summary>
        IEnumAttribute<double> InputResistance { get; }
    }
}
