// Stand-in for InstrumentStudio's SDK: what an update of the instrument is about, and which source a channel uses.
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework
{
    public interface IUpdateInformation
    {
        /// <summary>The attributes changed since the device was last configured.</summary>
        IReadOnlyCollection<IAttribute> ChangedDriverAttributes { get; }
    }

    /// <summary>Names the source (the input of a device) that a channel uses.</summary>
    public sealed class SourceIdentificationInformation
    {
        public SourceIdentificationInformation(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }
}
