/*
 * Code-behind that builds the view and binds it to the given readback display view model.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal partial class ReadbackDisplayView : UserControl
    {
        public ReadbackDisplayView(ReadbackDisplayViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
