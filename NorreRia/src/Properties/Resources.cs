/*
 * Gives the tray images as Bitmap or Icon objects read from manifest resources named with the
 * LanbeVel.Resources. prefix. Every property read opens the stream again and returns a separate
 * new object.
 */
using System.Drawing;
using System.IO;

namespace LanbeVel.Properties
{
    /// <summary>
    /// Images of the system tray, embedded from the Resources folder
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Close_png
        {
            get { return new Bitmap(Embedded("Close.png")); }
        }

        internal static Bitmap Show_png
        {
            get { return new Bitmap(Embedded("Show.png")); }
        }

        internal static Icon CALLAREL_IDscan
        {
            get { return new Icon(Embedded("CALLAREL_IDscan.ico")); }
        }

        private static Stream Embedded(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("LanbeVel.Resources." + name);
        }
    }
}
