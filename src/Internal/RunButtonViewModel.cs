/*
 * Backs the run/stop button with one command that starts the instrument when it can be started and
 * stops it otherwise. The button text is read once from the memento's RunStopContent attribute and
 * can be replaced through the property setter. The constructor casts to the concrete
 * InstrumentViewModel, so only that type is accepted.
 */
using System.Windows.Input;
using NationalInstruments.InstrumentFramework.Dmm.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class RunButtonViewModel : BaseRunButtonViewModel
    {
        private readonly InstrumentViewModel _instrumentViewModel;
        private string _runStopContent;

        public RunButtonViewModel(IInstrumentViewModel instrumentViewModel) : base(instrumentViewModel)
        {
            _instrumentViewModel = (InstrumentViewModel)instrumentViewModel;
            // Whether the button is enabled is decided by the base class's CanExecuteRunCommand.
            RunStopCommand = new RelayCommand(RunStopCommandHandler, CanExecuteRunCommand);
            _runStopContent = _instrumentViewModel.InstrumentMemento.RunStopContent.CurrentValueAsString;
        }

        public ICommand RunStopCommand { get; private set; }

        public string RunStopContent
        {
            get { return _runStopContent; }
            // Unlike the other setters, this one always notifies, even when the value is the same.
            set
            {
                _runStopContent = value;
                NotifyPropertyChanged(nameof(RunStopContent));
            }
        }

        /// <summary>
        /// There is a single toggle: CanStartInstrument chooses between start and stop, so a stop
        /// is requested whenever the instrument cannot be started.
        /// </summary>
        private void RunStopCommandHandler(object obj)
        {
            if (_instrumentViewModel.CanStartInstrument)
            {
                _instrumentViewModel.Instrument.StartInstrument();
            }
            else
            {
                _instrumentViewModel.Instrument.StopInstrument();
            }
        }
    }
}
