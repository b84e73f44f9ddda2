using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.Dmm.SourceModel
{
    /// <summary>
    /// Task initialize envoy factory.
    /// </summary>
    [ExportEnvoyServiceFactoryAttribute(typeof(IInitializeEnvoy))]
    [BindsToModelDefinitionType(InstrumentFactory.UnlocalizedInstrumentName)]
    public sealed class TaskInitializeEnvoyFactory
        : BaseTaskInitializeEnvoyFactory
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TaskInitializeEnvoyFactory()
        {
        }
    }
}
