using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Document.Design;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.Shell;
using Strings = NationalInstruments.InstrumentFramework.Dmm.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Contains the logic used for LC measurement strategies.
    /// </summary>
    /// <seealso cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy" />
    internal abstract class LCMeasurementStrategy : BaseMeasurementStrategy
    {
        /// <summary>
        /// This is the "g" standard format, a short date followed by a short time, and it is
        /// rendered in the current culture.
        /// </summary>
        private const string DateTimeFormat = "g";

        /// <inheritdoc/>
        public abstract override IEnumerable<MetricPrefix> SupportedMetricPrefixes { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LCMeasurementStrategy" /> class.
        /// </summary>
        /// <param name="deviceCapabilities">Object that gives access to the current device's capabilities.</param>
        /// <param name="channel">The channel related to this measurement.</param>
        public LCMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
            : base(deviceCapabilities, channel)
        {
            // The base constructor has already run, so DeviceCapabilities and SourceIdInfo are
            // available for the default count.
            NumberOfLcMeasurementsToAverage = CreateNumberOfLcMeasurementsToAverage();
            // The coefficients start at the invalid value, so the configure checkboxes stay locked
            // until a compensation succeeds.
            Conductance = CreateCableCompensationCoefficientAttribute("Dmm.Channel.Conductance");
            Susceptance = CreateCableCompensationCoefficientAttribute("Dmm.Channel.Susceptance");
            Resistance = CreateCableCompensationCoefficientAttribute("Dmm.Channel.Resistance");
            Reactance = CreateCableCompensationCoefficientAttribute("Dmm.Channel.Reactance");
            ShouldPerformOpenCableCompensation = CreatePerformCableCompensationAttribute("Dmm.Channel.PerformOpenCompensation");
            ShouldPerformShortCableCompensation = CreatePerformCableCompensationAttribute("Dmm.Channel.PerformShortCompensation");
            ShouldConfigureOpenCompensation = CreateConfigureCableCompensationAttribute("Dmm.Channel.ConfigureOpenCompensation");
            ShouldConfigureShortCompensation = CreateConfigureCableCompensationAttribute("Dmm.Channel.ConfigureShortCompensation");
            CableCompensationError = CreateCableCompensationErrorAttribute();
            OpenCableCompensationDate = CreateCableCompensationDateAttribute("Dmm.Channel.OpenCompensationDate");
            ShortCableCompensationDate = CreateCableCompensationDateAttribute("Dmm.Channel.ShortCompensationDate");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LCMeasurementStrategy" /> class as a clone of another instance.
        /// </summary>
        /// <param name="clone">The instance to be cloned.</param>
        public LCMeasurementStrategy(LCMeasurementStrategy clone)
            : base(clone)
        {
            // Every attribute assigned in the other constructor must also be duplicated here. A
            // get-only property missed in either constructor stays null on that path.
            NumberOfLcMeasurementsToAverage = clone.NumberOfLcMeasurementsToAverage.Duplicate();
            Conductance = clone.Conductance.Duplicate();
            Susceptance = clone.Susceptance.Duplicate();
            Resistance = clone.Resistance.Duplicate();
            Reactance = clone.Reactance.Duplicate();
            ShouldPerformOpenCableCompensation = clone.ShouldPerformOpenCableCompensation.Duplicate();
            ShouldPerformShortCableCompensation = clone.ShouldPerformShortCableCompensation.Duplicate();
            ShouldConfigureOpenCompensation = clone.ShouldConfigureOpenCompensation.Duplicate();
            ShouldConfigureShortCompensation = clone.ShouldConfigureShortCompensation.Duplicate();
            CableCompensationError = clone.CableCompensationError.Duplicate();
            OpenCableCompensationDate = clone.OpenCableCompensationDate.Duplicate();
            ShortCableCompensationDate = clone.ShortCableCompensationDate.Duplicate();
        }

        /// <summary>
        /// Gets a value indicating whether this strategy supports digits of resolution.
        /// </summary>
        /// <value><see langword="true" /> if this strategy supports digits of resolution.</value>
        public override bool SupportsDigitsOfResolution
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the attribute that corresponds to the number of LC measurements to average.
        /// </summary>
        /// <value>The attribute that corresponds to the number of LC measurements to average.</value>
        public IIntegerAttribute NumberOfLcMeasurementsToAverage { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the conductance in siemens to use as a cable compensation value.
        /// </summary>
        /// <value>The attribute that corresponds to the conductance in siemens to use as a cable compensation value.</value>
        public IDoubleAttribute Conductance { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the susceptance in siemens to use as a cable compensation value.
        /// </summary>
        /// <value>The attribute that corresponds to the susceptance in siemens to use as a cable compensation value.</value>
        public IDoubleAttribute Susceptance { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the resistance in ohms to use as a cable compensation value.
        /// </summary>
        /// <value>The attribute that corresponds to the resistance in ohms to use as a cable compensation value.</value>
        public IDoubleAttribute Resistance { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the reactance in ohms to use as a cable compensation value.
        /// </summary>
        /// <value>The attribute that corresponds to the reactance in ohms to use as a cable compensation value.</value>
        public IDoubleAttribute Reactance { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the date the user last performed open cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to the date the user last performed open cable compensation.</value>
        public IStringAttribute OpenCableCompensationDate { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the date the user last performed short cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to the date the user last performed short cable compensation.</value>
        public IStringAttribute ShortCableCompensationDate { get; }

        /// <summary>
        /// Gets the attribute that corresponds to whether the user should perform open cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to whether the user should perform open cable compensation.</value>
        public IBooleanAttribute ShouldPerformOpenCableCompensation { get; }

        /// <summary>
        /// Gets the attribute that corresponds to whether the user should perform short cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to whether the user should perform short cable compensation.</value>
        public IBooleanAttribute ShouldPerformShortCableCompensation { get; }

        /// <summary>
        /// Gets the attribute that corresponds to the error message for cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to the error message for cable compensation.</value>
        public IStringAttribute CableCompensationError { get; }

        /// <summary>
        /// Gets the attribute that corresponds to whether the user should configure open cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to whether the user should configure open cable compensation.</value>
        public IBooleanAttribute ShouldConfigureOpenCompensation { get; }

        /// <summary>
        /// Gets the attribute that corresponds to whether the user should configure short cable compensation.
        /// </summary>
        /// <value>The attribute that corresponds to whether the user should configure short cable compensation.</value>
        public IBooleanAttribute ShouldConfigureShortCompensation { get; }

        /// <inheritdoc cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy.SupportsAutoZero" />
        protected override bool SupportsAutoZero
        {
            get { return false; }
        }

        /// <inheritdoc cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy.SupportsADCCalibration" />
        protected override bool SupportsADCCalibration
        {
            get { return false; }
        }

        /// <inheritdoc cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy.SupportsDcNoiseRejection" />
        protected override bool SupportsDcNoiseRejection
        {
            get { return false; }
        }

        /// <inheritdoc cref="NationalInstruments.InstrumentFramework.Dmm.Internal.BaseMeasurementStrategy.SupportsNumberOfAverages" />
        protected override bool SupportsNumberOfAverages
        {
            get { return false; }
        }

        /// <summary>
        /// Adds the tier two view model attributes for cable compensation.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="openCompensationButtonFactory">The open compensation button factory.</param>
        /// <param name="shortCompensationButtonFactory">The short compensation button factory.</param>
        public void AddTierTwoCableCompensationViewModelAttributes(TierTwoViewModelAttributeBuilder builder, VisualFactory openCompensationButtonFactory, VisualFactory shortCompensationButtonFactory)
        {
            // The open group is laid out above the short group.
            AddCableCompensationViewModelAttributesToTierTwoWindow(builder, CableCompensationType.Open, openCompensationButtonFactory);
            AddCableCompensationViewModelAttributesToTierTwoWindow(builder, CableCompensationType.Short, shortCompensationButtonFactory);
        }

        /// <inheritdoc />
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // The count is shown under the number-of-averages label, while
            // SupportsNumberOfAverages reports false for this strategy.
            builder.AddItem(NumberOfLcMeasurementsToAverage.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.NumberOfAverages));
        }

        /// <summary>
        /// Adds the cable compensation view model attributes to the tier two window.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="cableCompensationType">The cable compensation type.</param>
        /// <param name="cableCompensationButtonFactory">The cable compensation button factory.</param>
        public void AddCableCompensationViewModelAttributesToTierTwoWindow(TierTwoViewModelAttributeBuilder builder, CableCompensationType cableCompensationType, VisualFactory cableCompensationButtonFactory)
        {
            // Any type other than Open, including OpenAndShort and None, is treated as Short in
            // this method.
            string groupLabel = cableCompensationType == CableCompensationType.Open
                ? Strings.OpenCableCompensation
                : Strings.ShortCableCompensation;

            using (builder.AddGroup(groupLabel))
            {
                var configureCompensationViewModelAttribute = (cableCompensationType == CableCompensationType.Open
                        ? ShouldConfigureOpenCompensation
                        : ShouldConfigureShortCompensation)
                    .CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty);
                // The view model attribute is created once, outside the factory. Each control the
                // factory builds binds to that same instance.
                builder.AddCustomItem(new CustomVisualFactory(() =>
                {
                    var element = configureCompensationViewModelAttribute.GetViewModelControlForSettingsPanel();
                    element.HorizontalAlignment = HorizontalAlignment.Right;
                    // The negative top margin of one tier-two row height pulls the right-aligned
                    // checkbox up into the row above it.
                    element.Margin = new Thickness(0, -1 * (double)InstrumentPanelsResources.Instance["TierTwoRowMaxHeight"], 0, 0);
                    return element;
                }));

                var cableCompensationDateAttribute = cableCompensationType == CableCompensationType.Open
                    ? OpenCableCompensationDate
                    : ShortCableCompensationDate;
                builder.AddItem(cableCompensationDateAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LastPerformed));
                // The Auto row height sizes the row to the button the factory returns.
                builder.AddCustomItem(cableCompensationButtonFactory, GridLength.Auto);
            }
        }

        /// <summary>
        /// Adds the cable compensation view model attributes to the tier two popup.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="cableCompensationType">The cable compensation type.</param>
        /// <param name="cableCompensationButtonFactory">The cable compensation button factory.</param>
        public void AddCableCompensationViewModelAttributesToTierTwoPopup(TierTwoViewModelAttributeBuilder builder, CableCompensationType cableCompensationType, VisualFactory cableCompensationButtonFactory)
        {
            var groupLabel = cableCompensationType == CableCompensationType.Open
                ? Strings.OpenCableCompensation
                : Strings.ShortCableCompensation;

            builder.AddCustomItem(new CustomVisualFactory(() =>
            {
                var groupLabelTextBlock = new TextBlock
                {
                    Text = groupLabel,
                    Style = (Style)InstrumentPanelsResources.Instance["TierTwoGroupLabelStyle"]
                };
                // Here the view model attribute is created inside the factory, so each build of
                // the popup row gets its own.
                var configureCompensationViewModelAttribute = (cableCompensationType == CableCompensationType.Open
                        ? ShouldConfigureOpenCompensation
                        : ShouldConfigureShortCompensation)
                    .CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty);
                var element = configureCompensationViewModelAttribute.GetViewModelControlForSettingsPanel();
                element.Margin = new Thickness((double)InstrumentPanelsResources.Instance["NarrowMarginOrPadding"], 0, 0, 0);
                element.VerticalAlignment = VerticalAlignment.Top;

                // In the popup the label and checkbox sit side by side in one row, in place of the
                // group used by the window layout.
                var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
                stackPanel.Children.Add(groupLabelTextBlock);
                stackPanel.Children.Add(element);

                return stackPanel;
            }));
            var cableCompensationDateAttribute = cableCompensationType == CableCompensationType.Open
                    ? OpenCableCompensationDate
                    : ShortCableCompensationDate;
            builder.AddItem(cableCompensationDateAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LastPerformed));
            builder.AddCustomItem(cableCompensationButtonFactory, GridLength.Auto);
        }

        /// <inheritdoc />
        public override void QueryAdvancedOptions(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            // The base options are queried before the LC count is added to the same batch.
            base.QueryAdvancedOptions(driverOperations, sourceName, attributeSetter);

            // The driver reports the count as a long, which is stored in the integer attribute.
            attributeSetter.QueryAndAddAction<long>(
                driverOperations.QueryNumberOfLcMeasurementsToAverage,
                sourceName,
                NumberOfLcMeasurementsToAverage);
        }

        /// <inheritdoc />
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            base.ExchangeChannelConfiguration(lexicon, container, export);

            var dmmLexicon = (ConfigurationLexicon)lexicon;
            // This cast requires the lexicon to be a ConfigurationLexicon, and anything else
            // throws InvalidCastException. The same calls serve import and export, as chosen by
            // the export flag.
            lexicon.ExchangeConfiguration(container, dmmLexicon.NumberOfLcMeasurementsToAverage, NumberOfLcMeasurementsToAverage, export);
            // The dates and coefficients travel with the configuration, but the perform, configure
            // and error attributes do not.
            lexicon.ExchangeConfiguration(container, dmmLexicon.OpenCableCompensationDate, OpenCableCompensationDate, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.ShortCableCompensationDate, ShortCableCompensationDate, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.Conductance, Conductance, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.Susceptance, Susceptance, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.Resistance, Resistance, export);
            lexicon.ExchangeConfiguration(container, dmmLexicon.Reactance, Reactance, export);
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // Base attributes come first. The four coefficient attributes are not in this list.
            var synchronizedAttributes = new List<IAttribute>();
            synchronizedAttributes.AddRange(base.CollectSynchronizedMeasurementSpecificAttributes());
            synchronizedAttributes.Add(NumberOfLcMeasurementsToAverage);
            synchronizedAttributes.Add(ShouldPerformOpenCableCompensation);
            synchronizedAttributes.Add(ShouldPerformShortCableCompensation);
            synchronizedAttributes.Add(ShouldConfigureOpenCompensation);
            synchronizedAttributes.Add(ShouldConfigureShortCompensation);
            synchronizedAttributes.Add(OpenCableCompensationDate);
            synchronizedAttributes.Add(ShortCableCompensationDate);
            synchronizedAttributes.Add(CableCompensationError);
            return synchronizedAttributes;
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            // Changing any of these resets the null offset. The dates, coefficients and error text
            // are not included.
            var attributesCausingReset = new List<IAttribute>
            {
                NumberOfLcMeasurementsToAverage,
                ShouldPerformOpenCableCompensation,
                ShouldPerformShortCableCompensation,
                ShouldConfigureOpenCompensation,
                ShouldConfigureShortCompensation
            };
            attributesCausingReset.AddRange(base.AttributesCausingNullOffsetReset());
            return attributesCausingReset;
        }

        /// <summary>
        /// Updates the cable compensation control status of the front panel.
        /// </summary>
        public void UpdateCompensationControlStatus()
        {
            // Open compensation is judged by Conductance alone and short by Resistance alone. This
            // holds because reset and perform always write each coefficient pair together.
            if (Conductance.CurrentValue == Constants.InvalidCableCompensationValue)
            {
                DisableCompensationControl(CableCompensationType.Open);
            }

            if (Resistance.CurrentValue == Constants.InvalidCableCompensationValue)
            {
                DisableCompensationControl(CableCompensationType.Short);
            }
        }

        /// <inheritdoc />
        protected override IEnumerable<IAttributeDisplayInformation> CollectMeasurementSpecificAttributesForTestStandExport(string channel)
        {
            // The configure flags are reported as whether each compensation was applied, next to
            // its last-performed date.
            return new IAttributeDisplayInformation[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(NumberOfLcMeasurementsToAverage.FormattedValueWithUnits, Strings.NumberOfAverages, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ShouldConfigureOpenCompensation.CurrentValueAsString, Strings.OpenCableCompensationApplied, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OpenCableCompensationDate.CurrentValue, Strings.OpenCableCompensationDate, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ShouldConfigureShortCompensation.CurrentValueAsString, Strings.ShortCableCompensationApplied, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ShortCableCompensationDate.CurrentValue, Strings.ShortCableCompensationDate, channel),
            };
        }

        /// <inheritdoc />
        protected override IEnumerable<IAttribute> MeasurementSpecificCustomDigitsOfResolutionAttributes()
        {
            // Only the averaging count is listed here.
            return new List<IAttribute>
            {
                NumberOfLcMeasurementsToAverage
            };
        }

        /// <inheritdoc />
        protected override void ConfigureAdvancedOptions(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            base.ConfigureAdvancedOptions(driverOperations, sourceName, updateInformation);

            // The averaging count is sent on every configure, before any compensation is performed
            // in this pass.
            driverOperations.ConfigureNumberOfLcMeasurementsToAverage(sourceName, NumberOfLcMeasurementsToAverage.CurrentValue);

            // Stored coefficients are discarded when an attribute listed in
            // AttributesCausingCompensationReset changed in this update. This runs before
            // UpdateCompensationControlStatus, so the reset invalid values lock the configure
            // checkboxes in the same pass.
            if (AttributesCausingCompensationReset().Any(attribute => updateInformation.ChangedDriverAttributes.Contains(attribute)))
            {
                ResetCompensationAttributes();
            }

            // This only ever marks the configure flags read-only. They become writable again only
            // inside a successful Perform*CableCompensation call, through UpdateReadWriteAccess.
            UpdateCompensationControlStatus();

            if (ShouldPerformOpenCableCompensation.CurrentValue)
            {
                PerformOpenCableCompensation(driverOperations, sourceName);
            }

            if (ShouldPerformShortCableCompensation.CurrentValue)
            {
                PerformShortCableCompensation(driverOperations, sourceName);
            }

            // This must stay after both perform steps, so it sees the configure flags and
            // coefficients they just set. When neither flag is set, the compensation type is still
            // sent as None.
            ConfigureCableCompensation(driverOperations, sourceName);
        }

        private void ResetCompensationAttributes()
        {
            // Reset clears the configure flags but not the perform flags. A perform requested in
            // the same update still runs afterwards and repopulates its pair.
            ShouldConfigureOpenCompensation.CurrentValue = false;
            ShouldConfigureShortCompensation.CurrentValue = false;

            Conductance.CurrentValue = Constants.InvalidCableCompensationValue;
            Susceptance.CurrentValue = Constants.InvalidCableCompensationValue;
            Resistance.CurrentValue = Constants.InvalidCableCompensationValue;
            Reactance.CurrentValue = Constants.InvalidCableCompensationValue;

            // This is the same NotAvailable text the date attributes start with, so a reset
            // channel looks like a new one.
            OpenCableCompensationDate.CurrentValue = NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable;
            ShortCableCompensationDate.CurrentValue = NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable;
        }

        private IIntegerAttribute CreateNumberOfLcMeasurementsToAverage()
        {
            // The default comes from the device for this source. Set values are limited to the
            // Min/Max constants.
            int defaultNumberOfMeasurements = DeviceCapabilities.NumberOfLcMeasurementsToAverageForSource(SourceIdInfo);
            return AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource("Dmm.Channel.NumberOfLcMeasurementsToAverage"),
                UnitsFactory.CreateIntegerUnits(Converters.Units.None),
                minimumValue: Constants.MinNumberOfLcMeasurementstoAverage,
                maximumValue: Constants.MaxNumberOfLcMeasurementstoAverage,
                defaultValue: defaultNumberOfMeasurements);
        }

        private void PerformOpenCableCompensation(IDriverOperations driverOperations, string sourceName)
        {
            // These start at the invalid value. The attributes are only written after the driver
            // call returns, so an exception never stores them.
            double conductance = Constants.InvalidCableCompensationValue;
            double susceptance = Constants.InvalidCableCompensationValue;
            try
            {
                driverOperations.PerformOpenCableCompensation(sourceName, out conductance, out susceptance);
                Conductance.CurrentValue = conductance;
                Susceptance.CurrentValue = susceptance;

                // The date is stored as culture-formatted display text and is never parsed back. A
                // channel exported under one culture shows its date in that culture's format.
                OpenCableCompensationDate.CurrentValue = DateTime.Now.ToString(DateTimeFormat, CultureInfo.CurrentCulture);

                // In order to write the value "Should Configure Open Cable Compensation" to be true, we need to ensure it is enabled.
                ShouldConfigureOpenCompensation.UpdateReadWriteAccess();
                ShouldConfigureOpenCompensation.CurrentValue = true;

                // A successful run clears any error left by an earlier failed attempt.
                CableCompensationError.CurrentValue = string.Empty;
                // The perform flag works as a one-shot trigger and is cleared on success and
                // failure alike. Left true, every later configure would run compensation again.
                ShouldPerformOpenCableCompensation.CurrentValue = false;
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                // The driver's message is kept for display. An empty string means no error, as set
                // on success.
                CableCompensationError.CurrentValue = e.Message;
                // On failure the coefficients, date and configure flag keep their previous values.
                // Only the error text changes, and nothing is rethrown, so
                // ConfigureCableCompensation still runs.
                ShouldPerformOpenCableCompensation.CurrentValue = false;
            }
        }

        private void PerformShortCableCompensation(IDriverOperations driverOperations, string sourceName)
        {
            double resistance = Constants.InvalidCableCompensationValue;
            double reactance = Constants.InvalidCableCompensationValue;
            try
            {
                driverOperations.PerformShortCableCompensation(sourceName, out resistance, out reactance);
                Resistance.CurrentValue = resistance;
                Reactance.CurrentValue = reactance;

                ShortCableCompensationDate.CurrentValue = DateTime.Now.ToString(DateTimeFormat, CultureInfo.CurrentCulture);

                // As for open compensation, the flag may have been made read-only while the
                // coefficient was invalid. It must be re-enabled before it can be set to true.
                ShouldConfigureShortCompensation.UpdateReadWriteAccess();
                ShouldConfigureShortCompensation.CurrentValue = true;

                CableCompensationError.CurrentValue = string.Empty;
                ShouldPerformShortCableCompensation.CurrentValue = false;
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                CableCompensationError.CurrentValue = e.Message;
                ShouldPerformShortCableCompensation.CurrentValue = false;
            }
        }

        private void ConfigureCableCompensation(IDriverOperations driverOperations, string sourceName)
        {
            // Both flags set means OpenAndShort, with both coefficient pairs sent. A single flag
            // sends only its own pair, and the checks run in this order of precedence.
            if (ShouldConfigureOpenCompensation.CurrentValue && ShouldConfigureShortCompensation.CurrentValue)
            {
                driverOperations.ConfigureCableCompensationType(sourceName, CableCompensationType.OpenAndShort);
                driverOperations.ConfigureOpenCableCompensationCoefficients(sourceName, Conductance.CurrentValue, Susceptance.CurrentValue);
                driverOperations.ConfigureShortCableCompensationCoefficients(sourceName, Resistance.CurrentValue, Reactance.CurrentValue);
            }
            else if (ShouldConfigureOpenCompensation.CurrentValue)
            {
                driverOperations.ConfigureCableCompensationType(sourceName, CableCompensationType.Open);
                driverOperations.ConfigureOpenCableCompensationCoefficients(sourceName, Conductance.CurrentValue, Susceptance.CurrentValue);
            }
            else if (ShouldConfigureShortCompensation.CurrentValue)
            {
                driverOperations.ConfigureCableCompensationType(sourceName, CableCompensationType.Short);
                driverOperations.ConfigureShortCableCompensationCoefficients(sourceName, Resistance.CurrentValue, Reactance.CurrentValue);
            }
            else
            {
                driverOperations.ConfigureCableCompensationType(sourceName, CableCompensationType.None);
            }
        }

        private void DisableCompensationControl(CableCompensationType compensationType)
        {
            // Any value other than Open locks the short flag.
            if (compensationType == CableCompensationType.Open)
            {
                ShouldConfigureOpenCompensation.MarkReadOnly();
            }
            else
            {
                ShouldConfigureShortCompensation.MarkReadOnly();
            }
        }

        private IEnumerable<IAttribute> AttributesCausingCompensationReset()
        {
            // Only a change of RequestedRange invalidates the measured coefficients. Add
            // attributes here if a change to them makes stored open/short values meaningless.
            return new List<IAttribute> { RequestedRange };
        }

        /// <summary>
        /// The perform flags start false, so compensation runs only when explicitly requested.
        /// </summary>
        private IBooleanAttribute CreatePerformCableCompensationAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource(helpIdentifier),
                defaultValue: false);
        }

        /// <summary>
        /// The configure flags start false, so compensation type None is sent until a flag is set.
        /// </summary>
        private IBooleanAttribute CreateConfigureCableCompensationAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource(helpIdentifier),
                defaultValue: false);
        }

        private IDoubleAttribute CreateCableCompensationCoefficientAttribute(string helpIdentifier)
        {
            // The full double range is allowed so any value returned by the driver can be stored.
            // Unlike the flags, these stay writable in monitor mode.
            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource(helpIdentifier),
                UnitsFactory.CreateMetricUnits(Converters.Units.None),
                minimumValue: double.MinValue,
                maximumValue: double.MaxValue,
                defaultValue: Constants.InvalidCableCompensationValue);
        }

        private IStringAttribute CreateCableCompensationDateAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateStringAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource(helpIdentifier),
                NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable);
        }

        private IStringAttribute CreateCableCompensationErrorAttribute()
        {
            // The error text starts empty, which means no error.
            return AttributeFactory.CreateStringAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.ConfigureOnSet,
                new HelpSource("Dmm.Channel.CableCompensationError"),
                string.Empty);
        }
    }
}
