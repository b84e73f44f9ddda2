/*
 * Keeps one StatisticsViewModel and one attribute action list per channel by observing the
 * instrument's channel collection. Channels that are added or updated get both, guarded so repeats
 * create nothing new; removed channels lose both. DisplayedStatistics is rebuilt on every read
 * from the channels that are enabled, match the user filter and have statistics enabled. A change
 * notification for DisplayedStatistics follows each collection change and each relevant attribute
 * change so bindings re-read it. Finalization only detaches the channel collection observer.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class ResultsAreaViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Keys are typed as IChannel, but DisplayedStatistics and UpdateViewModels cast them to
        /// Channel, so every channel passed in must be a Channel.
        /// </summary>
        private readonly IDictionary<IChannel, StatisticsViewModel> _statisticsViewModelForChannel = new Dictionary<IChannel, StatisticsViewModel>();
        private readonly IDictionary<IChannel, IViewModelAttributeActionList> _attributeActionListLookup = new Dictionary<IChannel, IViewModelAttributeActionList>();
        private RelayCommand _resetStatisticsCommand;

        public ResultsAreaViewModel(IInstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public RelayCommand ResetStatisticsCommand => _resetStatisticsCommand ?? (_resetStatisticsCommand = new RelayCommand(param => ResetStatistics()));

        /// <summary>
        /// A fresh read-only list is built on each get, in the dictionary's enumeration order; a
        /// channel appears only if all three conditions hold.
        /// </summary>
        public IEnumerable<StatisticsViewModel> DisplayedStatistics
        {
            get
            {
                var filteredStatisticsViewModels = new List<StatisticsViewModel>();
                foreach (var pair in _statisticsViewModelForChannel)
                {
                    var channel = (Channel)pair.Key;
                    var statisticsViewModel = pair.Value;
                    if (channel.Enabled.CurrentValue && channel.MatchesUserFilter && statisticsViewModel.Enabled.CurrentValue.Value)
                    {
                        filteredStatisticsViewModels.Add(pair.Value);
                    }
                }

                return filteredStatisticsViewModels.AsReadOnly();
            }
        }

        /// <summary>
        /// Casts to the concrete InstrumentViewModel and resets statistics through its
        /// visualization view model, not only the displayed entries.
        /// </summary>
        public void ResetStatistics()
        {
            ((InstrumentViewModel)_instrumentViewModel).VisualizationViewModel.ResetAllStatistics();
        }

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        /// <summary>
        /// Both dictionaries are indexed directly, so each removed channel must have been added
        /// before; an unknown channel raises KeyNotFoundException before the notification.
        /// </summary>
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels)
            {
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListLookup[channel]);
                _attributeActionListLookup.Remove(channel);

                _statisticsViewModelForChannel[channel].UnregisterAttributeActionLists();
                _statisticsViewModelForChannel.Remove(channel);
            }

            NotifyPropertyChanged(nameof(DisplayedStatistics));
        }

        /// <summary>
        /// Takes the same path as adding; the guards in the helpers make it a no-op for channels
        /// already known, apart from the notification.
        /// </summary>
        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        public void NotifyDisplayedStatisticsChanged()
        {
            NotifyPropertyChanged(nameof(DisplayedStatistics));
        }

        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        /// <summary>
        /// The guard prevents a second list for the same channel when channels are updated again.
        /// </summary>
        private void RegisterAttributeActionListsForChannel(Channel channel)
        {
            if (_attributeActionListLookup.ContainsKey(channel))
            {
                return;
            }

            var channelViewModelActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            // These three entries re-query DisplayedStatistics whenever statistics enablement,
            // measurement type or channel enablement changes.
            channelViewModelActionList.Add(channel.Statistics.Enabled, () => DisplayedStatistics);
            channelViewModelActionList.Add(channel.MeasurementType, () => DisplayedStatistics);
            channelViewModelActionList.Add(channel.Enabled, () => DisplayedStatistics);

            // A second entry on MeasurementType updates the statistics value source and the range
            // provider to the channel's current measurement type and its active strategy's range
            // attribute.
            channelViewModelActionList.Add(channel.MeasurementType, () => UpdateMeasurementValueSource(channel));

            _attributeActionListLookup[channel] = channelViewModelActionList;
            _instrumentViewModel.AddAttributeActionList(channelViewModelActionList);
        }

        private void UpdateMeasurementValueSource(Channel channel)
        {
            // If the channel has no statistics view model, the change is ignored.
            if (_statisticsViewModelForChannel.TryGetValue(channel, out var statisticsViewModel))
            {
                statisticsViewModel.ValueSource = channel.MeasurementType.CurrentValueAsString;
                statisticsViewModel.UpdateValueSourceRangeAttribute(new EnumDoubleAttributeValueSourceRangeProvider(channel.ActiveMeasurementStrategy.ElectronicRangeAttribute, _instrumentViewModel.Instrument));
            }
        }

        /// <summary>
        /// UpdateViewModels calls this before registering the action list, so
        /// UpdateMeasurementValueSource can already find the view model when the first type change
        /// arrives.
        /// </summary>
        private void CreateStatisticsViewModelForChannel(Channel channel)
        {
            if (_statisticsViewModelForChannel.ContainsKey(channel))
            {
                return;
            }

            var viewModel = new StatisticsViewModel(
                _instrumentViewModel,
                channel,
                channel.Statistics,
                channel.MeasurementType.CurrentValueAsString,
                new EnumDoubleAttributeValueSourceRangeProvider(channel.ActiveMeasurementStrategy.ElectronicRangeAttribute, _instrumentViewModel.Instrument));

            _statisticsViewModelForChannel.Add(channel, viewModel);
        }

        /// <summary>
        /// Cast throws InvalidCastException on a channel that is not a Channel; creation and
        /// registration then stop partway through the sequence.
        /// </summary>
        private void UpdateViewModels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels.Cast<Channel>())
            {
                CreateStatisticsViewModelForChannel(channel);
                RegisterAttributeActionListsForChannel(channel);
            }

            NotifyPropertyChanged(nameof(DisplayedStatistics));
        }
    }
}
