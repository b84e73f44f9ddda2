// Stand-in for InstrumentStudio's SDK: the builders of the settings panel and tier two, and what they hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using NationalInstruments.InstrumentFramework.Document.Design;

namespace NationalInstruments.InstrumentFramework
{
    public interface IViewModelAttributeBuilder
    {
        IAttributeUpdateStrategy AttributeUpdater { get; }

        /// <summary>The parent of the view model attributes built; the builder itself.</summary>
        object Parent { get; }

        void AddItem(IViewModelAttribute viewModelAttribute);

        void AddCustomItem(VisualFactory visualFactory, GridLength? width = null);
    }

    public interface ISettingsPanelViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        IDisposable AddBlock(bool showBlockSeparator, string color = null);

        IDisposable AddRow(SettingsPanelRowLayoutInformation rowLayoutInformation = null, Controls.SettingsPanelGroupTierTwoInformation tierTwoInformation = null);
    }

    /// <summary>
    /// Collects the view model attributes and visuals that are added, in order; blocks, rows and groups only enclose them.
    /// </summary>
    public abstract class ViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        private readonly List<IViewModelAttribute> _viewModelAttributes = new List<IViewModelAttribute>();

        protected ViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
        {
            AttributeUpdater = attributeUpdater;
        }

        public IAttributeUpdateStrategy AttributeUpdater { get; }

        public object Parent => this;

        public IEnumerable<IViewModelAttribute> ViewModelAttributes => _viewModelAttributes;

        public void AddItem(IViewModelAttribute viewModelAttribute) => _viewModelAttributes.Add(viewModelAttribute);

        public void AddCustomItem(VisualFactory visualFactory, GridLength? width = null) => AddItem(visualFactory);

        protected static IDisposable Enclose() => new Enclosure();

        private sealed class Enclosure : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public sealed class SettingsPanelViewModelAttributeBuilder : ViewModelAttributeBuilder, ISettingsPanelViewModelAttributeBuilder
    {
        public SettingsPanelViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
            : base(attributeUpdater)
        {
        }

        public IDisposable AddBlock(bool showBlockSeparator, string color = null) => Enclose();

        public IDisposable AddRow(SettingsPanelRowLayoutInformation rowLayoutInformation = null, Controls.SettingsPanelGroupTierTwoInformation tierTwoInformation = null) => Enclose();

        public void AddCustomRow(VisualFactory visualFactory) => AddItem(visualFactory);

        public void AddCustomSection(string label, string helpIdentifier, VisualFactory visualFactory) => AddItem(visualFactory);
    }

    public sealed class TierTwoViewModelAttributeBuilder : ViewModelAttributeBuilder
    {
        public TierTwoViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
            : base(attributeUpdater)
        {
        }

        public IDisposable AddGroup(string label) => Enclose();
    }

    public sealed class SettingsPanelRowLayoutInformation
    {
        public SettingsPanelRowLayoutInformation(Style itemsControlStyle, IEnumerable<Style> cellStyles = null)
        {
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Design
{
    /// <summary>Creates a visual for a panel; as a view model attribute it tells of no changes.</summary>
    public abstract class VisualFactory : IViewModelAttribute
    {
        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists() => Enumerable.Empty<IViewModelAttributeActionList>();
    }
}

namespace NationalInstruments.InstrumentFramework.Controls
{
    /// <summary>The stand-in host shows no panel, so it never calls <paramref name="createVisual"/>.</summary>
    public sealed class CustomVisualFactory : VisualFactory
    {
        public CustomVisualFactory(Func<FrameworkElement> createVisual)
        {
        }
    }

    public delegate IEnumerable<IViewModelAttribute> ViewModelAttributeListCreatorDelegate();

    public sealed class SettingsPanelGroupTierTwoInformation
    {
    }

    public static class SettingsPanelGroupTierTwoInformationFactory
    {
        public static SettingsPanelGroupTierTwoInformation CreateSettingsPanelTierTwoInformation(string tierTwoIdentifier, string listItemIdentifier, HelpSource helpSource) =>
            new SettingsPanelGroupTierTwoInformation();
    }

    public interface IInstrumentPanelsTierTwoListItem
    {
    }

    /// <summary>The stand-in host shows no tier two, so it never calls the list creators.</summary>
    public static class InstrumentPanelsTierTwoListItemFactory
    {
        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string label, string identifier, ViewModelAttributeListCreatorDelegate scrollableListCreator, ViewModelAttributeListCreatorDelegate nonScrollableListCreator, bool isExpanded) =>
            new InstrumentPanelsTierTwoListItem();

        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string identifier, ViewModelAttributeListCreatorDelegate listCreator) =>
            new InstrumentPanelsTierTwoListItem();

        private sealed class InstrumentPanelsTierTwoListItem : IInstrumentPanelsTierTwoListItem
        {
        }
    }

    public enum InstrumentPanelsTierTwoMode
    {
        Primary
    }

    public sealed class InstrumentPanelsTierTwoHostInformation
    {
        public InstrumentPanelsTierTwoHostInformation(IEnumerable<IInstrumentPanelsTierTwoListItem> listItems, InstrumentPanelsTierTwoMode mode = InstrumentPanelsTierTwoMode.Primary, string windowTitle = null)
        {
        }
    }

    /// <summary>A button that opens the tier two of the given identifier.</summary>
    public sealed class InstrumentPanelsAuxiliaryTierTwoCommandSource
    {
        public InstrumentPanelsAuxiliaryTierTwoCommandSource(ToggleButton button, string tierTwoIdentifier, string listItemIdentifier)
        {
        }
    }

    public static class InstrumentPanelsTierTwo
    {
        public const string TierTwoWindowTitleForPins = "Pin Settings";

        public const string TierTwoWindowTitleForChannels = "Channel Settings";
    }
}
