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

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>An item of a panel that the host shows: a visual factory or a view model attribute.</summary>
    internal interface IPanelItem
    {
        FrameworkElement CreateVisual();
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Design
{
    /// <summary>Creates a visual for a panel; as a view model attribute it tells of no changes.</summary>
    public abstract class VisualFactory : IViewModelAttribute, IPanelItem
    {
        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists() => Enumerable.Empty<IViewModelAttributeActionList>();

        public abstract FrameworkElement CreateVisual();
    }
}

namespace NationalInstruments.InstrumentFramework.Controls
{
    /// <summary>Creates the visual through the plug-in's function, each time the host shows it.</summary>
    public sealed class CustomVisualFactory : VisualFactory
    {
        private readonly Func<FrameworkElement> _createVisual;

        public CustomVisualFactory(Func<FrameworkElement> createVisual)
        {
            _createVisual = createVisual;
        }

        public override FrameworkElement CreateVisual() => _createVisual();
    }

    /// <summary>
    /// How the host shows an item of the settings panel or of a tier two, plainly: a visual factory's visual; an enum as its label
    /// and a combo box, a boolean as a check box, a double or an integer as its label and a text box, a read-only text as its
    /// label and the text; each enabled as the attribute's access in the instrument's mode allows.
    /// </summary>
    public static class InstrumentPanelsItems
    {
        public static FrameworkElement CreateVisual(IViewModelAttribute item) => ((IPanelItem)item).CreateVisual();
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

    /// <summary>An entry of a tier two: its label, and the creators of its items that the host calls to show them.</summary>
    public interface IInstrumentPanelsTierTwoListItem
    {
        /// <summary>The label shown above the items; null for none.</summary>
        string Label { get; }

        /// <summary>Calls the list creators: the items of the entry, the non-scrollable ones first.</summary>
        IReadOnlyList<IViewModelAttribute> CreateItems();
    }

    public static class InstrumentPanelsTierTwoListItemFactory
    {
        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string label, string identifier, ViewModelAttributeListCreatorDelegate scrollableListCreator, ViewModelAttributeListCreatorDelegate nonScrollableListCreator, bool isExpanded) =>
            new InstrumentPanelsTierTwoListItem(label, nonScrollableListCreator, scrollableListCreator);

        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string identifier, ViewModelAttributeListCreatorDelegate listCreator) =>
            new InstrumentPanelsTierTwoListItem(null, listCreator);

        private sealed class InstrumentPanelsTierTwoListItem : IInstrumentPanelsTierTwoListItem
        {
            private readonly ViewModelAttributeListCreatorDelegate[] _listCreators;

            public InstrumentPanelsTierTwoListItem(string label, params ViewModelAttributeListCreatorDelegate[] listCreators)
            {
                Label = label;
                _listCreators = listCreators;
            }

            public string Label { get; }

            public IReadOnlyList<IViewModelAttribute> CreateItems() => _listCreators.SelectMany(listCreator => listCreator()).ToList();
        }
    }

    public enum InstrumentPanelsTierTwoMode
    {
        Primary
    }

    /// <summary>A tier two: the entries its window lists, and the window's title (null for none).</summary>
    public sealed class InstrumentPanelsTierTwoHostInformation
    {
        public InstrumentPanelsTierTwoHostInformation(IEnumerable<IInstrumentPanelsTierTwoListItem> listItems, InstrumentPanelsTierTwoMode mode = InstrumentPanelsTierTwoMode.Primary, string windowTitle = null)
        {
            ListItems = listItems.ToList();
            WindowTitle = windowTitle;
        }

        public IReadOnlyList<IInstrumentPanelsTierTwoListItem> ListItems { get; }

        public string WindowTitle { get; }
    }

    /// <summary>A button that opens the tier two of the given identifier.</summary>
    public sealed class InstrumentPanelsAuxiliaryTierTwoCommandSource
    {
        public InstrumentPanelsAuxiliaryTierTwoCommandSource(ToggleButton button, string tierTwoIdentifier, string listItemIdentifier)
        {
            Button = button;
            TierTwoIdentifier = tierTwoIdentifier;
        }

        public ToggleButton Button { get; }

        public string TierTwoIdentifier { get; }
    }

    public static class InstrumentPanelsTierTwo
    {
        public const string TierTwoWindowTitleForPins = "Pin Settings";

        public const string TierTwoWindowTitleForChannels = "Channel Settings";
    }
}
