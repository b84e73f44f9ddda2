// Stand-in for InstrumentStudio's SDK: formatting of double values with units.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NationalInstruments.InstrumentFramework.Converters
{
    public enum MetricValueFormat
    {
        /// <summary>The prefix is implied by the units shown beside the value.</summary>
        Implied,

        /// <summary>The value is written with its metric prefix symbol.</summary>
        CMS
    }

    public sealed class DoubleValueFormatter
    {
        private static readonly Dictionary<MetricPrefix, string> PrefixSymbols = new Dictionary<MetricPrefix, string>
        {
            { MetricPrefix.Atto, "a" }, { MetricPrefix.Femto, "f" }, { MetricPrefix.Pico, "p" }, { MetricPrefix.Nano, "n" },
            { MetricPrefix.Micro, "u" }, { MetricPrefix.Milli, "m" }, { MetricPrefix.None, string.Empty }, { MetricPrefix.Kilo, "k" },
            { MetricPrefix.Mega, "M" }, { MetricPrefix.Giga, "G" }, { MetricPrefix.Tera, "T" },
        };

        internal DoubleValueFormatter(IUnits units, int digits, bool significantDigits)
        {
            Units = units;
            Digits = digits;
            IsSignificantDigits = significantDigits;
        }

        public IUnits Units { get; }

        public int Digits { get; }

        public bool IsSignificantDigits { get; }

        public DoubleValueFormatter Duplicate() => new DoubleValueFormatter(Units, Digits, IsSignificantDigits);

        /// <summary>
        /// Writes the value with the label of <paramref name="units"/>: digits of precision count the decimals after scaling
        /// to the only prefix of this formatter's units; significant digits count all digits, unscaled.
        /// </summary>
        public string FormatWithUnits(double value, IUnits units)
        {
            var prefix = !IsSignificantDigits && Units.Prefixes.Count == 1 ? Units.Prefixes[0] : MetricPrefix.None;
            var scaled = value / Math.Pow(10, (int)prefix);
            var text = scaled.ToString((IsSignificantDigits ? "G" : "F") + Math.Max(Digits, 0), CultureInfo.CurrentCulture);
            return (text + " " + PrefixSymbols[prefix] + units.UnitsLabel).TrimEnd();
        }
    }

    public static class NumericValueFormatterFactory
    {
        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits, MetricValueFormat format) =>
            new DoubleValueFormatter(units, significantDigits, true);

        public static DoubleValueFormatter CreateDigitsOfPrecisionDoubleValueFormatter(IUnits units, int digitsOfPrecision) =>
            new DoubleValueFormatter(units, digitsOfPrecision, false);
    }
}
