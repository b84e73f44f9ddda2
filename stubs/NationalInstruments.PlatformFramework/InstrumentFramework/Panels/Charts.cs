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

        /// <summary>Set when the chart history was cleared: the axis start time follows the next reading.</summary>
        protected bool ChartCleared { get; set; }

        protected TimeAxisConfigurationViewModel SynchronizedTimeAxisConfigurationViewModel =>
            _synchronizedTimeAxisConfigurationViewModel ?? (_synchronizedTimeAxisConfigurationViewModel = new TimeAxisConfigurationViewModel(_instrument));

        public IEnumerable<IViewModelAttribute> GetXAxisConfigurationViewModelAttributesForTierTwo() =>
            new IViewModelAttribute[] { SynchronizedTimeAxisConfigurationViewModel.ChartLengthInSeconds };

        public IEnumerable<IViewModelAttribute> GetYAxisConfigurationViewModelAttributesForTierTwo() => Enumerable.Empty<IViewModelAttribute>();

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

    /// <summary>A plot of the host's chart; the stand-in keeps neither its pen nor its visibility: nothing reads them.</summary>
    public sealed class PlotViewModel : IPlotViewModel
    {
        public PlotViewModel(Pen renderer, Visibility visibility)
        {
        }
    }

    public static class PlotRendererUtilities
    {
        public static Pen CreateLinePlotRenderer(string color, double thickness) => new Pen((Brush)new BrushConverter().ConvertFromString(color), thickness);
    }

    public static class PlotVisibilityTool
    {
        public static Visibility VisibilityForBooleanValue(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;
    }
}

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>The statistics of a channel as the results area shows them.</summary>
    public sealed class StatisticsViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly List<IViewModelAttributeActionList> _attributeActionLists;

        public StatisticsViewModel(IInstrumentViewModel instrumentViewModel, IChannel channel, Statistics statistics, string valueSource, EnumDoubleAttributeValueSourceRangeProvider valueSourceRangeProvider)
        {
            _instrumentViewModel = instrumentViewModel;
            ValueSource = valueSource;
            Enabled = statistics.Enabled.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            _attributeActionLists = Enabled.CreateViewModelAttributeActionLists().ToList();
            _attributeActionLists.ForEach(instrumentViewModel.AddAttributeActionList);
        }

        public IBooleanViewModelAttribute Enabled { get; }

        public string ValueSource { get; set; }

        /// <summary>The stand-in keeps no range: nothing reads it.</summary>
        public void UpdateValueSourceRangeAttribute(EnumDoubleAttributeValueSourceRangeProvider valueSourceRangeProvider)
        {
        }

        public void UnregisterAttributeActionLists() => _attributeActionLists.ForEach(_instrumentViewModel.RemoveAttributeActionList);
    }

    /// <summary>Gives the statistics the range of their value source: the value of an enum attribute of doubles.</summary>
    public sealed class EnumDoubleAttributeValueSourceRangeProvider
    {
        public EnumDoubleAttributeValueSourceRangeProvider(IEnumAttribute<double> rangeAttribute, IInstrument instrument)
        {
        }
    }
}
