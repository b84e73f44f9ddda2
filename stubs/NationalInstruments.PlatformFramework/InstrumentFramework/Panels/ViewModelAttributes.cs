// Stand-in for InstrumentStudio's SDK: view-model attributes (what a panel shows of a model attribute) and attribute action lists.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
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
            new EnumViewModelAttribute<T>(attribute, updater, label, false);

        public static IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new EnumViewModelAttribute<T>(attribute, updater, label, true);

        public static IBooleanViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IAttributeUpdateStrategy updater, object parent = null, string label = null) =>
            new BooleanViewModelAttribute(attribute, updater, label);

        public static IDoubleViewModelAttribute CreateDoubleViewModelAttribute(this IDoubleAttribute attribute, IAttributeUpdateStrategy updater, object parent = null, string label = null, NumericTextBoxInteractionModes interactionModes = NumericTextBoxInteractionModes.TextInput) =>
            new DoubleViewModelAttribute(attribute, updater, label);

        public static IViewModelAttribute CreateIntegerViewModelAttribute(this IIntegerAttribute attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new IntegerViewModelAttribute(attribute, updater, label);

        public static IViewModelAttribute CreateReadOnlyStringViewModelAttribute(this IStringAttribute attribute, IAttributeUpdateStrategy updater, object parent, string label) =>
            new StringViewModelAttribute(attribute, updater, label);
    }

    /// <summary>
    /// What a panel shows of a model attribute: its label, its value and whether the user may change it, and the control for them.
    /// While a view listens to it, it follows its model attribute and the instrument's mode by itself.
    /// </summary>
    internal abstract class ViewModelAttribute<T> : IViewModelAttribute, IPanelItem, INotifyPropertyChanged
    {
        private readonly IAttributeUpdateStrategy _updater;
        private readonly BaseInstrumentMemento _memento;
        private readonly string _label;
        private readonly bool _readOnly;
        private PropertyChangedEventHandler _propertyChanged;

        protected ViewModelAttribute(IAttribute<T> attribute, IAttributeUpdateStrategy updater, string label, bool readOnly)
        {
            Attribute = attribute;
            _updater = updater;
            _memento = (updater as IInstrument)?.Memento as BaseInstrumentMemento;
            _label = label;
            _readOnly = readOnly;
        }

        /// <summary>The first listener makes the view model attribute follow its model attribute and the instrument's mode; the last to leave ends it.</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_propertyChanged == null)
                {
                    foreach (var followed in FollowedAttributes)
                    {
                        followed.Changed += OnFollowedAttributeChanged;
                    }
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                if (_propertyChanged == null)
                {
                    foreach (var followed in FollowedAttributes)
                    {
                        followed.Changed -= OnFollowedAttributeChanged;
                    }
                }
            }
        }

        /// <summary>The label given, else the attribute's, else the identifier of its help topic; empty for none.</summary>
        public string Label => _label ?? Attribute.Label ?? Attribute.HelpSource.Identifier;

        /// <summary>
        /// Whether the user may change the value: not if created read-only or marked so, nor if the attribute's access
        /// behavior makes it read-only in the instrument's mode.
        /// </summary>
        public bool IsEnabled => !_readOnly && !Attribute.IsReadOnly && !IsReadOnlyInInstrumentMode();

        protected IAttribute<T> Attribute { get; }

        private IEnumerable<IAttribute> FollowedAttributes =>
            _memento == null ? new IAttribute[] { Attribute } : new IAttribute[] { Attribute, _memento.MonitorMode, _memento.DebugStatus };

        /// <summary>The view model attribute follows its model attribute by itself while a view listens, so it needs no lists.</summary>
        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists() => Enumerable.Empty<IViewModelAttributeActionList>();

        /// <summary>Creates the control that shows the view model attribute in a panel, bound to it.</summary>
        public abstract FrameworkElement CreateVisual();

        /// <summary>
        /// Sets the model attribute and sends the change through the update strategy, both under the lock the instrument
        /// polls under (the memento), so that no poll comes between them.
        /// </summary>
        protected void Update(T value)
        {
            lock ((object)_memento ?? this)
            {
                Attribute.CurrentValue = value;
                _updater.UpdateAttributes(new IAttribute[] { Attribute });
            }
        }

        /// <summary>Puts the label before the control, if there is one.</summary>
        protected FrameworkElement WithLabel(FrameworkElement control)
        {
            if (string.IsNullOrEmpty(Label))
            {
                return control;
            }

            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new TextBlock { Text = Label, Margin = new Thickness(0, 0, 4, 0) });
            row.Children.Add(control);
            return row;
        }

        /// <summary>A text box for the value at <paramref name="path"/>, which it sets on Enter or when it loses the focus.</summary>
        protected FrameworkElement CreateTextBox(string path)
        {
            var textBox = new TextBox { DataContext = this, MinWidth = 60 };
            textBox.SetBinding(TextBox.TextProperty, path);
            textBox.SetBinding(UIElement.IsEnabledProperty, nameof(IsEnabled));
            textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            };
            return WithLabel(textBox);
        }

        /// <summary>
        /// Monitor mode makes both monitor-mode behaviors read-only; controller mode (a program drives the device) makes
        /// <see cref="AttributeAccessBehavior.MonitorModeReadOnly"/> read-only, and the other only while the plug-in marks
        /// the attribute inactive (an access modifier).
        /// </summary>
        private bool IsReadOnlyInInstrumentMode()
        {
            if (_memento == null)
            {
                return false;
            }

            var monitorMode = _memento.MonitorMode.CurrentValue;
            switch (Attribute.AccessBehavior)
            {
                case AttributeAccessBehavior.MonitorModeReadOnly:
                    return !monitorMode.IsStandaloneMode(_memento.DebugStatus.CurrentValue);
                case AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly:
                    return monitorMode != MonitorMode.ControlMode;
                default:
                    return false;
            }
        }

        private void OnFollowedAttributeChanged(object sender, EventArgs e) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    internal sealed class EnumViewModelAttribute<T> : ViewModelAttribute<T>, IEnumViewModelAttribute
    {
        public EnumViewModelAttribute(IEnumAttribute<T> attribute, IAttributeUpdateStrategy updater, string label, bool readOnly)
            : base(attribute, updater, label, readOnly)
        {
        }

        public string CurrentValueAsString
        {
            get => Attribute.CurrentValueAsString;
            set => Update(((IEnumAttribute<T>)Attribute).SupportedEnumValueInformationPairs.First(pair => pair.Value.ValueAsString == value).Key);
        }

        public IEnumerable<string> ShownValuesAsStrings => ShownValues.Select(pair => pair.Value);

        /// <summary>The chosen value; setting another value of the attribute's type chooses it (the combo box sets back what it shows).</summary>
        public object CurrentValue
        {
            get => Attribute.CurrentValue;
            set
            {
                if (value is T chosen && !EqualityComparer<T>.Default.Equals(chosen, Attribute.CurrentValue))
                {
                    Update(chosen);
                }
            }
        }

        /// <summary>The values that are shown to be chosen (neither hidden nor disabled), with their texts; several values may share a text.</summary>
        public IList<KeyValuePair<T, string>> ShownValues =>
            ((IEnumAttribute<T>)Attribute).SupportedEnumValueInformationPairs.Where(pair => !pair.Value.Hidden && pair.Value.Enabled).Select(pair => new KeyValuePair<T, string>(pair.Key, pair.Value.ValueAsString)).ToList();

        /// <summary>A combo box of the shown values that chooses by value, not by text.</summary>
        public override FrameworkElement CreateVisual()
        {
            var comboBox = new ComboBox { DataContext = this, DisplayMemberPath = nameof(KeyValuePair<T, string>.Value), SelectedValuePath = nameof(KeyValuePair<T, string>.Key) };
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ShownValues));
            comboBox.SetBinding(Selector.SelectedValueProperty, nameof(CurrentValue));
            comboBox.SetBinding(UIElement.IsEnabledProperty, nameof(IsEnabled));
            return WithLabel(comboBox);
        }
    }

    internal sealed class BooleanViewModelAttribute : ViewModelAttribute<bool>, IBooleanViewModelAttribute
    {
        public BooleanViewModelAttribute(IBooleanAttribute attribute, IAttributeUpdateStrategy updater, string label)
            : base(attribute, updater, label, false)
        {
        }

        public bool? CurrentValue
        {
            get => Attribute.CurrentValue;
            set => Update(value == true);
        }

        public FrameworkElement GetViewModelControlForSettingsPanel() => CreateVisual();

        /// <summary>A check box with the label as its content.</summary>
        public override FrameworkElement CreateVisual()
        {
            var checkBox = new CheckBox { DataContext = this, Content = Label };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, nameof(CurrentValue));
            checkBox.SetBinding(UIElement.IsEnabledProperty, nameof(IsEnabled));
            return checkBox;
        }
    }

    internal sealed class DoubleViewModelAttribute : ViewModelAttribute<double>, IDoubleViewModelAttribute
    {
        public DoubleViewModelAttribute(IDoubleAttribute attribute, IAttributeUpdateStrategy updater, string label)
            : base(attribute, updater, label, false)
        {
        }

        /// <summary>The value; a value set is kept within the attribute's range, and none (an empty text or NaN) changes nothing.</summary>
        public double? CurrentValue
        {
            get => Attribute.CurrentValue;
            set
            {
                if (value.HasValue && !double.IsNaN(value.Value))
                {
                    var attribute = (IDoubleAttribute)Attribute;
                    Update(Math.Min(Math.Max(value.Value, attribute.Minimum), attribute.Maximum));
                }
            }
        }

        public string FormattedValueWithUnits => ((IDoubleAttribute)Attribute).FormattedValueWithUnits;

        public override FrameworkElement CreateVisual() => CreateTextBox(nameof(CurrentValue));
    }

    internal sealed class IntegerViewModelAttribute : ViewModelAttribute<long>
    {
        public IntegerViewModelAttribute(IIntegerAttribute attribute, IAttributeUpdateStrategy updater, string label)
            : base(attribute, updater, label, false)
        {
        }

        /// <summary>The value; a value set is kept within the attribute's range, and none (an empty text) changes nothing.</summary>
        public long? CurrentValue
        {
            get => Attribute.CurrentValue;
            set
            {
                if (value.HasValue)
                {
                    var attribute = (IIntegerAttribute)Attribute;
                    Update(Math.Min(Math.Max(value.Value, attribute.Minimum), attribute.Maximum));
                }
            }
        }

        public override FrameworkElement CreateVisual() => CreateTextBox(nameof(CurrentValue));
    }

    internal sealed class StringViewModelAttribute : ViewModelAttribute<string>
    {
        public StringViewModelAttribute(IStringAttribute attribute, IAttributeUpdateStrategy updater, string label)
            : base(attribute, updater, label, true)
        {
        }

        public string CurrentValueAsString => Attribute.CurrentValueAsString;

        /// <summary>The value as text, after the label.</summary>
        public override FrameworkElement CreateVisual()
        {
            var text = new TextBlock { DataContext = this };
            text.SetBinding(TextBlock.TextProperty, nameof(CurrentValueAsString));
            return WithLabel(text);
        }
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
