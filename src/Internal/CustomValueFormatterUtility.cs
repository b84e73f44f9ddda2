using NationalInstruments.InstrumentFramework.Converters;
using System;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal static class CustomValueFormatterUtility
    {
        /// <summary>
        /// The range is scaled by a power of 1000 so that the part before the decimal lies in (0,
        /// 1000]. For example, 0.1 gives exponent -3, Milli and a scaled value of 100, which is 3
        /// digits before the decimal. A range of exactly 1 becomes 1000 Milli.
        /// </summary>
        internal static void GetMeasurementFormat(double rangeValue, double digitsOfResolutionCurrentValue, out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            // subtract 0.5 to handle number such as 5.5 as 5 digits and not 6
            var totalNumberOfDigits = DefaultDigitsOfResolutionStrategy.NumberOfDigitsFromResolution(digitsOfResolutionCurrentValue - Constants.DigitsOfResolutionRoundingFactor);

            rangeValue = Math.Abs(rangeValue);

            // The range value should be 0.XXX or X.XXX or XX.XXX or XXX.XX.....
            // Hence the number before decimal should be in range (0, 1000]
            // compute the exponent for decimal places
            var exponent = rangeValue == 0 ? 0 : ((int)Math.Ceiling(Math.Log(rangeValue, 1000.0)) - 1) * 3;

            metricPrefix = MetricUnitsUtility.MetricPrefixForExponent(exponent);

            // the value of the 10^-(exponent of decimal places)
            var factor = Math.Pow(10, -1 * MetricUnitsUtility.ExponentForPrefix(metricPrefix));
            var scaledRangeValue = rangeValue * factor;

            // if the number of digits after decimal is 7.0, it will be displayed as 6.9999999999e-2
            // so we'll need to increment the number of digits after decimal as number 6.9999999.....
            // can also be represented as 7
            if (GetFirstDigit(scaledRangeValue) == 1)
            {
                totalNumberOfDigits++;
            }

            // The cast truncates, so 999.6 counts as 3 digits before the decimal.
            numberOfDigitsBeforeDecimal = GetNumberOfDigitsBeforeDecimal((int)scaledRangeValue);
            numberOfDigitsAfterDecimal = totalNumberOfDigits - numberOfDigitsBeforeDecimal;
        }

        /// <summary>
        /// Zero is treated as one digit, because Log10(0) is negative infinity.
        /// </summary>
        private static int GetNumberOfDigitsBeforeDecimal(int number) => number == 0 ? 1 : ((int)Math.Log10(number) + 1);
        /// <summary>
        /// Only divides down. A value below 1, including 0, returns 0.
        /// </summary>
        private static int GetFirstDigit(double number)
        {
            while (number >= 10)
            {
                number /= 10;
            }

            return (int)number;
        }
    }
}
