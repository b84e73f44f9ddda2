// Stand-in for InstrumentStudio's SDK: the view-model bases of an instrument's panels, and RelayCommand.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }

    public interface IFinalizeViewModelObserver
    {
        void FinalizeViewModel();
    }

    public interface IInstrumentView
    {
    }

    public interface IInstrumentViewModel
    {
        IInstrument Instrument { get; }

        void AddFinalizeObserver(IFinalizeViewModelObserver observer);

        /// <summary>From now on the actions of the list run when their attributes change.</summary>
        void AddAttributeActionList(IViewModelAttributeActionList attributeActionList);

        void RemoveAttributeActionList(IViewModelAttributeActionList attributeActionList);
    }

    public enum InstrumentNotificationPresentationType
    {
        Stack
    }

    public abstract class BaseInstrumentViewModel : BaseViewModel, IInstrumentViewModel
    {
        protected BaseInstrumentViewModel(IInstrument instrument, ICompositionHost host)
        {
            Instrument = instrument;
            ((AttributeActionList)CreateModelAttributeActionList()).Attach();
            if (instrument is IInstrumentRunState runState)
            {
                runState.Started += () => OnStart(instrument);
                runState.Stopped += wasStarted => OnStop(instrument, false, wasStarted);
                runState.AttributesChanged += attributes => OnChangeAttributes(instrument, attributes);
            }
        }

        public IInstrument Instrument { get; }

        public PanelPresentation PanelPresentation { get; } = PanelPresentation.Visible;

        public bool CanStartInstrument => Instrument.IsStopped;

        /// <summary>The host finalizes the view model when it no longer shows it; the stand-in host never does.</summary>
        public void AddFinalizeObserver(IFinalizeViewModelObserver observer)
        {
        }

        public void AddAttributeActionList(IViewModelAttributeActionList attributeActionList) => ((AttributeActionList)attributeActionList).Attach();

        public void RemoveAttributeActionList(IViewModelAttributeActionList attributeActionList) => ((AttributeActionList)attributeActionList).Detach();

        public virtual void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
        }

        public virtual void OnStart(IInstrument instrument)
        {
        }

        public virtual void OnStop(IInstrument instrument, bool goalStateIsStarted, bool previousStateIsStarted)
        {
        }

        protected abstract IModelAttributeActionList CreateModelAttributeActionList();
    }

    /// <summary>
    /// The view model of an instrument shown in the instrument panels: header, settings panel, tier two and visualization.
    /// </summary>
    public abstract class BaseInstrumentPanelsInstrumentViewModel : BaseInstrumentViewModel
    {
        protected BaseInstrumentPanelsInstrumentViewModel(IInstrument instrument, ICompositionHost host)
            : base(instrument, host)
        {
        }

        public abstract bool CanCapture { get; }

        public abstract bool SupportsCapture { get; }

        public abstract string HeaderTitle { get; }

        public abstract IEnumerable<IChannel> ChannelsForHeaderSubtitle { get; }

        public abstract string UnlocalizedInstrumentName { get; }

        public abstract InstrumentNotificationPresentationType InstrumentNotificationPresentationType { get; }

        public abstract bool SupportsPinSelection { get; }

        /// <summary>The stand-in host has no pin map, so it hides no channel.</summary>
        public string HiddenPinCountsText => string.Empty;

        /// <summary>The instrument's attributes whose change makes the host rebuild the settings panel.</summary>
        public IEnumerable<IAttribute> AttributesCausingLayoutChange => GetAttributesCausingLayoutChange();

        protected IEnumerable<IChannel> HiddenMappedPinAwareChannels => Enumerable.Empty<IChannel>();

        protected IPinMapService PinMapService => Instrument.PinMapService;

        public abstract IInstrumentView CreateVisualizationView();

        public abstract FrameworkElement CreateHeaderPanelCustomSection();

        public abstract IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes();

        public abstract IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes();

        public abstract IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation();

        public abstract IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources();

        public abstract IEnumerable<IAttribute> GetAttributesCausingTierTwoClear();

        public abstract double GetLargePanelMinimumHeight();

        public abstract IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange();

        protected abstract IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter);

        protected abstract IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter);

        protected abstract IEnumerable<IAttribute> GetAttributesCausingLayoutChange();

        protected abstract void AddSettingsPanelViewModelAttributesForChannelForPinAware(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator);

        protected abstract void UpdateForPinAware();

        protected abstract bool IsPinAwareChannelIdle(IChannel channel);

        protected void AddHiddenPinCountsTextBlock(SettingsPanelViewModelAttributeBuilder builder)
        {
        }

        protected void AddDeviceHeadingToSettingsPanel(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator)
        {
        }

        protected void CreateSettingsPanelViewModelAttributesForPinAware(ISettingsPanelViewModelAttributeBuilder builder)
        {
            var showBlockSeparator = false;
            foreach (var channel in Instrument.Memento.Channels)
            {
                AddSettingsPanelViewModelAttributesForChannelForPinAware(builder, channel, showBlockSeparator);
                showBlockSeparator = true;
            }
        }

        protected IEnumerable<IChannel> GetFilteredChannelsForTierTwoForPinAware(IEnumerable<IChannel> channels) =>
            channels.Where(channel => !IsPinAwareChannelIdle(channel));
    }

    public abstract class BaseInstrumentHeaderViewModel : BaseViewModel
    {
        protected BaseInstrumentHeaderViewModel(IInstrumentViewModel instrumentViewModel)
        {
        }
    }

    public abstract class BaseRunButtonViewModel : BaseViewModel
    {
        protected BaseRunButtonViewModel(IInstrumentViewModel instrumentViewModel)
        {
        }

        /// <summary>The stand-in host can always run or stop.</summary>
        protected bool CanExecuteRunCommand(object parameter) => true;
    }
}
