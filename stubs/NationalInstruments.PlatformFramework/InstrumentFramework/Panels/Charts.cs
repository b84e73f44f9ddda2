// Stand-in for InstrumentStudio's SDK: chart and plot view models, and statistics view models.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Forms.ModelAttributes;
using NationalInstruments.InstrumentFramework.ViewModel;

namespace NationalInstruments.InstrumentFramework.Charting
{
    public interface ICompositeChartViewModel
    {
    }

    /// <summary>
    /// The charts of an instrument: at most one per axis label, and an unused (dummy) chart when there is none.
    /// </summary>
    public abstract class BaseCompositeChartViewModel : BaseViewModel, ICompositeChartViewModel, IFinalizeViewModelObserver
    {
        private readonly IInstrument _instrument;
        private TimeAxisConfigurationViewModel _synchronizedTimeAxisConfigurationViewModel;

        protected BaseCompositeChartViewModel(IInstrumentViewModel instrumentViewModel, IInstrument instrument)
        {
            _instrument = instrument;
            instrumentViewModel.AddFinalizeObserver(this);
        }

        public ObservableCollection<IChartViewModel> ChartViewModels { get; } = new ObservableCollection<IChartViewModel>();

        /// <summary>The instrument, whose memento the chart locks while it reads the samples.</summary>
        internal IInstrument Instrument => _instrument;

        /// <summary>Set when the chart history was cleared: the axis start time follows the next reading.</summary>
        protected bool ChartCleared { get; set; }

        protected internal TimeAxisConfigurationViewModel SynchronizedTimeAxisConfigurationViewModel =>
            _synchronizedTimeAxisConfigurationViewModel ?? (_synchronizedTimeAxisConfigurationViewModel = new TimeAxisConfigurationViewModel(_instrument));

        public IEnumerable<IViewModelAttribute> GetXAxisConfigurationViewModelAttributesForTierTwo() =>
            new IViewModelAttribute[] { SynchronizedTimeAxisConfigurationViewModel.ChartLengthInSeconds };

        /// <summary>The minimum and maximum of each Y-axis configuration.</summary>
        public IEnumerable<IViewModelAttribute> GetYAxisConfigurationViewModelAttributesForTierTwo() =>
            _instrument.Memento.AttributeSources.OfType<DoubleAxisConfiguration>()
                .SelectMany(configuration => new IViewModelAttribute[]
                {
                    configuration.Minimum.CreateDoubleViewModelAttribute(_instrument, null, configuration.Identifier.CurrentValue + " minimum"),
                    configuration.Maximum.CreateDoubleViewModelAttribute(_instrument, null, configuration.Identifier.CurrentValue + " maximum"),
                })
                .ToList();

        public void FinalizeViewModel() => FinalizeCompositeChartViewModel();

        protected abstract void FinalizeCompositeChartViewModel();

        protected double GetAxisStartTimeAsDouble() => SynchronizedTimeAxisConfigurationViewModel.StartTime;

        protected IChartViewModel GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(string baseMeasurementTypeWithUnits) =>
            ChartViewModels.FirstOrDefault(chartViewModel => chartViewModel.DoesMeasurementTypeMatchAxisLabel(baseMeasurementTypeWithUnits));

        protected void RemoveUnusedChartViewModels()
        {
            foreach (var chartViewModel in ChartViewModels.Where(chartViewModel => !chartViewModel.IsInUse).ToList())
            {
                ChartViewModels.Remove(chartViewModel);
            }
        }

        protected void AddDummyChartIfNeeded()
        {
            if (ChartViewModels.Count == 0)
            {
                ChartViewModels.Add(new DummyChartViewModel(this));
            }
        }

        private sealed class DummyChartViewModel : BaseChartViewModel
        {
            public DummyChartViewModel(ICompositeChartViewModel compositeChartViewModel)
                : base(compositeChartViewModel, string.Empty, string.Empty)
            {
            }

            public override bool DoesChartContainData() => false;

            public override double GetLatestChartDataTimeAsDouble() => 0;

            public override double GetEarliestChartDataTimeAsDouble() => 0;

            protected override IEnumerable<IPlotViewModel> GetChartPlotViewModels() => Enumerable.Empty<IPlotViewModel>();

            protected override bool GetIsInUse() => false;
        }
    }

    /// <summary>The time axis shared by the charts: its length, from the instrument's time axis configuration, and its start.</summary>
    public sealed class TimeAxisConfigurationViewModel
    {
        internal TimeAxisConfigurationViewModel(IInstrument instrument)
        {
            ChartLengthInSeconds = instrument.Memento.AttributeSources.OfType<TimeAxisConfiguration>().Single().ChartLengthInSeconds.CreateDoubleViewModelAttribute(instrument);
        }

        public IDoubleViewModelAttribute ChartLengthInSeconds { get; }

        public double StartTime { get; private set; }

        public void UpdateStartTime(double startTime) => StartTime = startTime;
    }

    /// <summary>One chart: its axis label and plots.</summary>
    public abstract class BaseChartViewModel : BaseViewModel, IChartViewModel
    {
        protected BaseChartViewModel(ICompositeChartViewModel compositeChartViewModel, string axisLabel, string axisUnits)
        {
            AxisLabel = axisLabel;
        }

        public string AxisLabel { get; }

        public IEnumerable<IPlotViewModel> ChartPlotViewModels => GetChartPlotViewModels();

        public bool IsInUse => GetIsInUse();

        public bool DoesMeasurementTypeMatchAxisLabel(string baseMeasurementTypeWithUnits) => baseMeasurementTypeWithUnits == AxisLabel;

        public abstract bool DoesChartContainData();

        public abstract double GetLatestChartDataTimeAsDouble();

        public abstract double GetEarliestChartDataTimeAsDouble();

        protected abstract IEnumerable<IPlotViewModel> GetChartPlotViewModels();

        protected abstract bool GetIsInUse();
    }

    public enum PlotType
    {
        Line
    }

    public interface IPlotVisibilityItemViewModel
    {
        bool EnabledInPlotVisibilityList { get; }

        string PlotVisibilityGroupLabel { get; }
    }

    public static class CompositePlotItemSortingUtility
    {
        /// <summary>Groups the items by their group label, keeping their order within a group.</summary>
        public static void ReorderPlotVisibilityItemsSource(List<IPlotVisibilityItemViewModel> plotVisibilityItems, ICompositeChartViewModel compositeChartViewModel)
        {
            var ordered = plotVisibilityItems.OrderBy(item => item.PlotVisibilityGroupLabel).ToList();
            plotVisibilityItems.Clear();
            plotVisibilityItems.AddRange(ordered);
        }
    }
}

namespace NationalInstruments.InstrumentFramework.ViewModel
{
    public interface IChartViewModel
    {
        bool IsInUse { get; }

        bool DoesMeasurementTypeMatchAxisLabel(string baseMeasurementTypeWithUnits);
    }
}

namespace NationalInstruments.InstrumentFramework.Plugin.InformationExchange
{
    /// <summary>Its values are cast to <see cref="NotificationIdentifier"/>, so they differ from the host's own identifiers.</summary>
    public enum NotificationType
    {
        MaximumPlotViewModelsLimitReachedNotification = 1
    }
}

namespace NationalInstruments.Controls
{
    public interface IPlotViewModel
    {
    }

    /// <summary>A plot of the host's chart: the pen its line is drawn with, and whether it is drawn.</summary>
    public sealed class PlotViewModel : IPlotViewModel
    {
        public PlotViewModel(Pen renderer, Visibility visibility)
        {
            Renderer = renderer;
            Visibility = visibility;
        }

        public Pen Renderer { get; }

        public Visibility Visibility { get; }
    }

    public static class PlotRendererUtilities
    {
        /// <summary>A pen of the color ("#AARRGGBB") and thickness, frozen so that the chart draws with it whichever thread made it.</summary>
        public static Pen CreateLinePlotRenderer(string color, double thickness)
        {
            var pen = new Pen((Brush)new BrushConverter().ConvertFromString(color), thickness);
            pen.Freeze();
            return pen;
        }
    }

    public static class PlotVisibilityTool
    {
        public static Visibility VisibilityForBooleanValue(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;
    }
}

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// The statistics of a channel as the results area shows them: the channel, what is measured, and the count, mean, minimum
    /// and maximum of the readings with their units (empty while there are none), following the readings.
    /// </summary>
    public sealed class StatisticsViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Statistics _statistics;
        private readonly List<IViewModelAttributeActionList> _attributeActionLists;
        private string _valueSource;

        public StatisticsViewModel(IInstrumentViewModel instrumentViewModel, IChannel channel, Statistics statistics, string valueSource, EnumDoubleAttributeValueSourceRangeProvider valueSourceRangeProvider)
        {
            _instrumentViewModel = instrumentViewModel;
            _statistics = statistics;
            _valueSource = valueSource;
            ChannelName = channel.Name.CurrentValue;
            Enabled = statistics.Enabled.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);

            var valuesActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            valuesActionList.Add(statistics.Count, () => Count);
            valuesActionList.Add(statistics.Mean, () => Mean);
            valuesActionList.Add(statistics.Minimum, () => Minimum);
            valuesActionList.Add(statistics.Maximum, () => Maximum);
            _attributeActionLists = Enabled.CreateViewModelAttributeActionLists().Append(valuesActionList).ToList();
            _attributeActionLists.ForEach(instrumentViewModel.AddAttributeActionList);
        }

        public IBooleanViewModelAttribute Enabled { get; }

        public string ChannelName { get; }

        public string ValueSource
        {
            get => _valueSource;
            set
            {
                _valueSource = value;
                NotifyPropertyChanged(nameof(ValueSource));
            }
        }

        public string Count => _statistics.Count.FormattedValueWithUnits;

        public string Mean => FormatValue(_statistics.Mean);

        public string Minimum => FormatValue(_statistics.Minimum);

        public string Maximum => FormatValue(_statistics.Maximum);

        /// <summary>The stand-in keeps no range: nothing reads it.</summary>
        public void UpdateValueSourceRangeAttribute(EnumDoubleAttributeValueSourceRangeProvider valueSourceRangeProvider)
        {
        }

        public void UnregisterAttributeActionLists() => _attributeActionLists.ForEach(_instrumentViewModel.RemoveAttributeActionList);

        private static string FormatValue(IDoubleAttribute value) => double.IsNaN(value.CurrentValue) ? string.Empty : value.FormattedValueWithUnits;
    }

    /// <summary>Gives the statistics the range of their value source: the value of an enum attribute of doubles.</summary>
    public sealed class EnumDoubleAttributeValueSourceRangeProvider
    {
        public EnumDoubleAttributeValueSourceRangeProvider(IEnumAttribute<double> rangeAttribute, IInstrument instrument)
        {
        }
    }
}
