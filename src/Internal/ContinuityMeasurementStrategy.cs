using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Continuity is measured as a two-wire resistance with auto range off and a fixed range. A
    /// reading counts as continuous when it falls below a percentage of the actual range.
    /// </summary>
    internal sealed class ContinuityMeasurementStrategy : BaseMeasurementStrategy
    {
        /// <summary>
        /// Evaluates to 0.1, which is passed as the fixed range in Configure.
        /// </summary>
        private const double ResistanceRangeForContinuityMeasurement = 100.0 / 1000;

        public ContinuityMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel)
          : base(deviceCapabilities, channel)
        {
        }

        /// <summary>
        /// Creates a copy of the ContinuityMeasurementStrategy object.
        /// </summary>
        /// <param name="clone">The object being cloned.</param>
        public ContinuityMeasurementStrategy(ContinuityMeasurementStrategy clone)
          : base(clone)
        {
        }

        #region MeasurementStrategy Overrides

        public override string BaseMeasurementType => Strings.LabelForResistance;

        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix>
        {
           MetricPrefix.Kilo,
        };

        public override string UnitsSuffix => string.Empty;

        public override string MeasurementName => Strings.Continuity;

        public override BitmapImage MeasurementIcon => Images.continuity_16x16;

        /// <summary>
        /// The driver is configured as TwoWireResistance. Only configuration exchange sees
        /// Continuity.
        /// </summary>
        public override MeasurementType MeasurementType => MeasurementType.TwoWireResistance;

        /// <summary>
        /// When using Continuity as monitor mode, only TwoWireResistance measurement type is sent to driver for configuring.
        /// To send measurement type as continuity for information exchange , this will be used so that driver properties are generated correctly.
        /// </summary>
        public override MeasurementType MeasurementTypeForInformationExchange => MeasurementType.Continuity;

        public override bool SupportsDigitsOfResolution => true;

        public override bool SupportedInMonitorMode => false;

        /// <summary>
        /// Gets a value indicating whether a client an set the monitor mode to continuity in control mode.
        /// </summary>
        public override bool SupportedInControlMode => false;

        protected override bool SupportsAutoZero => false;

        protected override bool SupportsADCCalibration => false;

        protected override bool SupportsDcNoiseRejection => false;

        protected override bool SupportsNumberOfAverages => false;

        /// <summary>
        /// Clones the measurement strategy.
        /// </summary>
        public override BaseMeasurementStrategy Clone() => new ContinuityMeasurementStrategy(this);

        /// <summary>
        /// Configures the measurement strategy.
        /// </summary>
        /// <param name="driverOperations">The driver operations.</param>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="updateInformation">The update information.</param>
        public override void Configure(IDriverOperations driverOperations, string sourceName, IUpdateInformation updateInformation)
        {
            // Configure overwrites digits of resolution with the first value the device lists for
            // TwoWireResistance, so any earlier selection is discarded. An empty list gives the
            // default value.
            DigitsOfResolution.CurrentValue = DeviceCapabilities.CapabilitiesForMeasurement(SourceIdInfo)[MeasurementType].DigitsOfResolution.FirstOrDefault();

            // base.Configure is not called, so this single call is the whole driver setup for
            // continuity.
            driverOperations.ConfigureMeasurement(sourceName,
                                                  MeasurementType,
                                                  AutoRange.Off,
                                                  ResistanceRangeForContinuityMeasurement,
                                                  DigitsOfResolution.CurrentValue);
        }

        /// <summary>
        /// Gets the measurement display format.
        /// </summary>
        public override void GetMeasurementDisplayFormat(out MetricPrefix metricPrefix, out int numberOfDigitsBeforeDecimal, out int numberOfDigitsAfterDecimal)
        {
            // Formats against ActualRange, the range read back from the device, rather than the
            // requested range.
            CustomValueFormatterUtility.GetMeasurementFormat(ActualRange.CurrentValue, DigitsOfResolution.CurrentValue, out metricPrefix, out numberOfDigitsBeforeDecimal, out numberOfDigitsAfterDecimal);
        }

        public override void AddTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
            // Continuity has no attribute over here.
        }

        /// <summary>
        /// No range control is offered, since the range is fixed in Configure.
        /// </summary>
        public override RangeViewModel? CreateRangeViewModel(IViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel) => null;

        /// <summary>
        /// Determines if reading is continuous.
        /// </summary>
        /// <param name="readbackValue">The latest measured value.</param>
        public override bool IsContinuous(double readbackValue)
        {
            // The comparison is strict. For example, an actual range of 100 and a percentage of 10
            // give a threshold of 10, and a reading of exactly 10 is not continuous. An actual
            // range of 0 makes only negative readings continuous.
            return readbackValue < (ActualRange.CurrentValue * Constants.ContinuityThreshholdPercentage) / 100;
        }

        /// <summary>
        /// Adds the measurement specific Tier one and two view model attributes.
        /// Nothing to add because the tier 1 has no extra controls.
        /// </summary>
        /// <param name="builder">The attribute builder.</param>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }
        #endregion
    }
}
