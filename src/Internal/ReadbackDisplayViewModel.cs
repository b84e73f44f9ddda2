/*
 * Turns a channel's readback into a display string and keeps it current through one action list
 * registered on the instrument view model. The list reacts to changes in readback value,
 * over-range, under-range and measurement type by reformatting the string. A continuity change
 * instead raises ContinuityStatus and starts or stops the shared continuity tone player, following
 * the instrument's beep setting. The constructor builds the list, registers it, and then formats
 * the first value, so the display is filled before any change arrives.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class ReadbackDisplayViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Channel _channel;
        private string _measurement;
        private IList<IViewModelAttributeActionList> _viewModelAttributeActionLists;

        public ReadbackDisplayViewModel(Channel channel, IInstrumentViewModel instrumentViewModel, bool isTierOne)
        {
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
            IsTierOne = isTierOne;

            InitializeViewModelAttributeActionList();
            RegisterAttributeNotificationLists();
            ReadbackMeasurementChanged();

            // At construction the player is only ever started, never stopped; stopping happens in
            // ContinuityStatusChanged.
            if (ShouldBeep is BeepBehavior.Beep)
            {
                ContinuityTonePlayer.Instance.StartPlayer(_instrumentViewModel);
            }
        }

        public string Measurement
        {
            get { return _measurement; }
            // Notifies only when the text actually differs, so repeated identical readbacks raise
            // no binding updates.
            private set
            {
                if (_measurement != value)
                {
                    _measurement = value;
                    NotifyPropertyChanged(nameof(Measurement));
                }
            }
        }

        public bool ContinuityStatus => _channel.ContinuityStatus.CurrentValue;

        public bool IsTierOne { get; }

        /// <summary>
        /// Casts to the concrete Instrument type, so the view model's Instrument must be an
        /// Instrument.
        /// </summary>
        private BeepBehavior ShouldBeep => ((Instrument)_instrumentViewModel.Instrument).ShouldBeep;

        /// <summary>
        /// Removes from the instrument view model each list added by
        /// RegisterAttributeNotificationLists.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        private void RegisterAttributeNotificationLists()
        {
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
            }
        }

        private void InitializeViewModelAttributeActionList()
        {
            _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

            var readbackActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            readbackActionList.Add(_channel.MeasurementReadbackValue, ReadbackMeasurementChanged);
            readbackActionList.Add(_channel.OverRange, ReadbackMeasurementChanged);
            readbackActionList.Add(_channel.UnderRange, ReadbackMeasurementChanged);
            readbackActionList.Add(_channel.ContinuityStatus, ContinuityStatusChanged);
            // A measurement type change also reformats the text, because the formatted value and
            // units suffix come from the channel's current measurement.
            readbackActionList.Add(_channel.MeasurementType, ReadbackMeasurementChanged);

            _viewModelAttributeActionLists.Add(readbackActionList);
        }

        /// <summary>
        /// Over-range is checked before under-range, so if both flags are set the text is Overload.
        /// Otherwise, a formatted value of "1.234 V" with suffix "x" becomes "1.234 V x", and an
        /// empty suffix leaves just "1.234 V".
        /// </summary>
        private void ReadbackMeasurementChanged()
        {
            if (_channel.OverRange.CurrentValue)
            {
                Measurement = Strings.Overload;
            }
            else if (_channel.UnderRange.CurrentValue)
            {
                Measurement = Strings.Underload;
            }
            else
            {
                Measurement = string.IsNullOrEmpty(_channel.UnitsSuffix)
                    ? _channel.MeasurementReadbackValue.FormattedValueWithUnits
                    : $"{_channel.MeasurementReadbackValue.FormattedValueWithUnits} {_channel.UnitsSuffix}";
            }
        }

        private void ContinuityStatusChanged()
        {
            NotifyPropertyChanged(nameof(ContinuityStatus));

            // Beep (re)starts the tone; LeaveUntouched and NoBeep both stop it on each status
            // change; any other value leaves the player as it is.
            switch (ShouldBeep)
            {
                case BeepBehavior.Beep:
                    ContinuityTonePlayer.Instance.StartPlayer(_instrumentViewModel);
                    break;
                case BeepBehavior.LeaveUntouched:
                case BeepBehavior.NoBeep:
                    ContinuityTonePlayer.Instance.StopPlayer(_instrumentViewModel);
                    break;
            }
        }
    }
}
