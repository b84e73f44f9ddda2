/*
 * A WPF user control whose constructor loads its XAML layout and then binds that layout to the
 * supplied header view model.
 */
using System.Windows.Controls;

#nullable enable

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Interaction logic for CustomHeaderView.xaml.
    /// </summary>
    internal partial class CustomHeaderView : UserControl
    {
        public CustomHeaderView(CustomHeaderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
