using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SoftFrontPanel.Design;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.Dmm.SourceModel
{
    /// <summary>
    /// SoftFrontPanel class for the Dmm instrument.
    /// </summary>
    [ExportAttribute(typeof(ISoftFrontPanel))] 
    public sealed class SoftFrontPanel 
        : BaseSoftFrontPanel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SoftFrontPanel()
            : base(InstrumentFactory.UnlocalizedInstrumentName)
        {

        }
    }
}
