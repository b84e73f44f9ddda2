using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Class for the range tier one control
    /// Interaction logic for RangeTierOneControl.xaml
    /// </summary>
    internal partial class RangeTierOneControl : UserControl
    {
        /// <summary>
        /// Constructor for the control
        /// </summary>
        public RangeTierOneControl(RangeViewModel rangeViewModel)
        {
            // Builds the XAML-defined children first, then binds them all to the supplied range
            // view model.
            this.InitializeComponent();
            this.DataContext = rangeViewModel;
        }
    }
}
