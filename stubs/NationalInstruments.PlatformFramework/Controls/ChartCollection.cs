// Stand-in for InstrumentStudio's SDK: the data of a chart, a bounded series of (index, value) samples.
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.Controls.Data;

namespace NationalInstruments.Controls
{
    /// <summary>Samples in the order appended; past <see cref="Capacity"/>, the oldest are dropped.</summary>
    public sealed class ChartCollection<TIndex, TValue> : IEnumerable<ChartSample<TIndex, TValue>>
    {
        private readonly List<ChartSample<TIndex, TValue>> _samples = new List<ChartSample<TIndex, TValue>>();
        private int _capacity;

        public ChartCollection(int capacity)
        {
            _capacity = capacity;
        }

        public int Capacity
        {
            get => _capacity;
            set
            {
                _capacity = value;
                Trim();
            }
        }

        public int Count => _samples.Count;

        public ChartSample<TIndex, TValue> this[int index] => _samples[index];

        public void Append(TIndex index, TValue value)
        {
            _samples.Add(new ChartSample<TIndex, TValue>(index, value));
            Trim();
        }

        public void Clear() => _samples.Clear();

        public IEnumerator<ChartSample<TIndex, TValue>> GetEnumerator() => _samples.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Trim()
        {
            if (_samples.Count > _capacity)
            {
                _samples.RemoveRange(0, _samples.Count - _capacity);
            }
        }
    }
}

namespace NationalInstruments.Controls.Data
{
    public readonly struct ChartSample<TIndex, TValue>
    {
        public ChartSample(TIndex index, TValue value)
        {
            Index = index;
            Value = value;
        }

        public TIndex Index { get; }

        public TValue Value { get; }
    }
}
