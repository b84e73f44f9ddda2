// Stand-in for InstrumentStudio's SDK: resource URIs, nine-grid data and the host's images.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        /// <summary>The relative pack URI of a resource in the assembly of <paramref name="type"/>.</summary>
        public static Uri MakeResourceUri(Type type, string path) =>
            new Uri("/" + type.Assembly.GetName().Name + ";component/" + path, UriKind.Relative);
    }
}

namespace NationalInstruments.Core
{
    /// <summary>How an image is stretched in nine parts; the stand-in only checks that the data exists.</summary>
    public sealed class NineGridData
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <returns>The data, or null if the resource cannot be read.</returns>
        public static NineGridData FromUri(Uri uri)
        {
            try
            {
                Application.GetResourceStream(uri).Stream.Dispose();
                return new NineGridData();
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Resources
{
    /// <summary>The host's images; the stand-in host has no art, so each is null (no image).</summary>
    public static class Images
    {
        public static BitmapImage ProcessDialogSuccess => null;

        public static BitmapImage ProcessDialogFailure => null;

        public static BitmapImage ProcessDialogInitial => null;
    }
}
