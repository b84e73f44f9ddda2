/*
 * Maps each measurement icon to a relative resource path and loads it as a frozen BitmapImage.
 * GetResource turns the path into a URI tied to this type's assembly, opens it with
 * Application.GetResourceStream and decodes the stream. An IOException gives a null result. Every
 * property reads through GetResource on each access, with no cache, so each read decodes the image
 * again and returns a new object or null. The private constructor leaves only static members to
 * use.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace NationalInstruments.InstrumentFramework.Dmm.Resources
{
    /// <summary>
    /// Provides access to the image resources of the multimeter plugin.
    /// </summary>
    public class Images
    {
        /// <summary>
        /// Relative paths that MakeResourceUri combines with this type's assembly; each icon
        /// property below passes one of them to GetResource.
        /// </summary>
        public const string accurrent_16x16Source = "resources/images/accurrent_16x16.png";
        public const string acvoltagedccoupled_16x16Source = "resources/images/acvoltagedccoupled_16x16.png";
        public const string acvoltage_16x16Source = "resources/images/acvoltage_16x16.png";
        public const string capacitance_16x16Source = "resources/images/capacitance_16x16.png";
        public const string continuity_16x16Source = "resources/images/continuity_16x16.png";
        public const string dccurrent_16x16Source = "resources/images/dccurrent_16x16.png";
        public const string dcvoltage_16x16Source = "resources/images/dcvoltage_16x16.png";
        public const string diode_16x16Source = "resources/images/diode_16x16.png";
        public const string dmm_16x16Source = "resources/images/dmm_16x16.png";
        public const string dmm_32x32Source = "resources/images/dmm_32x32.png";
        public const string fourwireresistance_16x16Source = "resources/images/fourwireresistance_16x16.png";
        public const string frequency_16x16Source = "resources/images/frequency_16x16.png";
        public const string idle_16x16Source = "resources/images/idle_16x16.png";
        public const string inductance_16x16Source = "resources/images/inductance_16x16.png";
        public const string period_16x16Source = "resources/images/period_16x16.png";
        public const string temperature_16x16Source = "resources/images/temperature_16x16.png";
        public const string twowireresistance_16x16Source = "resources/images/twowireresistance_16x16.png";
        public const string waveformcurrent_16x16Source = "resources/images/waveformcurrent_16x16.png";
        public const string waveformvoltage_16x16Source = "resources/images/waveformvoltage_16x16.png";

        /// <summary>
        /// The private constructor prevents instances; all access goes through the static members.
        /// </summary>
        private Images()
        {
        }

        /// <summary>
        /// Loads a frozen image from the resource with the given name.
        /// </summary>
        /// <param name="name">The relative resource path.</param>
        /// <returns>The image, or null if the resource cannot be read.</returns>
        public static BitmapImage GetResource(string name)
        {
            // Only an IOException becomes a null result; any other exception from building the URI
            // or opening the stream reaches the caller.
            StreamResourceInfo info;
            try
            {
                info = Application.GetResourceStream(ResourceHelpers.MakeResourceUri(typeof(Images), name));
            }
            catch (IOException)
            {
                return null;
            }

            // Properties set between BeginInit and EndInit are applied together, so the stream
            // source is in place when initialization ends.
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = info.Stream;
            image.EndInit();
            // Freezing makes the image unmodifiable, which in WPF also lets other threads use it.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Each read calls GetResource again, so callers get a newly loaded image, or null, every
        /// time.
        /// </summary>
        public static BitmapImage accurrent_16x16 => GetResource(accurrent_16x16Source);

        public static BitmapImage acvoltagedccoupled_16x16 => GetResource(acvoltagedccoupled_16x16Source);

        public static BitmapImage acvoltage_16x16 => GetResource(acvoltage_16x16Source);

        public static BitmapImage capacitance_16x16 => GetResource(capacitance_16x16Source);

        public static BitmapImage continuity_16x16 => GetResource(continuity_16x16Source);

        public static BitmapImage dccurrent_16x16 => GetResource(dccurrent_16x16Source);

        public static BitmapImage dcvoltage_16x16 => GetResource(dcvoltage_16x16Source);

        public static BitmapImage diode_16x16 => GetResource(diode_16x16Source);

        public static BitmapImage dmm_16x16 => GetResource(dmm_16x16Source);

        public static BitmapImage dmm_32x32 => GetResource(dmm_32x32Source);

        public static BitmapImage fourwireresistance_16x16 => GetResource(fourwireresistance_16x16Source);

        public static BitmapImage frequency_16x16 => GetResource(frequency_16x16Source);

        public static BitmapImage idle_16x16 => GetResource(idle_16x16Source);

        public static BitmapImage inductance_16x16 => GetResource(inductance_16x16Source);

        public static BitmapImage period_16x16 => GetResource(period_16x16Source);

        public static BitmapImage temperature_16x16 => GetResource(temperature_16x16Source);

        public static BitmapImage twowireresistance_16x16 => GetResource(twowireresistance_16x16Source);

        public static BitmapImage waveformcurrent_16x16 => GetResource(waveformcurrent_16x16Source);

        /// <summary>
        /// Adding an icon needs both a path constant above and a property like these that passes it
        /// to GetResource.
        /// </summary>
        public static BitmapImage waveformvoltage_16x16 => GetResource(waveformvoltage_16x16Source);
    }
}
