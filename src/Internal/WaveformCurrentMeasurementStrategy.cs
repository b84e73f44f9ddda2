using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Encapsulates measurement strategy specific to current on the waveform measurement
    /// </summary>
    sealed class WaveformCurrentMeasurementStrategy : BaseMeasurementStrategy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformCurrentMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="deviceCapabilities">An instance implementing <see cref="IDeviceCapabilities"/>.</param>
        /// <param name="channel">The owning <see cref="Channel"/>.</param>
        internal WaveformCurrentMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformCurrentMeasurementStrategy"/> class.
        /// </summary>
        /// <param name="clone">The <see cref="WaveformCurrentMeasurementStrategy"/> instance to clone.</param>
        internal WaveformCurrentMeasurementStrategy(WaveformCurrentMeasurementStrategy clone) : base(clone) { }

        /// <summary>
        /// Gets units suffix.
        /// </summary>
        public override string UnitsSuffix => InstrumentFramework.Resources.Strings.AmpsLabel;

        /// <summary>
        /// Gets measurement name.
        /// </summary>
        public override string MeasurementName => Resources.Strings.WaveformCurrent;

        /// <summary>
        /// Gets measurement icon.
        /// </summary>
        public override BitmapImage MeasurementIcon => Resources.Images.waveformcurrent_16x16;

        /// <summary>
        /// Gets the measurement type.
        /// </summary>
        /// <value>The measurement type.</value>
        public override MeasurementType MeasurementType => Dmm.MeasurementType.WaveformCurrent;

        /// <summary>
        /// Gets base measurement type.
        /// </summary>
        public override string BaseMeasurementType => Resources.Strings.LabelForCurrent;

        /// <summary>
        /// Gets the supported metric prefixes for this strategy.
        /// </summary>
        /// <value>The supported metric prefixes.</value>
        public override IEnumerable<Converters.MetricPrefix> SupportedMetricPrefixes =>
            new List<Converters.MetricPrefix> { Converters.MetricPrefix.Micro, Converters.MetricPrefix.Milli, Converters.MetricPrefix.None, Converters.MetricPrefix.Kilo, Converters.MetricPrefix.Mega };

        /// <summary>
        /// Gets a value indicating whether this strategy is supported in standalone mode.
        /// </summary>
        /// <value><c>true</c> if supported in standalone mode; otherwise, <c>false</c> if not supported.</value>
        public override bool SupportedInStandaloneMode => false;

        /// <summary>
        /// Gets a value indicating whether this strategy is supported in Control Mode.
        /// </summary>
        /// <value><c>true</c> if this measurement is supported in Control Mode; otherwise, <c>false</c> if not supported.</value>
        public override bool SupportedInControlMode => false;

        /// <summary>
        /// Gets a value indicating whether supports digits of resolution.
        /// </summary>
        /// <value>A value indicating whether it supports digits of resolution.</value>
        public override bool SupportsDigitsOfResolution => false;

        /// <summary>
        /// Gets a value indicating whether supports auto-zero.
        /// </summary>
        /// <value><c>true</c> if supports auto-zero, false if not supported.</value>
        protected override bool SupportsAutoZero => false;

        /// <summary>
        /// Gets a value indicating whether the measurement supports ADC calibration.
        /// </summary>
        /// <value><c>true</c> if supports ADC calibration, false if not supported.</value>
        protected override bool SupportsADCCalibration => false;

        /// <summary>
        /// Gets a value indicating whether the measurement supports DC noise rejection.
        /// </summary>
        /// <value><c>true</c> if supports DC noise rejection, false if not supported.</value>
        protected override bool SupportsDcNoiseRejection => true;

        /// <summary>
        /// Gets a value indicating whether the measurement supports number of averages.
        /// </summary>
        /// <value><c>true</c> if supports number of averages, false if not supported.</value>
        protected override bool SupportsNumberOfAverages => false;

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>An instance of <see cref="BaseMeasurementStrategy"/></returns>
        public override BaseMeasurementStrategy Clone()
        {
            // The copy constructor only forwards to the base; this strategy keeps no state of its
            // own to copy.
            return new WaveformCurrentMeasurementStrategy(this);
        }

        /// <inheritdoc />
        public override IEnumAttribute<double> CreateRangeAttribute()
        {
            // Waveform current has no selectable range. That is why the requested and actual range
            // members below return null and the range updates do nothing.
            return CreateUnsupportedRangeAttribute();
        }

        /// <summary>
        /// Update the actual range of the measurement.
        /// </summary>
        /// <param name="readbackValue">The readback value queried from the instrument.</param>
        /// <param name="actualRange">Current actual range.</param>
        /// <param name="actualVoltageRangeForFrequency">Actual voltage range at the current frequency.</param>
        public override void UpdateActualRange(double readbackValue, double actualRange, double actualVoltageRangeForFrequency)
        {
        }

        /// <summary>
        /// Query configuration for the specified measurement strategy.
        /// </summary>
        /// <param name="driverOperations">A <see cref="IDriverOperations"/> instance to query.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="attributeSetter">The <see cref="BatchedAttributeSetter"/> that applies the queried values.</param>
        public override void Query(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
        }

        /// <summary>
        /// Configures the specified measurement strategy.
        /// </summary>
        /// <param name="driverOperations">A <see cref="IDriverOperations"/> instance to configure.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="updateInformation"><see cref="IUpdateInformation"/> used to decide what to configure.</param>
        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
        }

        /// <summary>
        /// Gets the default display format for the current measurement.
        /// </summary>
        /// <param name="metricPrefix">Metric prefix for the current measurement.</param>
        /// <param name="numberOfDigitsBeforeDecimal">Number of digits to display before the decimal.</param>
        /// <param name="numberOfDigitsAfterDecimal">Number of digits to display after the decimal.</param>
        public override void GetMeasurementDisplayFormat(out Converters.MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            // Mega must stay one of the prefixes in SupportedMetricPrefixes.
            metricPrefix = Converters.MetricPrefix.Mega;
            // Three digits before and three after the decimal point in Mega cover magnitudes up to
            // 999.999 M. The step is 0.001 M, which is 1000 A.
            numberOfDigitsBeforeDecimal = 3;
            numberOfDigitsAfterDecimal = 3;
        }

        /// <summary>
        /// Collect measurement specific attributes.
        /// </summary>
        /// <returns>Collection of attributes.</returns>
        public override IEnumerable<IAttribute> CollectSynchronizedMeasurementSpecificAttributes()
        {
            // A new empty list on each call, so no measurement specific attributes are
            // synchronized for this measurement.
            return new List<IAttribute>();
        }

        /// <inheritdoc />
        public override IEnumerable<IAttribute> AttributesCausingNullOffsetReset()
        {
            // Empty, so no attribute change of this strategy resets the null offset.
            return Enumerable.Empty<IAttribute>();
        }

        /// <inheritdoc />
        public override IViewModelAttribute GetViewModelAttributeForRequestedRange(IViewModelAttributeBuilder builder)
        {
            // No range, so there is no requested range view model attribute. Callers receive null
            // and must handle it.
            return null;
        }

        ///<inheritdoc />
        public override IAttributeDisplayInformation GetAttributeDisplayInformationForRequestedRange(string channel)
        {
            // Returns null for the same reason: there is no requested range to display for any
            // channel.
            return null;
        }

        /// <inheritdoc />
        public override IViewModelAttribute GetViewModelAttributeForActualRange(IViewModelAttributeBuilder builder)
        {
            // Returns null because no actual range is tracked. UpdateActualRange does nothing.
            return null;
        }

        /// <inheritdoc />
        public override IAttributeDisplayInformation GetAttributeDisplayInformationForActualRange(string channel)
        {
            // Returns null because no actual range is tracked to display for any channel.
            return null;
        }

        /// <summary>
        /// Exchange configuration data using the lexicon provided.
        /// </summary>
        /// <param name="lexicon">The lexicon containing the data.</param>
        /// <param name="container">The JSON container to hold the data.</param>
        /// <param name="export">Indicates if the data is being exported or imported.</param>
        public override void ExchangeChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
        }

        /// <summary>
        /// Overrides the method <see cref="BaseMeasurementStrategy.AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder)" />
        /// </summary>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <summary>
        /// Overrides the method <see cref="BaseMeasurementStrategy.AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder)" />
        /// </summary>
        public override void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }

        /// <inheritdoc />
        public override RangeViewModel CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            // Returns null because there is no range to build a view model for. Callers must check
            // for null.
            return null;
        }
    }
}
