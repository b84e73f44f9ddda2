using System;
using System.Windows.Input;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// The view model for <see cref="CustomHeaderView"/>.
    /// </summary>
    internal sealed class CustomHeaderViewModel : BaseInstrumentHeaderViewModel
    {
        public CustomHeaderViewModel(InstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            SetDefaultPowerLineFrequency = new RelayCommand(SetDefaultPowerLineFrequencyHandler);
            PowerLineFrequency = instrumentViewModel.InstrumentMemento.PowerLineFrequency
                .CreateEnumViewModelAttribute(((BaseInstrumentViewModel)instrumentViewModel).Instrument);
        }

        /// <summary>
        /// Gets the command to handle setting the power line frequency.
        /// </summary>
        public ICommand SetDefaultPowerLineFrequency { get; }

        /// <summary>
        /// Gets the power line frequency enum view model.
        /// </summary>
        public IEnumViewModelAttribute PowerLineFrequency { get; }

        /// <summary>
        /// The parameter must be a string or null, or the cast throws. If it is null or does not
        /// parse as a PowerLineFrequency name or number, the default is left unchanged.
        /// </summary>
        private void SetDefaultPowerLineFrequencyHandler(object? powerLineFrequencySelected)
        {
            if (Enum.TryParse(((string?)powerLineFrequencySelected), out PowerLineFrequency powerLineFrequencyEnumSelected))
            {
                InstrumentMemento.DefaultPowerLineFrequency = powerLineFrequencyEnumSelected;
            }
        }
    }
}
