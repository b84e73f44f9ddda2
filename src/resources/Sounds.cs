using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Resources
{
    /// <summary>
    /// Provides access to the sound resources of the multimeter plugin.
    /// </summary>
    public class Sounds
    {
        public const string ContinuityToneSource = "resources/sounds/continuitytone.wav";

        private Sounds()
        {
        }

        /// <summary>
        /// Opens the stream of the resource with the given name.
        /// </summary>
        /// <param name="name">The relative resource path.</param>
        /// <returns>The resource stream, or null if the resource cannot be read.</returns>
        public static Stream GetResource(string name)
        {
            StreamResourceInfo info;
            try
            {
                info = Application.GetResourceStream(ResourceHelpers.MakeResourceUri(typeof(Sounds), name));
            }
            catch (IOException)
            {
                // A missing resource gives null instead of throwing, so callers must check for it.
                return null;
            }

            // Nothing here closes the stream; the caller owns it and must dispose it.
            return info.Stream;
        }

        /// <summary>
        /// Each read opens a new stream.
        /// </summary>
        public static Stream ContinuityTone => GetResource(ContinuityToneSource);
    }
}
