using System.Collections.Generic;
using System.Windows.Input;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using NationalInstruments.InstrumentFramework.Forms.ModelAttributes;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    ///     This class creates a view model which represents the state of the instrument based on its
    ///     attributes. It contains a limited set of attributes on which to perform operations in an MVC (Model View
    ///     Controller) design pattern similar to a ViewModel in MVVM (Model View ViewModel). In addition, this class should
    ///     not depend on user modifiable Shell nomenclature.
    /// </summary>
    internal sealed class NullOffsetViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept so that UnregisterAttributeActionLists removes the lists from the same instrument
        /// view model they were added to.
        /// </summary>
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Holds every action list this instance added, so that only these are unregistered later.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists =
            new List<IViewModelAttributeActionList>();

        public NullOffsetViewModel(InstrumentViewModel instrumentViewModel,
            IDoubleAttribute offsetValue,
            IBooleanAttribute nullOffset)
        {
            _instrumentViewModel = instrumentViewModel;

            OffsetValueViewModelAttribute = offsetValue.CreateDoubleViewModelAttribute(_instrumentViewModel.Instrument);
            NullOffsetViewModelAttribute = nullOffset.CreateBooleanViewModelAttribute(_instrumentViewModel.Instrument);
            // The command parameter is ignored; each execution flips the null offset state.
            ButtonPressedCommand = new RelayCommand(ToggleNullOffset);

            // Must run after both view model attributes are assigned, because registration creates
            // the action lists from them.
            RegisterAttributeActionLists();
        }
               
        public IDoubleViewModelAttribute OffsetValueViewModelAttribute { get; }

        public IBooleanViewModelAttribute NullOffsetViewModelAttribute { get; }

        /// <summary>
        /// Falls back to an empty string so the bound label never receives null.
        /// </summary>
        public string FormattedOffsetValue => OffsetValueViewModelAttribute.FormattedValueWithUnits ?? "";

        public ICommand ButtonPressedCommand { get; }

        public string OffsetLabel => Strings.Offset ?? "";



        private void ToggleNullOffset(object obj)
        {
            NullOffsetViewModelAttribute.CurrentValue = !NullOffsetViewModelAttribute.CurrentValue;
        }

        /// <summary>
        /// Unregister all the attribute action lists created by this view model. Call this function
        /// whenever the view model is no longer needed.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            // Removes only the lists this instance registered, leaving other registrations on the
            // instrument view model in place.
            foreach (var attributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(attributeActionList);
            }
        }

        /// <summary>
        /// Register an attribute action list for every attribute in the view model in order
        /// to notify when a change to any belonging attribute occurs.
        /// </summary>
        private void RegisterAttributeActionLists()
        {
            // Lists are collected from both attributes before any is added to the instrument view
            // model.
            _viewModelAttributeActionLists.AddRange(
                OffsetValueViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(
                NullOffsetViewModelAttribute.CreateViewModelAttributeActionLists());

            foreach (var attributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }

    }
}
