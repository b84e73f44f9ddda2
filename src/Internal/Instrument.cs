/*
 * Implements a digital multimeter instrument on top of the shared instrument base, supplying the
 * memento, operations, lexicon, error strategy and view model that the base asks for through its
 * factory overrides. Axis configuration changes reach outside observers through one composite
 * observer that the constructor registers with AxisConfigurationManager. That registration reads
 * AxisConfigurationManager after the base constructor returns, so
 * CreateAttributeSourceManagersForInstruments must already have set the property by then, and
 * CreateInstrumentMemento hands the same manager to the memento. For data capture, it turns each
 * enabled channel's recent readback samples into a timestamped XY item and adds statistics items
 * for channels that have them.
 */
namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    using NationalInstruments.InstrumentFramework.Axis;
    using NationalInstruments.InstrumentFramework.Converters;
    using NationalInstruments.InstrumentFramework.DataCapture;
    using NationalInstruments.InstrumentFramework.Debug;
    using NationalInstruments.InstrumentFramework.TestStandIntegration;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Strings = NationalInstruments.InstrumentFramework.Dmm.Resources.Strings;

    internal sealed class Instrument :
        BaseInstrument<InstrumentMemento, IDriverOperations, IDeviceCapabilities>, IAxisConfigurationProvider
    {
        /// <summary>
        /// Fans axis configuration notifications out to every observer registered through
        /// AddAxisConfigurationObserver; it is registered once with the manager, and observers are
        /// added to it, not to the manager.
        /// </summary>
        private readonly CompositeAxisConfigurationObserver _compositeAxisConfigurationObserver;
        private readonly string _dmmMetaDataHeaderGroupId = "DmmMetaData";
        /// <summary>
        /// Shared empty argument for HardwareChangeUpdateBehavior; the memento's method ignores its
        /// device list, so an empty sequence gives the same result as any other.
        /// </summary>
        private static readonly IEnumerable<DeviceIdentifier> EmptyGetUpdateBehaviorArgs = Enumerable.Empty<DeviceIdentifier>();

        public Instrument(InstrumentConstructorParameters parameters)
            : base(parameters)
        {
            _compositeAxisConfigurationObserver = new CompositeAxisConfigurationObserver();
            // The manager returns the attribute sources it already holds, and those are pushed
            // straight into the composite so it starts from the current state rather than waiting
            // for the next change.
            var attributeSourcesForNotification = AxisConfigurationManager.AddAttributeSourceObserver(_compositeAxisConfigurationObserver);
            if (attributeSourcesForNotification.Any())
            {
                _compositeAxisConfigurationObserver.UpdateAttributeSource(AxisConfigurationManager, attributeSourcesForNotification);
            }
        }

        /// <summary>
        /// Assigned only in CreateAttributeSourceManagersForInstruments and null until that runs;
        /// each call there replaces it with a new manager.
        /// </summary>
        public IAxisConfigurationManager AxisConfigurationManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Beep is returned for the first continuity channel whose status is true while the
        /// instrument is running; NoBeep when at least one channel uses the continuity strategy but
        /// none beeps or the instrument is stopped; LeaveUntouched when no channel uses it.
        /// Example: one continuity channel with status false gives NoBeep.
        /// </summary>
        public BeepBehavior ShouldBeep
        {
            get
            {
                var anyEnabledContinuityTest = false;
                // The foreach casts every channel to Channel, so a channel of any other type would
                // throw InvalidCastException here.
                foreach (Channel channel in Memento.Channels)
                {
                    if (channel.ActiveMeasurementStrategy is ContinuityMeasurementStrategy)
                    {
                        anyEnabledContinuityTest = true;
                        if (!IsStopped && channel.ContinuityStatus.CurrentValue)
                        {
                            return BeepBehavior.Beep;
                        }
                    }
                }

                return anyEnabledContinuityTest ? BeepBehavior.NoBeep : BeepBehavior.LeaveUntouched;
            }
        }

        public override bool SupportsMultipleChannels
        {
            get
            {
                return true;
            }
        }

        public override bool ShowTargetSelector
        {
            get
            {
                return false;
            }
        }

        public override ViewType SupportedViewTypes
        {
            get
            {
                return ViewType.FormatViewVertical;
            }
        }

        public override bool SupportsSavingRunState
        {
            get
            {
                return true;
            }
        }

        public override StartupBehavior StartupBehavior
        {
            get
            {
                return StartupBehavior.None;
            }
        }

        public override bool SupportsExportConfigurationFile
        {
            get
            {
                // Export is offered only while at least one channel is enabled; with no channels
                // it is false.
                return Memento.Channels.Any(c => c.Enabled.CurrentValue);
            }
        }

        public override UpdateBehavior HardwareChangeUpdateBehavior
        {
            get
            {
                // The result depends only on the memento's monitor mode and debug status, not on
                // which devices changed.
                return Memento.GetUpdateBehaviorForDeviceDiscoveryEvent(EmptyGetUpdateBehaviorArgs);
            }
        }

        protected override int DefaultNumberOfChannelsToAdd
        {
            get
            {
                // With preferred devices, their source counts are summed, e.g. two preferred
                // devices with one and two sources give three channels; otherwise every source the
                // device manager reports is counted.
                if (DeviceManager.PreferredDevices.Any())
                {
                    return DeviceManager.PreferredDevices.SelectMany(o => o.DeviceCapabilities.Sources).Count();
                }

                return DeviceManager.Sources.Count();
            }
        }

        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents
        {
            get
            {
                return Memento.NotificationFilter;
            }
        }

        protected override int HackWaitInMillisecondsForConnectionStatusUpdate
        {
            get
            {
                return 500;
            }
        }

        public override IInstrumentViewModel CreateInstrumentViewModel(Composition.ICompositionHost host)
        {
            return new InstrumentViewModel(this, host);
        }

        public override void CollectDataForDataCapture(IList<IDataItem> dataItems)
        {
            // Instrument configuration is captured only outside monitor mode; channel data and
            // statistics are captured in either mode.
            if (Memento.MonitorMode.CurrentValue != Converters.MonitorMode.MonitorMode)
            {
                DataCapture.DataCaptureUtilities.CollectInstrumentConfigurationData(this, dataItems);
            }

            // A channel qualifies for XY data only when it is enabled and has at least one
            // readback sample; statistics are picked from that same set, so a channel with
            // statistics but no samples gives neither.
            var allChannelsWithData = Memento.Channels.OfType<Channel>().Where(channel => (channel.Enabled.CurrentValue) && channel.ReadbackData.Any());
            // Both queries are deferred, so they are evaluated again by each Any call and again
            // when the helpers enumerate them.
            var channelsWithStatistics = allChannelsWithData.Where(channel => channel.Statistics.Enabled.CurrentValue && channel.Statistics.Count.CurrentValue != 0);

            if (allChannelsWithData.Any())
            {
                CollectChannelData(allChannelsWithData, dataItems);
            }

            if (channelsWithStatistics.Any())
            {
                CollectChannelStatistics(channelsWithStatistics, dataItems);
            }
        }

        public override IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments()
        {
            AxisConfigurationManager = new AxisConfigurationManager();
            return new List<IAttributeSourceManager>
            {
                AxisConfigurationManager
            };
        }

        public IEnumerable<AxisConfiguration> AddAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver)
        {
            _compositeAxisConfigurationObserver.AddObserver(axisConfigurationObserver);
            // The current configurations are returned so a new observer can start from them before
            // any change is reported.
            return Memento.AxisConfigurations;
        }

        public void RemoveAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver)
        {
            _compositeAxisConfigurationObserver.RemoveObserver(axisConfigurationObserver);
        }

        /// <summary>
        /// Has no body, so configuration update notifications cause no action in this class.
        /// </summary>
        public override void OnNotifyUpdateConfiguration()
        {
        }

        protected override InstrumentMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory)
        {
            // This instrument is passed as the memento's query service, and the memento shares the
            // axis manager created earlier.
            return new InstrumentMemento(deviceManager, channelQueueManager, driverAttributeFactory, DriverFactory.CreateNameValidator(), AxisConfigurationManager, this);
        }

        protected override IInstrumentOperations<InstrumentMemento, IDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
        {
            // The instrument registers itself as the observer of monitor mode and connection
            // status changes and as the source of debug information.
            return new InstrumentOperations(driverFactory, driverOperations, notificationCollection, WorkSequencer)
            {
                MonitorModeChangeObserver = this,
                ConnectionStatusChangeObserver = this,
                InstrumentDebugInformation = this
            };
        }

        protected override ITestStandIntegrationOperations CreateTestStandIntegrationOperations(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            return new TestStandIntegrationOperations(memento, driverOperations);
        }

        protected override IRunModeInformation CreateRunModeInformation()
        {
            return new RunModeInformation();
        }

        protected override IConfigurationLexicon CreateConfigurationLexicon()
        {
            return new ConfigurationLexicon();
        }

        protected override bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            // Always returns true, so every exception is handled by the debug strategy; the custom
            // translator passed in is null because GetCustomExceptionTranslator returns null.
            errorStrategy = new DebugInstrumentErrorStrategy(DriverFactory.CreateDriverExceptionTranslator(), InstrumentOperations.DriverOperations, GetCustomExceptionTranslator());
            return true;
        }

        protected override string GetDefaultFunctionForDevice(IDeviceCapabilities deviceCapabilities)
        {
            return string.Empty;
        }

        protected override IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            // Only devices whose presence is PhysicallyPresent count; the first of them is chosen,
            // and null is returned when none is present.
            var validDeviceIdInfo = deviceManager.DeviceIdentificationInformations.Where(deviceIdInfo => deviceManager.GetDeviceInformation(deviceIdInfo).DevicePresence == DevicePresence.PhysicallyPresent);

            if (validDeviceIdInfo.Any())
            {
                return deviceManager.GetDeviceInformation(validDeviceIdInfo.First());
            }

            return null;
        }

        protected override IExceptionTranslator GetCustomExceptionTranslator()
        {
            return null;
        }
        private void CollectChannelData(IEnumerable<Channel> channelsWithData, IList<IDataItem> dataItems)
        {
            foreach (var channel in channelsWithData)
            {
                AddXYDataItems(channel, dataItems);
            }
        }

        private void CollectChannelStatistics(IEnumerable<Channel> channelsWithStatistics, IList<IDataItem> dataItems)
        {
            Dictionary<Channel, Statistics> statsDictionary = new Dictionary<Channel, Statistics>();
            foreach (var channel in channelsWithStatistics)
            {
                // Each channel maps to the result of its Statistics.Duplicate call; the indexer
                // assignment means a repeated channel keeps only its last entry.
                statsDictionary[channel] = channel.Statistics.Duplicate();
            }

            // This holds whenever the input was non-empty, which the caller already checked.
            if (statsDictionary.Any())
            {
                AddStatisticsDataItems(statsDictionary, dataItems);
            }
        }

        private void AddXYDataItems(Channel channel, IList<IDataItem> dataItems)
        {
            // Creating annotations to categorize the data items.
            var instrumentAnnotation = new KeyValuePair<AnnotationKey, string>(AnnotationKey.InstrumentName, Strings.DigitalMultimeter + InstrumentFramework.Resources.Strings.DataCaptureGroupNameSeparator + Strings.XYData);
            var groupByXYDataChartAnnotation = new KeyValuePair<AnnotationKey, string>(AnnotationKey.Category, Strings.XYData);
            var headerDataItemAnnotation = new KeyValuePair<AnnotationKey, string>(AnnotationKey.HeaderGroupId, _dmmMetaDataHeaderGroupId);

            // Creating XY data item name and constructing names for the timestamp and measurement data items
            var uniqueChannelName = DataCaptureUtilities.CreateUniqueChannelSourceName(channel.Alias.CurrentValue, channel.Source.CurrentValue);
            var xyDataItemName = uniqueChannelName + " " + InstrumentFramework.Resources.Strings.Timestamp;
            var yDataName = uniqueChannelName + " " + channel.BaseMeasurementTypeWithUnits;

            // The timestamps are capped at chart length seconds before now, so we do not need to query the controller again.
            var startIndexClosestToChartStartTime = GetStartIndexClosestToChartStartTime(channel);

            // Counts samples from the start index to the end; e.g. ten samples with start index 7
            // give three, copied from positions 7, 8 and 9, and a start index equal to Count gives
            // none.
            int numberOfReadbackItems = channel.ReadbackData.Count - startIndexClosestToChartStartTime;
            PrecisionDateTime[] timestamp = new PrecisionDateTime[numberOfReadbackItems];
            double[] dataValue = new double[numberOfReadbackItems];

            for (int i = 0; i < numberOfReadbackItems; i++)
            {
                var dataSample = channel.ReadbackData[startIndexClosestToChartStartTime];
                // The sample's Index is used as the point in time, the same scale
                // GetStartIndexClosestToChartStartTime searches in.
                timestamp[i] = new PrecisionDateTime(dataSample.Index);
                dataValue[i] = dataSample.Value;
                startIndexClosestToChartStartTime++;
            }

            var xyDataItem = new XYDataItem<PrecisionDateTime, double>(
                uniqueChannelName,
                xyDataItemName,
                InstrumentFramework.Resources.Strings.Timestamp,
                InstrumentFramework.Resources.Strings.Timestamp,
                timestamp);
            // Maintain precision in CSV output.
            xyDataItem.XDataFormat = " " + DataCaptureUtilities.DateTimeFormat;

            xyDataItem.AddYData(yDataName, channel.ActiveMeasurementStrategy.Units.UnitsLabel, channel.BaseMeasurementTypeWithUnits, dataValue);
            xyDataItem.YDataFormat = DataCaptureUtilities.RawDoubleValueFormat;
            xyDataItem.Annotations.Add(instrumentAnnotation);
            xyDataItem.Annotations.Add(groupByXYDataChartAnnotation);
            xyDataItem.Annotations.Add(headerDataItemAnnotation);

            dataItems.Add(xyDataItem);
        }

        private void AddStatisticsDataItems(Dictionary<Channel, Statistics> statsDictionary, IList<IDataItem> dataItems)
        {
            var instrumentAnnotation = new KeyValuePair<AnnotationKey, string>(AnnotationKey.InstrumentName, Strings.DigitalMultimeter + InstrumentFramework.Resources.Strings.DataCaptureGroupNameSeparator + InstrumentFramework.Resources.Strings.Statistics);
            var groupByDataFormat = InstrumentFramework.Resources.Strings.Statistics;

            DataCaptureUtilities.CreateAndAddStatisticsHeadersDataItem(instrumentAnnotation, dataItems, groupByDataFormat);

            foreach (var statsEntry in statsDictionary)
            {
                var channel = statsEntry.Key;
                var statistics = statsEntry.Value;

                DataCaptureUtilities.CreateAndAddStatisticsDataItem(channel, channel.Source.CurrentValue, instrumentAnnotation, channel.MeasurementType.CurrentValueAsString, statistics, dataItems, groupByDataFormat);
            }
        }

        private int GetStartIndexClosestToChartStartTime(Channel channel)
        {
            // Uses the first time axis configuration; First throws if the memento holds none.
            var chartLengthInSeconds = Memento.TimeAxisConfigurations.First().ChartLengthInSeconds.CurrentValue;

            PrecisionDateTime channelDateTime = new PrecisionDateTime(channel.Timestamp.CurrentValue.ToDateTime());
            PrecisionDateTime chartAreaStartTime = channelDateTime.Subtract(new PrecisionTimeSpan(chartLengthInSeconds));
            // The chart start is turned into seconds as a double so it can be compared with the
            // samples' Index values.
            double xValue = chartAreaStartTime.WholeSeconds + chartAreaStartTime.FractionalSeconds;

            // Array.BinarySearch needs the Index values in ascending order; the array of all
            // indices is built again on each call.
            int startIdx = Array.BinarySearch(channel.ReadbackData.Select(data => data.Index).ToArray(), xValue);
            if (startIdx < 0)
            {
                // On a miss the complement gives the insertion point, the first sample later than
                // the chart start. Example: indices 100, 101, 102, 103, channel time 103 and chart
                // length 2 give start 101 and index 1; a start of 100.5 returns the complement of
                // 1, so also 1; a start after every sample gives Count.
                startIdx = ~startIdx;
            }

            return startIdx;
        }
    }
}
