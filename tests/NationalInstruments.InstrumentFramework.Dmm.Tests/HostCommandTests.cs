using NationalInstruments.InstrumentFramework.Dmm.Internal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Dmm.Tests
{
    /// <summary>
    /// The plug-in's rules that the host's commands reach without a channel (a channel needs WPF for its measurement icons).
    /// </summary>
    public class HostCommandTests
    {
        [Fact]
        public void LoadingAFileWithoutChannelAxisOrPanelBlocksLoadsWhatItHas()
        {
            var memento = Make.Memento();
            // Starts at the other frequency, so the assertion can only pass if the value was read
            // from the file.
            memento.PowerLineFrequency.CurrentValue = PowerLineFrequency.SixtyHertz;
            var file = JObject.Parse("{ \"Power Line Frequency\": \"FiftyHertz\" }");

            memento.ExchangeConfiguration(new ConfigurationLexicon(), file, false);

            Assert.Equal(PowerLineFrequency.FiftyHertz, memento.PowerLineFrequency.CurrentValue);
            // The file has no height, so the height keeps 600.
            Assert.Equal(600d, memento.ChartAreaDisplayContainerAttributes.Height.CurrentValue);
        }
    }
}
