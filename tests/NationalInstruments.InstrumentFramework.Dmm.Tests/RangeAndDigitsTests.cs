/*
 * Tests the range row view model, the choices a range attribute offers, the digits-of-resolution
 * access strategies and the reading format, all without WPF. Range attributes come from
 * Make.RangeAttribute over IRange entries built by RangeFactory: the auto modes use the keys -1
 * and -3, and fixed ranges use their maximum. The view model sends its updates through a
 * SettingsPanelViewModelAttributeBuilder to a RecordingUpdater, so a test can check which
 * attributes were pushed.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Dmm.Internal;
using Xunit;
using Strings = NationalInstruments.InstrumentFramework.Dmm.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    /// <summary>
    /// The range row and the digits of resolution, with attributes as the measurement strategies make them
    /// (the strategies themselves need a channel, and a channel needs WPF).
    /// </summary>
    public class RangeAndDigitsTests
    {
        /// <summary>
        /// Keys of the two auto modes. A fixed range is keyed by its maximum, so 10 V is keyed 10.
        /// </summary>
        private const double AutoRangeOn = -1, AutoRangeOnce = -3;

        private static readonly IRange Auto = RangeFactory.CreateRange(0, AutoRangeOn, null, null, null, AutoRange.On);
        private static readonly IRange Once = RangeFactory.CreateRange(0, AutoRangeOnce, null, null, null, AutoRange.Once);
        /// <summary>
        /// The fourth argument is the label a fixed range shows; the auto modes show Strings.Auto
        /// and Strings.AutoRangeOnce instead.
        /// </summary>
        private static readonly IRange OneVolt = RangeFactory.CreateRange(-1, 1, null, "1 V", null, AutoRange.Off);
        private static readonly IRange TenVolts = RangeFactory.CreateRange(-10, 10, null, "10 V", null, AutoRange.Off);

        [Fact]
        public void TheAutoButtonSwitchesAutoRangingOnAndBackToTheActualRange()
        {
            // The request starts at 1 V and the actual range at 10 V, so leaving auto can be seen
            // to return to the actual range, not the old request.
            var requested = Make.RangeAttribute(1, Auto, OneVolt, TenVolts);
            var actual = Make.RangeAttribute(10, Auto, OneVolt, TenVolts);
            var updater = new RecordingUpdater();
            var range = new RangeViewModel(new FakeInstrumentViewModel(), new SettingsPanelViewModelAttributeBuilder(updater), requested, actual);

            // One press sets the request to -1, shows the actual range in the row and sends only
            // the requested attribute.
            range.AutoButtonPressed.Execute(null);

            Assert.Equal(AutoRangeOn, requested.CurrentValue);
            Assert.True(range.IsAutoEnabled);
            Assert.Same(range.ActualRange, range.RangeDataContext);
            Assert.Equal(new IAttribute[] { requested }, updater.Updated);

            // A second press turns auto off by copying the actual range, 10, into the request.
            range.AutoButtonPressed.Execute(null);

            Assert.Equal(10, requested.CurrentValue);
            Assert.False(range.RangeIsAutoOrAutoOnce);
            Assert.Same(range.RequestedRange, range.RangeDataContext);
        }

        [Fact]
        public void TheAutoOnceButtonRangesOnceAndBackToTheActualRange()
        {
            var requested = Make.RangeAttribute(1, Auto, Once, OneVolt, TenVolts);
            var actual = Make.RangeAttribute(10, Auto, Once, OneVolt, TenVolts);
            var range = new RangeViewModel(new FakeInstrumentViewModel(), new SettingsPanelViewModelAttributeBuilder(new RecordingUpdater()), requested, actual);

            // Auto Once sets -3 and leaves the Auto button off; pressing it again returns the
            // request to the actual 10.
            range.AutoOnceButtonPressed.Execute(null);

            Assert.Equal(AutoRangeOnce, requested.CurrentValue);
            Assert.True(range.IsAutoOnceEnabled);
            Assert.False(range.IsAutoEnabled);

            range.AutoOnceButtonPressed.Execute(null);

            Assert.Equal(10, requested.CurrentValue);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void OnlyTheAutoRangingModesTheDeviceOffersGetAButton(bool auto, bool once)
        {
            var ranges = new List<IRange> { OneVolt };
            if (auto) ranges.Add(Auto);
            if (once) ranges.Add(Once);
            var requested = Make.RangeAttribute(1, ranges.ToArray());
            // Duplicate gives the row an actual range with the same choices, independent of the
            // requested one.
            var range = new RangeViewModel(new FakeInstrumentViewModel(), new SettingsPanelViewModelAttributeBuilder(new RecordingUpdater()), requested, requested.Duplicate());

            Assert.Equal(auto, range.IsAutoAvailable);
            // A command exists only for an offered mode, so a null command means no button.
            Assert.Equal(auto, range.AutoButtonPressed != null);
            Assert.Equal(once, range.IsAutoOnceAvailable);
            Assert.Equal(once, range.AutoOnceButtonPressed != null);
        }

        [Fact]
        public void RangeChoicesHideTheAutoRangingModesAndKeepTheFirstOfEqualMaximums()
        {
            // Same maximum, 10, as TenVolts but with a different label.
            var duplicate = RangeFactory.CreateRange(-10, 10, null, "10 V again", null, AutoRange.Off);

            var choices = Make.RangeAttribute(10, Auto, Once, TenVolts, duplicate).SupportedEnumValueInformationPairs;

            // Keys keep insertion order, and the second 10 is dropped, so "10 V again" never
            // appears.
            Assert.Equal(new[] { AutoRangeOn, AutoRangeOnce, 10 }, choices.Keys);
            Assert.Equal(new[] { Strings.Auto, Strings.AutoRangeOnce, "10 V" }, choices.Values.Select(choice => choice.ValueAsString));
            // Both auto modes are hidden from the range list and are reached through their buttons
            // instead.
            Assert.Equal(new[] { true, true, false }, choices.Values.Select(choice => choice.Hidden));
        }

        [Fact]
        public void TheRangeRowFollowsTheRequestedRangeUntilUnregistered()
        {
            var requested = Make.RangeAttribute(1, Auto, OneVolt);
            var range = new RangeViewModel(new FakeInstrumentViewModel(), new SettingsPanelViewModelAttributeBuilder(new RecordingUpdater()), requested, requested.Duplicate());
            var notified = new List<string>();
            range.PropertyChanged += (sender, e) => notified.Add(e.PropertyName);

            requested.CurrentValue = AutoRangeOn;
            Assert.Contains(nameof(RangeViewModel.IsAutoEnabled), notified);
            Assert.Contains(nameof(RangeViewModel.RangeDataContext), notified);

            // After unregistering, changes to the request no longer raise the row's notifications.
            range.UnregisterAttributeActionLists();
            notified.Clear();
            requested.CurrentValue = 1;
            Assert.Empty(notified);
        }

        /// <summary>
        /// Default and not-configurable-during-auto-range turn read-only at one choice.
        /// Always-configurable is also read-only at two and becomes writable only at three.
        /// </summary>
        [Theory]
        [InlineData(nameof(DefaultDigitsOfResolutionStrategy), 1, true)]
        [InlineData(nameof(DefaultDigitsOfResolutionStrategy), 2, false)]
        [InlineData(nameof(DigitsOfResolutionAlwaysConfigurableStrategy), 2, true)]
        [InlineData(nameof(DigitsOfResolutionAlwaysConfigurableStrategy), 3, false)]
        [InlineData(nameof(DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy), 1, true)]
        [InlineData(nameof(DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy), 2, false)]
        public void DigitsOfResolutionIsReadOnlyWhenItsStrategyFindsTooFewChoices(string strategyName, int numberOfChoices, bool expectedReadOnly)
        {
            IDigitsOfResolutionUpdateStrategy strategy = strategyName switch
            {
                nameof(DefaultDigitsOfResolutionStrategy) => new DefaultDigitsOfResolutionStrategy(),
                nameof(DigitsOfResolutionAlwaysConfigurableStrategy) => new DigitsOfResolutionAlwaysConfigurableStrategy(),
                _ => new DigitsOfResolutionNotConfigurableDuringAutoRangeStrategy(),
            };
            var choices = new Dictionary<double, string>();
            for (var i = 0; i < numberOfChoices; i++)
            {
                // The first key is -1 and the rest are 4.5, 5.5 and so on, so three choices give
                // -1, 4.5 and 5.5.
                choices.Add(i == 0 ? -1 : 3.5 + i, i.ToString());
            }

            // The access starts opposite to the expected result, so the assertion shows the
            // strategy set it.
            var access = expectedReadOnly ? AttributeAccessBehavior.AlwaysReadWrite : AttributeAccessBehavior.AlwaysReadOnly;
            var digits = AttributeFactory.CreateEnumAttribute(access, UpdateBehavior.ConfigureOnSet, new HelpSource("Dmm.Channel.DigitsOfResolution"), choices, -1d);

            strategy.UpdateDigitsOfResolutionAttributeAccess(digits);

            Assert.Equal(expectedReadOnly, digits.IsReadOnly);
        }

        /// <summary>
        /// Example shapes: range 10 at 6.5 digits shows 10.00000, 300 at 5.5 shows 300.00, −0.1 at
        /// 5.5 shows 100.000 in milli, and range 0 shows 0.0000.
        /// </summary>
        [Theory]
        [InlineData(10, 6.5, MetricPrefix.None, 2, 5)]
        [InlineData(300, 5.5, MetricPrefix.None, 3, 2)]
        [InlineData(-0.1, 5.5, MetricPrefix.Milli, 3, 3)]
        [InlineData(0, 5.5, MetricPrefix.None, 1, 4)]
        public void ReadingsShowAsManyDigitsAsTheResolutionOnTheRange(double range, double digitsOfResolution, MetricPrefix prefix, int before, int after)
        {
            CustomValueFormatterUtility.GetMeasurementFormat(range, digitsOfResolution, out var metricPrefix, out var digitsBeforeDecimal, out var digitsAfterDecimal);

            Assert.Equal((prefix, before, after), (metricPrefix, digitsBeforeDecimal, digitsAfterDecimal));
        }
    }
}
