namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// How the DMM runs: continuously, started and stopped with the run button.
    /// </summary>
    internal sealed class RunModeInformation : IRunModeInformation
    {
    }
}
