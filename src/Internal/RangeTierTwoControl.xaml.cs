/*
 * Code-behind for the tier-two range control: it loads its XAML and binds that view to the range
 * view model it is given.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Interaction logic for RangeTierTwoControl.xaml
    /// </summary>
    internal partial class RangeTierTwoControl : UserControl
    {
        public RangeTierTwoControl(RangeViewModel rangeViewModel)
        {
            this.InitializeComponent();
            this.DataContext = rangeViewModel;
        }
    }
}
