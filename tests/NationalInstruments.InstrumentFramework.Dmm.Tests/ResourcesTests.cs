using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using NationalInstruments.InstrumentFramework.Dmm;
using NationalInstruments.InstrumentFramework.Dmm.Resources;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryStringKeyIsEmbedded()
        {
            var missing = typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.PropertyType == typeof(string))
                .Where(property => property.GetValue(null) == null)
                .Select(property => property.Name)
                .ToList();

            Assert.Empty(missing);
            Assert.Equal("Maximum Period", Strings.Maximum_Period);
        }

        [Fact]
        public void HardwareEventsAreNamedFromTheEmbeddedStrings()
        {
            var measurementComplete = Assert.Single(Constants.OrderedHardwareEvents);

            Assert.Equal(Event.MeasurementComplete, measurementComplete.Key);
            Assert.Equal("Measurement Complete Event", measurementComplete.Value);
        }

        [Theory]
        [InlineData(typeof(CableCompensationType), nameof(CableCompensationType.OpenAndShort), "Open and Short")]
        [InlineData(typeof(MeasurementType), nameof(MeasurementType.FourWireResistance), "Four-Wire Resistance")]
        [InlineData(typeof(AutoZeroMode), nameof(AutoZeroMode.Off), "Off")]
        [InlineData(typeof(PowerLineFrequency), nameof(PowerLineFrequency.SixtyHertz), "60 Hertz")]
        public void EnumValuesDescribeThemselvesInTheLocalizedText(Type enumType, string member, string expected)
        {
            var description = enumType.GetField(member).GetCustomAttribute<DescriptionAttribute>();

            Assert.Equal(expected, description.Description);
        }

        [Fact]
        public void EveryMeasurementTypeHasItsUnits()
        {
            var withoutUnits = Enum.GetValues<MeasurementType>().Where(type => !Constants.UnitsForMeasurementType.ContainsKey(type));

            Assert.Empty(withoutUnits);
        }
    }
}
