/*
 * Drives the panel for a digital multimeter by turning the instrument's memento into settings
 * panel rows, tier-two windows, context menu items and visualization views. Whether PinMapService
 * reports a valid pin map file decides between a pin-based layout and a per-channel layout.
 * Per-channel work goes to a ChannelViewModelManager built in the constructor, and the run button,
 * visualization and pin selection header view models are each handed this instance. Start and stop
 * notifications clear charts and forward to the channel manager. Attribute changes enable capture
 * and may refresh the hidden pin count text.
 */
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Resources = NationalInstruments.InstrumentFramework.Dmm.Resources;
using Strings = NationalInstruments.InstrumentFramework.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class InstrumentViewModel : BaseInstrumentPanelsInstrumentViewModel
    {
        #region Private members

        /// <summary>
        /// Holds the per-channel view models, looked up by DMM Channel when settings rows and
        /// tier-two windows are built.
        /// </summary>
        private readonly ChannelViewModelManager _channelViewModelManager;
        /// <summary>
        /// Starts false and is set true on every OnChangeAttributes call; nothing shown sets it
        /// back to false.
        /// </summary>
        private bool _canCapture = false;
        /// <summary>
        /// Created on first access through RunButtonView and then reused, so every rebuild of the
        /// non-scrollable settings panel gets the same element.
        /// </summary>
        private FrameworkElement _runButtonView;
        private readonly RunButtonViewModel _runButtonViewModel;
        private readonly PinSelectionHeaderViewModel _pinSelectionHeaderViewModel;

        #endregion Private members

        #region Constructors

        /// <summary>
        /// The channel manager is created before the other child view models, so any of them that
        /// reads ChannelViewModelManager while being constructed finds it already set.
        /// </summary>
        public InstrumentViewModel(IInstrument instrument, ICompositionHost host) : base(instrument, host)
        {
            _channelViewModelManager = new ChannelViewModelManager(this);
            _runButtonViewModel = new RunButtonViewModel(this);
            VisualizationViewModel = new VisualizationViewModel(this);
            _pinSelectionHeaderViewModel = new PinSelectionHeaderViewModel(this);
        }

        #endregion Constructors

        #region Public properties

        public VisualizationViewModel VisualizationViewModel { get; }

        public ChannelViewModelManager ChannelViewModelManager
        {
            get { return _channelViewModelManager; }
        }

        /// <summary>
        /// Stays false until OnChangeAttributes has run at least once.
        /// </summary>
        public override bool CanCapture
        {
            get { return _canCapture; }
        }

        public override bool SupportsCapture
        {
            get { return true; }
        }

        public override string HeaderTitle
        {
            get { return Resources.Strings.DigitalMultimeter; }
        }

        /// <summary>
        /// Lists every channel in the memento, enabled or not.
        /// </summary>
        public override IEnumerable<IChannel> ChannelsForHeaderSubtitle
        {
            get { return InstrumentMemento.Channels; }
        }

        public override string UnlocalizedInstrumentName
        {
            get { return InstrumentFactory.UnlocalizedInstrumentName; }
        }

        public override InstrumentNotificationPresentationType InstrumentNotificationPresentationType
        {
            get { return InstrumentNotificationPresentationType.Stack; }
        }

        /// <summary>
        /// A plain cast, so an instrument whose memento is not the DMM InstrumentMemento throws
        /// InvalidCastException on first use.
        /// </summary>
        public InstrumentMemento InstrumentMemento
        {
            get { return (InstrumentMemento)Instrument.Memento; }
        }

        public override bool SupportsPinSelection
        {
            get
            {
                return true;
            }
        }

        private FrameworkElement RunButtonView
        {
            get
            {
                if (_runButtonView == null)
                {
                    _runButtonView = new RunButtonView(_runButtonViewModel);
                }
                return _runButtonView;
            }
        }

        #endregion Public properties

        #region Public methods

        public override IInstrumentView CreateVisualizationView()
        {
            return new VisualizationView(this, VisualizationViewModel);
        }

        public override FrameworkElement CreateHeaderPanelCustomSection()
        {
            var headerViewModel = new CustomHeaderViewModel(this);
            return new CustomHeaderView(headerViewModel);
        }

        /// <summary>
        /// Any attribute change enables capture. The hidden pin count text is re-raised only when
        /// the changed set contains the Enabled attribute of a hidden mapped pin-aware channel, or
        /// the MeasurementType of one that is a DMM Channel. These are the two attributes
        /// IsPinAwareChannelIdle reads. An empty set skips both scans.
        /// </summary>
        public override void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            base.OnChangeAttributes(instrument, attributes);

            _canCapture = true;
            if (attributes.Any() && ((HiddenMappedPinAwareChannels.Any(ch => attributes.Contains(ch.Enabled))
                || HiddenMappedPinAwareChannels.OfType<Channel>().Any(ch => attributes.Contains(ch.MeasurementType)))))
            {
                NotifyPropertyChanged(nameof(HiddenPinCountsText));
            }
        }

        /// <summary>
        /// Charts are cleared before the channel view models restart, so the new run begins with
        /// empty charts.
        /// </summary>
        public override void OnStart(IInstrument instrument)
        {
            base.OnStart(instrument);

            VisualizationViewModel?.ClearCharts();
            ChannelViewModelManager.OnStart();
        }

        /// <summary>
        /// The channel manager is told to stop only when the instrument was running before this
        /// stop; a stop on an already stopped instrument leaves channel view models untouched.
        /// </summary>
        public override void OnStop(IInstrument instrument, bool goalStateIsStarted, bool previousStateIsStarted)
        {
            base.OnStop(instrument, goalStateIsStarted, previousStateIsStarted);
            if (previousStateIsStarted)
            {
                ChannelViewModelManager.OnStop();
            }
        }

        /// <summary>
        /// The run button sits alone in its own block. The section after it is titled Pins or
        /// Channels depending on pin map validity. The visuals are produced by lambdas when the
        /// rows need them, and the run button lambda returns the cached view.
        /// </summary>
        public override IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            using (builder.AddBlock(false))
            {
                builder.AddCustomRow(new Controls.CustomVisualFactory(() => RunButtonView));
            }

            builder.AddCustomSection(PinMapService.FileIsValid ? Strings.Pins : Resources.Strings.Channels,
                         null, new Controls.CustomVisualFactory(() => CreatePinSelectionHeaderSection()));

            // The hidden pin count row only makes sense with a valid pin map, so channel mode
            // omits it.
            if (PinMapService.FileIsValid)
            {
                AddHiddenPinCountsTextBlock(builder);
            }

            return builder.ViewModelAttributes;
        }

        private FrameworkElement CreatePinSelectionHeaderSection()
        {
            return new PinSelectionHeaderView() { DataContext = _pinSelectionHeaderViewModel };
        }

        /// <summary>
        /// With a valid pin map, the base class's pin-aware builder runs, and it calls back into
        /// AddSettingsPanelViewModelAttributesForChannelForPinAware. Otherwise each memento channel
        /// gets a device heading followed by its own settings rows.
        /// </summary>
        public override IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            if (PinMapService.FileIsValid)
            {
                CreateSettingsPanelViewModelAttributesForPinAware(builder);
            }
            else
            {
                // The heading flag is true only for the first channel: the variable starts false
                // and becomes true after the first pass. With three channels the headings receive
                // true, false, false.
                bool isFirstChannel = false;
                foreach (Channel channel in InstrumentMemento.Channels)
                {
                    AddDeviceHeadingToSettingsPanel(builder, channel, !isFirstChannel);
                    isFirstChannel = true;
                    _channelViewModelManager.GetChannelViewModelForChannel(channel).AddSettingsPanelViewModelAttributes(builder);
                }
            }

            return builder.ViewModelAttributes;
        }

        /// <summary>
        /// Builds a map from window identifier to window contents. The map holds one primary
        /// channel settings window, the X and Y axis configuration windows, and an open and a short
        /// cable compensation window for each listed channel. With two channels the result has 3 +
        /// 2 × 2 = 7 entries. In pin mode only channels passing
        /// GetFilteredChannelsForTierTwoForPinAware are listed.
        /// </summary>
        public override IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation()
        {
            var pinAware = PinMapService.FileIsValid;
            IEnumerable<ChannelViewModel> channelViewModelsInTierTwo = pinAware ? GetFilteredChannelViewModelListForTierTwoForPinAware() : ChannelViewModelManager.ChannelViewModelList;
            var windowTitle = pinAware ? InstrumentPanelsTierTwo.TierTwoWindowTitleForPins : InstrumentPanelsTierTwo.TierTwoWindowTitleForChannels;

            var channelListItems = new List<IInstrumentPanelsTierTwoListItem>();
            foreach (var channelViewModel in channelViewModelsInTierTwo)
            {
                channelListItems.Add(channelViewModel.CollectTierTwoInformation());
            }

            // The null-conditional yields null item lists only if VisualizationViewModel is null;
            // the constructor always assigns it.
            var xAxisConfigurationListItems = VisualizationViewModel?.CollectTierTwoIdentifiersAndListItemsForXAxisConfiguration();
            var yAxisConfigurationListItems = VisualizationViewModel?.CollectTierTwoIdentifiersAndListItemsForYAxisConfiguration();

            var results = new Dictionary<string, InstrumentPanelsTierTwoHostInformation>
            {
                { Constants.ChannelSettingsTierTwoWindowIdentifier, new InstrumentPanelsTierTwoHostInformation(channelListItems, InstrumentPanelsTierTwoMode.Primary, windowTitle: windowTitle) },
                { Constants.XAxisConfigurationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(xAxisConfigurationListItems) },
                { Constants.YAxisConfigurationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(yAxisConfigurationListItems) }
            };

            // Each channel contributes two single-item windows keyed by its own identifiers.
            // Dictionary.Add throws ArgumentException if an identifier repeats or equals one of
            // the three fixed keys.
            foreach (var channelViewModel in channelViewModelsInTierTwo)
            {
                var openCompensationIdentifier = channelViewModel.OpenCableCompensationIdentifier;
                var shortCompensationIdentifier = channelViewModel.ShortCableCompensationIdentifier;

                var openCompensationListItems = new List<IInstrumentPanelsTierTwoListItem>
                {
                    channelViewModel.CollectTierTwoCableCompensationInformation(CableCompensationType.Open, openCompensationIdentifier)
                };

                var shortCompensationListItems = new List<IInstrumentPanelsTierTwoListItem>
                {
                    channelViewModel.CollectTierTwoCableCompensationInformation(CableCompensationType.Short, shortCompensationIdentifier)
                };

                results.Add(openCompensationIdentifier, new InstrumentPanelsTierTwoHostInformation(openCompensationListItems));
                results.Add(shortCompensationIdentifier, new InstrumentPanelsTierTwoHostInformation(shortCompensationListItems));
            }

            return results;
        }

        public override IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources()
        {
            return VisualizationViewModel.CollectAuxiliaryTierTwoCommandSources();
        }

        /// <summary>
        /// Changing MonitorMode clears the tier-two windows; it is also the one attribute reported
        /// as causing a layout change.
        /// </summary>
        public override IEnumerable<IAttribute> GetAttributesCausingTierTwoClear()
        {
            return new List<IAttribute>
            {
                InstrumentMemento.MonitorMode,
            };
        }

        /// <summary>
        /// Sums the document border, the chart area, the splitter and the statistics area, passing
        /// 300.0 and 75.0 to the two areas' GetMinimumHeight. The collapse flags returned by
        /// GetAttributesCausingMinimumHeightChange are the attributes that prompt the host to ask
        /// again.
        /// </summary>
        public override double GetLargePanelMinimumHeight()
        {
            var memento = InstrumentMemento;

            return InstrumentPanels.DocumentBorderThickness +
                   memento.ChartAreaDisplayContainerAttributes.GetMinimumHeight(300.0) +
                   InstrumentPanels.DisplayContainerSplitterHeight +
                   memento.StatisticsAreaDisplayContainerAttributes.GetMinimumHeight(75.0);
        }

        public override IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange()
        {
            return new List<IAttribute>
            {
                InstrumentMemento.ChartAreaDisplayContainerAttributes.IsContentCollapsed,
                InstrumentMemento.StatisticsAreaDisplayContainerAttributes.IsContentCollapsed
            };
        }

        #endregion Public methods

        #region Unoverridable protected methods

        /// <summary>
        /// The DMM adds no dynamic menu items.
        /// </summary>
        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter)
        {
            return Enumerable.Empty<IMenuItem>();
        }

        /// <summary>
        /// Puts the run button's RunStopCommand in the context menu, followed by a separator, so
        /// the menu and the panel button share one command.
        /// </summary>
        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter)
        {
            var menuBuilder = new MenuBuilder();
            menuBuilder.AddMenu(MenuItemFactory.CreateMenuItem(_runButtonViewModel.RunStopCommand, Strings.RunStop, 0.20, this));
            menuBuilder.AddMenu(MenuItemFactory.CreateSeparator(0.299));

            return menuBuilder.MenuItems;
        }

        /// <summary>
        /// The base list raises NotifyPropertyChanged. Two handlers are added: RunStopContent text
        /// is copied into the run button view model, and a debug state change refreshes the
        /// channels' measurement types.
        /// </summary>
        protected override IModelAttributeActionList CreateModelAttributeActionList()
        {
            var attributeActionList = AttributeActionListFactory.CreateModelAttributeActionList(NotifyPropertyChanged);
            attributeActionList.Add(InstrumentMemento.RunStopContent, OnRunStopContentChanged);
            attributeActionList.Add(InstrumentMemento.DebugConfiguration.InstrumentDebugState, OnInstrumentDebugStateChanged);
            return attributeActionList;
        }

        protected override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute>
            {
                InstrumentMemento.MonitorMode
            };
        }

        /// <summary>
        /// Casts to the DMM Channel, so a channel of any other type throws InvalidCastException.
        /// </summary>
        protected override void AddSettingsPanelViewModelAttributesForChannelForPinAware(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator)
        {
            _channelViewModelManager.GetChannelViewModelForChannel((Channel)channel).AddSettingsPanelViewModelAttributes(builder, showBlockSeparator);
        }

        protected override void UpdateForPinAware()
        {
            VisualizationViewModel.ResultsAreaViewModel.NotifyDisplayedStatisticsChanged();
            _pinSelectionHeaderViewModel.UpdateForPinAware();
        }

        /// <summary>
        /// A channel is idle when disabled, or when it is a DMM Channel whose measurement type is
        /// Idle. An enabled channel of another type counts as busy.
        /// </summary>
        protected override bool IsPinAwareChannelIdle(IChannel channel)
        {
            return !channel.Enabled.CurrentValue || (channel is Channel dmmChannel && dmmChannel.MeasurementType.CurrentValue == MeasurementType.Idle);
        }

        #endregion Unoverridable protected methods

        #region Private methods

        private void OnRunStopContentChanged()
        {
            _runButtonViewModel.RunStopContent = InstrumentMemento.RunStopContent.CurrentValueAsString;
        }

        private void OnInstrumentDebugStateChanged()
        {
            UpdateMeasurementTypesBasedOnInstrumentMode();
        }

        private void UpdateMeasurementTypesBasedOnInstrumentMode()
        {
            // Checked first, so a debug state change during trace history leaves every channel's
            // measurement types as they were.
            if (InstrumentMemento.MonitorMode.CurrentValue is MonitorMode.TraceHistory)
            {
                // We don't adjust the measurement types for Debug while in backtrace monitor mode
                return;
            }

            // Only the Debugging state counts; every other debug state is passed to the channels
            // as false.
            bool isDebugMode = (InstrumentMemento.DebugConfiguration.InstrumentDebugState.CurrentValue == InstrumentDebugState.Debugging);

            // disable and enable measurement type dropdown based on instrumentDebugstate
            foreach (var channel in InstrumentMemento.Channels)
            {
                ((Channel)channel).UpdateMeasurementTypesBasedOnInstrumentMode(isDebugMode);
            }
        }

        /// <summary>
        /// Maps the filtered channels to their view models in filter order; each channel is cast to
        /// the DMM Channel before lookup.
        /// </summary>
        private IList<ChannelViewModel> GetFilteredChannelViewModelListForTierTwoForPinAware()
        {
            var filteredChannelViewModelListForTierTwo = new List<ChannelViewModel>();
            foreach (Channel channel in GetFilteredChannelsForTierTwoForPinAware(InstrumentMemento.Channels))
            {
                filteredChannelViewModelListForTierTwo.Add(_channelViewModelManager.GetChannelViewModelForChannel(channel));
            }
            return filteredChannelViewModelListForTierTwo;
        }

        #endregion Private methods
    }
}
