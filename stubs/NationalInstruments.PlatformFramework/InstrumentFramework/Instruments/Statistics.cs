// Stand-in for InstrumentStudio's SDK: what a channel or an instrument hands on besides its configuration:
// statistics of the readings, display containers, display settings and the routing of hardware events.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Converters;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Statistics of the values added since the last reset: count, mean, minimum and maximum.
    /// </summary>
    public sealed class Statistics
    {
        private double _sum;

        /// <param name="formattingMode">Digits of precision, the only mode.</param>
        public Statistics(IUnits units, DoubleFormattingMode formattingMode, int digits, bool enabled)
        {
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("Statistics.Enabled"), enabled);
            Count = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Statistics.Count"), UnitsFactory.CreateMetricUnits(Units.None), 0, long.MaxValue, 0);
            Mean = CreateValueAttribute("Statistics.Mean", units, digits);
            Minimum = CreateValueAttribute("Statistics.Minimum", units, digits);
            Maximum = CreateValueAttribute("Statistics.Maximum", units, digits);
        }

        private Statistics(Statistics clone)
        {
            _sum = clone._sum;
            Enabled = clone.Enabled.Duplicate();
            Count = clone.Count.Duplicate();
            Mean = clone.Mean.Duplicate();
            Minimum = clone.Minimum.Duplicate();
            Maximum = clone.Maximum.Duplicate();
        }

        public IBooleanAttribute Enabled { get; }

        public IIntegerAttribute Count { get; }

        public IDoubleAttribute Mean { get; }

        public IDoubleAttribute Minimum { get; }

        public IDoubleAttribute Maximum { get; }

        public Statistics Duplicate() => new Statistics(this);

        /// <summary>Adds a value; NaN and infinite values are left out.</summary>
        public void UpdateWithValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return;
            }

            var first = Count.CurrentValue == 0;
            Count.CurrentValue++;
            _sum += value;
            Mean.CurrentValue = _sum / Count.CurrentValue;
            Minimum.CurrentValue = first ? value : Math.Min(Minimum.CurrentValue, value);
            Maximum.CurrentValue = first ? value : Math.Max(Maximum.CurrentValue, value);
        }

        /// <summary>Forgets the values added and shows the statistics in new units.</summary>
        public void ResetAndUpdateUnits(IUnits units)
        {
            _sum = 0;
            Count.CurrentValue = 0;
            foreach (var attribute in new[] { Mean, Minimum, Maximum })
            {
                attribute.UpdateRangeAndValue(double.NaN, double.NegativeInfinity, double.PositiveInfinity, units);
            }
        }

        public IEnumerable<IAttribute> CollectSynchronizedStatisticsAttributes() => new IAttribute[] { Enabled, Count, Mean, Minimum, Maximum };

        private static IDoubleAttribute CreateValueAttribute(string helpIdentifier, IUnits units, int digits) =>
            AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource(helpIdentifier), double.NegativeInfinity, double.PositiveInfinity, double.NaN, NumericValueFormatterFactory.CreateDigitsOfPrecisionDoubleValueFormatter(units, digits));
    }

    /// <summary>
    /// The settings of a display container (an area of the panel that the user can resize or collapse).
    /// </summary>
    public sealed class DisplayContainerAttributes
    {
        public DisplayContainerAttributes(double height)
        {
            Height = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("DisplayContainer.Height"), UnitsFactory.CreateMetricUnits(Units.None), 0, double.MaxValue, height);
            IsContentCollapsed = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.ImmediateOnly, new HelpSource("DisplayContainer.IsContentCollapsed"), false);
        }

        public IDoubleAttribute Height { get; }

        public IBooleanAttribute IsContentCollapsed { get; }

        /// <summary>Gets the least height of the container: none when collapsed, else that of its content.</summary>
        public double GetMinimumHeight(double minimumContentHeight) => IsContentCollapsed.CurrentValue ? 0 : minimumContentHeight;

        public IEnumerable<IAttribute> CollectSynchronizedAttributes() => new IAttribute[] { Height, IsContentCollapsed };
    }

    /// <summary>
    /// The display settings of an instrument that has none.
    /// </summary>
    public sealed class EmptyDisplaySettings
    {
    }

    public enum EventDestinationLevelBehavior
    {
        ActiveHigh,
        ActiveLow
    }

    /// <summary>
    /// Where a channel's hardware events are sent: a destination terminal per event (none by default) and their level behavior,
    /// routed by the driver's operations.
    /// </summary>
    public sealed class EventsConfiguration<TEvent, TDriverOperations>
        where TDriverOperations : IDriverOperations
    {
        public EventsConfiguration(IEnumerable<TEvent> events, IEnumerable<string> destinationTerminals)
        {
            var terminals = new[] { string.Empty }.Concat(destinationTerminals).Distinct().ToDictionary(terminal => terminal, terminal => terminal);
            EventDestinations = events.ToDictionary(
                hardwareEvent => hardwareEvent,
                hardwareEvent => AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ImmediateOnly, new HelpSource("Channel.EventDestination." + hardwareEvent), terminals, string.Empty));
            ExportEventDestinationLevelBehavior = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ImmediateOnly,
                new HelpSource("Channel.EventDestinationLevelBehavior"),
                new Dictionary<EventDestinationLevelBehavior, string> { { EventDestinationLevelBehavior.ActiveHigh, nameof(EventDestinationLevelBehavior.ActiveHigh) }, { EventDestinationLevelBehavior.ActiveLow, nameof(EventDestinationLevelBehavior.ActiveLow) } },
                EventDestinationLevelBehavior.ActiveHigh);
        }

        private EventsConfiguration(EventsConfiguration<TEvent, TDriverOperations> clone)
        {
            EventDestinations = clone.EventDestinations.ToDictionary(pair => pair.Key, pair => pair.Value.Duplicate());
            ExportEventDestinationLevelBehavior = clone.ExportEventDestinationLevelBehavior.Duplicate();
        }

        public IReadOnlyDictionary<TEvent, IEnumAttribute<string>> EventDestinations { get; }

        public IEnumAttribute<EventDestinationLevelBehavior> ExportEventDestinationLevelBehavior { get; }

        public EventsConfiguration<TEvent, TDriverOperations> Duplicate() => new EventsConfiguration<TEvent, TDriverOperations>(this);

        /// <summary>
        /// Routes every event, each time the channel is configured: a route chosen while the channel was idle, and so not configured,
        /// reaches the driver with the next configuration.
        /// </summary>
        public void Configure(SourceIdentificationInformation sourceIdInfo, TDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            foreach (var pair in EventDestinations)
            {
                driverOperations.ConfigureEventDestination(sourceIdInfo, pair.Key, pair.Value.CurrentValue, ExportEventDestinationLevelBehavior.CurrentValue);
            }
        }

        /// <summary>Reads each event's destination and level behavior back from the driver, to be set with the batch.</summary>
        public void Query(SourceIdentificationInformation sourceIdInfo, TDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            foreach (var pair in EventDestinations)
            {
                driverOperations.QueryEventDestination(sourceIdInfo, pair.Key, out var destinationTerminal, out var levelBehavior);
                attributeSetter.AddSetter(destinationTerminal, pair.Value);
                attributeSetter.AddSetter(levelBehavior, ExportEventDestinationLevelBehavior);
            }
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(IEnumerable<KeyValuePair<TEvent, string>> orderedEvents, string channel) =>
            EventsWithDestination(orderedEvents).Select(pair => AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(EventDestinations[pair.Key].CurrentValueAsString, pair.Value, channel));

        public IEnumerable<IAttribute> CollectSynchronizedEventDestinationTerminalAttributes() =>
            EventDestinations.Values.Cast<IAttribute>().Concat(new[] { ExportEventDestinationLevelBehavior });

        public IViewModelAttribute CreateExportEventDestinationLevelBehaviorViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, object parent, IEnumerable<KeyValuePair<TEvent, string>> orderedEvents) =>
            ExportEventDestinationLevelBehavior.CreateEnumViewModelAttribute(attributeUpdater, parent);

        public void AddEventsDestinationTerminalViewModelAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder, IEnumerable<KeyValuePair<TEvent, string>> orderedEvents)
        {
            foreach (var pair in EventsWithDestination(orderedEvents))
            {
                builder.AddItem(EventDestinations[pair.Key].CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, pair.Value));
            }
        }

        private IEnumerable<KeyValuePair<TEvent, string>> EventsWithDestination(IEnumerable<KeyValuePair<TEvent, string>> orderedEvents) =>
            orderedEvents.Where(pair => EventDestinations.ContainsKey(pair.Key));
    }
}
