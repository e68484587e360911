// Stand-in for the maker's icon library ReuseDesign.Icons (not available): an icon named
// "Group/Name" is the file Icons/Group/Name.png beside the program; a missing icon throws
// FileNotFoundException.
using System;
using System.Drawing;
using System.IO;

namespace ReuseDesign.Icons
{
    public static class RdImage
    {
        public static Image GetImage(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons", name.Replace('/', Path.DirectorySeparatorChar) + ".png");
            if (!File.Exists(path))
                throw new FileNotFoundException("Icon not found", path);
            // Read into memory so the file is not kept locked by the image.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
        }
    }
}
