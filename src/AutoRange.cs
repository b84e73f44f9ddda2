using NationalInstruments.InstrumentFramework.Invariants;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies whether to enable auto ranging for measurements.
    /// </summary>
    public enum AutoRange
    {
        /// <summary>
        /// Specifies the DMM selects the range only according to the requested value.
        /// </summary>
        [LocalizableDescription(NiInvariants.Off, typeof(Strings))]
        Off = 0,

        /// <summary>
        /// Specifies the DMM selects the range for the requested value and the reading.
        /// </summary>
        [LocalizableDescription(NiInvariants.On, typeof(Strings))]
        On = 1,

        /// <summary>
        /// Specifies auto ranging for the next measurement determines range.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Once), typeof(Strings))]
        Once = 2
    }
}
