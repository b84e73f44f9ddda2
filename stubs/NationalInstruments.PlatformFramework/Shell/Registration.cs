// Stand-in for InstrumentStudio's SDK: the MEF export attributes that register an instrument and its documents, and what they name.
using System;
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Plugins
{
    public enum PanelPresentation
    {
        Full,
        Visible
    }

    public enum ExpansionSupportType
    {
        FullAndFileBacked
    }

    /// <summary>Registers an <see cref="IInstrumentFactory"/> with the host, with what the instrument gallery shows of it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportInstrumentFactoryAttribute : ExportAttribute
    {
        public ExportInstrumentFactoryAttribute(
            string instrumentName,
            Type resourceType,
            string nameResourceKey,
            string descriptionResourceKey,
            string categoryResourceKey,
            Type imageResourceType,
            string smallImagePath,
            string nineGridImagePath,
            bool isUserAddable,
            bool isHidden,
            double relativeImportance,
            PanelPresentation panelPresentation,
            ExpansionSupportType expansionSupportType,
            bool supportsDebugging,
            bool supportsTestStand)
            : base(typeof(IInstrumentFactory))
        {
            InstrumentName = instrumentName;
            ResourceType = resourceType;
            NameResourceKey = nameResourceKey;
            DescriptionResourceKey = descriptionResourceKey;
            CategoryResourceKey = categoryResourceKey;
            ImageResourceType = imageResourceType;
            SmallImagePath = smallImagePath;
            NineGridImagePath = nineGridImagePath;
            IsUserAddable = isUserAddable;
            IsHidden = isHidden;
            RelativeImportance = relativeImportance;
            PanelPresentation = panelPresentation;
            ExpansionSupportType = expansionSupportType;
            SupportsDebugging = supportsDebugging;
            SupportsTestStand = supportsTestStand;
        }

        public string InstrumentName { get; }

        public Type ResourceType { get; }

        public string NameResourceKey { get; }

        public string DescriptionResourceKey { get; }

        public string CategoryResourceKey { get; }

        public Type ImageResourceType { get; }

        public string SmallImagePath { get; }

        public string NineGridImagePath { get; }

        public bool IsUserAddable { get; }

        public bool IsHidden { get; }

        public double RelativeImportance { get; }

        public PanelPresentation PanelPresentation { get; }

        public ExpansionSupportType ExpansionSupportType { get; }

        public bool SupportsDebugging { get; }

        public bool SupportsTestStand { get; }
    }
}

namespace NationalInstruments.Core
{
    public enum CodeReadiness
    {
        Ship
    }

    public enum TaskDocumentSizingMode
    {
        Scaling
    }
}

namespace NationalInstruments.SourceModel
{
    /// <summary>Names the model definition that an envoy service factory serves.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string modelDefinitionType)
        {
            ModelDefinitionType = modelDefinitionType;
        }

        public string ModelDefinitionType { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public enum UserAddableState
    {
        Full
    }

    public interface IInitializeEnvoy
    {
    }

    /// <summary>Creates the envoy services that a model definition is given.</summary>
    public abstract class EnvoyServiceFactory
    {
    }

    /// <summary>Registers an <see cref="EnvoyServiceFactory"/> that provides <see cref="ServiceType"/>.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(typeof(EnvoyServiceFactory))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    /// <summary>Names a further interface that the service of an envoy service factory provides.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public interface IProjectItemInfo
    {
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }
}

namespace NationalInstruments.SoftFrontPanel.Design
{
    public interface ISoftFrontPanel
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Resources
{
    /// <summary>The resources of the host's documents (key FileExtensionName).</summary>
    public static class Strings
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Document.SourceModel
{
    public abstract class BaseSoftFrontPanel : NationalInstruments.SoftFrontPanel.Design.ISoftFrontPanel
    {
        protected BaseSoftFrontPanel(string instrumentName)
        {
            InstrumentName = instrumentName;
        }

        /// <summary>The unlocalized name of the instrument the panel is for.</summary>
        public string InstrumentName { get; }
    }

    /// <summary>A type of document the host can open.</summary>
    public abstract class DocumentType
    {
    }

    public abstract class BaseNonFileBackedTaskDocumentType : DocumentType
    {
    }

    public abstract class BaseUnifiedTaskDocumentType : DocumentType
    {
        /// <summary>The instrument whose soft front panel a new document shows.</summary>
        protected abstract string DefaultSoftFrontPanel { get; }
    }

    public abstract class BaseTaskInitializeEnvoyFactory : EnvoyServiceFactory
    {
    }

    public abstract class BaseUnifiedTaskInitializeEnvoyFactory : EnvoyServiceFactory
    {
    }

    public abstract class BaseUnifiedTaskProjectItemInfoFactory : EnvoyServiceFactory
    {
    }
}

namespace NationalInstruments.Shell
{
    /// <summary>Registers a <see cref="DocumentType"/> that is not backed by a file.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentTypeAttribute : ExportAttribute
    {
        public ExportDocumentTypeAttribute(
            Type resourceType,
            string modelIdentifier,
            string nameResourceKey,
            string smallImageUri,
            string largeImageUri,
            string description,
            bool showInTabbedMdiContainer,
            UserAddableState userAddableState,
            bool canBeEmbedded,
            double relativeImportance,
            bool isUsedAsDefaultFileType,
            string dockableGalleryLogoSmallUri,
            string dockableGalleryLogoLargeUri,
            bool createsNationalInstrumentsUsageLog,
            CodeReadiness documentContentDevelopmentStatus)
            : base(typeof(DocumentType))
        {
            ResourceType = resourceType;
            ModelIdentifier = modelIdentifier;
            NameResourceKey = nameResourceKey;
            SmallImageUri = smallImageUri;
            LargeImageUri = largeImageUri;
            Description = description;
            ShowInTabbedMdiContainer = showInTabbedMdiContainer;
            UserAddableState = userAddableState;
            CanBeEmbedded = canBeEmbedded;
            RelativeImportance = relativeImportance;
            IsUsedAsDefaultFileType = isUsedAsDefaultFileType;
            DockableGalleryLogoSmallUri = dockableGalleryLogoSmallUri;
            DockableGalleryLogoLargeUri = dockableGalleryLogoLargeUri;
            CreatesNationalInstrumentsUsageLog = createsNationalInstrumentsUsageLog;
            DocumentContentDevelopmentStatus = documentContentDevelopmentStatus;
        }

        public Type ResourceType { get; }

        public string ModelIdentifier { get; }

        public string NameResourceKey { get; }

        public string SmallImageUri { get; }

        public string LargeImageUri { get; }

        public string Description { get; }

        public bool ShowInTabbedMdiContainer { get; }

        public UserAddableState UserAddableState { get; }

        public bool CanBeEmbedded { get; }

        public double RelativeImportance { get; }

        public bool IsUsedAsDefaultFileType { get; }

        public string DockableGalleryLogoSmallUri { get; }

        public string DockableGalleryLogoLargeUri { get; }

        public bool CreatesNationalInstrumentsUsageLog { get; }

        public CodeReadiness DocumentContentDevelopmentStatus { get; }
    }

    /// <summary>Registers a <see cref="DocumentType"/> that is backed by a file, with the file type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        public ExportDocumentAndFileTypeAttribute(
            string modelIdentifier,
            Type resourceType,
            string nameResourceKey,
            string smallImageUri,
            string largeImageUri,
            string newWizardDescriptionResourceKey,
            string documentFileNameResourceKey,
            Type documentFileNameResourceResolver,
            Type fileExtensionNameResourceResolver,
            string fileExtensionNameResourceKey,
            string fileExtension,
            string schemaLocation,
            bool canHaveDependents,
            string newDocumentFile,
            double relativeImportance,
            string description,
            bool isUsedAsDefaultFileType,
            bool createsNationalInstrumentsUsageLog,
            string activationAction,
            string smallImageListImage,
            string largeImageListImage,
            string category,
            bool doesFileExtensionAffectUserLogMembership,
            UserAddableState userAddableState,
            bool canBeEmbedded,
            bool createDotNetDocumentType,
            string dockableGalleryLogoSmallUri,
            string dockableGalleryLogoLargeUri,
            bool hidesFileExtension,
            bool useSolidColorForSmallImage,
            CodeReadiness documentContentDevelopmentStatus,
            string idleActivationCommand,
            TaskDocumentSizingMode preferredTaskDocumentSizingMode,
            bool showInTabbedMdiContainer)
            : base(typeof(DocumentType))
        {
            ModelIdentifier = modelIdentifier;
            ResourceType = resourceType;
            NameResourceKey = nameResourceKey;
            SmallImageUri = smallImageUri;
            LargeImageUri = largeImageUri;
            NewWizardDescriptionResourceKey = newWizardDescriptionResourceKey;
            DocumentFileNameResourceKey = documentFileNameResourceKey;
            DocumentFileNameResourceResolver = documentFileNameResourceResolver;
            FileExtensionNameResourceResolver = fileExtensionNameResourceResolver;
            FileExtensionNameResourceKey = fileExtensionNameResourceKey;
            FileExtension = fileExtension;
            SchemaLocation = schemaLocation;
            CanHaveDependents = canHaveDependents;
            NewDocumentFile = newDocumentFile;
            RelativeImportance = relativeImportance;
            Description = description;
            IsUsedAsDefaultFileType = isUsedAsDefaultFileType;
            CreatesNationalInstrumentsUsageLog = createsNationalInstrumentsUsageLog;
            ActivationAction = activationAction;
            SmallImageListImage = smallImageListImage;
            LargeImageListImage = largeImageListImage;
            Category = category;
            DoesFileExtensionAffectUserLogMembership = doesFileExtensionAffectUserLogMembership;
            UserAddableState = userAddableState;
            CanBeEmbedded = canBeEmbedded;
            CreateDotNetDocumentType = createDotNetDocumentType;
            DockableGalleryLogoSmallUri = dockableGalleryLogoSmallUri;
            DockableGalleryLogoLargeUri = dockableGalleryLogoLargeUri;
            HidesFileExtension = hidesFileExtension;
            UseSolidColorForSmallImage = useSolidColorForSmallImage;
            DocumentContentDevelopmentStatus = documentContentDevelopmentStatus;
            IdleActivationCommand = idleActivationCommand;
            PreferredTaskDocumentSizingMode = preferredTaskDocumentSizingMode;
            ShowInTabbedMdiContainer = showInTabbedMdiContainer;
        }

        public string ModelIdentifier { get; }

        public Type ResourceType { get; }

        public string NameResourceKey { get; }

        public string SmallImageUri { get; }

        public string LargeImageUri { get; }

        public string NewWizardDescriptionResourceKey { get; }

        public string DocumentFileNameResourceKey { get; }

        public Type DocumentFileNameResourceResolver { get; }

        public Type FileExtensionNameResourceResolver { get; }

        public string FileExtensionNameResourceKey { get; }

        public string FileExtension { get; }

        public string SchemaLocation { get; }

        public bool CanHaveDependents { get; }

        public string NewDocumentFile { get; }

        public double RelativeImportance { get; }

        public string Description { get; }

        public bool IsUsedAsDefaultFileType { get; }

        public bool CreatesNationalInstrumentsUsageLog { get; }

        public string ActivationAction { get; }

        public string SmallImageListImage { get; }

        public string LargeImageListImage { get; }

        public string Category { get; }

        public bool DoesFileExtensionAffectUserLogMembership { get; }

        public UserAddableState UserAddableState { get; }

        public bool CanBeEmbedded { get; }

        public bool CreateDotNetDocumentType { get; }

        public string DockableGalleryLogoSmallUri { get; }

        public string DockableGalleryLogoLargeUri { get; }

        public bool HidesFileExtension { get; }

        public bool UseSolidColorForSmallImage { get; }

        public CodeReadiness DocumentContentDevelopmentStatus { get; }

        public string IdleActivationCommand { get; }

        public TaskDocumentSizingMode PreferredTaskDocumentSizingMode { get; }

        public bool ShowInTabbedMdiContainer { get; }
    }
}
