// The start's window: what InstrumentStudio shows of an instrument, in its plainest layout (the header, the settings panel, the
// tier twos, the visualization and the notifications), the host's commands, and beside them the simulated device's own inputs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.DataCapture;
using NationalInstruments.InstrumentFramework.Dmm;
using Newtonsoft.Json.Linq;
using SimulatedDmm;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Dmm.IDeviceCapabilities;
using IDriverOperations = NationalInstruments.InstrumentFramework.Dmm.IDriverOperations;

namespace DmmHost
{
    /// <summary>
    /// Shows the view model of an instrument as the host does: its header; its settings panel, made anew through the plug-in's
    /// creators when an attribute causing a layout change changes; a button per tier two, and the plug-in's own tier-two buttons,
    /// each opening the window of its tier two, collected anew when an attribute causing a tier-two clear changes; its
    /// visualization; its notifications; and the host's commands. Attributes may change on the polling thread, so the window makes its panels anew on the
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
        private readonly FrameworkElement _visualization;
        private readonly Dictionary<string, TierTwoWindow> _openTierTwoWindows = new Dictionary<string, TierTwoWindow>();
        private readonly List<(InstrumentPanelsAuxiliaryTierTwoCommandSource Source, RoutedEventHandler Handler)> _commandSources = new List<(InstrumentPanelsAuxiliaryTierTwoCommandSource, RoutedEventHandler)>();
        private IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> _tierTwoInformation;
        private List<IAttribute> _attributesCausingLayoutChange = new List<IAttribute>();
        /// <summary>
        /// 1 while a settings panel rebuild is queued and not yet started, else 0; set through
        /// Interlocked and cleared on the UI thread.
        /// </summary>
        private int _settingsPanelRebuildPending;
        private int _tierTwoRebuildPending;

        public MainWindow(IInstrument instrument, SimulatedDmmDevice device, SimulatedDmmDriver driver)
        {
            _instrument = instrument;

            // The stand-in host has no composition host to give. Once it shows the view model, it brings it up to date with the
            // instrument, as after any update.
            _viewModel = (BaseInstrumentPanelsInstrumentViewModel)instrument.CreateInstrumentViewModel(null);
            instrument.UpdateAttributes(Enumerable.Empty<IAttribute>());
            Title = _viewModel.HeaderTitle;

            var header = new StackPanel();
            header.Children.Add(new TextBlock { Text = _viewModel.HeaderTitle });
            header.Children.Add(_headerSubtitle);
            header.Children.Add(_viewModel.CreateHeaderPanelCustomSection());
            DockPanel.SetDock(header, Dock.Top);

            var settingsPanel = new DockPanel();
            // The non-scrollable items stay on top; the scroll viewer added after them fills the
            // rest of the panel.
            DockPanel.SetDock(_nonScrollableSettingsPanel, Dock.Top);
            settingsPanel.Children.Add(_nonScrollableSettingsPanel);
            settingsPanel.Children.Add(new ScrollViewer { Content = _settingsPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            DockPanel.SetDock(settingsPanel, Dock.Left);

            var bottom = new StackPanel();
            bottom.Children.Add(_tierTwoButtons);
            bottom.Children.Add(_notifications);
            bottom.Children.Add(CreateHostCommands());
            bottom.Children.Add(CreateDeviceInputs(device, driver));
            DockPanel.SetDock(bottom, Dock.Bottom);

            var layout = new DockPanel();
            layout.Children.Add(header);
            layout.Children.Add(settingsPanel);
            layout.Children.Add(bottom);
            // The visualization is made before the first RebuildSettingsPanel, which walks it for
            // lists to refresh. It is added last so the DockPanel gives it the space left over.
            _visualization = (FrameworkElement)_viewModel.CreateVisualizationView();
            layout.Children.Add(_visualization);
            Content = layout;

            foreach (var attribute in _viewModel.GetAttributesCausingTierTwoClear())
            {
                // These changes may be raised on the polling thread, so they only queue a rebuild
                // on the UI thread.
                attribute.Changed += (sender, e) => RebuildLater(ref _tierTwoRebuildPending, RebuildTierTwo);
            }

            RebuildSettingsPanel();
            RebuildTierTwo();

            // The notifications are polled every 500 ms for as long as the window's dispatcher
            // runs.
            var notificationTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            notificationTimer.Tick += (sender, e) => ShowNotifications();
            notificationTimer.Start();
        }

        /// <summary>
        /// The simulated device's own inputs, not the host's: whether the device is plugged in, which the host's device discovery
        /// then learns; per source, the value at its terminals, set on Enter or when the box loses the focus (a text that is no
        /// number sets nothing), and the measurement type another program sets while the instrument monitors the device.
        /// </summary>
        private UIElement CreateDeviceInputs(SimulatedDmmDevice device, SimulatedDmmDriver driver)
        {
            var inputs = new StackPanel();
            foreach (var deviceIdentifier in device.DeviceIdentificationInformations)
            {
                var present = new CheckBox { Content = deviceIdentifier.DeviceName + " present", IsChecked = true };
                present.Click += (sender, e) =>
                {
                    // IsChecked is a nullable bool, so only a true check counts as present.
                    device.SetPresent(deviceIdentifier.DeviceName, present.IsChecked == true);
                    _instrument.UpdateDevicePresence(new[] { deviceIdentifier });
                    // A presence change may relink or drop channels, so both panels are made anew.
                    RebuildChannels();
                };
                inputs.Children.Add(present);
            }

            foreach (var source in device.Sources)
            {
                var input = new TextBox { Text = "0", MinWidth = 60 };
                void SetInput()
                {
                    // The text is parsed in the current culture. NumberStyles.Float accepts a
                    // sign, an exponent and surrounding spaces but no group separators. In en-US
                    // "1e-3" sets 0.001, while "1,000" sets nothing.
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

                var measurementType = new ComboBox { ItemsSource = device.CapabilitiesForMeasurement(new SourceIdentificationInformation(source)).Keys };
                measurementType.SelectionChanged += (sender, e) => driver.SetMeasurementType(source, (MeasurementType)measurementType.SelectedItem);

                var row = new StackPanel { Orientation = Orientation.Horizontal };
                row.Children.Add(new TextBlock { Text = source + " input", Margin = new Thickness(0, 0, 4, 0) });
                row.Children.Add(input);
                row.Children.Add(new TextBlock { Text = " measurement type set by another program", Margin = new Thickness(0, 0, 4, 0) });
                row.Children.Add(measurementType);
                inputs.Children.Add(row);
            }

            return inputs;
        }

        /// <summary>
        /// The host's commands, each as InstrumentStudio gives it: add a channel on the next free source and remove the last one;
        /// switch the instrument between control and monitor mode and between standalone and controller mode, as a panel edit;
        /// save and load the configuration; capture the data; show what TestStand would get.
        /// </summary>
        private UIElement CreateHostCommands()
        {
            // This cast memento is the same object as _instrument.Memento, which every other lock
            // here uses.
            var memento = (BaseInstrumentMemento)_instrument.Memento;
            var commands = new WrapPanel();
            void AddButton(string label, Action execute)
            {
                var button = new Button { Content = label, Margin = new Thickness(0, 0, 4, 0) };
                button.Click += (sender, e) => execute();
                commands.Children.Add(button);
            }

            void AddModeSwitch<T>(string label, IEnumAttribute<T> mode, T on, T off)
            {
                var modeSwitch = new CheckBox { Content = label, IsChecked = Equals(mode.CurrentValue, on), Margin = new Thickness(0, 0, 4, 0) };
                modeSwitch.Click += (sender, e) =>
                {
                    // The mode is written and reported under the instrument's lock so the polling
                    // thread never sees it halfway through. The panels are made anew afterwards,
                    // and each rebuild takes the lock for its own reads.
                    lock (memento)
                    {
                        mode.CurrentValue = modeSwitch.IsChecked == true ? on : off;
                        _instrument.UpdateAttributes(new IAttribute[] { mode });
                    }

                    RebuildChannels();
                };
                commands.Children.Add(modeSwitch);
            }

            AddButton("Add channel", () =>
            {
                _instrument.AddChannel();
                RebuildChannels();
            });
            AddButton("Remove channel", () =>
            {
                // With no channels LastOrDefault gives null and nothing is removed.
                var channel = _instrument.Memento.Channels.LastOrDefault();
                if (channel != null)
                {
                    _instrument.RemoveChannel(channel);
                    RebuildChannels();
                }
            });
            AddModeSwitch("Monitor mode", memento.MonitorMode, MonitorMode.MonitorMode, MonitorMode.ControlMode);
            AddModeSwitch("Controller", memento.DebugStatus, DebugStatus.ControllerMode, DebugStatus.StandaloneMode);
            AddButton("Save", () =>
            {
                var dialog = new SaveFileDialog { Filter = ConfigurationFileFilter };
                if (dialog.ShowDialog(this) == true)
                {
                    try
                    {
                        // JToken.ToString writes the configuration as indented JSON.
                        File.WriteAllText(dialog.FileName, _instrument.ExportConfiguration().ToString());
                    }
                    catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                    {
                        // A folder or file that can't be written: the host tells why and goes on.
                        MessageBox.Show(this, exception.Message, dialog.FileName);
                    }
                }
            });
            AddButton("Load", () =>
            {
                var dialog = new OpenFileDialog { Filter = ConfigurationFileFilter };
                if (dialog.ShowDialog(this) == true)
                {
                    try
                    {
                        _instrument.ImportConfiguration(JObject.Parse(File.ReadAllText(dialog.FileName)));
                    }
                    catch (Exception exception)
                    {
                        // A file that is no configuration of this instrument: the host tells why and goes on.
                        MessageBox.Show(this, exception.Message, dialog.FileName);
                    }

                    // The panels are made anew even after a failed load, from the instrument as it
                    // now stands.
                    RebuildChannels();
                }
            });
            AddButton("Capture", Capture);
            AddButton("Export to TestStand", () =>
            {
                var testStand = _instrument.TestStandIntegrationOperations;
                List<string> rows;
                lock (memento)
                {
                    // Sessions and attributes are read under one lock so both lists come from the
                    // same state. Trim drops the leading space when an attribute has no channel,
                    // so an empty channel, name "Range" and value 10 give "Range = 10".
                    rows = testStand.CollectTestStandSessionExportInformation()
                        .Select(session => $"{session.Channel} ({session.Source}): {session.DriverName} session{(session.CanExport ? string.Empty : ", not exported: " + session.ExportErrorMessage)}")
                        .Concat(testStand.CollectAttributesForTestStandExport().Select(attribute => $"{attribute.Channel} {attribute.Name} = {attribute.Value}".Trim()))
                        .ToList();
                }

                ShowText("TestStand export", rows);
            });
            return commands;
        }

        /// <summary>
        /// The filter is in the form description|pattern, which both file dialogs use.
        /// </summary>
        private const string ConfigurationFileFilter = "Soft front panel configuration (*.sfp)|*.sfp";

        /// <summary>Captures the data, if the instrument can, and shows each item by name: its rows, or its x values and series.</summary>
        private void Capture()
        {
            // An instrument that cannot capture shows no window at all.
            if (!_viewModel.CanCapture)
            {
                return;
            }

            var items = new List<IDataItem>();
            lock (_instrument.Memento)
            {
                _instrument.CollectDataForDataCapture(items);
            }

            ShowText("Capture", items.SelectMany(item => item switch
            {
                TableDataItem table => table.Rows.Select(row => $"{table.Name}: {row.Key} = {row.Value}"),
                XYDataItem<PrecisionDateTime, double> xy => xy.YSeries.Select(series =>
                    $"{xy.Name}: {xy.XData.Length} {xy.XDataName} values; {series.Name} ({series.Units}): {string.Join(", ", series.Data)}"),
                _ => new[] { item.Name },
            }));
        }

        private void ShowText(string title, IEnumerable<string> lines) =>
            new Window
            {
                Title = title,
                Owner = this,
                Width = 600,
                Height = 400,
                Content = new TextBox { Text = string.Join(Environment.NewLine, lines), IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto },
            }.Show();

        /// <summary>The channels changed (added, removed, relinked, loaded, or shown for another mode): the panels are made anew.</summary>
        private void RebuildChannels()
        {
            RebuildSettingsPanel();
            RebuildTierTwo();
        }

        /// <summary>
        /// This yields the element itself, if it is an ItemsControl, and every ItemsControl below
        /// it in the logical tree. Children that are not DependencyObjects, such as string content,
        /// are skipped.
        /// </summary>
        private static IEnumerable<ItemsControl> ItemsControls(DependencyObject element) =>
            LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().SelectMany(ItemsControls).Prepend(element as ItemsControl).OfType<ItemsControl>();

        /// <summary>Runs <paramref name="rebuild"/> on the UI thread, once for the changes that come before it runs.</summary>
        private void RebuildLater(ref int pending, Action rebuild)
        {
            // Only the caller that flips the flag from 0 to 1 queues the rebuild. Later changes
            // find it at 1 and join the rebuild already queued, so a burst of changes on the
            // polling thread costs one rebuild.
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
            // The flag is cleared before anything is read, not after. A change that arrives while
            // this rebuild reads the plug-in then queues another rebuild instead of being lost.
            _settingsPanelRebuildPending = 0;
            _nonScrollableSettingsPanel.Children.Clear();
            _settingsPanel.Children.Clear();
            lock (_instrument.Memento)
            {
                // Handlers are taken off the previous set before the new set is subscribed.
                // Otherwise every rebuild would add one more handler per attribute, and attributes
                // of removed channels would keep queueing rebuilds.
                _attributesCausingLayoutChange.ForEach(attribute => attribute.Changed -= OnAttributeCausingLayoutChangeChanged);
                // Distinct keeps an attribute that is listed both by the view model and by a
                // channel from getting the handler twice.
                _attributesCausingLayoutChange = _viewModel.AttributesCausingLayoutChange
                    .Concat(_instrument.Memento.Channels.Cast<HardwareChannel<IDriverOperations, IDeviceCapabilities>>().SelectMany(channel => channel.GetChannelAttributesCausingLayoutChange()))
                    .Distinct()
                    .ToList();
                _attributesCausingLayoutChange.ForEach(attribute => attribute.Changed += OnAttributeCausingLayoutChangeChanged);

                // With no channels for the subtitle it becomes empty.
                _headerSubtitle.Text = string.Join(", ", _viewModel.ChannelsForHeaderSubtitle.Select(channel => channel.Name.CurrentValue));

                // The visualization's lists (e.g. of the plots to show) are plain lists that tell of no change: show them anew.
                foreach (var list in ItemsControls(_visualization))
                {
                    list.Items.Refresh();
                }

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
            // This flag is cleared first for the same reason as the settings panel's flag.
            _tierTwoRebuildPending = 0;
            // The windows are copied first because closing a window raises Closed, which removes
            // it from the dictionary being looped over.
            foreach (var tierTwoWindow in _openTierTwoWindows.Values.ToList())
            {
                tierTwoWindow.Close();
            }

            // The stored handlers are detached from the previous buttons so those buttons no
            // longer open a tier two.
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
                // A tier two with no window title is labelled by its identifier.
                var button = new Button { Content = pair.Value.WindowTitle ?? pair.Key };
                button.Click += (sender, e) => OpenTierTwo(pair.Key);
                _tierTwoButtons.Children.Add(button);
            }

            foreach (var commandSource in commandSources)
            {
                // The handler is kept with its source so the next rebuild can detach exactly this
                // delegate.
                RoutedEventHandler handler = (sender, e) => OpenTierTwo(commandSource.TierTwoIdentifier);
                commandSource.Button.Checked += handler;
                _commandSources.Add((commandSource, handler));
            }
        }

        /// <summary>Opens the window of a tier two, or brings it forward; when it closes, the plug-in's buttons for it are released.</summary>
        private void OpenTierTwo(string identifier)
        {
            // There is at most one window per identifier, and a second request only brings the
            // open one forward.
            if (!_openTierTwoWindows.TryGetValue(identifier, out var tierTwoWindow))
            {
                tierTwoWindow = new TierTwoWindow(_instrument, _tierTwoInformation[identifier], identifier) { Owner = this };
                tierTwoWindow.Closed += (sender, e) =>
                {
                    _openTierTwoWindows.Remove(identifier);
                    // The plug-in's buttons are unchecked when their window closes. Checked is
                    // only raised when IsChecked becomes true, so a button left checked could not
                    // open the window again.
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
            // The source is replaced only when the texts differ, so an unchanged list is not reset
            // every tick.
            if (!notifications.SequenceEqual(_notifications.Items.Cast<string>()))
            {
                _notifications.ItemsSource = notifications;
            }
        }
    }
}
