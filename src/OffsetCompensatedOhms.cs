using NationalInstruments.InstrumentFramework.Invariants;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies whether offset-compensated ohms is used for resistance measurements.
    /// </summary>
    public enum OffsetCompensatedOhms
    {
        /// <summary>
        /// Offset-compensated ohms is disabled.
        /// </summary>
        [LocalizableDescription(NiInvariants.Off, typeof(Strings))]
        Off = 0,

        /// <summary>
        /// Offset-compensated ohms is enabled.
        /// </summary>
        [LocalizableDescription(NiInvariants.On, typeof(Strings))]
        On = 1
    }
}
