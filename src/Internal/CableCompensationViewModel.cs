using System;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Images = NationalInstruments.InstrumentFramework.Resources.Images;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// This is the view model for the cable compensation dialog.
    /// </summary>
    internal sealed class CableCompensationViewModel : BaseViewModel, IProcessDialogViewModel
    {
        #region Private Fields

        /// <summary>
        /// One Image element is reused for the initial, success and error states; only its Source
        /// changes, and it is put back as ProcessStatusImage after the spinner has been shown.
        /// </summary>
        private readonly System.Windows.Controls.Image _compensationImage = new System.Windows.Controls.Image();
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly LCMeasurementStrategy _measurementStrategy;
        private readonly CableCompensationType _compensationType;
        private readonly ICableCompensationDialogResources _dialogResources;
        private readonly IBooleanViewModelAttribute _performCableCompensationAttribute;
        private IViewModelAttributeActionList _attributeActionList;
        private string _message;
        private ProcessDialogState _processDialogState;
        private Brush _processStatusBackgroundBrush;
        private FrameworkElement _compensationStatusImage;

        #endregion

        #region ICableCompensationDialogResources

        /// <summary>
        /// Holds the parts of the dialog that differ between open and short compensation, so the
        /// view model has no type checks apart from choosing the resources and the attribute to
        /// watch.
        /// </summary>
        private interface ICableCompensationDialogResources
        {
            /// <summary>
            /// Custom control used in cable compensation dialog to indicate success.
            /// </summary>
            BitmapImage CableCompensationSuccess { get; }

            /// <summary>
            /// Custom control used in cable compensation dialog to indicate failure.
            /// </summary>
            BitmapImage CableCompensationError { get; }

            /// <summary>
            /// Custom control used in cable compensation dialog to indicate initial state.
            /// </summary>
            BitmapImage CableCompensationInitial { get; }

            /// <summary>
            /// Custom control used in cable compensation dialog to indicate cable compensation in progress.
            /// </summary>
            WaitingImageControl CableCompensationInProgress { get; }

            /// <summary>
            /// Title of the cable compensation dialog.
            /// </summary>
            string Title { get; }

            /// <summary>
            /// Header of the cable compensation dialog.
            /// </summary>
            string Header { get; }

            /// <summary>
            /// Message inside the cable compensation dialog.
            /// </summary>
            string Message { get; }

            /// <summary>
            /// Attribute for the respective cable compensation type.
            /// </summary>
            IBooleanViewModelAttribute PerformCableCompensationAttribute { get; }
        }

        #endregion

        #region BaseCableCompensationDialogResources

        /// <summary>
        /// The images are the same for both compensation types; only the text and the attribute are
        /// left to the subclasses.
        /// </summary>
        private abstract class BaseCableCompensationDialogResources : ICableCompensationDialogResources
        {
            public BitmapImage CableCompensationSuccess => Images.ProcessDialogSuccess;

            public BitmapImage CableCompensationError => Images.ProcessDialogFailure;

            public BitmapImage CableCompensationInitial => Images.ProcessDialogInitial;

            public WaitingImageControl CableCompensationInProgress
            {
                get
                {
                    // The resource must hold a double for this cast to succeed.
                    var inProgressImageSize = (double)InstrumentPanelsResources.Instance["ProcessDialogInProgressImageSize"];
                    // A new spinner control is built on every get, so each access returns a
                    // separate element.
                    return new WaitingImageControl
                    {
                        Height = inProgressImageSize,
                        Width = inProgressImageSize,
                        SpinningImageState = SpinningImageState.Spinning,
                        IsDarkBackground = true
                    };
                }
            }

            public abstract string Title { get; }

            public abstract string Header { get; }

            public abstract string Message { get; }

            public abstract IBooleanViewModelAttribute PerformCableCompensationAttribute { get; }
        }

        #endregion

        #region ShortCableCompensationDialogResources

        private sealed class ShortCableCompensationDialogResources : BaseCableCompensationDialogResources
        {
            // Fields
            private readonly LCMeasurementStrategy _measurementStrategy;
            private readonly IAttributeUpdateStrategy _updateStrategy;

            // Constructor
            public ShortCableCompensationDialogResources(LCMeasurementStrategy measurementStrategy,
                IAttributeUpdateStrategy updateStrategy)
            {
                _measurementStrategy = measurementStrategy;
                _updateStrategy = updateStrategy;
            }

            // Properties
            public override string Title => Strings.ShortCableCompensationWindowTitle;

            public override string Header => Strings.ShortCableCompensation;

            public override string Message => Strings.ShortCableCompensationWarning;

            /// <summary>
            /// Each access creates a new attribute wrapper, so the view model reads this once and
            /// keeps the result.
            /// </summary>
            public override IBooleanViewModelAttribute PerformCableCompensationAttribute =>
                _measurementStrategy.ShouldPerformShortCableCompensation.CreateBooleanViewModelAttribute(_updateStrategy);
        }

        #endregion

        #region OpenCableCompensationDialogResources

        private sealed class OpenCableCompensationDialogResources : BaseCableCompensationDialogResources
        {
            // Fields
            private readonly LCMeasurementStrategy _measurementStrategy;
            private readonly IAttributeUpdateStrategy _updateStrategy;

            // Constructor
            public OpenCableCompensationDialogResources(LCMeasurementStrategy measurementStrategy,
                IAttributeUpdateStrategy updateStrategy)
            {
                _measurementStrategy = measurementStrategy;
                _updateStrategy = updateStrategy;
            }

            // Properties
            public override string Title => Strings.OpenCableCompensationWindowTitle;

            public override string Header => Strings.OpenCableCompensation;

            public override string Message => Strings.OpenCableCompensationWarning;

            /// <summary>
            /// Each access creates a new attribute wrapper, so the view model reads this once and
            /// keeps the result.
            /// </summary>
            public override IBooleanViewModelAttribute PerformCableCompensationAttribute =>
                _measurementStrategy.ShouldPerformOpenCableCompensation.CreateBooleanViewModelAttribute(_updateStrategy);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Delegate event on request close of the dialog view model.
        /// </summary>
        public EventHandler RequestClose { get; set; }

        /// <summary>
        /// Gets or sets the title of the process.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the message to be displayed to the user.
        /// </summary>
        public string Message
        { 
            get 
            { 
                return _message; 
            }
            set
            {
                _message = value;
                NotifyPropertyChanged("Message"); 
            }
        }

        /// <summary>
        /// Gets or sets the header of the process.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Gets the command to invoke on while pressing process.
        /// </summary>
        public ICommand ProcessCommand { get; }

        /// <summary>
        /// Gets the command to move to the next page of the dialog.
        /// </summary>
        public ICommand NextStepCommand { get; } = new RelayCommand(delegate
        {
            // The cable compensation dialog does not have multiple pages.
        });

        /// <summary>
        /// Gets the command to close the dialog.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Gets or sets the messaging image to be displayed in the dialog.
        /// </summary>
        public FrameworkElement ProcessStatusImage
        {
            get
            {
                return _compensationStatusImage;
            }
            set
            {
                _compensationStatusImage = value;
                NotifyPropertyChanged("ProcessStatusImage");
            }
        }

        /// <summary>
        /// Gets the custom control.
        /// </summary>
        public FrameworkElement CustomControl { get; } = new FrameworkElement();

        /// <summary>
        /// Gets a value indicating whether to show custom control or not.
        /// </summary>
        public bool ShowCustomControl { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating background brush of the process status.
        /// </summary>
        public Brush ProcessStatusBackgroundBrush
        {
            get
            {
                return _processStatusBackgroundBrush;
            }
            set
            {
                // Freezing makes the brush read-only, so it cannot be modified after it is
                // assigned here. A null value throws at this check.
                if (value.CanFreeze)
                {
                    value.Freeze();
                }

                _processStatusBackgroundBrush = value;
                NotifyPropertyChanged("ProcessStatusBackgroundBrush");
            }
        }

        /// <summary>
        /// Gets or sets the sate of the process dialog.
        /// </summary>
        public ProcessDialogState ProcessDialogState
        {
            get
            {
                return _processDialogState;
            }
            set
            {
                _processDialogState = value;
                NotifyPropertyChanged("ProcessDialogState");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CableCompensationViewModel"/> class 
        /// used to populate the UI for the cable compensation process dialog.
        /// </summary>
        /// <param name="cableCompensationType">Cable compensation type to create the dialog view model for.</param>
        /// <param name="instrumentViewModel">Instrument view model used to unregister dynamic specifications and attribute action lists.</param>
        /// <param name="measurementStrategy">Measurement strategy containing the instrument supported measurements.</param>
        /// <param name="updateStrategy">Update strategy used to push changes to the session.</param>
        public CableCompensationViewModel(CableCompensationType cableCompensationType,
            IInstrumentViewModel instrumentViewModel, LCMeasurementStrategy measurementStrategy,
            IAttributeUpdateStrategy updateStrategy)
        {
            _compensationType = cableCompensationType;
            _instrumentViewModel = instrumentViewModel;
            _measurementStrategy = measurementStrategy;
            // Any type other than Open gets the short compensation resources.
            if (_compensationType == CableCompensationType.Open)
            {
                _dialogResources = new OpenCableCompensationDialogResources(measurementStrategy, updateStrategy);
            }
            else
            {
                _dialogResources = new ShortCableCompensationDialogResources(measurementStrategy, updateStrategy);
            }
            // Idle is the only state in which ProcessCommand can execute.
            ProcessDialogState = ProcessDialogState.Idle;
            ProcessStatusBackgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogDefaultBackgroundBrush"];

            Title = _dialogResources.Title;
            Header = _dialogResources.Header;
            Message = _dialogResources.Message;
            _compensationImage.Stretch = Stretch.None;
            _compensationImage.Source = _dialogResources.CableCompensationInitial;
            // Sets the field directly, so no property change is raised while the view model is
            // still being built.
            _compensationStatusImage = _compensationImage;
            // Kept in a field because the resources create a new attribute on every read; the
            // command must set the same instance each time.
            _performCableCompensationAttribute = _dialogResources.PerformCableCompensationAttribute;

            // Nothing shown here sets the state back to Idle, so compensation can be started only
            // once for each dialog instance.
            ProcessCommand = new RelayCommand(o =>
            {
                ProcessStatusImage = _dialogResources.CableCompensationInProgress;
                Message = Strings.PerformingCableCompensation;
                ProcessDialogState = ProcessDialogState.Processing;
                // The dialog is switched to the spinner and Processing before the attribute is
                // set, so that state is already shown while the value is pushed.
                _performCableCompensationAttribute.CurrentValue = true;
            }, o => ProcessDialogState == ProcessDialogState.Idle);
            CloseCommand = new RelayCommand(OnRequestClose);

            // Registered for the whole life of the dialog; it is removed only through
            // CloseCommand.
            RegisterAttributeNotificationLists();
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Triggered by the measurement strategy attribute notification.
        /// </summary>
        private void OnPerformCableCompensationChanged()
        {
            Brush backgroundBrush;
            // A null or empty error string counts as success; any other text is shown to the user
            // as the failure message.
            if (string.IsNullOrEmpty(_measurementStrategy.CableCompensationError.CurrentValue))
            {
                Message = Strings.CableCompensationComplete;
                _compensationImage.Source = _dialogResources.CableCompensationSuccess;
                backgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogSuccessBackgroundBrush"];                
            }
            else
            {
                Message = _measurementStrategy.CableCompensationError.CurrentValue;
                _compensationImage.Source = _dialogResources.CableCompensationError;
                backgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogErrorBackgroundBrush"];
            }

            // Replaces the spinner with the shared image, whose Source was set just above.
            ProcessStatusImage = _compensationImage;
            // Processed keeps ProcessCommand disabled, so the result stays on screen until the
            // dialog is closed.
            ProcessDialogState = ProcessDialogState.Processed;
            ProcessStatusBackgroundBrush = backgroundBrush;
        }

        /// <summary>
        /// Triggered on close command.
        /// </summary>
        /// <param name="obj">Not used.</param>
        private void OnRequestClose(object obj)
        {
            // Notifications are removed before RequestClose is raised, so
            // OnPerformCableCompensationChanged is not called for this dialog after it closes.
            UnregisterAttributeNotificationLists();
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Unregisters the attribute notifications.
        /// </summary>
        private void UnregisterAttributeNotificationLists()
        {
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }

        /// <summary>
        /// Registers the attribute notifications upon creation of the cable compensation dialog.
        /// </summary>
        private void RegisterAttributeNotificationLists()
        {
            // A new list is created on each registration; UnregisterAttributeNotificationLists
            // removes only the list kept in this field.
            _attributeActionList =
                AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            // Only the attribute for this dialog's compensation type is watched; any type other
            // than Open watches the short attribute, matching the resources chosen in the
            // constructor.
            if (_compensationType == CableCompensationType.Open)
            {
                _attributeActionList.Add(_measurementStrategy.ShouldPerformOpenCableCompensation,
                    OnPerformCableCompensationChanged);
            }
            else
            {
                _attributeActionList.Add(_measurementStrategy.ShouldPerformShortCableCompensation,
                    OnPerformCableCompensationChanged);
            }
            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        #endregion
    }
}
