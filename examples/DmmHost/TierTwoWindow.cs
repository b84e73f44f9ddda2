// The start's window of a tier two: the host shows there the entries of a tier two, each with the items its list creators make.
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;

namespace DmmHost
{
    /// <summary>
    /// Shows each entry of a tier two: its label, if it has one, and the items its list creators make, as the settings panel
    /// shows its items.
    /// </summary>
    internal sealed class TierTwoWindow : Window
    {
        private readonly IInstrument _instrument;
        private readonly InstrumentPanelsTierTwoHostInformation _information;
        private readonly StackPanel _items = new StackPanel();

        public TierTwoWindow(IInstrument instrument, InstrumentPanelsTierTwoHostInformation information, string identifier)
        {
            _instrument = instrument;
            _information = information;
            Title = information.WindowTitle ?? identifier;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new ScrollViewer { Content = _items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            ShowItems();
        }

        /// <summary>Shows the items anew: the list creators are called again, under the instrument's lock.</summary>
        public void ShowItems()
        {
            _items.Children.Clear();
            lock (_instrument.Memento)
            {
                foreach (var listItem in _information.ListItems)
                {
                    if (listItem.Label != null)
                    {
                        _items.Children.Add(new TextBlock { Text = listItem.Label });
                    }

                    foreach (var item in listItem.CreateItems())
                    {
                        _items.Children.Add(InstrumentPanelsItems.CreateVisual(item));
                    }
                }
            }
        }
    }
}
