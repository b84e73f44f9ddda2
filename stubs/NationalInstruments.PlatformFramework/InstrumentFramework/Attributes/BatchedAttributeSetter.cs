// Stand-in for InstrumentStudio's SDK: a batch of attribute updates, applied together when the batch is disposed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// Applies its setters and actions together; the attributes they change tell their listeners once all of them have run.
    /// </summary>
    public sealed class BatchedAttributeSetter : IDisposable
    {
        /// <summary>The changes held back while a batch applies its actions on this thread, each attribute's once.</summary>
        [ThreadStatic]
        private static List<(IAttribute Attribute, Action RaiseChanged)> _heldChanges;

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
                var changes = _heldChanges = new List<(IAttribute Attribute, Action RaiseChanged)>();
                try
                {
                    foreach (var action in _actions)
                    {
                        action();
                    }
                }
                finally
                {
                    _heldChanges = null;
                }

                foreach (var change in changes)
                {
                    change.RaiseChanged();
                }
            }

            _actions.Clear();
        }

        /// <summary>Holds back the change of an attribute while a batch applies its actions on this thread.</summary>
        /// <returns>Whether the change is held back; if not, the attribute tells its listeners now.</returns>
        internal static bool HoldChange(IAttribute attribute, Action raiseChanged)
        {
            if (_heldChanges == null)
            {
                return false;
            }

            if (!_heldChanges.Any(change => change.Attribute == attribute))
            {
                _heldChanges.Add((attribute, raiseChanged));
            }

            return true;
        }
    }
}
