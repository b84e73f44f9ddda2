using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Interaction logic for NullOffsetTierTwoControl.xaml.
    /// </summary>
    internal sealed partial class NullOffsetTierTwoControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NullOffsetTierTwoControl" /> class.
        /// </summary>
        /// <param name="viewModel">
        /// View model containing the auto zero and null value settings.
        /// </param>
        public NullOffsetTierTwoControl(NullOffsetViewModel viewModel)
        {
            InitializeComponent();
            // Set once the XAML elements exist; they inherit this DataContext, so every binding in
            // the control reads from the shared view model.
            DataContext = viewModel;
        }
    }
}
