// Stand-in for InstrumentStudio's SDK: the host's WPF controls, dialogs, resources and menus that the panels use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.Controls.Shell
{
    public class ShellButton : Button
    {
    }

    public class ShellToggleButton : ToggleButton
    {
    }

    public static class HelpSourceExtensions
    {
        public static void SetHelpSourceId(this FrameworkElement element, string helpSourceId) => AutomationProperties.SetHelpText(element, helpSourceId);
    }
}

namespace NationalInstruments.Controls
{
    public enum SpinningImageState
    {
        Spinning
    }

    /// <summary>Shows that something is in progress.</summary>
    public class WaitingImageControl : Control
    {
        public SpinningImageState SpinningImageState { get; set; }

        public bool IsDarkBackground { get; set; }
    }
}

namespace NationalInstruments.Composition
{
    /// <summary>The host's composition container.</summary>
    public interface ICompositionHost
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Constants
{
    /// <summary>Sizes of the instrument panels, in pixels.</summary>
    public static class InstrumentPanels
    {
        public const double DocumentBorderThickness = 1.0;

        public const double DisplayContainerSplitterHeight = 4.0;
    }
}

namespace NationalInstruments.InstrumentFramework.Controls
{
    /// <summary>
    /// A binding to the value for the instrument's mode: the monitor value while monitoring (or waiting for sessions), the
    /// controller value while a program drives the device, else the standalone value.
    /// </summary>
    public class MonitorModeBinding : Binding, IValueConverter
    {
        public MonitorModeBinding()
            : base(nameof(InstrumentMode.Mode))
        {
            Source = InstrumentMode.Current;
            Converter = this;
        }

        public object MonitorValue { get; set; }

        public object ControllerValue { get; set; }

        public object StandaloneValue { get; set; }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var (monitorMode, debugStatus) = ((MonitorMode, DebugStatus))value;
            return monitorMode == MonitorMode.MonitorMode ? MonitorValue : debugStatus == DebugStatus.ControllerMode ? ControllerValue : StandaloneValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>The mode of the instrument the host shows, as its mode bindings follow it; the instrument tells it after each update.</summary>
    public sealed class InstrumentMode : BaseViewModel
    {
        internal static InstrumentMode Current { get; } = new InstrumentMode();

        public (MonitorMode, DebugStatus) Mode { get; private set; } = (MonitorMode.ControlMode, DebugStatus.StandaloneMode);

        internal void Update(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            if (Mode != (monitorMode, debugStatus))
            {
                Mode = (monitorMode, debugStatus);
                NotifyPropertyChanged(nameof(Mode));
            }
        }
    }

    /// <summary>The host's resources: sizes and styles the plug-in looks up, and the template that shows a composite chart view model as the host's chart.</summary>
    public sealed class InstrumentPanelsResources : ResourceDictionary
    {
        private InstrumentPanelsResources()
        {
            Add(new DataTemplateKey(typeof(BaseCompositeChartViewModel)), new DataTemplate(typeof(BaseCompositeChartViewModel)) { VisualTree = new FrameworkElementFactory(typeof(CompositeChart)) });
            Add("TierTwoRowMaxHeight", 24.0);
            Add("TierTwoPopupControlWidth", 120.0);
            Add("NarrowMarginOrPadding", 4.0);
            Add("TierTwoGroupLabelStyle", new Style(typeof(TextBlock)));
            Add("XAxisSettingsButtonStyle", AxisSettingsButtonStyle("X axis"));
            Add("YAxisSettingsButtonStyle", AxisSettingsButtonStyle("Y axis"));
            Add("ProcessDialogInProgressImageSize", 32.0);
            Add("ProcessDialogDefaultBackgroundBrush", Brushes.Transparent);
            Add("ProcessDialogSuccessBackgroundBrush", Brushes.LightGreen);
            Add("ProcessDialogErrorBackgroundBrush", Brushes.LightPink);
        }

        public static InstrumentPanelsResources Instance { get; } = new InstrumentPanelsResources();

        /// <summary>The host's axis settings buttons show an icon; the stand-in's name their axis.</summary>
        private static Style AxisSettingsButtonStyle(string axis) => new Style(typeof(ToggleButton)) { Setters = { new Setter(ContentControl.ContentProperty, axis) } };
    }

    public sealed class DisplayContainerViewModelAttributes
    {
        public DisplayContainerViewModelAttributes(IInstrumentViewModel instrumentViewModel, DisplayContainerAttributes displayContainerAttributes)
        {
        }
    }

    public sealed class PinSelectionHeaderViewModel : BaseViewModel
    {
        public PinSelectionHeaderViewModel(IInstrumentViewModel instrumentViewModel)
        {
        }

        /// <summary>The stand-in host has no pin map, so nothing changes.</summary>
        public void UpdateForPinAware()
        {
        }
    }

    public class PinSelectionHeaderView : UserControl
    {
    }

    public enum ProcessDialogState
    {
        Idle,
        Processing,
        Processed
    }

    /// <summary>The view model of a <see cref="ProcessDialogView"/>; the view binds to its Header, Message, ProcessStatusImage, ProcessCommand and CloseCommand.</summary>
    public interface IProcessDialogViewModel
    {
        /// <summary>Raised to close the dialog.</summary>
        EventHandler RequestClose { get; set; }
    }

    /// <summary>A dialog that runs a process: a header, a message, a status image, and Process and Close buttons.</summary>
    public class ProcessDialogView : Window
    {
        public ProcessDialogView(IProcessDialogViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.RequestClose += (sender, e) => Close();
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, "Title");

            var header = new TextBlock();
            header.SetBinding(TextBlock.TextProperty, "Header");
            var message = new TextBlock();
            message.SetBinding(TextBlock.TextProperty, "Message");
            var image = new ContentControl();
            image.SetBinding(ContentProperty, "ProcessStatusImage");
            var process = new Button { Content = "Process" };
            process.SetBinding(Button.CommandProperty, "ProcessCommand");
            var close = new Button { Content = "Close" };
            close.SetBinding(Button.CommandProperty, "CloseCommand");

            var panel = new StackPanel();
            foreach (var element in new UIElement[] { header, image, message, process, close })
            {
                panel.Children.Add(element);
            }

            Content = panel;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Controls.Menu
{
    public interface IMenuItem
    {
    }

    /// <summary>The stand-in host shows no menu, so an item keeps neither its command nor its text.</summary>
    public static class MenuItemFactory
    {
        public static IMenuItem CreateMenuItem(ICommand command, string header, double weight, object commandParameter) => new MenuItem();

        public static IMenuItem CreateSeparator(double weight) => new MenuItem();

        private sealed class MenuItem : IMenuItem
        {
        }
    }

    public sealed class MenuBuilder
    {
        private readonly List<IMenuItem> _menuItems = new List<IMenuItem>();

        public IEnumerable<IMenuItem> MenuItems => _menuItems;

        public void AddMenu(IMenuItem menuItem) => _menuItems.Add(menuItem);
    }
}
