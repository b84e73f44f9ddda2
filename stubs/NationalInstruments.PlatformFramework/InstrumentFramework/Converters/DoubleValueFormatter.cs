// Stand-in for InstrumentStudio's SDK: formatting of double values with units.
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
        internal DoubleValueFormatter(IUnits units, int digits, bool significantDigits, MetricValueFormat format)
        {
            Units = units;
            Digits = digits;
            IsSignificantDigits = significantDigits;
            MetricValueFormat = format;
        }

        public IUnits Units { get; }

        public int Digits { get; }

        public bool IsSignificantDigits { get; }

        public MetricValueFormat MetricValueFormat { get; }

        public DoubleValueFormatter Duplicate() => new DoubleValueFormatter(Units, Digits, IsSignificantDigits, MetricValueFormat);
    }

    public static class NumericValueFormatterFactory
    {
        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits, MetricValueFormat format) =>
            new DoubleValueFormatter(units, significantDigits, true, format);

        public static DoubleValueFormatter CreateDigitsOfPrecisionDoubleValueFormatter(IUnits units, int digitsOfPrecision) =>
            new DoubleValueFormatter(units, digitsOfPrecision, false, MetricValueFormat.Implied);
    }
}
