using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Interaction logic for NullOffsetTierOneControl.xaml.
    /// </summary>
    internal sealed partial class NullOffsetTierOneControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NullOffsetTierOneControl" /> class.
        /// </summary>
        /// <param name="viewModel">
        /// View model containing the auto null, null value, and take null settings.
        /// </param>
        public NullOffsetTierOneControl(NullOffsetViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent so the elements loaded from the XAML inherit this
            // view model and their bindings resolve against it.
            DataContext = viewModel;
        }
    }
}
