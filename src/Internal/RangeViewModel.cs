/*
 * Wraps a requested-range enum attribute and an actual-range enum attribute as view model
 * attributes for a range control. It scans the requested range's supported values for the Auto and
 * Auto Once strings and creates a toggle command only for each one it finds. Toggling switches the
 * requested range between that auto value and the actual range's current value. On construction it
 * registers action lists with the instrument view model so that the derived properties raise
 * change notifications when the requested range changes. UnregisterAttributeActionLists removes
 * those lists again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class RangeViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IEnumAttribute<double> _requestedRangeAttribute;
        private IList<IViewModelAttributeActionList> _viewModelAttributeActionLists;

        public RangeViewModel(IInstrumentViewModel instrumentViewModel, IViewModelAttributeBuilder builder, IEnumAttribute<double> requestedRangeAttribute, IEnumAttribute<double> actualRangeAttribute)
        {
            _instrumentViewModel = instrumentViewModel;
            _requestedRangeAttribute = requestedRangeAttribute;

            RequestedRange = _requestedRangeAttribute.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Range, NationalInstruments.Controls.EnumControlType.ComboBox);
            ActualRange = actualRangeAttribute.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.ActualRange);

            // This must run before the two checks below, because the Available flags start false
            // and only this call sets them; when a mode is not found, its command stays null.
            CheckForAutorangeSupport();

            if (IsAutoAvailable)
            {
                AutoButtonPressed = new RelayCommand(ToggleAuto);
            }

            if (IsAutoOnceAvailable)
            {
                AutoOnceButtonPressed = new RelayCommand(ToggleAutoOnce);
            }

            RegisterViewModelAttributeActionLists();
        }

        public IEnumViewModelAttribute RequestedRange { get; }

        public IEnumViewModelAttribute ActualRange { get; }

        /// <summary>
        /// In either auto mode the requested value reads only as the auto string, so the control
        /// binds to the actual range to show the range the instrument picked.
        /// </summary>
        public IEnumViewModelAttribute RangeDataContext => RangeIsAutoOrAutoOnce ? ActualRange : RequestedRange;

        /// <summary>
        /// The mode tests compare the displayed string with the resource strings, so they depend on
        /// the attribute reporting exactly those strings for its auto entries.
        /// </summary>
        public bool RangeIsAutoOrAutoOnce => RequestedRange.CurrentValueAsString == Strings.Auto || RequestedRange.CurrentValueAsString == Strings.AutoRangeOnce;

        public bool IsAutoEnabled => RequestedRange.CurrentValueAsString == Strings.Auto;

        public bool IsAutoOnceEnabled => RequestedRange.CurrentValueAsString == Strings.AutoRangeOnce;

        public bool IsAutoAvailable { get; private set; }

        public bool IsAutoOnceAvailable { get; private set; }

        public ICommand AutoButtonPressed { get; }

        public ICommand AutoOnceButtonPressed { get; }

        /// <summary>
        /// The flags are only ever set to true here and never cleared, so they reflect the
        /// supported values at construction time.
        /// </summary>
        private void CheckForAutorangeSupport()
        {
            foreach (var pair in _requestedRangeAttribute.SupportedEnumValueInformationPairs)
            {
                if (pair.Value.ValueAsString == Strings.Auto)
                {
                    IsAutoAvailable = true;
                }

                if (pair.Value.ValueAsString == Strings.AutoRangeOnce)
                {
                    IsAutoOnceAvailable = true;
                }
            }
        }

        private void ToggleAuto(object obj)
        {
            // When Auto is on, the requested range is pinned to whatever the actual range
            // currently shows, so turning auto off keeps the range the instrument chose; otherwise
            // Auto is requested.
            RequestedRange.CurrentValueAsString = IsAutoEnabled ? ActualRange.CurrentValueAsString : Strings.Auto;
        }

        private void ToggleAutoOnce(object obj)
        {
            // Same pattern as ToggleAuto, but for the Auto Once value.
            RequestedRange.CurrentValueAsString = IsAutoOnceEnabled ? ActualRange.CurrentValueAsString : Strings.AutoRangeOnce;
        }

        /// <summary>
        /// Removes every list added in RegisterViewModelAttributeActionLists and drops the
        /// references to them.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }

            _viewModelAttributeActionLists = null;
        }

        private void RegisterViewModelAttributeActionLists()
        {
            // Each Add pairs the requested range attribute with one derived property, so a change
            // to that attribute raises NotifyPropertyChanged for all four properties.
            var requestedRangeViewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            requestedRangeViewModelAttributeActionList.Add(_requestedRangeAttribute, () => RangeIsAutoOrAutoOnce);
            requestedRangeViewModelAttributeActionList.Add(_requestedRangeAttribute, () => IsAutoEnabled);
            requestedRangeViewModelAttributeActionList.Add(_requestedRangeAttribute, () => IsAutoOnceEnabled);
            requestedRangeViewModelAttributeActionList.Add(_requestedRangeAttribute, () => RangeDataContext);

            // The combined list holds this class's own list first, then the lists of both view
            // model attributes, so all of them are added here and removed together on unregister.
            _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>() { requestedRangeViewModelAttributeActionList };
            _viewModelAttributeActionLists.AddRange(RequestedRange.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(ActualRange.CreateViewModelAttributeActionLists());

            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
            }
        }
    }
}
