using System.ComponentModel;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// This enumeration specifies the types of events for which you can register a callback function.
    /// </summary>
    public enum Event
    {
#pragma warning disable CA1709
        /// <summary ctype="NIDMM_VAL_MEASUREMENT_COMPLETE_EVENT">
        /// The measurement is complete.
        /// </summary>
        [Description(nameof(Strings.EventType_MeasurementComplete))]
#pragma warning restore CA1709

        MeasurementComplete = 0
    }
}
