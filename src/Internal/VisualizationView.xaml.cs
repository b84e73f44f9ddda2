using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Interaction logic for VisualizationView.xaml
    /// </summary>
    internal partial class VisualizationView : UserControl, IInstrumentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisualizationView" /> class.
        /// </summary>
        /// <param name="instrumentViewModel">The instrument view model this view is being built for.</param>
        /// <param name="visualizationViewModel">The visualization area view model.</param>
        public VisualizationView(IInstrumentViewModel instrumentViewModel, VisualizationViewModel visualizationViewModel)
        {
            // Get-only property, so it can only be assigned in this constructor.
            InstrumentViewModel = instrumentViewModel;
            InitializeComponent();
            // XAML bindings resolve against the visualization view model, not InstrumentViewModel;
            // it is assigned once InitializeComponent has built the element tree.
            DataContext = visualizationViewModel;
        }

        /// <summary>
        /// Gets the instrument view model.
        /// </summary>
        public IInstrumentViewModel InstrumentViewModel { get; }
    }
}
