// Stand-in for InstrumentStudio's SDK: physical units and metric prefixes.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Units with the metric prefixes they may be shown with.
    /// </summary>
    public interface IUnits
    {
        Units Units { get; }

        IList<MetricPrefix> Prefixes { get; }

        /// <summary>The symbol of the base unit, e.g. "V".</summary>
        string BaseUnits { get; }

        /// <summary>The label of the unit, e.g. "V" or "Ohms"; empty for no unit.</summary>
        string UnitsLabel { get; }

        IUnits Duplicate();
    }
}

namespace NationalInstruments.InstrumentFramework.Converters
{
    public enum Units
    {
        None,
        Volts,
        Amps,
        Ohms,
        Hertz,
        Seconds,
        Farads,
        Henries,
        Celsius,
        PowerLineCyclesPowerLineCycles
    }

    /// <summary>
    /// A metric prefix; its value is the power of ten it stands for.
    /// </summary>
    public enum MetricPrefix
    {
        Atto = -18,
        Femto = -15,
        Pico = -12,
        Nano = -9,
        Micro = -6,
        Milli = -3,
        None = 0,
        Kilo = 3,
        Mega = 6,
        Giga = 9,
        Tera = 12
    }

    public static class UnitsFactory
    {
        public static IUnits CreateMetricUnits(Units units) => new PhysicalUnits(units, new List<MetricPrefix>());

        public static IUnits CreateMetricUnits(Units units, IList<MetricPrefix> prefixes) => new PhysicalUnits(units, prefixes);

        public static IUnits CreateMetricUnits(MetricPrefix prefix, Units units) => new PhysicalUnits(units, new List<MetricPrefix> { prefix });

        /// <summary>Units of whole numbers; the stand-in formats them as any others.</summary>
        public static IUnits CreateIntegerUnits(Units units) => CreateMetricUnits(units);

        private sealed class PhysicalUnits : IUnits
        {
            private static readonly Dictionary<Units, string> Symbols = new Dictionary<Units, string>
            {
                { Units.None, string.Empty },
                { Units.Volts, "V" },
                { Units.Amps, "A" },
                { Units.Ohms, "Ohms" },
                { Units.Hertz, "Hz" },
                { Units.Seconds, "s" },
                { Units.Farads, "F" },
                { Units.Henries, "H" },
                { Units.Celsius, "C" },
                { Units.PowerLineCyclesPowerLineCycles, "PLC" },
            };

            public PhysicalUnits(Units units, IList<MetricPrefix> prefixes)
            {
                Units = units;
                Prefixes = prefixes.ToList();
            }

            public Units Units { get; }

            public IList<MetricPrefix> Prefixes { get; }

            public string BaseUnits => Symbols[Units];

            public string UnitsLabel => Symbols[Units];

            public IUnits Duplicate() => new PhysicalUnits(Units, Prefixes);
        }
    }

    public static class MetricUnitsUtility
    {
        /// <summary>The prefix for a power of ten, limited to the prefixes there are.</summary>
        public static MetricPrefix MetricPrefixForExponent(int exponent) =>
            (MetricPrefix)Math.Min(Math.Max(exponent, (int)MetricPrefix.Atto), (int)MetricPrefix.Tera);

        public static int ExponentForPrefix(MetricPrefix prefix) => (int)prefix;
    }
}
