// Stand-in for InstrumentStudio's SDK: data capture, the data an instrument hands over when the user captures it.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.DataCapture
{
    /// <summary>
    /// Keys of the annotations that group the captured data.
    /// </summary>
    public enum AnnotationKey
    {
        InstrumentName,
        Category,
        HeaderGroupId
    }

    public interface IDataItem
    {
        string Name { get; }
    }

    /// <summary>
    /// Named values, e.g. an instrument's configuration or a channel's statistics.
    /// </summary>
    public sealed class TableDataItem : IDataItem
    {
        public TableDataItem(string name, IEnumerable<KeyValuePair<string, string>> rows)
        {
            Name = name;
            Rows = rows.ToList();
        }

        public string Name { get; }

        public IList<KeyValuePair<string, string>> Rows { get; }
    }

    /// <summary>
    /// Y series over shared x values, e.g. readings over their timestamps.
    /// </summary>
    public sealed class XYDataItem<TX, TY> : IDataItem
    {
        public XYDataItem(string groupName, string name, string xDataName, string xDataLabel, TX[] xData)
        {
            Name = name;
            XDataName = xDataName;
            XData = xData;
        }

        public string Name { get; }

        public string XDataName { get; }

        public TX[] XData { get; }

        public IList<YData> YSeries { get; } = new List<YData>();

        /// <summary>Format of the x values in exported text.</summary>
        public string XDataFormat { get; set; }

        /// <summary>Format of the y values in exported text.</summary>
        public string YDataFormat { get; set; }

        public IList<KeyValuePair<AnnotationKey, string>> Annotations { get; } = new List<KeyValuePair<AnnotationKey, string>>();

        public void AddYData(string name, string units, string label, TY[] data) => YSeries.Add(new YData(name, units, data));

        public sealed class YData
        {
            public YData(string name, string units, TY[] data)
            {
                Name = name;
                Units = units;
                Data = data;
            }

            public string Name { get; }

            public string Units { get; }

            public TY[] Data { get; }
        }
    }

    public static class DataCaptureUtilities
    {
        /// <summary>Format of timestamps, precise to 100 ns.</summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        /// <summary>Format of doubles written without loss ("round trip").</summary>
        public const string RawDoubleValueFormat = "R";

        public static string CreateUniqueChannelSourceName(string alias, string source) => alias + " (" + source + ")";

        /// <summary>Adds the instrument's configuration, as exported, to the captured data.</summary>
        public static void CollectInstrumentConfigurationData(IInstrument instrument, IList<IDataItem> dataItems)
        {
            var configuration = instrument.ExportConfiguration();
            dataItems.Add(new TableDataItem(
                "Configuration",
                configuration.Descendants().OfType<Newtonsoft.Json.Linq.JValue>().Select(value => new KeyValuePair<string, string>(value.Path, value.ToString()))));
        }

        /// <summary>Adds the item naming the statistics that follow.</summary>
        public static void CreateAndAddStatisticsHeadersDataItem(KeyValuePair<AnnotationKey, string> instrumentAnnotation, IList<IDataItem> dataItems, string groupByDataFormat)
        {
            var item = new TableDataItem(groupByDataFormat, new[]
            {
                new KeyValuePair<string, string>(nameof(Statistics.Mean), nameof(Statistics.Mean)),
                new KeyValuePair<string, string>(nameof(Statistics.Minimum), nameof(Statistics.Minimum)),
                new KeyValuePair<string, string>(nameof(Statistics.Maximum), nameof(Statistics.Maximum)),
                new KeyValuePair<string, string>(nameof(Statistics.Count), nameof(Statistics.Count)),
            });
            dataItems.Add(item);
        }

        /// <summary>Adds the statistics of a channel, named after the channel, its source and the value's source; values with their units.</summary>
        public static void CreateAndAddStatisticsDataItem(IChannel channel, string source, KeyValuePair<AnnotationKey, string> instrumentAnnotation, string valueSource, Statistics statistics, IList<IDataItem> dataItems, string groupByDataFormat)
        {
            var item = new TableDataItem(CreateUniqueChannelSourceName(channel.Name.CurrentValue, source) + " " + valueSource, new[]
            {
                new KeyValuePair<string, string>(nameof(Statistics.Mean), statistics.Mean.FormattedValueWithUnits),
                new KeyValuePair<string, string>(nameof(Statistics.Minimum), statistics.Minimum.FormattedValueWithUnits),
                new KeyValuePair<string, string>(nameof(Statistics.Maximum), statistics.Maximum.FormattedValueWithUnits),
                new KeyValuePair<string, string>(nameof(Statistics.Count), statistics.Count.CurrentValueAsString),
            });
            dataItems.Add(item);
        }
    }
}
