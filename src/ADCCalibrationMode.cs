using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Specifies the ADC calibration mode.
    /// </summary>
    public enum ADCCalibrationMode
    {
        /// <summary>
        /// ADC calibration is not supported.
        /// </summary>
        [LocalizableDescription(nameof(Strings.NotSupported), typeof(Strings))]
        NotSupported = 0,

        /// <summary>
        /// The DMM automatically chooses the appropriate ADC calibration mode based on environmental conditions.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Auto), typeof(Strings))]
        Auto = 1,

        /// <summary>
        /// The DMM disables ADC calibration.
        /// </summary>
        [LocalizableDescription(nameof(Strings.Off), typeof(Strings))]
        Off = 2,

        /// <summary>
        /// The DMM enables ADC calibration.
        /// </summary>
        [LocalizableDescription(nameof(Strings.On), typeof(Strings))]
        On = 3
    }
}
