using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Plugins;
using System.Xml.Serialization;
using System.Windows.Controls;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Windows;
using System.Windows.Markup;

namespace NationalInstruments.InstrumentFramework.Dmm
{
    /// <summary>
    /// Range factory class for DMM instrument.
    /// </summary>
    public static class RangeFactory
    {
        /// <summary>
        /// Creates a range.
        /// </summary>
        /// <param name="minimum">range minimum.</param>
        /// <param name="maximum">range maximum.</param>
        /// <param name="units">range units.</param>
        /// <param name="description">range description.</param>
        /// <param name="inputResistance">range input resistance.</param>
        /// <param name="autoRange">Auto Range.</param>
        /// <returns>created range.</returns>
        public static IRange CreateRange(double minimum, double maximum, IUnits units, string description, List<double> inputResistance, AutoRange autoRange)
        {
            // Each call builds a new Range, and each argument goes to its property unchanged by
            // this method, so any check on minimum, maximum or the input resistance list has to
            // happen in Range or in the caller.
            return new Internal.Range()
            {
                Minimum = minimum,
                Maximum = maximum,
                Units = units,
                Description = description,
                InputResistance = inputResistance,
                AutoRangeMode = autoRange
            };
        }
    }

    /// <summary>
    /// Instrument factory class for DMM instrument.
    /// </summary>
    [ExportInstrumentFactory(UnlocalizedInstrumentName, typeof(Strings), "DigitalMultimeter", "DmmDescription", "AnalogInput", typeof(Images), Images.dmm_16x16Source, NineGridImages.dmm_255x100Source, true, false, RelativeImportance, PanelPresentation.Full, ExpansionSupportType.FullAndFileBacked, true, true)]
    public sealed class InstrumentFactory : IInstrumentFactory
    {
        /// <summary>
        /// name is not localized because it must math the B file instrument name which is a loosely-coupled
        /// contract from the perspective of distribution.
        /// </summary>
        public const string UnlocalizedInstrumentName = "NationalInstruments.InstrumentFramework.Dmm";

        /// <summary>
        /// Relative importance compared to other instrument factories
        /// </summary>
        /// <remarks>
        /// This used to indicate whether a instrument UX was preferred to another.
        /// This property is now considered obsoleted.
        /// All instruments must offer a unified experience to the maximum extent possible.
        /// </remarks>
        public const double RelativeImportance = 0.143;

        /// <summary>
        /// Creates an instrument with default settings.
        /// </summary>
        /// <param name="parameters">parameters.</param>
        /// <returns>instrument.</returns>
        public IInstrument CreateInstrument(InstrumentConstructorParameters parameters)
        {
            // Each call returns a new instrument built from the given parameters. The factory
            // itself holds no state, so the single exported factory can serve every instrument the
            // host creates.
            return new Internal.Instrument(parameters);
        }
    }

    /// <summary>
    /// DMM Resources
    /// </summary>
    public partial class DmmResources : ResourceDictionary
    {
        /// <summary>
        /// Get singleton instance
        /// </summary>
        public static DmmResources Instance { get; } = new DmmResources();

        /// <summary>
        /// Constructor
        /// </summary>
        public DmmResources()
        {
            // InitializeComponent loads the markup of the XAML part of this partial class into the
            // dictionary. Without it, the resources would be missing, including those read through
            // the static Instance.
            InitializeComponent();
        }
    }

}
