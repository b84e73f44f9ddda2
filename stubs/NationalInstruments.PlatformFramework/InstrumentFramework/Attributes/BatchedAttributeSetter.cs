// Stand-in for InstrumentStudio's SDK: a batch of attribute updates, applied together when the batch is disposed.
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework
{
    public sealed class BatchedAttributeSetter : IDisposable
    {
        private readonly object _syncRoot;
        private readonly List<Action> _actions = new List<Action>();

        /// <param name="syncRoot">The object locked while the batch is applied (the instrument memento).</param>
        public BatchedAttributeSetter(object syncRoot)
        {
            _syncRoot = syncRoot;
        }

        /// <summary>Adds an action to the batch if <paramref name="condition"/> is true.</summary>
        public void AddAction(Action action, bool condition = true)
        {
            if (condition)
            {
                _actions.Add(action);
            }
        }

        /// <summary>Adds the setting of <paramref name="value"/> on the attribute to the batch if <paramref name="condition"/> is true.</summary>
        public void AddSetter<T>(T value, IAttribute<T> attribute, bool condition = true) => AddAction(() => attribute.CurrentValue = value, condition);

        /// <summary>Queries the value now and sets it on the attribute with the batch.</summary>
        /// <returns>The queried value.</returns>
        public T QueryAndAddAction<T>(Func<string, T> query, string source, IAttribute<T> attribute)
        {
            T value = query(source);
            AddSetter(value, attribute);
            return value;
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                foreach (var action in _actions)
                {
                    action();
                }
            }

            _actions.Clear();
        }
    }
}
