using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Represents a view model which wraps the Model to facilitate updates 
    /// to the View through Model Attribute Notifications.
    /// </summary>
    internal sealed class PlotSettingsViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        #region Constants & Objects

        private readonly InstrumentViewModel _instrumentViewModel;
        private readonly ICompositeChartViewModel _compositeChartViewModel;
        /// <summary>
        /// This dictionary and the one below must hold the same channels. OnRemoveChannels indexes
        /// both with [], which throws KeyNotFoundException for a channel never added.
        /// </summary>
        private readonly IDictionary<Channel, IViewModelAttributeActionList> _attributeActionListsForChannel =
            new Dictionary<Channel, IViewModelAttributeActionList>();
        private readonly IDictionary<IChannel, PlotVisibilityItem> _plotVisibilityItemForChannel =
            new Dictionary<IChannel, PlotVisibilityItem>();

        #endregion

        #region Public Properties

        public List<IPlotVisibilityItemViewModel> PlotVisibilityItemsSource { get; } = new List<IPlotVisibilityItemViewModel>();

        #endregion
        
        #region Constructor & Desctructor

        /// <summary>
        /// Nothing is populated here. Items appear only when OnAddChannels or UpdateChannels
        /// delivers channels.
        /// </summary>
        public PlotSettingsViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _compositeChartViewModel = instrumentViewModel.VisualizationViewModel.CompositeChartViewModel;

            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);            
        }
        #endregion

        #region Properties

        /// <summary>
        /// The warning shows when at least one item cannot have its visibility toggled.
        /// </summary>
        public bool ShowChartLimitReachedWarning => PlotVisibilityItemsSource.Any(o => !o.EnabledInPlotVisibilityList);

        #endregion

        #region Interface Implementation - IChannelCollectionObserver

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // The explicit cast throws InvalidCastException for any IChannel that is not a
            // Channel.
            foreach (Channel channel in channels)
            {
                // Removal keeps the remaining order, so no reorder is needed here.
                PlotVisibilityItemsSource.Remove(_plotVisibilityItemForChannel[channel]);
                _plotVisibilityItemForChannel.Remove(channel);

                // Remove the channel's attribute notifications
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListsForChannel[channel]);
                _attributeActionListsForChannel.Remove(channel);
            }
        }

        /// <summary>
        /// Channels already known are skipped in UpdateViewModels. Repeated updates therefore never
        /// duplicate items or action lists.
        /// </summary>
        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        #endregion

        #region Interface Implementation - IFinalizeViewModelObserver

        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        #endregion

        #region Private

        private void NotifyPlotVisibilityItems()
        {
            foreach (var item in PlotVisibilityItemsSource)
            {
                // This cast requires every item in the list to be a PlotVisibilityItem.
                var visibilityItem = (PlotVisibilityItem)item;
                visibilityItem.NotifyPlotVisibilityItemEnabled();
            }
            NotifyPropertyChanged(nameof(ShowChartLimitReachedWarning));
        }

        /// <summary>
        /// Create an attribute action list for the given channel to handle notifications
        /// for when certain channel attributes change.
        /// </summary>
        /// <param name="channel">The channel to monitor notifications from.</param>
        /// <returns>The collection of attribute notifications.</returns>
        private IViewModelAttributeActionList CollectAttributeNotificationListForChannel(Channel channel)
        {
            var actionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            actionList.Add(channel.MeasurementType, OnChannelMeasurementTypeChanged);
            actionList.Add(channel.PlotVisible, OnChannelPlotVisibleChanged);

            return actionList;
        }

        private void OnChannelMeasurementTypeChanged()
        {
            CompositePlotItemSortingUtility.ReorderPlotVisibilityItemsSource(PlotVisibilityItemsSource, _compositeChartViewModel);
            NotifyPropertyChanged(nameof(ShowChartLimitReachedWarning));
        }

        private void OnChannelPlotVisibleChanged()
        {
            // Every item is re-notified, not only the changed channel's, because the result of
            // CanTogglePlotVisibilityForChannel is read per item.
            NotifyPlotVisibilityItems();
            CompositePlotItemSortingUtility.ReorderPlotVisibilityItemsSource(PlotVisibilityItemsSource, _compositeChartViewModel);
            NotifyPropertyChanged(nameof(ShowChartLimitReachedWarning));
        }

        private void UpdateViewModels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels.Cast<Channel>())
            {
                // Skipping known channels keeps the Add calls below from throwing
                // ArgumentException on duplicate keys.
                if (_plotVisibilityItemForChannel.ContainsKey(channel))
                {
                    continue;
                }

                var channelViewModel = _instrumentViewModel.ChannelViewModelManager.GetChannelViewModelForChannel(channel);

                // The item is taken from the channel view model and not created here, so the same
                // object is shared with that view model.
                PlotVisibilityItemsSource.Add(channelViewModel.PlotVisibilityItem);
                _plotVisibilityItemForChannel.Add(channel, channelViewModel.PlotVisibilityItem);

                var attributeActionList = CollectAttributeNotificationListForChannel(channel);
                _attributeActionListsForChannel.Add(channel, attributeActionList);
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }

            // The reorder runs once per batch, after all channels are added, not once per channel.
            CompositePlotItemSortingUtility.ReorderPlotVisibilityItemsSource(PlotVisibilityItemsSource, _compositeChartViewModel);
        }

        #endregion
    }

    internal sealed class PlotVisibilityItem : BaseViewModel, IPlotVisibilityItemViewModel
    {
        private readonly IList<IViewModelAttributeActionList> _attributeActionLists = new List<IViewModelAttributeActionList>();
        private readonly Channel _channel;
        private readonly InstrumentViewModel _instrumentViewModel;

        public PlotVisibilityItem(Channel channel, InstrumentViewModel instrumentViewModel)
        {
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
            // PlotVisible must be assigned before RegisterAttributeActionLists, because that
            // method builds its lists from it.
            PlotVisible = channel.PlotVisible.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            RegisterAttributeActionLists();
        }

        /// <summary>
        /// The name for the channel
        /// </summary>
        public string Name => _channel.Name.CurrentValue;

        /// <summary>
        /// The alias for the channel
        /// </summary>
        public string Alias => _channel.Alias.CurrentValue;

        /// <summary>
        /// Controls the visibility of the plot
        /// </summary>
        public IBooleanViewModelAttribute PlotVisible { get; }

        /// <summary>
        /// LineColor for the plot trace
        /// </summary>
        public string PlotColor => _channel.PlotColor.CurrentValue;

        /// <summary>
        /// Reports back to the plot group view model
        /// </summary>
        public bool IsPlotItemVisible => _channel.MatchesUserFilter && _channel.Enabled.CurrentValue;

        /// <summary>
        /// Controls whether the Plot is enabled to have it's visibility toggled
        /// </summary>
        public bool EnabledInPlotVisibilityList => _instrumentViewModel.VisualizationViewModel
            .CompositeChartViewModel.CanTogglePlotVisibilityForChannel(_channel);

        /// <summary>
        /// Type of plot. Defaults to PlotType.Line
        /// </summary>
        public PlotType PlotType => PlotType.Line;

        /// <summary>
        /// The group label used to cluster plots together in ScrollableComboBox in the Plot Settings popup
        /// </summary>
        public string PlotVisibilityGroupLabel => _channel.BaseMeasurementTypeWithUnits;

        /// <summary>
        /// Used to determining if the plot visibility item needs to be updated
        /// This property is bound to the EnabledInPlotVisibilityList Property.
        /// </summary>
        public void NotifyPlotVisibilityItemEnabled() => NotifyPropertyChanged(nameof(EnabledInPlotVisibilityList));

        /// <summary>
        /// Unregister all the attribute action lists created by this view model. Call this function
        /// whenever the view model is no longer needed.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var attributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(attributeActionList);
            }
        }

        /// <summary>
        /// Register an attribute action list for every attribute in the view model in order
        /// to notify when a change to any belonging attribute occurs.
        /// </summary>
        private void RegisterAttributeActionLists()
        {
            _attributeActionLists.AddRange(
                PlotVisible.CreateViewModelAttributeActionLists());

            foreach (var attributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }
    }
}
