// Stand-in for InstrumentStudio's SDK: names that are the same in every language.
namespace NationalInstruments.InstrumentFramework.Invariants
{
    public static class NiInvariants
    {
        public const string Off = "Off";

        public const string On = "On";
    }
}
