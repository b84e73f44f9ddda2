using NationalInstruments.InstrumentFramework.Invariants;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the autozero mode.
    /// </summary>
    public enum AutoZeroMode
    {
        /// <summary>
        /// Returned if Auto Zero is not supported by the NI-DMM instrument driver.
        /// </summary>
        [LocalizableDescription(nameof(Strings.NotSupported), typeof(Strings))]
        NotSupported = 0,

        /// <summary>
        /// Specifies that the DMM take a new zero measurement before each measurement.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Auto), typeof(Strings))]
        Auto = 1,

        /// <summary>
        /// Specifies that subsequent measurements do not take a new zero measurement.
        /// </summary>
        [LocalizableDescription(NiInvariants.Off, typeof(Strings))]
        Off = 2,

        /// <summary>
        /// Specifies that the DMM uses the same value as AUTO but also store it for be emulated and not measured again when AUTO is Off.
        /// </summary>
        [LocalizableDescription(NiInvariants.On, typeof(Strings))]
        On = 3,

        /// <summary>
        /// Same as AUTO_ZERO_ON except succeeding AUTO_ZERO_ONCE measurements don't take a new zero measurement.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Once), typeof(Strings))]
        Once = 4
    }
}
