// The start's window: what InstrumentStudio shows of an instrument, in its plainest layout (the header, the settings panel, the
// tier twos, the visualization and the notifications), and beside it the simulated device's own inputs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;
using SimulatedDmm;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Dmm.IDeviceCapabilities;
using IDriverOperations = NationalInstruments.InstrumentFramework.Dmm.IDriverOperations;

namespace DmmHost
{
    /// <summary>
    /// Shows the view model of an instrument as the host does: its header; its settings panel, made anew through the plug-in's
    /// creators when an attribute causing a layout change changes; a button per tier two, and the plug-in's own tier-two buttons,
    /// each opening the window of its tier two, collected anew when an attribute causing a tier-two clear changes; its
    /// visualization; its notifications. Attributes may change on the polling thread, so the window makes its panels anew on the
    /// UI thread, and reads the plug-in's panels under the instrument's lock.
    /// </summary>
    internal sealed class MainWindow : Window
    {
        private readonly IInstrument _instrument;
        private readonly BaseInstrumentPanelsInstrumentViewModel _viewModel;
        private readonly TextBlock _headerSubtitle = new TextBlock();
        private readonly StackPanel _nonScrollableSettingsPanel = new StackPanel();
        private readonly StackPanel _settingsPanel = new StackPanel();
        private readonly WrapPanel _tierTwoButtons = new WrapPanel();
        private readonly ItemsControl _notifications = new ItemsControl();
        private readonly Dictionary<string, TierTwoWindow> _openTierTwoWindows = new Dictionary<string, TierTwoWindow>();
        private readonly List<(InstrumentPanelsAuxiliaryTierTwoCommandSource Source, RoutedEventHandler Handler)> _commandSources = new List<(InstrumentPanelsAuxiliaryTierTwoCommandSource, RoutedEventHandler)>();
        private IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> _tierTwoInformation;
        private List<IAttribute> _attributesCausingLayoutChange = new List<IAttribute>();
        private int _settingsPanelRebuildPending;
        private int _tierTwoRebuildPending;

        public MainWindow(IInstrument instrument, SimulatedDmmDriver driver, IEnumerable<string> sources)
        {
            _instrument = instrument;

            // The stand-in host has no composition host to give.
            _viewModel = (BaseInstrumentPanelsInstrumentViewModel)instrument.CreateInstrumentViewModel(null);
            Title = _viewModel.HeaderTitle;

            var header = new StackPanel();
            header.Children.Add(new TextBlock { Text = _viewModel.HeaderTitle });
            header.Children.Add(_headerSubtitle);
            header.Children.Add(_viewModel.CreateHeaderPanelCustomSection());
            DockPanel.SetDock(header, Dock.Top);

            var settingsPanel = new DockPanel();
            DockPanel.SetDock(_nonScrollableSettingsPanel, Dock.Top);
            settingsPanel.Children.Add(_nonScrollableSettingsPanel);
            settingsPanel.Children.Add(new ScrollViewer { Content = _settingsPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            DockPanel.SetDock(settingsPanel, Dock.Left);

            // The host's commands (adding and removing channels, device presence, modes, save and load, capture, TestStand export)
            // and the simulated device's further inputs per source go in this panel.
            var hostCommands = new StackPanel();

            var bottom = new StackPanel();
            bottom.Children.Add(_tierTwoButtons);
            bottom.Children.Add(_notifications);
            bottom.Children.Add(CreateDeviceInputs(driver, sources));
            bottom.Children.Add(hostCommands);
            DockPanel.SetDock(bottom, Dock.Bottom);

            var layout = new DockPanel();
            layout.Children.Add(header);
            layout.Children.Add(settingsPanel);
            layout.Children.Add(bottom);
            layout.Children.Add((UIElement)_viewModel.CreateVisualizationView());
            Content = layout;

            foreach (var attribute in _viewModel.GetAttributesCausingTierTwoClear())
            {
                attribute.Changed += (sender, e) => RebuildLater(ref _tierTwoRebuildPending, RebuildTierTwo);
            }

            RebuildSettingsPanel();
            RebuildTierTwo();

            var notificationTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            notificationTimer.Tick += (sender, e) => ShowNotifications();
            notificationTimer.Start();
        }

        /// <summary>
        /// The simulated device's own inputs, not the host's: per source, the value at its terminals, set on Enter or when the box
        /// loses the focus (a text that is no number sets nothing).
        /// </summary>
        private static UIElement CreateDeviceInputs(SimulatedDmmDriver driver, IEnumerable<string> sources)
        {
            var inputs = new StackPanel();
            foreach (var source in sources)
            {
                var input = new TextBox { Text = "0", MinWidth = 60 };
                void SetInput()
                {
                    if (double.TryParse(input.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
                    {
                        driver.SetInput(source, value);
                    }
                }

                input.LostFocus += (sender, e) => SetInput();
                input.KeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        SetInput();
                    }
                };

                var row = new StackPanel { Orientation = Orientation.Horizontal };
                row.Children.Add(new TextBlock { Text = source + " input", Margin = new Thickness(0, 0, 4, 0) });
                row.Children.Add(input);
                inputs.Children.Add(row);
            }

            return inputs;
        }

        /// <summary>Runs <paramref name="rebuild"/> on the UI thread, once for the changes that come before it runs.</summary>
        private void RebuildLater(ref int pending, Action rebuild)
        {
            if (Interlocked.Exchange(ref pending, 1) == 0)
            {
                Dispatcher.InvokeAsync(rebuild);
            }
        }

        private void OnAttributeCausingLayoutChangeChanged(object sender, EventArgs e) => RebuildLater(ref _settingsPanelRebuildPending, RebuildSettingsPanel);

        /// <summary>
        /// Shows the settings panel anew, as the plug-in's creators make it now: the non-scrollable items, then the others; follows
        /// the attributes whose change calls for a new layout, the instrument's and its channels'; shows the open tier twos anew.
        /// </summary>
        private void RebuildSettingsPanel()
        {
            _settingsPanelRebuildPending = 0;
            _nonScrollableSettingsPanel.Children.Clear();
            _settingsPanel.Children.Clear();
            lock (_instrument.Memento)
            {
                _attributesCausingLayoutChange.ForEach(attribute => attribute.Changed -= OnAttributeCausingLayoutChangeChanged);
                _attributesCausingLayoutChange = _viewModel.AttributesCausingLayoutChange
                    .Concat(_instrument.Memento.Channels.Cast<HardwareChannel<IDriverOperations, IDeviceCapabilities>>().SelectMany(channel => channel.GetChannelAttributesCausingLayoutChange()))
                    .Distinct()
                    .ToList();
                _attributesCausingLayoutChange.ForEach(attribute => attribute.Changed += OnAttributeCausingLayoutChangeChanged);

                _headerSubtitle.Text = string.Join(", ", _viewModel.ChannelsForHeaderSubtitle.Select(channel => channel.Name.CurrentValue));
                foreach (var item in _viewModel.CreateNonScrollableSettingsPanelViewModelAttributes())
                {
                    _nonScrollableSettingsPanel.Children.Add(InstrumentPanelsItems.CreateVisual(item));
                }

                foreach (var item in _viewModel.CreateSettingsPanelViewModelAttributes())
                {
                    _settingsPanel.Children.Add(InstrumentPanelsItems.CreateVisual(item));
                }
            }

            foreach (var tierTwoWindow in _openTierTwoWindows.Values)
            {
                tierTwoWindow.ShowItems();
            }
        }

        /// <summary>
        /// Collects the tier twos anew: closes their windows, gives each a button here, and opens each from the plug-in's own
        /// buttons for it (the axis settings and cable compensation buttons).
        /// </summary>
        private void RebuildTierTwo()
        {
            _tierTwoRebuildPending = 0;
            foreach (var tierTwoWindow in _openTierTwoWindows.Values.ToList())
            {
                tierTwoWindow.Close();
            }

            _commandSources.ForEach(commandSource => commandSource.Source.Button.Checked -= commandSource.Handler);
            _commandSources.Clear();
            _tierTwoButtons.Children.Clear();
            List<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources;
            lock (_instrument.Memento)
            {
                _tierTwoInformation = _viewModel.CollectTierTwoInformation();
                commandSources = _viewModel.CollectAuxiliaryTierTwoCommandSources().ToList();
            }

            foreach (var pair in _tierTwoInformation)
            {
                var button = new Button { Content = pair.Value.WindowTitle ?? pair.Key };
                button.Click += (sender, e) => OpenTierTwo(pair.Key);
                _tierTwoButtons.Children.Add(button);
            }

            foreach (var commandSource in commandSources)
            {
                RoutedEventHandler handler = (sender, e) => OpenTierTwo(commandSource.TierTwoIdentifier);
                commandSource.Button.Checked += handler;
                _commandSources.Add((commandSource, handler));
            }
        }

        /// <summary>Opens the window of a tier two, or brings it forward; when it closes, the plug-in's buttons for it are released.</summary>
        private void OpenTierTwo(string identifier)
        {
            if (!_openTierTwoWindows.TryGetValue(identifier, out var tierTwoWindow))
            {
                tierTwoWindow = new TierTwoWindow(_instrument, _tierTwoInformation[identifier], identifier) { Owner = this };
                tierTwoWindow.Closed += (sender, e) =>
                {
                    _openTierTwoWindows.Remove(identifier);
                    _commandSources.Where(commandSource => commandSource.Source.TierTwoIdentifier == identifier).ToList().ForEach(commandSource => commandSource.Source.Button.IsChecked = false);
                };
                _openTierTwoWindows.Add(identifier, tierTwoWindow);
                tierTwoWindow.Show();
            }

            tierTwoWindow.Activate();
        }

        /// <summary>Shows the instrument's notifications, title and message; they come from any thread, so the window looks at an interval.</summary>
        private void ShowNotifications()
        {
            var notifications = _instrument.NotificationCollection.Select(notification => (notification.Title + " " + notification.Message).Trim()).ToList();
            if (!notifications.SequenceEqual(_notifications.Items.Cast<string>()))
            {
                _notifications.ItemsSource = notifications;
            }
        }
    }
}
