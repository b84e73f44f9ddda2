/*
 * Keeps the instrument's charts in step with its channels. It subscribes to the instrument's
 * channel collection on construction and unsubscribes in FinalizeCompositeChartViewModel. Added or
 * updated channels go through UpdateViewModelForAddedChannels, which clears all chart history,
 * moves each channel's plot to a chart whose axis label matches its measurement type, and replaces
 * the channel's attribute action list. A matching chart is reused if one exists; otherwise an
 * unused placeholder chart is replaced, or a new chart is created, or a warning is raised once
 * three charts exist. UpdateChartData appends one reading per call to the channel's readback
 * buffer, whose capacity follows the synchronized chart length.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Axis;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Data;
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Plugin.InformationExchange;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.ViewModel;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Contains visual resources for the entire instrument.
    /// </summary>
    internal sealed partial class CompositeChartViewModel : BaseCompositeChartViewModel, IChannelCollectionObserver
    {
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Holds the one action list registered per channel so it can be withdrawn from the
        /// instrument view model later. OnRemoveChannels reads it with the indexer, so every
        /// removed channel is expected to have an entry.
        /// </summary>
        private readonly IDictionary<IChannel, IViewModelAttributeActionList> _attributeActionListLookup = new Dictionary<IChannel, IViewModelAttributeActionList>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeChartViewModel"/> class.
        /// </summary>
        /// <param name="instrumentViewModel"> The <see cref="InstrumentViewModel"/> corresponding to the parent of this instance.</param>
        public CompositeChartViewModel(InstrumentViewModel instrumentViewModel) : base(instrumentViewModel, instrumentViewModel.Instrument)
        {
            _instrumentViewModel = instrumentViewModel;
            // Subscribes this instance so OnAddChannels, OnRemoveChannels and UpdateChannels react
            // to channel changes; FinalizeCompositeChartViewModel undoes it.
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        /// <summary>
        /// Single() throws when the memento holds zero or several time axis configurations, so the
        /// null check in UpdateViewModelForAddedChannels only covers one null entry.
        /// </summary>
        private TimeAxisConfiguration SynchronizedTimeAxisConfiguration => _instrumentViewModel.InstrumentMemento.TimeAxisConfigurations.Single();

        /// <summary>
        /// Clears the chart history for all channels.
        /// </summary>
        public void ClearChartHistory()
        {
            // Clears every channel in the memento, not only those currently plotted.
            foreach (Channel channel in _instrumentViewModel.InstrumentMemento.Channels)
            {
                channel.ReadbackData.Clear();
            }

            // The next UpdateChartData call sees this flag, recomputes the axis start time and
            // resets it.
            ChartCleared = true;
        }

        /// <inheritdoc/>
        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> addedChannels)
        {
            UpdateViewModelForAddedChannels(addedChannels);
        }

        /// <inheritdoc/>
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> removedChannels)
        {
            // The typed foreach casts each IChannel to Channel, so any other implementation throws
            // InvalidCastException here.
            foreach (Channel removedChannel in removedChannels)
            {
                // Step 1: Remove view model attribute actions for the channel.
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListLookup[removedChannel]);
                _attributeActionListLookup.Remove(removedChannel);

                // Step 2: Update chart plots
                RemoveChannelFromChartViewModel(removedChannel);
            }

            // Cleanup runs once after every removed channel has been detached.
            RemoveUnusedChartViewModels();
            AddDummyChartIfNeeded();
        }

        /// <inheritdoc/>
        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelForAddedChannels(channels);
        }

        /// <summary>
        /// Determines if the channel can be added to a chart.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>If the channel can be added to a chart.</returns>
        public bool CanTogglePlotVisibilityForChannel(Channel channel)
        {
            // Three is the chart limit, also enforced in AddChannelToChartViewModel. For example,
            // with three charts labelled for voltage, current and resistance, a capacitance
            // channel returns false, while a second voltage channel returns true.
            return ChartViewModels.Cast<IChartViewModel>().Any(chartViewModel => chartViewModel.DoesMeasurementTypeMatchAxisLabel(channel.BaseMeasurementTypeWithUnits))
                   || ChartViewModels.Count < 3;
        }

        /// <inheritdoc/>
        protected override void FinalizeCompositeChartViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        private void SetChartCapacity(double chartLengthInSeconds)
        {
            foreach (Channel channel in _instrumentViewModel.InstrumentMemento.Channels)
            {
                // Every channel gets the same capacity, derived from one chart length.
                channel.ReadbackData.Capacity = GetMaximumChartBufferSize(chartLengthInSeconds);
            }
        }

        private int GetMaximumChartBufferSize(double chartLengthInSeconds)
        {
            const int minimumIntervalBetweenSamplesInMs = 40;
            // Sizes the buffer for one sample per 40 ms at most. For example, 10 s gives 10000 /
            // 40 = 250 samples, and 0.05 s gives 50 / 40 = 1.25, which is rounded up to 2.
            return (int)Math.Ceiling((chartLengthInSeconds * 1000) / minimumIntervalBetweenSamplesInMs);
        }

        private void UpdatePlotsAndChartViewModels(Channel channel, bool clearChartHistory)
        {
            // When the flag is set, the history of all channels is cleared, not just this one.
            if (clearChartHistory)
            {
                ClearChartHistory();
            }

            // Once the limit no longer blocks this channel, any earlier limit warning is
            // withdrawn.
            if (CanTogglePlotVisibilityForChannel(channel))
            {
                _instrumentViewModel.Instrument.NotificationCollection.Remove((NotificationIdentifier)NotificationType.MaximumPlotViewModelsLimitReachedNotification);
            }

            // Detaches the plot first unless it already sits in a matching chart and is visible.
            // In that case the later add finds the same chart, and AddChannelViewModel ignores the
            // duplicate.
            RemoveChannelFromChartViewModel(channel);

            // Hidden channels and channels measuring Idle end up with no plot.
            if (channel.PlotVisible.CurrentValue && !channel.MeasurementType.CurrentValue.Equals(MeasurementType.Idle))
            {
                AddChannelToChartViewModel(channel);
            }

            RemoveUnusedChartViewModels();
            AddDummyChartIfNeeded();
        }

        private void RemoveChannelFromChartViewModel(Channel channel)
        {
            var existingChannelViewModel = _instrumentViewModel.ChannelViewModelManager.GetChannelViewModelForChannel(channel);
            if (existingChannelViewModel == null)
            {
                // If the channel is removed, we will never find a channel viewmodel.
                // Therefore, we must resort to finding the channel using the channel itself.
                var chartViewModel = ChartViewModels.OfType<ChartViewModel>().FirstOrDefault(
                        viewModel => viewModel.ActiveChannelViewModels.Any(
                            channelViewModel => channelViewModel.Channel.Equals(channel)));

                chartViewModel?.RemoveChannelViewModel(channel);
                return;
            }

            var containingChart = ChartViewModels.OfType<ChartViewModel>().FirstOrDefault(chartViewModel => chartViewModel.ActiveChannelViewModels.Contains(existingChannelViewModel));
            if (containingChart == null)
            {
                return;
            }

            // A plot stays where it is only while its chart's label still matches the channel's
            // measurement type and the plot is visible; otherwise it is removed so it can move to
            // another chart.
            if (containingChart.DoesMeasurementTypeMatchAxisLabel(channel.BaseMeasurementTypeWithUnits) && channel.PlotVisible.CurrentValue)
            {
                return;
            }

            containingChart.RemoveChannelViewModel(channel);
        }

        private void AddChannelToChartViewModel(Channel channel)
        {
            var chartViewModel = FindExistingChartViewModelOrReplaceDummyChartViewModel(channel);
            // Visibility is set before the limit check and is reverted below when no chart can
            // take the channel.
            channel.PlotVisible.CurrentValue = true;

            if (chartViewModel == null)
            {
                // Reached only when no chart matches and no placeholder is free, so three charts
                // means the limit is hit.
                if (ChartViewModels.Count == 3)
                {
                    channel.PlotVisible.CurrentValue = false;

                    // Only send the notification when the panel is visible.
                    if (_instrumentViewModel.PanelPresentation == Plugins.PanelPresentation.Visible)
                    {
                        // The warning reuses the identifier that UpdatePlotsAndChartViewModels
                        // removes once room becomes available.
                        INotification chartLimitNotification = NotificationFactory.AnnounceFromWarning(
                            string.Empty,
                            Strings.ChartLimitReachedWarningMessage,
                            _instrumentViewModel.Instrument.NotificationCollection,
                            (NotificationIdentifier)NotificationType.MaximumPlotViewModelsLimitReachedNotification);

                        _instrumentViewModel.Instrument.NotificationCollection.Add(chartLimitNotification);
                    }
                }
                else
                {
                    // Fewer than three charts and no placeholder, so a new chart is created with
                    // this channel's label.
                    chartViewModel = new ChartViewModel(this, channel.BaseMeasurementTypeWithUnits);
                    ChartViewModels.Add(chartViewModel);
                }
            }

            var channelViewModel = _instrumentViewModel.ChannelViewModelManager.GetChannelViewModelForChannel(channel);
            // When the limit was hit, chartViewModel is still null and nothing is added.
            chartViewModel?.AddChannelViewModel(channelViewModel);
        }

        private ChartViewModel FindExistingChartViewModelOrReplaceDummyChartViewModel(Channel channel)
        {
            // Prefer existing chart viewmodel matching label.
            var existingChartViewModel = GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(channel.BaseMeasurementTypeWithUnits) as ChartViewModel;
            // A chart with a matching label is reused only while it holds channels. An unused
            // matching chart falls through and may be replaced like any placeholder.
            if (existingChartViewModel != null && existingChartViewModel.IsInUse)
            {
                // Axis Label matched + Chart is already in use
                return existingChartViewModel;
            }

            // Fallback to dummy chart viewmodel if possible.
            var dummyChartViewModel = ChartViewModels.Cast<IChartViewModel>().FirstOrDefault(chart => !chart.IsInUse);
            // Null tells the caller to create a chart or report the limit.
            if (dummyChartViewModel == null)
            {
                // Axis Label match failed + Dummy chart does not exist
                return null;
            }

            // The placeholder is swapped for a new chart labelled for this channel and appended at
            // the end, so chart order can change.
            ChartViewModels.Remove(dummyChartViewModel);
            var chartViewModel = new ChartViewModel(this, channel.BaseMeasurementTypeWithUnits);
            ChartViewModels.Add(chartViewModel);
            return chartViewModel;
        }

        private void UpdateChartData(Channel channel)
        {
            // A reading that is not strictly later than the last sample clears the buffer, so the
            // data stays in time order.
            if (!IsTimestampMonotonic(channel))
            {
                channel.ReadbackData.Clear();
            }

            // Convert the value in PrecisionDateTime to double from seconds.
            double timestamp = channel.Timestamp.CurrentValue.WholeSeconds + channel.Timestamp.CurrentValue.FractionalSeconds;

            // The buffer stores seconds as the index and the readback value as the sample.
            channel.ReadbackData.Append(timestamp, channel.MeasurementReadbackValue.CurrentValue);

            ChartViewModel chartViewModel = GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(channel.BaseMeasurementTypeWithUnits) as ChartViewModel;

            ChannelViewModel channelViewModel = _instrumentViewModel.ChannelViewModelManager.GetChannelViewModelForChannel(channel);

            // Update chart viewmodel.
            if (chartViewModel != null && chartViewModel.ActiveChannelViewModels.Contains(channelViewModel))
            {
                // Works because ChartViewModel adds and removes its channels and ChartData at the
                // same positions, keeping both lists parallel.
                int index = chartViewModel.ActiveChannelViewModels.ToList().FindIndex(c => c.Channel.Equals(channel));
                chartViewModel.ChartData[index] = channel.ReadbackData;
            }

            // Since the chart data may follow the acquisition time in realtime, the axis start time must also be updated in realtime.
            if (ChartCleared)
            {
                // Runs once after each clear, using the axis start time, or this reading's time
                // when no start time is set.
                PrecisionDateTime dateTime = new PrecisionDateTime(GetAxisStartTimeStampOrDefault(channel));
                double dateTimeAsDouble = dateTime.FractionalSeconds + dateTime.WholeSeconds;
                SynchronizedTimeAxisConfigurationViewModel.UpdateStartTime(dateTimeAsDouble);
                ChartCleared = false;
            }
        }

        private bool IsTimestampMonotonic(Channel channel)
        {
            // A buffer with zero or one sample counts as monotonic, so a single earlier sample is
            // never cleared here.
            if (channel.ReadbackData.IsEmpty() || channel.ReadbackData.Count <= 1)
            {
                return true;
            }

            PrecisionDateTime existingLastTimestamp = new PrecisionDateTime(channel.ReadbackData.Last().Index);
            // The comparison is strict: a repeated timestamp, such as 12.5 s following 12.5 s,
            // counts as out of order and clears the buffer.
            return existingLastTimestamp < channel.Timestamp.CurrentValue;
        }

        private void UpdateViewModelForAddedChannels(IEnumerable<IChannel> channels)
        {
            foreach (Channel channel in channels)
            {
                // Passing true clears every channel's history each time any channel is added or
                // updated.
                UpdatePlotsAndChartViewModels(channel, true);

                // Attribute action list.
                if (_attributeActionListLookup.TryGetValue(channel, out var existingAttributeActionList))
                {
                    // The old list is withdrawn before the new one is registered, so one channel
                    // never has two active lists.
                    _instrumentViewModel.RemoveAttributeActionList(existingAttributeActionList);
                }

                var attributeActionList = CollectAttributeNotificationListForChannel(channel);
                _attributeActionListLookup[channel] = attributeActionList;
                _instrumentViewModel.AddAttributeActionList(attributeActionList);

                // Charting: Chart capacity follows the synchronized time axis configuration's chart length.
                if (SynchronizedTimeAxisConfiguration != null)
                {
                    // Capacity is reapplied on every add or update, so new channels match the
                    // current chart length.
                    channel.ReadbackData.Capacity = GetMaximumChartBufferSize(SynchronizedTimeAxisConfiguration.ChartLengthInSeconds.CurrentValue);
                }
            }
        }

        private double GetAxisStartTimeStampOrDefault(Channel channel)
        {
            var axisStartTime = GetAxisStartTimeAsDouble();
            // Zero is treated as no start time, and the channel's current timestamp in seconds is
            // used instead.
            if (axisStartTime == 0)
            {
                return channel.Timestamp.CurrentValue.WholeSeconds + channel.Timestamp.CurrentValue.FractionalSeconds;
            }

            return axisStartTime;
        }

        private void ChartLengthInSecondsChanged()
        {
            // .Value throws InvalidOperationException when the chart length has no value.
            SetChartCapacity(SynchronizedTimeAxisConfigurationViewModel.ChartLengthInSeconds.CurrentValue.Value);
        }
    }
}
