/*
 * WPF control whose XAML bindings resolve against the range view model passed to its constructor.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    partial class RangeView : UserControl
    {
        public RangeView(RangeViewModel rangeViewModel)
        {
            DataContext = rangeViewModel;
            InitializeComponent();
        }
    }
}
