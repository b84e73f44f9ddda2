// Stand-in for InstrumentStudio's SDK: the localized description of an enum value.
using System;
using System.ComponentModel;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// A description kept in the resources of a type under a key; nothing here reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string resourceKey, Type resourceType)
        {
        }
    }
}
