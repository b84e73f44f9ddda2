/*
 * Describes the diode measurement mode of a DMM channel as a measurement strategy. It supplies the
 * name, icon, DC units suffix and voltage label, offers only the unscaled display prefix, and
 * turns on digits of resolution, auto zero, ADC calibration, DC noise rejection and averaging. It
 * holds no state of its own, so Clone only needs the copy constructor to carry over the base
 * state.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using static NationalInstruments.InstrumentFramework.Dmm.Internal.ConfigurationLexicon;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class DiodeMeasurementStrategy : BaseMeasurementStrategy
    {
        public DiodeMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        public DiodeMeasurementStrategy(DiodeMeasurementStrategy clone) : base(clone)
        {
        }

        public override string UnitsSuffix => Strings.DCSuffix;
        public override string MeasurementName => Strings.Diode;
        public override BitmapImage MeasurementIcon => Images.diode_16x16;
        public override string BaseMeasurementType => Strings.LabelForVoltage;
        /// <summary>
        /// A new single-entry list is built on each read, so diode readings are offered no milli,
        /// kilo or other scaled prefix.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes => new List<MetricPrefix> { MetricPrefix.None };
        public override MeasurementType MeasurementType => MeasurementType.Diode;
        public override bool SupportsDigitsOfResolution => true;
        protected override bool SupportsAutoZero => true;
        protected override bool SupportsADCCalibration => true;
        protected override bool SupportsDcNoiseRejection => true;
        protected override bool SupportsNumberOfAverages => true;

        public override BaseMeasurementStrategy Clone()
        {
            return new DiodeMeasurementStrategy(this);
        }

        /// <summary>
        /// Left empty because diode adds no measurement-specific tier-two controls.
        /// </summary>
        public override void AddMeasurementSpecificTierTwoViewModelAttributes(TierTwoViewModelAttributeBuilder builder)
        {
        }
    }
}
