/*
 * Checks by reflection that each public static string of Strings yields a value and that the units
 * table covers every MeasurementType value.
 */
using System;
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
            // A null value marks a key whose text was not found. The names are gathered so that
            // one failure lists them all.
            var missing = typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.PropertyType == typeof(string))
                .Where(property => property.GetValue(null) == null)
                .Select(property => property.Name)
                .ToList();

            Assert.Empty(missing);
            Assert.Equal("Maximum Period", Strings.Maximum_Period);
        }

        [Fact]
        public void EveryMeasurementTypeHasItsUnits()
        {
            var withoutUnits = Enum.GetValues<MeasurementType>().Where(type => !Constants.UnitsForMeasurementType.ContainsKey(type));

            Assert.Empty(withoutUnits);
        }
    }
}
