// Stand-in for InstrumentStudio's SDK: the attributes that AttributeFactory creates; each holds its value, range or choices, and access.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    internal abstract class ModelAttribute<T> : IAttribute<T>
    {
        private readonly HashSet<AttributeAccessModifier> _accessModifiers = new HashSet<AttributeAccessModifier>();
        private T _currentValue;
        private bool _readOnly;
        private bool _available = true;

        protected ModelAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, T defaultValue)
        {
            HelpSource = helpSource;
            AccessBehavior = accessBehavior;
            _currentValue = defaultValue;
            _readOnly = accessBehavior == AttributeAccessBehavior.AlwaysReadOnly;
        }

        protected ModelAttribute(ModelAttribute<T> clone)
        {
            HelpSource = clone.HelpSource;
            AccessBehavior = clone.AccessBehavior;
            _currentValue = clone._currentValue;
            _readOnly = clone._readOnly;
            _accessModifiers.UnionWith(clone._accessModifiers);
            _available = clone._available;
            Label = clone.Label;
        }

        public event EventHandler Changed;

        public HelpSource HelpSource { get; }

        public string Label { get; set; }

        public AttributeAccessBehavior AccessBehavior { get; }

        public virtual T CurrentValue
        {
            get => _currentValue;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_currentValue, value))
                {
                    _currentValue = value;
                    OnChanged();
                }
            }
        }

        public virtual string CurrentValueAsString => Convert.ToString(CurrentValue, CultureInfo.CurrentCulture);

        public bool IsReadOnly => _readOnly || _accessModifiers.Count > 0;

        public bool Available => _available;

        public void MarkReadOnly() => SetAccess(ref _readOnly, true);

        public void UpdateReadWriteAccess() => SetAccess(ref _readOnly, false);

        public void AddAccessModifier(AttributeAccessModifier modifier)
        {
            if (_accessModifiers.Add(modifier))
            {
                OnChanged();
            }
        }

        public void RemoveAccessModifier(AttributeAccessModifier modifier)
        {
            if (_accessModifiers.Remove(modifier))
            {
                OnChanged();
            }
        }

        public void MarkAvailable() => SetAccess(ref _available, true);

        public void MarkNotAvailable() => SetAccess(ref _available, false);

        /// <summary>Tells the listeners of a change, or, inside a batch, once the batch has run all its actions.</summary>
        protected void OnChanged()
        {
            if (!BatchedAttributeSetter.HoldChange(this, RaiseChanged))
            {
                RaiseChanged();
            }
        }

        private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Changes read-only or availability, telling of it only if it changed: the plug-in sets them on every update.</summary>
        private void SetAccess(ref bool field, bool value)
        {
            if (field != value)
            {
                field = value;
                OnChanged();
            }
        }
    }

    internal sealed class EnumAttribute<T> : ModelAttribute<T>, IEnumAttribute<T>
    {
        public EnumAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, IDictionary<T, IEnumValueInformation> enumValuePairs, T defaultValue)
            : base(accessBehavior, helpSource, defaultValue)
        {
            SupportedEnumValueInformationPairs = new ReadOnlyDictionary<T, IEnumValueInformation>(new Dictionary<T, IEnumValueInformation>(enumValuePairs));
        }

        private EnumAttribute(EnumAttribute<T> clone)
            : base(clone)
        {
            SupportedEnumValueInformationPairs = clone.SupportedEnumValueInformationPairs;
        }

        public ReadOnlyDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; private set; }

        public override string CurrentValueAsString =>
            SupportedEnumValueInformationPairs.TryGetValue(CurrentValue, out var information) ? information.ValueAsString : base.CurrentValueAsString;

        public static Dictionary<T, IEnumValueInformation> ToInformation(IDictionary<T, string> enumValuePairs) =>
            enumValuePairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation(pair.Value));

        public IEnumAttribute<T> Duplicate() => new EnumAttribute<T>(this);

        public void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> enumValuePairs, T value) =>
            UpdateSupportedEnumValueInformationPairsAndValue(ToInformation(enumValuePairs), value);

        /// <summary>Changes the choices and the value, telling of new choices only if they differ: the plug-in sets them on every configuration.</summary>
        public void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> enumValuePairs, T value)
        {
            var choicesChanged = !Describe(enumValuePairs).SequenceEqual(Describe(SupportedEnumValueInformationPairs));
            SupportedEnumValueInformationPairs = new ReadOnlyDictionary<T, IEnumValueInformation>(new Dictionary<T, IEnumValueInformation>(enumValuePairs));
            CurrentValue = value;
            if (choicesChanged)
            {
                OnChanged();
            }
        }

        private static IEnumerable<(T, string, bool, bool)> Describe(IEnumerable<KeyValuePair<T, IEnumValueInformation>> enumValuePairs) =>
            enumValuePairs.Select(pair => (pair.Key, pair.Value.ValueAsString, pair.Value.Enabled, pair.Value.Hidden));
    }

    internal sealed class DoubleAttribute : ModelAttribute<double>, IDoubleAttribute
    {
        private readonly bool _coerce;

        public DoubleAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, double minimum, double maximum, double defaultValue, IUnits units, DoubleValueFormatter formatter, bool coerce)
            : base(accessBehavior, helpSource, defaultValue)
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units ?? formatter.Units;
            ValueFormatter = formatter;
            _coerce = coerce;
        }

        private DoubleAttribute(DoubleAttribute clone)
            : base(clone)
        {
            Minimum = clone.Minimum;
            Maximum = clone.Maximum;
            Units = clone.Units;
            ValueFormatter = clone.ValueFormatter;
            _coerce = clone._coerce;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public IUnits Units { get; private set; }

        private DoubleValueFormatter ValueFormatter { get; set; }

        /// <summary>Coercible attributes keep their value within the range.</summary>
        public override double CurrentValue
        {
            get => base.CurrentValue;
            set => base.CurrentValue = _coerce ? Math.Min(Math.Max(value, Minimum), Maximum) : value;
        }

        public string FormattedValueWithUnits =>
            ValueFormatter?.FormatWithUnits(CurrentValue, Units) ?? (CurrentValueAsString + " " + Units.UnitsLabel).TrimEnd();

        public IDoubleAttribute Duplicate() => new DoubleAttribute(this);

        public void UpdateRange(double minimum, double maximum, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
            OnChanged();
        }

        public void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units)
        {
            UpdateRange(minimum, maximum, units);
            CurrentValue = value;
        }

        public void CoerceAndUpdateValue(double value) => base.CurrentValue = Math.Min(Math.Max(value, Minimum), Maximum);

        public void UpdateIntervalBasedOnCurrentValue()
        {
        }

        public void UpdateDigitsOfPrecisionFormat(MetricPrefix metricPrefix, int digitsAfterDecimal, int digitsBeforeDecimal)
        {
            ValueFormatter = NumericValueFormatterFactory.CreateDigitsOfPrecisionDoubleValueFormatter(UnitsFactory.CreateMetricUnits(metricPrefix, Units.Units), digitsAfterDecimal);
            OnChanged();
        }
    }

    internal sealed class IntegerAttribute : ModelAttribute<long>, IIntegerAttribute
    {
        private IUnits _units;

        public IntegerAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, IUnits units, long minimum, long maximum, long defaultValue)
            : base(accessBehavior, helpSource, defaultValue)
        {
            _units = units;
            Minimum = minimum;
            Maximum = maximum;
        }

        private IntegerAttribute(IntegerAttribute clone)
            : base(clone)
        {
            _units = clone._units;
            Minimum = clone.Minimum;
            Maximum = clone.Maximum;
        }

        public long Minimum { get; private set; }

        public long Maximum { get; private set; }

        public string FormattedValueWithUnits => (CurrentValueAsString + " " + _units.UnitsLabel).TrimEnd();

        public IIntegerAttribute Duplicate() => new IntegerAttribute(this);

        public void UpdateRange(long minimum, long maximum, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            _units = units;
            OnChanged();
        }
    }

    internal sealed class BooleanAttribute : ModelAttribute<bool>, IBooleanAttribute
    {
        private readonly string _trueText;
        private readonly string _falseText;

        public BooleanAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, bool defaultValue, string trueText, string falseText)
            : base(accessBehavior, helpSource, defaultValue)
        {
            _trueText = trueText;
            _falseText = falseText;
        }

        private BooleanAttribute(BooleanAttribute clone)
            : base(clone)
        {
            _trueText = clone._trueText;
            _falseText = clone._falseText;
        }

        public override string CurrentValueAsString => (CurrentValue ? _trueText : _falseText) ?? base.CurrentValueAsString;

        public IBooleanAttribute Duplicate() => new BooleanAttribute(this);
    }

    internal sealed class StringAttribute : ModelAttribute<string>, IStringAttribute
    {
        public StringAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, string defaultValue)
            : base(accessBehavior, helpSource, defaultValue)
        {
        }

        private StringAttribute(StringAttribute clone)
            : base(clone)
        {
        }

        public IStringAttribute Duplicate() => new StringAttribute(this);
    }

    internal sealed class TimestampAttribute : ModelAttribute<PrecisionDateTime>, ITimestampAttribute
    {
        public TimestampAttribute(AttributeAccessBehavior accessBehavior, HelpSource helpSource, PrecisionDateTime defaultValue)
            : base(accessBehavior, helpSource, defaultValue)
        {
        }

        private TimestampAttribute(TimestampAttribute clone)
            : base(clone)
        {
        }

        public ITimestampAttribute Duplicate() => new TimestampAttribute(this);
    }
}
