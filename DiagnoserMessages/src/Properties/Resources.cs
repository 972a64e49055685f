using System.Drawing;

namespace DiagnoserMessages.Properties
{
    /// <summary>
    /// The message type icons that Utils.imageType hands out, embedded from the PNG files beside
    /// this class; each call returns a new Bitmap.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap OK
        {
            get { return Load("OK"); }
        }

        internal static Bitmap ERROR
        {
            get { return Load("ERROR"); }
        }

        internal static Bitmap WARNING
        {
            get { return Load("WARNING"); }
        }

        internal static Bitmap INFO
        {
            get { return Load("INFO"); }
        }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("DiagnoserMessages.Properties." + name + ".png"));
        }
    }
}
