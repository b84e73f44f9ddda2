// Stand-in for InstrumentStudio's SDK: view-model attributes (what a panel shows of a model attribute) and attribute action lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Forms.ModelAttributes;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>What a view model attribute writes its changes through; the instrument is one.</summary>
    public interface IAttributeUpdateStrategy
    {
        /// <summary>Sends the attributes changed by the user to the device, then reads the configuration back.</summary>
        void UpdateAttributes(IEnumerable<IAttribute> changedAttributes);
    }

    public interface IViewModelAttribute
    {
        /// <summary>The lists that tell the view of the changes of the model attribute.</summary>
        IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists();
    }

    public interface IEnumViewModelAttribute : IViewModelAttribute
    {
        /// <summary>The text of the chosen value; setting it chooses the value with that text.</summary>
        string CurrentValueAsString { get; set; }

        /// <summary>The texts of the values that are shown to be chosen.</summary>
        IEnumerable<string> ShownValuesAsStrings { get; }
    }

    public interface IBooleanViewModelAttribute : IViewModelAttribute
    {
        bool? CurrentValue { get; set; }

        FrameworkElement GetViewModelControlForSettingsPanel();
    }

    public interface IViewModelAttributeActionList
    {
        void Add(IAttribute attribute, Action action);

        /// <summary>When the attribute changes, the property that <paramref name="property"/> reads is notified.</summary>
        void Add<T>(IAttribute attribute, Expression<Func<T>> property);
    }

    public interface IModelAttributeActionList
    {
        void Add(IAttribute attribute, Action action);
    }

    public static class AttributeActionListFactory
    {
        public static IViewModelAttributeActionList CreateViewModelAttributeActionList(Action<string> notifyPropertyChanged) => new AttributeActionList(notifyPropertyChanged);

        public static IModelAttributeActionList CreateModelAttributeActionList(Action<string> notifyPropertyChanged) => new AttributeActionList(notifyPropertyChanged);
    }

    /// <summary>Runs its actions when their attributes change, while attached to a view model.</summary>
    internal sealed class AttributeActionList : IViewModelAttributeActionList, IModelAttributeActionList
    {
        private readonly Action<string> _notifyPropertyChanged;
        private readonly List<(IAttribute Attribute, EventHandler Handler)> _actions = new List<(IAttribute, EventHandler)>();

        public AttributeActionList(Action<string> notifyPropertyChanged)
        {
            _notifyPropertyChanged = notifyPropertyChanged;
        }

        public void Add(IAttribute attribute, Action action) => _actions.Add((attribute, (sender, e) => action()));

        public void Add<T>(IAttribute attribute, Expression<Func<T>> property) =>
            Add(attribute, () => _notifyPropertyChanged(((MemberExpression)property.Body).Member.Name));

        public void Attach() => _actions.ForEach(pair => pair.Attribute.Changed += pair.Handler);

        public void Detach() => _actions.ForEach(pair => pair.Attribute.Changed -= pair.Handler);
    }

    public static class ViewModelAttributeFactory
    {
        public static IEnumViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy updater, object parent = null, string label = null, EnumControlType controlType = EnumControlType.ComboBox) =>
            new EnumViewModelAttribute<T>(attribute, updater);

        public static IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new EnumViewModelAttribute<T>(attribute, updater);

        public static IBooleanViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IAttributeUpdateStrategy updater, object parent = null, string label = null) =>
            new BooleanViewModelAttribute(attribute, updater);

        public static IDoubleViewModelAttribute CreateDoubleViewModelAttribute(this IDoubleAttribute attribute, IAttributeUpdateStrategy updater, object parent = null, string label = null, NumericTextBoxInteractionModes interactionModes = NumericTextBoxInteractionModes.TextInput) =>
            new DoubleViewModelAttribute(attribute, updater);

        public static IViewModelAttribute CreateIntegerViewModelAttribute(this IIntegerAttribute attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new ViewModelAttribute<long>(attribute, updater);

        public static IViewModelAttribute CreateReadOnlyStringViewModelAttribute(this IStringAttribute attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new ViewModelAttribute<string>(attribute, updater);
    }

    internal class ViewModelAttribute<T> : BaseViewModel, IViewModelAttribute
    {
        private readonly IAttributeUpdateStrategy _updater;

        public ViewModelAttribute(IAttribute<T> attribute, IAttributeUpdateStrategy updater)
        {
            Attribute = attribute;
            _updater = updater;
        }

        protected IAttribute<T> Attribute { get; }

        /// <summary>
        /// Sets the model attribute and sends the change through the update strategy, both under the lock the instrument
        /// polls under (the memento), so that no poll comes between them.
        /// </summary>
        protected void Update(T value)
        {
            lock ((object)(_updater as IInstrument)?.Memento ?? this)
            {
                Attribute.CurrentValue = value;
                _updater.UpdateAttributes(new IAttribute[] { Attribute });
            }
        }

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists()
        {
            var actionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            actionList.Add(Attribute, () => NotifyPropertyChanged(string.Empty));
            return new[] { actionList };
        }
    }

    internal sealed class EnumViewModelAttribute<T> : ViewModelAttribute<T>, IEnumViewModelAttribute
    {
        public EnumViewModelAttribute(IEnumAttribute<T> attribute, IAttributeUpdateStrategy updater)
            : base(attribute, updater)
        {
        }

        public string CurrentValueAsString
        {
            get => Attribute.CurrentValueAsString;
            set => Update(((IEnumAttribute<T>)Attribute).SupportedEnumValueInformationPairs.First(pair => pair.Value.ValueAsString == value).Key);
        }

        public IEnumerable<string> ShownValuesAsStrings =>
            ((IEnumAttribute<T>)Attribute).SupportedEnumValueInformationPairs.Where(pair => !pair.Value.Hidden).Select(pair => pair.Value.ValueAsString);
    }

    internal sealed class BooleanViewModelAttribute : ViewModelAttribute<bool>, IBooleanViewModelAttribute
    {
        public BooleanViewModelAttribute(IBooleanAttribute attribute, IAttributeUpdateStrategy updater)
            : base(attribute, updater)
        {
        }

        public bool? CurrentValue
        {
            get => Attribute.CurrentValue;
            set => Update(value == true);
        }

        /// <summary>A check box that follows the attribute: nothing else attaches this view model attribute's action lists.</summary>
        public FrameworkElement GetViewModelControlForSettingsPanel()
        {
            foreach (AttributeActionList actionList in CreateViewModelAttributeActionLists())
            {
                actionList.Attach();
            }

            var checkBox = new CheckBox { DataContext = this };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, nameof(CurrentValue));
            return checkBox;
        }
    }

    internal sealed class DoubleViewModelAttribute : ViewModelAttribute<double>, IDoubleViewModelAttribute
    {
        public DoubleViewModelAttribute(IDoubleAttribute attribute, IAttributeUpdateStrategy updater)
            : base(attribute, updater)
        {
        }

        public double? CurrentValue
        {
            get => Attribute.CurrentValue;
            set => Update(value.Value);
        }

        public string FormattedValueWithUnits => ((IDoubleAttribute)Attribute).FormattedValueWithUnits;
    }
}

namespace NationalInstruments.InstrumentFramework.Forms.ModelAttributes
{
    public interface IDoubleViewModelAttribute : IViewModelAttribute
    {
        double? CurrentValue { get; set; }

        string FormattedValueWithUnits { get; }
    }
}
