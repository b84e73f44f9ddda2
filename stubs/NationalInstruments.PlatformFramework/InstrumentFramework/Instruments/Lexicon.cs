// Stand-in for InstrumentStudio's SDK: the configuration lexicon, the keys and the exchange of an instrument's
// configuration with JSON (export writes the values into a JContainer, import reads them back).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IConfigurationLexicon
    {
        /// <summary>The key of the channels.</summary>
        string Channels { get; }

        /// <summary>The key of the whole instrument's configuration.</summary>
        string InstrumentCategory { get; }

        void ExchangeConfiguration<T>(JContainer container, string key, IAttribute<T> attribute, bool export);

        /// <summary>Exchanges each channel's configuration under its name.</summary>
        void ExchangeConfiguration(JContainer container, string key, IEnumerable<IChannel> channels, bool export, IChannelQueueManager channelQueueManager);

        /// <summary>Exchanges each axis configuration under its identifier.</summary>
        void ExchangeConfiguration(JContainer container, string key, IEnumerable<AxisConfiguration> axisConfigurations, IAxisConfigurationManager axisConfigurationManager, bool export);

        void ExchangeConfiguration(JContainer container, string key, DisplayContainerAttributes displayContainerAttributes, bool export);
    }

    public abstract class BaseConfigurationLexicon : IConfigurationLexicon
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new StringEnumConverter() } });

        public string Channels => "Channels";

        public string EventsConfiguration => "Events Configuration";

        public abstract string InstrumentCategory { get; }

        /// <summary>Writes the attribute's value under the key, or reads it from there if present (enums by name); on import, an absent container is skipped.</summary>
        public void ExchangeConfiguration<T>(JContainer container, string key, IAttribute<T> attribute, bool export)
        {
            if (export)
            {
                container[key] = JToken.FromObject(attribute.CurrentValue, Serializer);
            }
            else if (container?[key] != null)
            {
                attribute.CurrentValue = container[key].ToObject<T>(Serializer);
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IEnumerable<IChannel> channels, bool export, IChannelQueueManager channelQueueManager)
        {
            if (export)
            {
                container[key] = new JObject();
            }

            foreach (var channel in channels)
            {
                ExchangeNested(container, key, channel.Name.CurrentValue, export, json => channel.ExchangeConfiguration(this, json, export));
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IEnumerable<AxisConfiguration> axisConfigurations, IAxisConfigurationManager axisConfigurationManager, bool export)
        {
            if (export)
            {
                container[key] = new JObject();
            }

            foreach (var axisConfiguration in axisConfigurations.ToList())
            {
                ExchangeNested(container, key, axisConfiguration.Identifier.CurrentValue, export, json => axisConfiguration.ExchangeConfiguration(this, json, export));
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, DisplayContainerAttributes displayContainerAttributes, bool export)
        {
            ExchangeNested(container, null, key, export, json =>
            {
                ExchangeConfiguration(json, "Height", displayContainerAttributes.Height, export);
                ExchangeConfiguration(json, "Is Content Collapsed", displayContainerAttributes.IsContentCollapsed, export);
            });
        }

        public void ExchangeConfiguration<TEvent, TDriverOperations>(JContainer container, string key, EventsConfiguration<TEvent, TDriverOperations> eventsConfiguration, bool export)
            where TDriverOperations : IDriverOperations
        {
            ExchangeNested(container, null, key, export, json =>
            {
                foreach (var pair in eventsConfiguration.EventDestinations)
                {
                    ExchangeConfiguration(json, pair.Key.ToString(), pair.Value, export);
                }

                ExchangeConfiguration(json, "Level Behavior", eventsConfiguration.ExportEventDestinationLevelBehavior, export);
            });
        }

        /// <summary>
        /// Exchanges an object stored under container[outerKey][key] (or container[key] without an outer key);
        /// on import, an absent object is skipped.
        /// </summary>
        private static void ExchangeNested(JContainer container, string outerKey, string key, bool export, System.Action<JContainer> exchange)
        {
            var parent = outerKey == null ? container : (JContainer)container[outerKey];
            if (export)
            {
                var json = new JObject();
                exchange(json);
                parent[key] = json;
            }
            else if (parent?[key] is JContainer json)
            {
                exchange(json);
            }
        }
    }
}
