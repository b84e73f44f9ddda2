/*
 * Builds the settings-panel content for one DMM channel and keeps it in step with the channel's
 * attributes. The constructor registers attribute action lists with the instrument view model. One
 * list watches the measurement type, and a second watches the open and short compensation flags
 * while the active strategy is an LC strategy. UnregisterAttributeNotificationLists removes both.
 * AddSettingsPanelViewModelAttributes lays out the tier-one rows, while the Collect methods hand
 * out delegates that build tier-two lists when invoked. Range, null-offset, plot and button
 * objects are created lazily and cached in fields, and each rebuilt range or null-offset control
 * first unregisters the view model it replaces.
 */
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using NationalInstruments.Shell;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// View model for a DMM channel
    /// </summary>
    internal sealed class ChannelViewModel : BaseViewModel
    {
        // Members
        private readonly InstrumentViewModel _instrumentViewModel;

        // Attribute action lists
        private IViewModelAttributeActionList _configureCableCompensationActionList;
        /// <summary>
        /// Watches Channel.MeasurementType. It is created and registered in the constructor and
        /// removed only in UnregisterAttributeNotificationLists.
        /// </summary>
        private IViewModelAttributeActionList _measurementTypeActionList;

        #region Settings panel tier 1 view models

        // Readback display view models
        private readonly ReadbackDisplayViewModel _tierOneReadbackDisplayViewModel;
        /// <summary>
        /// Both readback view models are built once in the constructor and reused by every readback
        /// view created from them.
        /// </summary>
        private readonly ReadbackDisplayViewModel _tierTwoReadbackDisplayViewModel;
        #endregion

        #region Cable compensation button in settings panel tier 1

        // The cable compensation buttons
        private ShellToggleButton _openCableCompensationButton;
        /// <summary>
        /// Created on first use through the private properties, so the tier-one row and the command
        /// sources share the same two button instances.
        /// </summary>
        private ShellToggleButton _shortCableCompensationButton;

        // This binding handles enabling buttons.  It returns 'false' in Monitor mode disabling the UI.
        private readonly MonitorModeBinding _monitorModeBinding = new MonitorModeBinding
        {
            MonitorValue = BooleanBoxes.False,
            ControllerValue = BooleanBoxes.True,
            StandaloneValue = BooleanBoxes.True
        };
        #endregion

        #region Plot tree

        // Plot stuff
        private PlotVisibilityItem _plotVisibilityItem;
        /// <summary>
        /// Filled lazily by the PlotVisibilityItem and PlotViewModel getters and null until first
        /// read.
        /// </summary>
        private IPlotViewModel _plotViewModel;
        #endregion

        #region Range helper fields

        // For tier two range we do not need to register any attributes.  This is done in the RangeTierTwoControl which is held in the view of RangeViewModel.
        private RangeViewModel _tierOneRangeViewModel;
        /// <summary>
        /// Each field holds the view model behind the control built most recently for its tier. It
        /// is unregistered and replaced whenever that control is rebuilt, and stays null if the
        /// control is never built.
        /// </summary>
        private RangeViewModel _tierTwoRangeViewModel;
        #endregion

        #region Null offset helper fields

        // For tier two null offset we do not need to register any attributes.  This is done in the NullOffsetTierTwoControl which is held in the view of NullOffsetViewModel.
        private NullOffsetViewModel _tierOneNullOffsetViewModel;
        /// <summary>
        /// Same lifecycle as the range fields: replaced on each rebuild of the matching null-offset
        /// control, and null until the first one is built.
        /// </summary>
        private NullOffsetViewModel _tierTwoNullOffsetViewModel;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="channel">the channel belonging to this view model</param>
        /// <param name="instrumentViewModel">the instrument view model containing this channel</param>
        public ChannelViewModel(Channel channel, InstrumentViewModel instrumentViewModel)
        {
            Channel = channel;
            _instrumentViewModel = instrumentViewModel;

            // The same channel and instrument back both readback models. The tier-one model is
            // built with true and the tier-two one with false, and they feed the tier-one row and
            // the non-scrollable tier-two list respectively.
            _tierOneReadbackDisplayViewModel = new ReadbackDisplayViewModel(channel, instrumentViewModel, true);
            _tierTwoReadbackDisplayViewModel = new ReadbackDisplayViewModel(channel, instrumentViewModel, false);

            // Must run after Channel and _instrumentViewModel are set, since registration reads
            // the channel's measurement type and active strategy and adds lists to the instrument
            // view model.
            RegisterAttributeNotificationLists();
        }

        #region Plot tree
        public PlotVisibilityItem PlotVisibilityItem
        {
            get
            {
                // Built on first access from the channel and instrument view model, then cached.
                // Its action lists are released in UnregisterAttributeNotificationLists only if it
                // was ever created.
                return _plotVisibilityItem ?? (_plotVisibilityItem = new PlotVisibilityItem(Channel, _instrumentViewModel));
            }
        }

        public IPlotViewModel PlotViewModel
        {
            get
            {
                // Created once from the channel's plot color, thickness and visibility as they are
                // at first access. Later changes to those attributes are not read again by this
                // getter.
                return _plotViewModel ?? (_plotViewModel = CreatePlotViewModel());
            }
        }
        #endregion

        #region Cable compensation
        public string OpenCableCompensationIdentifier
        {
            get
            {
                // Computed on each read by appending the channel's current name to a shared
                // constant, so each channel name yields a distinct identifier that follows
                // renames. It is used for both identifier arguments of the open command source.
                return Constants.OpenCableCompensationIdentifier + Channel.Name.CurrentValue;
            }
        }

        public string ShortCableCompensationIdentifier
        {
            get
            {
                // Same scheme as the open identifier, with the short-compensation constant as the
                // prefix.
                return Constants.ShortCableCompensationIdentifier + Channel.Name.CurrentValue;
            }
        }

        /// <summary>
        /// The style of the Open Cable Compensation Button, depending on whether Open Compensation is applied.
        /// </summary>
        public Style OpenCableCompensationButtonStyle
        {
            get
            {
                // The as-cast gives null for any non-LC strategy, which falls through to the
                // not-applied style. The applied style is picked only when the LC strategy's
                // open-compensation flag is currently true.
                var measurementStrategy = Channel.ActiveMeasurementStrategy as LCMeasurementStrategy;
                if (measurementStrategy != null && measurementStrategy.ShouldConfigureOpenCompensation.CurrentValue)
                {
                    return DmmResources.Instance[@"OpenCompensationAppliedButtonStyle"] as Style;
                }
                return DmmResources.Instance[@"OpenCompensationNotAppliedButtonStyle"] as Style;
            }
        }

        /// <summary>
        /// The style of the Short Cable Compensation Button, depending on whether Short Compensation is applied.
        /// </summary>
        public Style ShortCableCompensationButtonStyle
        {
            get
            {
                // Mirrors the open-style logic, using the short-compensation flag instead.
                var measurementStrategy = Channel.ActiveMeasurementStrategy as LCMeasurementStrategy;
                if (measurementStrategy != null && measurementStrategy.ShouldConfigureShortCompensation.CurrentValue)
                {
                    return DmmResources.Instance[@"ShortCompensationAppliedButtonStyle"] as Style;
                }
                return DmmResources.Instance[@"ShortCompensationNotAppliedButtonStyle"] as Style;
            }
        }

        private ShellToggleButton OpenCableCompensationButton
        {
            get
            {
                // Built on first read. The string is a binding path resolved against this view
                // model, so the button's Style follows OpenCableCompensationButtonStyle whenever a
                // change to that property is raised.
                return _openCableCompensationButton ?? (_openCableCompensationButton = CreateCableCompensationButton(@"OpenCableCompensationButtonStyle"));
            }
        }

        private ShellToggleButton ShortCableCompensationButton
        {
            get
            {
                // Same lazy creation, bound to ShortCableCompensationButtonStyle.
                return _shortCableCompensationButton ?? (_shortCableCompensationButton = CreateCableCompensationButton(@"ShortCableCompensationButtonStyle"));
            }
        }
        #endregion

        /// <summary>
        /// The channel
        /// </summary>
        public Channel Channel { get; }

        #region Unregister attribute notification lists
        /// <summary>
        /// Releases the registrations this view model owns. ChannelViewModelManager calls it before
        /// dropping the view model when its channel is removed.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            _tierOneReadbackDisplayViewModel.UnregisterAttributeNotificationLists();
            _tierTwoReadbackDisplayViewModel.UnregisterAttributeNotificationLists();

            // These helpers are created lazily, so each is null-checked and skipped if it was
            // never built.
            _plotVisibilityItem?.UnregisterAttributeActionLists();
            _tierOneRangeViewModel?.UnregisterAttributeActionLists();
            _tierTwoRangeViewModel?.UnregisterAttributeActionLists();
            _tierOneNullOffsetViewModel?.UnregisterAttributeActionLists();
            _tierTwoNullOffsetViewModel?.UnregisterAttributeActionLists();

            // The measurement-type list always exists after construction, but the
            // cable-compensation list exists only while an LC strategy is registered, hence the
            // null check.
            _instrumentViewModel.RemoveAttributeActionList(_measurementTypeActionList);
            if (_configureCableCompensationActionList != null)
            {
                _instrumentViewModel.RemoveAttributeActionList(_configureCableCompensationActionList);
            }
        }
        #endregion
        #region Create attributes

        /// <summary>
        /// Appends this channel's tier-one block to the builder. It adds a header row with the name
        /// and measurement type. Unless the channel is idle, it then adds range and null-offset
        /// rows and a readback row whose content depends on the active strategy.
        /// </summary>
        public void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator = false)
        {
            // The block is drawn in the channel's display color, and disposing the using scope
            // closes it, including on the early return below.
            using (builder.AddBlock(showBlockSeparator, Channel.DisplayColor.CurrentValue))
            {
                // Idle channels use a separate header layout, since the header is the only row
                // they get.
                var rowLayoutInformation = Channel.MeasurementType.CurrentValue == MeasurementType.Idle ? SettingsPanelCustomRowLayoutInformation.IdleChannelRowLayoutInformation : SettingsPanelCustomRowLayoutInformation.ChannelHeaderRowLayoutInformation;
                // Attaches a tier-two window to the header row, keyed by the channel name and
                // carrying the channel settings help source.
                var tierTwoInformation = SettingsPanelGroupTierTwoInformationFactory.CreateSettingsPanelTierTwoInformation(Constants.ChannelSettingsTierTwoWindowIdentifier, Channel.Name.CurrentValue,
                    new HelpSource(@"ChannelSettings"));
                using (builder.AddRow(rowLayoutInformation, tierTwoInformation))
                {
                    Channel.AddChannelNameToTier1SettingsPanel(builder);
                    // Measurement type is edited as a slide bar in the header row, next to the
                    // channel name.
                    builder.AddItem(Channel.MeasurementType.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty, EnumControlType.SlideBar));
                }

                // Idle stops here, after the header row.
                if (Channel.MeasurementType.CurrentValue == MeasurementType.Idle)
                {
                    return;
                }

                var measurementStrategy = Channel.ActiveMeasurementStrategy;

                // Range and null-offset controls appear only for strategies that support
                // configuring. The readback row below is added either way.
                if (measurementStrategy.SupportsConfiguring)
                {
                    // Frequency and voltage strategies get a range row that also shows the
                    // requested-range attribute, plus a separate null-offset row only while null
                    // offset is enabled. Other configurable strategies put range and null offset
                    // side by side in one row.
                    if (measurementStrategy is IFrequencyVoltageRangeProvider)
                    {
                        using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.ConfigurationRowLayoutInformation))
                        {
                            // The lambda defers control creation to the factory. Each run replaces
                            // and unregisters the previous tier-one range view model.
                            builder.AddCustomItem(new CustomVisualFactory(() => CreateRangeTierOneControl(builder, measurementStrategy))); // Range
                            builder.AddItem(measurementStrategy.GetViewModelAttributeForRequestedRange(builder));
                        }

                        if (Channel.NullOffset.CurrentValue)
                        {
                            using (builder.AddRow())
                            {
                                builder.AddCustomItem(new CustomVisualFactory(() => CreateNullOffsetTierOneControl(_instrumentViewModel, Channel.OffsetValue, Channel.NullOffset))); // Null offset control
                            }
                        }
                    }
                    else
                    {
                        using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.ConfigurationRowLayoutInformation))
                        {
                            builder.AddCustomItem(new CustomVisualFactory(() => CreateRangeTierOneControl(builder, measurementStrategy))); // Range
                            builder.AddCustomItem(new CustomVisualFactory(() => CreateNullOffsetTierOneControl(_instrumentViewModel, Channel.OffsetValue, Channel.NullOffset))); // Null offset control
                        }
                    }
                }

                // LC strategies share the readback row with the open and short compensation
                // buttons, which are the cached instances from the lazy properties.
                if (measurementStrategy is LCMeasurementStrategy)
                {
                    using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.ReadbackDisplayAndCompensation))
                    {
                        builder.AddCustomItem(new CustomVisualFactory(() => new ReadbackDisplayView(_tierOneReadbackDisplayViewModel)));
                        builder.AddCustomItem(new CustomVisualFactory(() => OpenCableCompensationButton));
                        builder.AddCustomItem(new CustomVisualFactory(() => ShortCableCompensationButton));
                    }
                }
                else
                {
                    using (builder.AddRow())
                    {
                        builder.AddCustomItem(new CustomVisualFactory(() => new ReadbackDisplayView(_tierOneReadbackDisplayViewModel)));
                    }
                }
            }
        }
        #endregion

        #region Collect information
        /// <summary>
        /// Describes this channel for the tier-two list, keyed by alias and name. It supplies one
        /// delegate for the scrollable attributes and one for the readback view.
        /// </summary>
        public IInstrumentPanelsTierTwoListItem CollectTierTwoInformation()
        {
            return InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(Channel.Alias.CurrentValue, Channel.Name.CurrentValue, CreateScrollableAttributeListCreatorDelegateForTierTwo(), CreateNonScrollableAttributeListCreatorDelegateForTierTwo(), false);
        }

        /// <summary>
        /// Wraps a cable-compensation popup of the given type under the caller's identifier.
        /// </summary>
        public IInstrumentPanelsTierTwoListItem CollectTierTwoCableCompensationInformation(CableCompensationType cableCompensationType, string uniqueIdentifier)
        {
            return InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(uniqueIdentifier, CreateAttributeListCreatorDelegateForCableCompensation(cableCompensationType));
        }

        public System.Collections.Generic.IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectCableCompensationCommandSources()
        {
            // Each source pairs a cached toggle button with its identifier. Reading the buttons
            // here creates them if the settings panel has not yet done so.
            return new System.Collections.Generic.List<InstrumentPanelsAuxiliaryTierTwoCommandSource>
            {
                new InstrumentPanelsAuxiliaryTierTwoCommandSource(OpenCableCompensationButton, OpenCableCompensationIdentifier, OpenCableCompensationIdentifier),
                new InstrumentPanelsAuxiliaryTierTwoCommandSource(ShortCableCompensationButton, ShortCableCompensationIdentifier, ShortCableCompensationIdentifier)
            };
        }
        #endregion

        /// <summary>
        /// The returned delegate builds a fresh tier-two builder per call and adds popup content
        /// only while the active strategy is LC. Otherwise it returns the builder's list with
        /// nothing added.
        /// </summary>
        private ViewModelAttributeListCreatorDelegate CreateAttributeListCreatorDelegateForCableCompensation(CableCompensationType cableCompensationType)
        {
            return delegate
            {
                var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
                var measurementStrategy = Channel.ActiveMeasurementStrategy as LCMeasurementStrategy;
                if (measurementStrategy != null)
                {
                    // The Renew button is created through a factory and sized to the shared
                    // tier-two popup width resource.
                    var customVisualFactory = new CustomVisualFactory(() => GetRenewCableCompensationButton(cableCompensationType, builder.AttributeUpdater, string.Empty, (double)InstrumentPanelsResources.Instance[@"TierTwoPopupControlWidth"]));
                    measurementStrategy.AddCableCompensationViewModelAttributesToTierTwoPopup(builder, cableCompensationType, customVisualFactory);
                }
                return builder.ViewModelAttributes;
            };
        }

        #region Create attribute controls
        /// <summary>
        /// Unregistering the old view model before replacing it keeps only the current control's
        /// attribute lists registered with the instrument.
        /// </summary>
        private RangeTierOneControl CreateRangeTierOneControl(IViewModelAttributeBuilder builder, BaseMeasurementStrategy measurementStrategy)
        {
            _tierOneRangeViewModel?.UnregisterAttributeActionLists();
            _tierOneRangeViewModel = measurementStrategy.CreateRangeViewModel(builder, _instrumentViewModel);
            return new RangeTierOneControl(_tierOneRangeViewModel);
        }

        /// <summary>
        /// Tier-two counterpart of the tier-one range factory. It is tracked in its own field so
        /// the two tiers never unregister each other's view model.
        /// </summary>
        private RangeTierTwoControl CreateRangeTierTwoControl(IViewModelAttributeBuilder builder, BaseMeasurementStrategy measurementStrategy)
        {
            _tierTwoRangeViewModel?.UnregisterAttributeActionLists();
            _tierTwoRangeViewModel = measurementStrategy.CreateRangeViewModel(builder, _instrumentViewModel);
            return new RangeTierTwoControl(_tierTwoRangeViewModel);
        }

        /// <summary>
        /// Same replace-and-unregister pattern, applied to the null-offset control.
        /// </summary>
        private NullOffsetTierOneControl CreateNullOffsetTierOneControl(InstrumentViewModel instrumentViewModel, IDoubleAttribute offsetValue, IBooleanAttribute nullOffset)
        {
            _tierOneNullOffsetViewModel?.UnregisterAttributeActionLists();
            _tierOneNullOffsetViewModel = new NullOffsetViewModel(instrumentViewModel, offsetValue, nullOffset);
            return new NullOffsetTierOneControl(_tierOneNullOffsetViewModel);
        }

        private NullOffsetTierTwoControl CreateNullOffsetTierTwoControl(InstrumentViewModel instrumentViewModel, IDoubleAttribute offsetValue, IBooleanAttribute nullOffset)
        {
            _tierTwoNullOffsetViewModel?.UnregisterAttributeActionLists();
            _tierTwoNullOffsetViewModel = new NullOffsetViewModel(instrumentViewModel, offsetValue, nullOffset);
            return new NullOffsetTierTwoControl(_tierTwoNullOffsetViewModel);
        }
        #endregion

        #region Attribute list creators

        /// <summary>
        /// Each call of the delegate builds a new list. Range, null offset, strategy attributes
        /// and, for LC strategies, the Renew buttons are added only when the channel is not idle
        /// and the strategy supports configuring. Event export settings and destination terminals
        /// are added in every case.
        /// </summary>
        private ViewModelAttributeListCreatorDelegate CreateScrollableAttributeListCreatorDelegateForTierTwo()
        {
            return delegate
            {
                var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
                var measurementStrategy = Channel.ActiveMeasurementStrategy;
                if (Channel.MeasurementType.CurrentValue != MeasurementType.Idle && measurementStrategy.SupportsConfiguring)
                {
                    builder.AddCustomItem(new CustomVisualFactory(() => CreateRangeTierTwoControl(builder, measurementStrategy))); // Range
                    builder.AddCustomItem(new CustomVisualFactory(() => CreateNullOffsetTierTwoControl(_instrumentViewModel, Channel.OffsetValue, Channel.NullOffset))); // Null offset control
                    measurementStrategy.AddTierTwoViewModelAttributes(builder);
                    (measurementStrategy as LCMeasurementStrategy)?.AddTierTwoCableCompensationViewModelAttributes(builder,
                        new CustomVisualFactory(() => GetRenewCableCompensationButton(CableCompensationType.Open, builder.AttributeUpdater, string.Empty, (double)InstrumentPanelsResources.Instance[@"TierTwoPopupControlWidth"])),
                        new CustomVisualFactory(() => GetRenewCableCompensationButton(CableCompensationType.Short, builder.AttributeUpdater, string.Empty, (double)InstrumentPanelsResources.Instance[@"TierTwoPopupControlWidth"])));
                }

                // Event export and destination terminal attributes both use the same ordered
                // hardware event list.
                builder.AddItem(Channel.EventsConfiguration.CreateExportEventDestinationLevelBehaviorViewModelAttribute(builder.AttributeUpdater, builder.Parent, Constants.OrderedHardwareEvents));
                AddEventsDestinationTerminalViewModelAttributesForTierTwo(builder);
                return builder.ViewModelAttributes;
            };
        }

        /// <summary>
        /// Holds only the tier-two readback view, built from the view model created in the
        /// constructor.
        /// </summary>
        private ViewModelAttributeListCreatorDelegate CreateNonScrollableAttributeListCreatorDelegateForTierTwo()
        {
            return delegate
            {
                var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
                builder.AddCustomItem(new CustomVisualFactory(() => new ReadbackDisplayView(_tierTwoReadbackDisplayViewModel)));
                return builder.ViewModelAttributes;
            };
        }

        private void AddEventsDestinationTerminalViewModelAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder)
        {
            Channel.EventsConfiguration.AddEventsDestinationTerminalViewModelAttributesForTierTwo(builder, Constants.OrderedHardwareEvents);
        }
        #endregion

        #region Plot helpers
        private IPlotViewModel CreatePlotViewModel()
        {
            var plotRenderer = PlotRendererUtilities.CreateLinePlotRenderer(Channel.PlotColor.CurrentValue,
                Channel.PlotThickness.CurrentValue);
            // Visibility is converted from the boolean PlotVisible value by PlotVisibilityTool.
            var visibility = PlotVisibilityTool.VisibilityForBooleanValue(Channel.PlotVisible.CurrentValue);
            return new PlotViewModel(plotRenderer, visibility);
        }
        #endregion

        #region Attribute updates
        /// <summary>
        /// Called once, from the constructor.
        /// </summary>
        private void RegisterAttributeNotificationLists()
        {
            // The list reports changes through NotifyPropertyChanged, and a change of measurement
            // type also runs OnMeasurementTypeChanged.
            _measurementTypeActionList = NationalInstruments.InstrumentFramework.AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged); 
            _measurementTypeActionList.Add(Channel.MeasurementType, OnMeasurementTypeChanged);

            // The compensation list is registered here only if the channel already starts with an
            // LC strategy. Later switches go through OnMeasurementTypeChanged.
            if (Channel.ActiveMeasurementStrategy is LCMeasurementStrategy)
            {
                var measurementStrategy = ((LCMeasurementStrategy)Channel.ActiveMeasurementStrategy);
                RegisterConfigureCableCompensationActionList(measurementStrategy);
            }

            _instrumentViewModel.AddAttributeActionList(_measurementTypeActionList);
        }

        /// <summary>
        /// Rebuilds the compensation registration for the strategy that is now active. The old list
        /// is removed and cleared first, so at most one compensation list is registered at a time
        /// and a non-LC type leaves none.
        /// </summary>
        private void OnMeasurementTypeChanged()
        {
            if (_configureCableCompensationActionList != null)
            {
                _instrumentViewModel.RemoveAttributeActionList(_configureCableCompensationActionList);
                _configureCableCompensationActionList = null;
            }
            if (Channel.ActiveMeasurementStrategy is LCMeasurementStrategy)
            {
                var measurementStrategy = ((LCMeasurementStrategy)Channel.ActiveMeasurementStrategy);
                RegisterConfigureCableCompensationActionList(measurementStrategy);
                // The new strategy's flags can differ from the previous ones, so both style
                // properties are raised at once for the bound buttons to restyle.
                NotifyPropertyChanged(@"OpenCableCompensationButtonStyle");
                NotifyPropertyChanged(@"ShortCableCompensationButtonStyle");
            }
        }

        /// <summary>
        /// Create the attribute action list for open and short compensation. Once measurement type is changed to other type, the attribute action list should also be unregistered.
        /// </summary>
        private void RegisterConfigureCableCompensationActionList(LCMeasurementStrategy measurementStrategy)
        {
            // Each flag is linked to the matching style property, so a flag change can be reported
            // for that property through NotifyPropertyChanged.
            _configureCableCompensationActionList = NationalInstruments.InstrumentFramework.AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            _configureCableCompensationActionList.Add(measurementStrategy.ShouldConfigureOpenCompensation, () => this.OpenCableCompensationButtonStyle);
            _configureCableCompensationActionList.Add(measurementStrategy.ShouldConfigureShortCompensation, () => this.ShortCableCompensationButtonStyle);
            // Stored in the field so OnMeasurementTypeChanged and
            // UnregisterAttributeNotificationLists can remove it later.
            _instrumentViewModel.AddAttributeActionList(_configureCableCompensationActionList);
        }
        #endregion

        #region Cable compensation
        /// <summary>
        /// The toggle button's DataContext is this view model, so the style binding path resolves
        /// against its properties.
        /// </summary>
        private ShellToggleButton CreateCableCompensationButton(string buttonStylePath)
        {
            var shellToggleButton = new ShellToggleButton
            {
                DataContext = this
            };

            // Disabled in Monitor mode through the shared binding.
            shellToggleButton.SetBinding(UIElement.IsEnabledProperty, _monitorModeBinding);
            shellToggleButton.SetBinding(FrameworkElement.StyleProperty, new System.Windows.Data.Binding(buttonStylePath));

            return shellToggleButton;
        }

        /// <summary>
        /// Builds the Renew button that opens the cable compensation dialog for the given type.
        /// </summary>
        private ShellButton GetRenewCableCompensationButton(CableCompensationType compensationType, IAttributeUpdateStrategy updateStrategy, string helpIdentifier, double buttonWidth)
        {
            // Whether the device is simulated is read once, when the button is built, and the
            // command stays disabled for simulated devices.
            var deviceIdentifier = Channel.DeviceIdInfo;
            var deviceManager = _instrumentViewModel.Instrument.DeviceManager; 
            var deviceInformation = deviceManager.GetDeviceInformation(deviceIdentifier);
            var isSimulated = deviceInformation.IsSimulated;
            var command = new RelayCommand(o =>
            {
                // The strategy is read and cast to LC when the button is clicked, not when it was
                // built, and the dialog is shown modally.
                var cableCompensationDialog = new ProcessDialogView(new CableCompensationViewModel(compensationType, _instrumentViewModel, (LCMeasurementStrategy)Channel.ActiveMeasurementStrategy, updateStrategy));
                cableCompensationDialog.ShowDialog();
            }, o => !isSimulated);

            var shellButton = new ShellButton
            {
                Content = Resources.Strings.Renew,
                Command = command,
                Style = DmmResources.Instance[@"RenewCableCompensationButtonStyle"] as Style,
                Width = buttonWidth
            };
            shellButton.SetHelpSourceId(helpIdentifier);
            // Like the toggle buttons, this button is also disabled in Monitor mode.
            shellButton.SetBinding(UIElement.IsEnabledProperty, _monitorModeBinding);
            return shellButton;
        }
        #endregion
    }
}
