// Stand-in for InstrumentStudio's SDK: model attributes (the settings and readings of an instrument) and their kinds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>How an attribute may be written by the user.</summary>
    public enum AttributeAccessBehavior
    {
        AlwaysReadWrite,
        AlwaysReadOnly,
        MonitorModeReadOnly,
        MonitorModeOrInactiveInControllerModeReadOnly
    }

    public enum AttributeAccessModifier
    {
        Inactive_In_Controller_Mode
    }

    /// <summary>When a change of the attribute reaches the device.</summary>
    public enum UpdateBehavior
    {
        ImmediateOnly,
        ImmediateDuringIdleOnly,
        DuringIdleOnly,
        ConfigureOnSet,
        MonitorModeUpdate,
        AppendDeviceListContent,
        SessionMode,
        TakeMeasurement,
        OnRestart,
        OverridesOutputImmediately,
        SynchronousInstrumentIO,
        Hardware,
        CapabilitiesAndroundtripOrFetch
    }

    public enum TimestampFormat
    {
        Relative
    }

    /// <summary>The help topic of an attribute; its identifier also names the attribute.</summary>
    public sealed class HelpSource
    {
        public HelpSource(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }

    public interface IAttribute
    {
        /// <summary>Raised when the value, its range or its choices change.</summary>
        event EventHandler Changed;

        HelpSource HelpSource { get; }

        string Label { get; set; }

        /// <summary>How the user may write the attribute, as created; the host applies it in the instrument's mode.</summary>
        AttributeAccessBehavior AccessBehavior { get; }

        string CurrentValueAsString { get; }

        /// <summary>Read-only when so created or marked, or while an access modifier applies.</summary>
        bool IsReadOnly { get; }

        bool Available { get; }

        void MarkReadOnly();

        void UpdateReadWriteAccess();

        void AddAccessModifier(AttributeAccessModifier modifier);

        void RemoveAccessModifier(AttributeAccessModifier modifier);

        void MarkAvailable();

        void MarkNotAvailable();
    }

    public interface IAttribute<T> : IAttribute
    {
        T CurrentValue { get; set; }
    }

    public interface IEnumValueInformation
    {
        string ValueAsString { get; set; }

        bool Enabled { get; set; }

        bool Hidden { get; set; }
    }

    public sealed class EnumValueInformation : IEnumValueInformation
    {
        public EnumValueInformation()
        {
        }

        public EnumValueInformation(string valueAsString)
        {
            ValueAsString = valueAsString;
        }

        public string ValueAsString { get; set; }

        public System.Windows.Media.ImageSource Icon { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Hidden { get; set; }
    }

    public interface IEnumAttribute<T> : IAttribute<T>
    {
        ReadOnlyDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; }

        IEnumAttribute<T> Duplicate();

        void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> enumValuePairs, T value);

        void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> enumValuePairs, T value);
    }

    public interface IDoubleAttribute : IAttribute<double>
    {
        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }

        string FormattedValueWithUnits { get; }

        IDoubleAttribute Duplicate();

        void UpdateRange(double minimum, double maximum, IUnits units);

        void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units);

        /// <summary>Sets the value, limited to the range.</summary>
        void CoerceAndUpdateValue(double value);

        /// <summary>Fits the step of the numeric control to the value; the stand-in has no step.</summary>
        void UpdateIntervalBasedOnCurrentValue();

        /// <summary>Shows the value scaled to <paramref name="metricPrefix"/> with <paramref name="digitsAfterDecimal"/> decimals.</summary>
        void UpdateDigitsOfPrecisionFormat(MetricPrefix metricPrefix, int digitsAfterDecimal, int digitsBeforeDecimal);
    }

    public interface IIntegerAttribute : IAttribute<long>
    {
        long Minimum { get; }

        long Maximum { get; }

        string FormattedValueWithUnits { get; }

        IIntegerAttribute Duplicate();

        void UpdateRange(long minimum, long maximum, IUnits units);
    }

    public interface IBooleanAttribute : IAttribute<bool>
    {
        IBooleanAttribute Duplicate();
    }

    public interface IStringAttribute : IAttribute<string>
    {
        IStringAttribute Duplicate();
    }

    public interface ITimestampAttribute : IAttribute<PrecisionDateTime>
    {
        ITimestampAttribute Duplicate();
    }
}
