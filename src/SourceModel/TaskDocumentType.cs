using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.SourceModel
{
    /// <summary>
    /// Task document type class for Soft Front Panel for Dmm instrument.
    /// </summary>
    [ExportDocumentType(typeof(Strings), InstrumentFactory.UnlocalizedInstrumentName,
    nameResourceKey : null,
    smallImageUri : "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_16x16.png",
    largeImageUri : "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_32x32.png",
    description : "",
    showInTabbedMdiContainer: false,
    userAddableState : NationalInstruments.SourceModel.Envoys.UserAddableState.Full,
    canBeEmbedded : true,
    relativeImportance : InstrumentFactory.RelativeImportance,
    isUsedAsDefaultFileType : true,
    dockableGalleryLogoSmallUri : "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_16x16.png",
    dockableGalleryLogoLargeUri : "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_32x32.png",
    createsNationalInstrumentsUsageLog : false,
    documentContentDevelopmentStatus : Core.CodeReadiness.Ship)]
    public sealed class TaskDocumentType : BaseNonFileBackedTaskDocumentType
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TaskDocumentType()
        {
        }
    }
}
