using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the cable comensation type.
    /// </summary>
    public enum CableCompensationType
    {
        /// <summary>
        /// No cable compensation is applied.
        /// </summary>
        [LocalizableDescription(nameof(Strings.None), typeof(Strings))]
        None = 0,

        /// <summary>
        /// The instrument driver applies open compensation.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Open), typeof(Strings))]
        Open = 1,

        /// <summary>
        /// The instrument driver applies short compensation. 
        /// </summary>
        [LocalizableDescription(nameof(Strings.Short), typeof(Strings))]
        Short = 2,

        /// <summary>
        /// The instrument driver applies open and short compensation.
        /// </summary>
        [LocalizableDescription(nameof(Strings.OpenAndShort), typeof(Strings))]
        OpenAndShort = 3
    }
}
