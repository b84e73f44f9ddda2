/*
 * Specializes the shared LC measurement strategy for inductance. It supplies the name, icon, empty
 * units suffix, inductance label and Inductance measurement type, plus display prefixes from pico
 * up to the unscaled unit. Everything else is inherited from LCMeasurementStrategy. Clone only
 * needs the copy constructor, since this class has no state of its own.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using static NationalInstruments.InstrumentFramework.Dmm.MeasurementType;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal sealed class InductanceMeasurementStrategy : LCMeasurementStrategy
    {
        public InductanceMeasurementStrategy(IDeviceCapabilities deviceCapabilities, Channel channel) : base(deviceCapabilities, channel)
        {
        }

        public InductanceMeasurementStrategy(InductanceMeasurementStrategy clone) : base(clone)
        {
        }

        public override string UnitsSuffix => string.Empty;
        public override string MeasurementName => Strings.Inductance;
        public override BitmapImage MeasurementIcon => Images.inductance_16x16;
        public override string BaseMeasurementType => Strings.LabelForInductance;
        /// <summary>
        /// Five prefixes in ascending order, built anew on each read. No prefix above the unscaled
        /// unit is offered, so large inductances are shown without kilo or mega scaling.
        /// </summary>
        public override IEnumerable<MetricPrefix> SupportedMetricPrefixes =>
            new List<MetricPrefix>
            {
                MetricPrefix.Pico,
                MetricPrefix.Nano,
                MetricPrefix.Micro,
                MetricPrefix.Milli,
                MetricPrefix.None
            };
        public override MeasurementType MeasurementType => Inductance;

        public override BaseMeasurementStrategy Clone()
        {
            return new InductanceMeasurementStrategy(this);
        }
    }
}
