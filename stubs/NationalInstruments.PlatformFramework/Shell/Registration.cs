// Stand-in for InstrumentStudio's SDK: the MEF export attributes that register an instrument and its documents, and the types they name.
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
        }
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
        }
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

    /// <summary>Registers an <see cref="EnvoyServiceFactory"/> that provides a service type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(typeof(EnvoyServiceFactory))
        {
        }
    }

    /// <summary>Names a further interface that the service of an envoy service factory provides.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type interfaceType)
        {
        }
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
        /// <param name="instrumentName">The unlocalized name of the instrument the panel is for.</param>
        protected BaseSoftFrontPanel(string instrumentName)
        {
        }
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
        }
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
        }
    }
}
