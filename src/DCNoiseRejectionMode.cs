using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the DC noise rejection mode setting.
    /// </summary>
    public enum DCNoiseRejectionMode
    {
        /// <summary>
        /// Noise rejection mode is not supported.
        /// </summary>
        [LocalizableDescription(nameof(Strings.NotSupported), typeof(Strings))]
        NotSupported = 0,

        /// <summary>
        /// The instrument automatically chooses the normal or high order DC noise rejection mode.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Auto), typeof(Strings))]
        Auto = 1,

        /// <summary>
        /// The instrument selects the worst case mode for fast measurements that are immune to 50/60 Hz power line noise.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Normal), typeof(Strings))]
        Normal = 2,

        /// <summary>
        /// The instrument selects 50/60 Hz power line noise rejection of a least 60 dB. Rejects the fundamental frequency but does not reject harmonics of that frequency. For example, at 60 Hz, SECOND_ORDER rejects the fundamental, but does not reject components of the signal at 120 Hz, 180 Hz, and so on.
        /// </summary>
        [LocalizableDescription(nameof(Strings.SecondOrder), typeof(Strings))]
        SecondOrder = 3,

        /// <summary>
        /// The instrument selects additional filter circuitry that provides greater than 60 dB rejection at the fundamental frequency and its harmonics.
        /// </summary>
        [LocalizableDescription(nameof(Strings.HighOrder), typeof(Strings))]
        HighOrder = 4
    }
}
