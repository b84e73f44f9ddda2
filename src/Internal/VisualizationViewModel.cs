using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Controls;
using System.Collections.Generic;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Contains data specific to the Visualization Area of the instrument panels.
    /// </summary>
    internal sealed class VisualizationViewModel : BaseViewModel
    {
        /// <summary>
        /// Held so the lazily created plot settings, the statistics reset and the command source
        /// collection read the instrument's current memento and channel list when they run, not a
        /// snapshot taken at construction.
        /// </summary>
        private readonly InstrumentViewModel _instrumentViewModel;
        private PlotSettingsViewModel _plotSettingsViewModel;
        private ShellToggleButton _xAxisSettingsButton;
        private ShellToggleButton _yAxisSettingsButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualizationViewModel" /> class.
        /// </summary>
        /// <param name="instrumentViewModel">The instrument viewModel this viewModel is being built for.</param>
        public VisualizationViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;

            // The chart and results view models are built eagerly, unlike the plot settings view
            // model and the axis buttons, which are built on first access.
            CompositeChartViewModel = new CompositeChartViewModel(_instrumentViewModel);
            ResultsAreaViewModel = new ResultsAreaViewModel(_instrumentViewModel);

            var memento = instrumentViewModel.InstrumentMemento;
            // Each attribute object receives whatever the memento's display container attributes
            // property returns at construction time; it is not re-read later.
            ChartAreaDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, memento.ChartAreaDisplayContainerAttributes);
            StatisticsAreaDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, memento.StatisticsAreaDisplayContainerAttributes);
        }

        /// <summary>
        /// Gets the composite chart view model.
        /// </summary>
        /// <value>The composite chart view model.</value>
        public CompositeChartViewModel CompositeChartViewModel { get; }

        /// <summary>
        /// Gets the view model for results area.
        /// </summary>
        public ResultsAreaViewModel ResultsAreaViewModel { get; }

        /// <summary>
        /// Gets the plot settings view model for the plot settings panel.
        /// </summary>
        public PlotSettingsViewModel PlotSettingsViewModel => _plotSettingsViewModel ?? (_plotSettingsViewModel = new PlotSettingsViewModel(_instrumentViewModel));

        /// <summary>
        /// Gets the x axis settings button.
        /// </summary>
        /// <value>The x axis settings button.</value>
        public ShellToggleButton XAxisSettingsButton
        {
            get
            {
                // Created once and cached, so every caller gets the same button instance. This
                // includes the command source built in CollectAuxiliaryTierTwoCommandSources.
                if (_xAxisSettingsButton == null)
                {
                    _xAxisSettingsButton = new ShellToggleButton
                    {
                        Style = (Style)InstrumentPanelsResources.Instance["XAxisSettingsButtonStyle"]
                    };
                    // The help source id is set once, at creation, together with the style.
                    _xAxisSettingsButton.SetHelpSourceId("GraphXAxisSettings");
                }

                return _xAxisSettingsButton;
            }
        }

        /// <summary>
        /// Gets the y axis settings button.
        /// </summary>
        /// <value>The y axis settings button.</value>
        public ShellToggleButton YAxisSettingsButton
        {
            get
            {
                // Created once and cached for the same reason as the X axis button.
                if (_yAxisSettingsButton == null)
                {
                    _yAxisSettingsButton = new ShellToggleButton
                    {
                        Style = (Style)InstrumentPanelsResources.Instance["YAxisSettingsButtonStyle"]
                    };
                    _yAxisSettingsButton.SetHelpSourceId("GraphYAxisSettings");
                }

                return _yAxisSettingsButton;
            }
        }

        /// <summary>
        /// Gets display container view model attributes for the chart area <see cref="DisplayContainer"/>.
        /// </summary>
        public DisplayContainerViewModelAttributes ChartAreaDisplayContainerViewModelAttributes { get; }

        /// <summary>
        /// Gets display container view model attributes for the statistics area <see cref="DisplayContainer"/>.
        /// </summary>
        public DisplayContainerViewModelAttributes StatisticsAreaDisplayContainerViewModelAttributes { get; }

        /// <summary>
        /// Resets all of the statistics.
        /// </summary>
        public void ResetAllStatistics()
        {
            // The reset is wrapped in an update action and handed to the instrument instead of
            // being run here. The instrument then applies it through its hardware update path,
            // with UpdateBehavior.Hardware.
            var updateAction = new UpdateAction(() =>
            {
                // The channel list is read when the action runs, not when it is built. An empty
                // list makes the action a no-op.
                foreach (Channel channel in _instrumentViewModel.InstrumentMemento.Channels)
                {
                    channel.ResetStatistics();
                }
            },
            UpdateBehavior.Hardware);

            _instrumentViewModel.Instrument.UpdateHardwareWithAction(updateAction);
        }

        /// <summary>
        /// Clears the chart history of all channels.
        /// </summary>
        public void ClearCharts()
        {
            CompositeChartViewModel.ClearChartHistory();
        }

        /// <summary>
        /// Gets the list of tier two identifiers and panel items for X axis configuration.
        /// </summary>
        /// <returns>The list of tier two identifiers and panel items for X axis configuration.</returns>
        public IEnumerable<IInstrumentPanelsTierTwoListItem> CollectTierTwoIdentifiersAndListItemsForXAxisConfiguration()
        {
            // Uses the same X axis identifier as the command source in
            // CollectAuxiliaryTierTwoCommandSources, so keep the two in step.
            return new List<IInstrumentPanelsTierTwoListItem>
            {
                InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(Constants.XAxisConfigurationTierTwoIdentifier, XAxisSettingsDelegate())
            };
        }

        /// <summary>
        /// Gets the list of tier two identifiers and panel items for Y axis configuration.
        /// </summary>
        /// <returns>The list of tier two identifiers and panel items for Y axis configuration.</returns>
        public IEnumerable<IInstrumentPanelsTierTwoListItem> CollectTierTwoIdentifiersAndListItemsForYAxisConfiguration()
        {
            // Uses the same Y axis identifier as the matching command source in
            // CollectAuxiliaryTierTwoCommandSources.
            return new List<IInstrumentPanelsTierTwoListItem>
            {
                InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(Constants.YAxisConfigurationTierTwoIdentifier, YAxisSettingsDelegate())
            };
        }

        /// <summary>
        /// Collects the auxiliary tier two command sources for the axis settings buttons and the channels.
        /// </summary>
        /// <returns>The auxiliary tier two command sources.</returns>
        public IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources()
        {
            // Reading the button properties here creates the buttons if they do not exist yet. The
            // identifier is passed twice, once per parameter.
            var commandSources = new List<InstrumentPanelsAuxiliaryTierTwoCommandSource>
            {
                new InstrumentPanelsAuxiliaryTierTwoCommandSource(XAxisSettingsButton, Constants.XAxisConfigurationTierTwoIdentifier, Constants.XAxisConfigurationTierTwoIdentifier),
                new InstrumentPanelsAuxiliaryTierTwoCommandSource(YAxisSettingsButton, Constants.YAxisConfigurationTierTwoIdentifier, Constants.YAxisConfigurationTierTwoIdentifier)
            };

            // The axis sources always come first, followed by each channel's cable compensation
            // sources in ChannelViewModelList order. With no channels, only the two axis sources
            // are returned.
            foreach (ChannelViewModel channelViewModel in _instrumentViewModel.ChannelViewModelManager.ChannelViewModelList)
            {
                var channelCommandSources = channelViewModel.CollectCableCompensationCommandSources();
                commandSources.AddRange(channelCommandSources);
            }

            return commandSources;
        }

        /// <summary>
        /// Returns a delegate rather than the attributes, so the chart view model builds the X axis
        /// attributes each time the delegate is invoked, not when the list item is created.
        /// </summary>
        private ViewModelAttributeListCreatorDelegate XAxisSettingsDelegate() => () => CompositeChartViewModel.GetXAxisConfigurationViewModelAttributesForTierTwo();

        private ViewModelAttributeListCreatorDelegate YAxisSettingsDelegate() => () => CompositeChartViewModel.GetYAxisConfigurationViewModelAttributesForTierTwo();
    }
}
