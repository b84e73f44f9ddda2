/*
 * A plain data holder for one measurement range: its bounds, units, auto-range settings,
 * description and input resistances, all settable.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class Range : IRange
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }
        
        public IUnits Units { get; set; }

        public bool AutoRange { get; set; }

        public string Description { get; set; }

        public AutoRange AutoRangeMode { get; set; }

        public List<double> InputResistance { get; set; }

        public override int GetHashCode()
        {
            // XORs the hashes of all seven properties, so Units, Description and InputResistance
            // must be non-null when this is called. The list adds the hash of its reference, not
            // of its contents.
            return Minimum.GetHashCode() ^ Maximum.GetHashCode() ^ Units.GetHashCode() ^
                AutoRange.GetHashCode() ^ AutoRangeMode.GetHashCode() ^ Description.GetHashCode() ^ InputResistance.GetHashCode();
        }
    }
}
