/*
 * Loads three PNG images from the assembly's manifest resources once, when the class is first
 * used, each through Load under the name "C1.Win.Layout.Resources.<name>.png".
 */
namespace C1.Win.Layout.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images embedded from Resources/.
    /// </summary>
    internal static class Resources
    {
        internal static readonly Image Maximize = Load("Maximize");
        internal static readonly Image Restore = Load("Restore");
        internal static readonly Image ToolIcon = Load("ToolIcon");

        private static Image Load(string name)
        {
            // The copy into a new Bitmap frees the image from the stream, which Image.FromStream
            // needs kept open and the using then disposes.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("C1.Win.Layout.Resources." + name + ".png"))
                return new Bitmap(Image.FromStream(stream));
        }
    }
}
