// Stand-in for InstrumentStudio's SDK: the axes an instrument's charts share, their configurations and who watches them.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework.Converters;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Axis
{
    /// <summary>
    /// What an axis configuration is made from.
    /// </summary>
    public abstract class AxisSpecification
    {
        protected AxisSpecification(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }

    /// <summary>
    /// A time axis (the x axis of the charts).
    /// </summary>
    public sealed class TimeAxisSpecification : AxisSpecification
    {
        public TimeAxisSpecification(string identifier)
            : base(identifier)
        {
        }
    }

    /// <summary>
    /// An axis of double values (a y axis of the charts).
    /// </summary>
    public sealed class DoubleAxisSpecification : AxisSpecification
    {
        public DoubleAxisSpecification(int index, string identifier, string label, Units units, IEnumerable<MetricPrefix> supportedMetricPrefixes, RangeAdjuster rangeAdjuster, Orientation orientation, ScaleKind scaleKind)
            : base(identifier)
        {
            Index = index;
            Units = units;
            SupportedMetricPrefixes = supportedMetricPrefixes;
            RangeAdjuster = rangeAdjuster;
        }

        public int Index { get; }

        public RangeAdjuster RangeAdjuster { get; }

        public Units Units { get; }

        public IEnumerable<MetricPrefix> SupportedMetricPrefixes { get; }
    }

    /// <summary>
    /// The attributes of an axis, shared by the charts that show it.
    /// </summary>
    public abstract class AxisConfiguration
    {
        protected AxisConfiguration(string identifier, long configurationIndex)
        {
            Identifier = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Axis.Identifier"), identifier);
            ConfigurationIndex = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Axis.ConfigurationIndex"), UnitsFactory.CreateMetricUnits(Units.None), 0, long.MaxValue, configurationIndex);
        }

        public IStringAttribute Identifier { get; }

        public IIntegerAttribute ConfigurationIndex { get; }

        /// <summary>Exports the axis' settings to the container, or imports them.</summary>
        internal abstract void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public sealed class TimeAxisConfiguration : AxisConfiguration
    {
        public TimeAxisConfiguration(TimeAxisSpecification specification)
            : base(specification.Identifier, 0)
        {
            ChartLengthInSeconds = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Axis.ChartLengthInSeconds"), UnitsFactory.CreateMetricUnits(Units.Seconds), 1, 3600, 20);
        }

        public IDoubleAttribute ChartLengthInSeconds { get; }

        internal override void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export) =>
            lexicon.ExchangeConfiguration(container, "Chart Length In Seconds", ChartLengthInSeconds, export);
    }

    public sealed class DoubleAxisConfiguration : AxisConfiguration
    {
        private readonly Units _units;

        public DoubleAxisConfiguration(DoubleAxisSpecification specification)
            : base(specification.Identifier, specification.Index)
        {
            _units = specification.Units;
            RangeAdjuster = specification.RangeAdjuster;
            Minimum = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Axis.Minimum"), UnitsFactory.CreateMetricUnits(_units, specification.SupportedMetricPrefixes.ToList()), double.MinValue, double.MaxValue, 0);
            Maximum = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Axis.Maximum"), UnitsFactory.CreateMetricUnits(_units, specification.SupportedMetricPrefixes.ToList()), double.MinValue, double.MaxValue, 10);
        }

        public IDoubleAttribute Minimum { get; }

        public IDoubleAttribute Maximum { get; }

        /// <summary>How the chart adjusts the range to the data: fitting loosely, it widens the range to the visible samples.</summary>
        public RangeAdjuster RangeAdjuster { get; }

        /// <summary>Offers the metric prefixes of the measurement now shown on this axis for its range.</summary>
        public void UpdateSupportedMetricPrefixForMinimumAndMaximum(IEnumerable<MetricPrefix> supportedMetricPrefixes)
        {
            Minimum.UpdateRange(Minimum.Minimum, Minimum.Maximum, UnitsFactory.CreateMetricUnits(_units, supportedMetricPrefixes.ToList()));
            Maximum.UpdateRange(Maximum.Minimum, Maximum.Maximum, UnitsFactory.CreateMetricUnits(_units, supportedMetricPrefixes.ToList()));
        }

        internal override void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, "Minimum", Minimum, export);
            lexicon.ExchangeConfiguration(container, "Maximum", Maximum, export);
        }
    }

    /// <summary>
    /// Told when axis configurations are added or removed; nothing in the plug-in listens, so it has no members.
    /// </summary>
    public interface IAxisConfigurationObserver
    {
    }

    /// <summary>
    /// Gives the axis configurations of an instrument to those who watch them; none do (see <see cref="IAxisConfigurationObserver"/>).
    /// </summary>
    public interface IAxisConfigurationProvider
    {
    }

    public interface IAxisConfigurationManager : IAttributeSourceManager
    {
        /// <returns>The axis configurations present.</returns>
        IEnumerable<AxisConfiguration> AddAttributeSourceObserver(IAxisConfigurationObserver observer);

        void AddAxisConfiguration(AxisSpecification specification);

        void RemoveAxisConfiguration(AxisConfiguration axisConfiguration);
    }

    /// <summary>
    /// Holds an instrument's axis configurations.
    /// </summary>
    public sealed class AxisConfigurationManager : IAxisConfigurationManager
    {
        private readonly List<AxisConfiguration> _axisConfigurations = new List<AxisConfiguration>();

        public IEnumerable<object> AttributeSources => _axisConfigurations.ToList();

        public IEnumerable<AxisConfiguration> AddAttributeSourceObserver(IAxisConfigurationObserver observer) => _axisConfigurations.ToList();

        public void AddAxisConfiguration(AxisSpecification specification) =>
            _axisConfigurations.Add(specification is TimeAxisSpecification timeAxisSpecification
                ? new TimeAxisConfiguration(timeAxisSpecification)
                : new DoubleAxisConfiguration((DoubleAxisSpecification)specification));

        public void RemoveAxisConfiguration(AxisConfiguration axisConfiguration) => _axisConfigurations.Remove(axisConfiguration);
    }

    /// <summary>
    /// Passes the changes of the axis configurations on to the instrument's observers; there are none (see <see cref="IAxisConfigurationObserver"/>).
    /// </summary>
    public sealed class CompositeAxisConfigurationObserver : IAxisConfigurationObserver
    {
        public void AddObserver(IAxisConfigurationObserver observer)
        {
        }

        public void RemoveObserver(IAxisConfigurationObserver observer)
        {
        }

        public void UpdateAttributeSource(IAxisConfigurationManager axisConfigurationManager, IEnumerable<AxisConfiguration> axisConfigurations)
        {
        }
    }
}
