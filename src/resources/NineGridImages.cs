using System.Windows;
using NationalInstruments.Core;

namespace NationalInstruments.InstrumentFramework.Dmm.Resources
{
    /// <summary>
    /// Provides access to the nine grid image resources of the multimeter plugin.
    /// </summary>
    public class NineGridImages
    {
        public const string dmm_24x24Source = "resources/ninegridimages/dmm_24x24.xml";
        public const string dmm_255x100Source = "resources/ninegridimages/dmm_255x100.xml";

        private NineGridImages()
        {
        }

        /// <summary>
        /// Loads the nine grid data from the resource with the given name.
        /// </summary>
        /// <param name="name">The relative resource path.</param>
        /// <returns>The nine grid data, or null if it cannot be loaded.</returns>
        public static NineGridData GetResource(string name)
        {
            var data = NineGridData.FromUri(ResourceHelpers.MakeResourceUri(typeof(NineGridImages), name));
            // FromUri can yield null; that null is passed through without setting alignment.
            if (data == null)
            {
                return null;
            }

            // Both alignments stretch so that the nine grid fills its container.
            data.HorizontalAlignment = HorizontalAlignment.Stretch;
            data.VerticalAlignment = VerticalAlignment.Stretch;
            return data;
        }

        /// <summary>
        /// Each read loads the data again because nothing is cached.
        /// </summary>
        public static NineGridData dmm_24x24 => GetResource(dmm_24x24Source);

        public static NineGridData dmm_255x100 => GetResource(dmm_255x100Source);
    }
}
