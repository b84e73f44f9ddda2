using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the power line frequency, in hertz.
    /// </summary>
    public enum PowerLineFrequency
    {
        /// <summary>
        /// The power line frequency is 50 Hz.
        /// </summary>
        [LocalizableDescription(nameof(Strings.FiftyHertz), typeof(Strings))]
        FiftyHertz = 50,

        /// <summary>
        /// The power line frequency is 60 Hz.
        /// </summary>
        [LocalizableDescription(nameof(Strings.SixtyHertz), typeof(Strings))]
        SixtyHertz = 60
    }
}
