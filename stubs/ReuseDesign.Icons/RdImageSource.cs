// Stand-in for the maker's icon library ReuseDesign.Icons, its image-source side: RdImageSource
// gives the icon "Group/Name" (file Icons/Group/Name.png beside the program; the colour variant
// IconColor.Neutral is Name_Neutral.png when there is one). WPF's ImageSource, which the real
// library hands out, does not exist under Mono, so the icon comes as this library's ImageSource:
// the icon file, read on demand.
using System;
using System.IO;

namespace ReuseDesign.Icons
{
    public enum IconColor
    {
        Default,
        Neutral
    }

    /// <summary>An icon image: its PNG file.</summary>
    public class ImageSource
    {
        public ImageSource(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public byte[] GetBytes()
        {
            return File.ReadAllBytes(Path);
        }
    }

    public static class RdImageSource
    {
        public static ImageSource GetImageSource(string name, IconColor iconColor = IconColor.Default)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons", name.Replace('/', Path.DirectorySeparatorChar));
            if (iconColor == IconColor.Neutral && File.Exists(path + "_Neutral.png"))
                path += "_Neutral";
            path += ".png";
            if (!File.Exists(path))
                throw new FileNotFoundException("Icon not found", path);
            return new ImageSource(path);
        }
    }
}
