/*
 * Hosts a WPF control that loads its XAML, then binds to the supplied view model.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal partial class RunButtonView : UserControl
    {
        public RunButtonView(RunButtonViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
