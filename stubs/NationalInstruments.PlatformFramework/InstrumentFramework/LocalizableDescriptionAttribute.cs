// Stand-in for InstrumentStudio's SDK: the localized description of an enum value.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// A description read from the resources of <see cref="ResourceType"/> under <see cref="ResourceKey"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string resourceKey, Type resourceType)
        {
            ResourceKey = resourceKey;
            ResourceType = resourceType;
        }

        public string ResourceKey { get; }

        public Type ResourceType { get; }

        public override string Description
        {
            get
            {
                var property = ResourceType.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var resourceManager = (ResourceManager)property.GetValue(null);
                return resourceManager.GetString(ResourceKey) ?? ResourceKey;
            }
        }
    }
}
