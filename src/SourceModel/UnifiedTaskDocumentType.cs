using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.SourceModel
{
    /// <summary>
    /// A model for a file-backed task using the soft front panel.
    /// </summary>
    [ExportDocumentAndFileType(ModelIdentifier, typeof(Strings),
        nameResourceKey : NameResourceKey,
        smallImageUri : SmallImageUri,
        largeImageUri : LargeImageUri,
        newWizardDescriptionResourceKey : NameResourceKey,
        documentFileNameResourceKey : FileNameResourceKey,
        documentFileNameResourceResolver : typeof(Strings),
        fileExtensionNameResourceResolver : typeof(NationalInstruments.InstrumentFramework.Document.Resources.Strings),
        fileExtensionNameResourceKey : "FileExtensionName",
        fileExtension : ".sfp",
        schemaLocation : null,
        canHaveDependents : false,
        newDocumentFile : "{1}",
        relativeImportance : InstrumentFactory.RelativeImportance,
        description : @"",
        isUsedAsDefaultFileType : true,
        createsNationalInstrumentsUsageLog : true,
        activationAction : "openDocument {0}",
        smallImageListImage : SmallImageUri,
        largeImageListImage : LargeImageUri,
        category : @"",
        doesFileExtensionAffectUserLogMembership : true,
        userAddableState : NationalInstruments.SourceModel.Envoys.UserAddableState.Full,
        canBeEmbedded : true,
        createDotNetDocumentType : true,
        dockableGalleryLogoSmallUri : SmallImageUri,
        dockableGalleryLogoLargeUri : LargeImageUri,
        hidesFileExtension : false,
        useSolidColorForSmallImage : false,
        documentContentDevelopmentStatus : NationalInstruments.Core.CodeReadiness.Ship,
        idleActivationCommand : null,
        preferredTaskDocumentSizingMode : NationalInstruments.Core.TaskDocumentSizingMode.Scaling,
        showInTabbedMdiContainer: true)]
    public sealed class UnifiedTaskDocumentType : BaseUnifiedTaskDocumentType
    {
        /// <summary>
        /// The document-model identifier for the unified task-document type.
        /// </summary>
        public const string ModelIdentifier = "NationalInstruments.InstrumentFramework.Dmm.SourceModel.UnifiedTaskDocumentType";

        /// <summary>
        /// The name-resource.
        /// </summary>
        private const string NameResourceKey = "DigitalMultimeter";

        /// <summary>
        /// The file-name-resource.
        /// </summary>
        private const string FileNameResourceKey = "DmmDefaultFileName";

        /// <summary>
        /// The small image uri.
        /// </summary>
        private const string SmallImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_16x16.png";

        /// <summary>
        /// The large image uri.
        /// </summary>
        private const string LargeImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Dmm.Plugin;component/resources/images/dmm_32x32.png";

        /// <summary>
        /// Gets the Default Soft Front Panel value.
        /// </summary>
        protected override string DefaultSoftFrontPanel { get; } = InstrumentFactory.UnlocalizedInstrumentName;

        /// <summary>
        /// Initializes a new instance of the type.
        /// </summary>
        public UnifiedTaskDocumentType()
        {
        }
    }
}
