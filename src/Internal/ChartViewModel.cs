using System.Collections.ObjectModel;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Data;
using NationalInstruments.InstrumentFramework.Charting;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Contains channels and visual resources for a single chart.
    /// </summary>
    internal sealed class ChartViewModel : BaseChartViewModel
    {
        /// <summary>
        /// This list and ChartData are kept parallel: ChartData[i] holds the readback data of
        /// _activeChannels[i]. Add and remove always change both at the same index, and
        /// CompositeChartViewModel.UpdateChartData relies on this when it writes ChartData[index].
        /// </summary>
        private readonly List<ChannelViewModel> _activeChannels = new List<ChannelViewModel>();

        /// <summary>
        /// Gets a collection of <see cref="ChartCollection{TX,TY}"/> objects containing the chart data.
        /// </summary>
        public ObservableCollection<ChartCollection<double, double>> ChartData { get; } = new ObservableCollection<ChartCollection<double, double>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartViewModel"/> class.
        /// </summary>
        /// <param name="compositeChartViewModel">An <see cref="CompositeChartViewModel"/> corresponding to the parent of this instance.</param>
        /// <param name="axisLabel">A string specifying the axis label for this chart.</param>
        public ChartViewModel(CompositeChartViewModel compositeChartViewModel, string axisLabel)
            : base(compositeChartViewModel, axisLabel, string.Empty)
        {
        }

        /// <summary>
        /// Gets the <see cref="ChannelViewModel"/> objects belonging to this chart viewmodel.
        /// </summary>
        public IEnumerable<ChannelViewModel> ActiveChannelViewModels => _activeChannels;

        /// <summary>
        /// Removes the specified channel from the channel list.
        /// </summary>
        /// <param name="channel">A <see cref="Channel"/> value corresponding to the channel being removed.</param>
        public void RemoveChannelViewModel(Channel channel)
        {
            if (_activeChannels.Any())
            {
                // Find the position of the matching channel in the collection.
                int channelIndex =
                    _activeChannels.FindIndex(c => c.Channel.Equals(channel));

                if (channelIndex > -1)
                {
                    ChartData.RemoveAt(channelIndex);
                    _activeChannels.RemoveAt(channelIndex);
                }
            }

            // Raised even when no channel matched.
            NotifyPropertyChanged(nameof(ChartPlotViewModels));
        }

        /// <summary>
        /// Adds the specified channel to the channel list.
        /// </summary>
        /// <param name="channelViewModel">A <see cref="ChannelViewModel"/> value corresponding to the channel being added.</param>
        public void AddChannelViewModel(ChannelViewModel channelViewModel)
        {
            // Duplicate adds are ignored so that the two parallel lists stay the same length.
            if (!_activeChannels.Contains(channelViewModel))
            {
                _activeChannels.Add(channelViewModel);
                ChartData.Add(channelViewModel.Channel.ReadbackData);
            }

            NotifyPropertyChanged(nameof(ChartPlotViewModels));
        }

        /// <inheritdoc />
        public override bool DoesChartContainData() => ChartData.Any(chartCollection => chartCollection.Count > 0);

        /// <inheritdoc />
        public override double GetLatestChartDataTimeAsDouble()
        {
            // Empty collections are filtered out, and Max throws InvalidOperationException if none
            // remain, so check DoesChartContainData first. The last sample is taken as the latest
            // because UpdateChartData clears a channel's data whenever a timestamp does not
            // increase.
            return ChartData.Where(chartCollection => chartCollection.Count > 0)
                .Select(samples => samples.Last().Index)
                .Max();
        }

        /// <inheritdoc />
        public override double GetEarliestChartDataTimeAsDouble()
        {
            // Min throws InvalidOperationException when every collection is empty, just like Max
            // above.
            return ChartData.Where(chartCollection => chartCollection.Count > 0)
                .Select(samples => samples.First().Index)
                .Min();
        }

        /// <inheritdoc />
        protected override IEnumerable<IPlotViewModel> GetChartPlotViewModels() => ActiveChannelViewModels.Select(o => o.PlotViewModel);

        /// <inheritdoc />
        protected override bool GetIsInUse() => _activeChannels.Any();
    }
}
