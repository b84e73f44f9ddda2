// Stand-in for InstrumentStudio's SDK: creation of model attributes.
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Creates attributes. The update behavior and the timestamp format are accepted as the host takes them; the stand-in does not use them.
    /// </summary>
    public static class AttributeFactory
    {
        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, IDictionary<T, string> enumValuePairs, T defaultValue) =>
            new EnumAttribute<T>(accessBehavior, helpSource, EnumAttribute<T>.ToInformation(enumValuePairs), defaultValue);

        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, IDictionary<T, IEnumValueInformation> enumValuePairs, T defaultValue) =>
            new EnumAttribute<T>(accessBehavior, helpSource, enumValuePairs, defaultValue);

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, IUnits units, double minimumValue, double maximumValue, double defaultValue) =>
            new DoubleAttribute(accessBehavior, helpSource, minimumValue, maximumValue, defaultValue, units, null, false);

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimumValue, double maximumValue, double defaultValue, DoubleValueFormatter valueFormatter) =>
            new DoubleAttribute(accessBehavior, helpSource, minimumValue, maximumValue, defaultValue, null, valueFormatter, false);

        /// <summary>Creates a double attribute that keeps its value within its range.</summary>
        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimumValue, double maximumValue, double defaultValue, DoubleValueFormatter valueFormatter) =>
            new DoubleAttribute(accessBehavior, helpSource, minimumValue, maximumValue, defaultValue, null, valueFormatter, true);

        public static IIntegerAttribute CreateIntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, IUnits units, long minimumValue, long maximumValue, long defaultValue) =>
            new IntegerAttribute(accessBehavior, helpSource, units, minimumValue, maximumValue, defaultValue);

        public static IBooleanAttribute CreateBooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, bool defaultValue, string trueValueText = null, string falseValueText = null) =>
            new BooleanAttribute(accessBehavior, helpSource, defaultValue, trueValueText, falseValueText);

        public static IStringAttribute CreateStringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, string defaultValue) =>
            new StringAttribute(accessBehavior, helpSource, defaultValue);

        public static ITimestampAttribute CreateTimestampAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, PrecisionDateTime defaultValue, TimestampFormat format) =>
            new TimestampAttribute(accessBehavior, helpSource, defaultValue);
    }
}
