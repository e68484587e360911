// Part of the DevExpress rich-text stand-in (see RichEdit.cs): gives PDFsharp the TrueType files
// of the machine (Windows fonts folder, /usr/share/fonts and the like). A family without a file
// takes a metric-compatible one (Cambria: Caladea, Calibri: Carlito), then Liberation or DejaVu;
// a missing bold or italic face is simulated from the regular one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace DevExpress.XtraRichEdit.API.Native
{
    internal class FontFileResolver : IFontResolver
    {
        private static readonly object gate = new object();
        private static bool installed;
        private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static void Install()
        {
            lock (gate) {
                if (installed)
                    return;
                installed = true;
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FontFileResolver();
            }
        }

        private FontFileResolver()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string[] folders = {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(home, ".fonts"), Path.Combine(home, ".local", "share", "fonts")
            };
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f))) {
                foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)) {
                    // Only .ttf files are indexed, so OpenType (.otf) files and .ttc collections
                    // are never offered to PDFsharp. When two folders hold a file of the same
                    // name, the first folder in the list wins.
                    if (string.Equals(Path.GetExtension(file), ".ttf", StringComparison.OrdinalIgnoreCase) && !files.ContainsKey(Path.GetFileNameWithoutExtension(file)))
                        files[Path.GetFileNameWithoutExtension(file)] = file;
                }
            }
        }

        private static readonly Dictionary<string, string> compatible = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "cambria", "caladea" }, { "calibri", "carlito" }, { "timesnewroman", "liberationserif" }, { "arial", "liberationsans" }, { "couriernew", "liberationmono" }
        };

        private static readonly string[][] suffixes = {
            new[] { "", "-regular", "regular", "-book", "-roman" },
            new[] { "-bold", "bd", "b", "bold" },
            new[] { "-italic", "-oblique", "i", "italic" },
            new[] { "-bolditalic", "-boldoblique", "z", "bi", "bolditalic" }
        };

        private string Find(string family, int style)
        {
            foreach (string suffix in suffixes[style]) {
                if (files.TryGetValue(family + suffix, out string file))
                    return file;
            }
            return null;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string family = (familyName ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            List<string> families = new List<string> { family };
            if (compatible.TryGetValue(family, out string twin))
                families.Add(twin);
            families.AddRange(new[] { "liberationserif", "dejavuserif", "liberationsans", "dejavusans" });
            int style = (bold ? 1 : 0) + (italic ? 2 : 0);
            foreach (string name in families) {
                string file = Find(name, style);
                if (file != null)
                    return new FontResolverInfo(file);
                file = Find(name, 0);
                if (file != null)
                    return new FontResolverInfo(file, bold, italic);
            }
            string any = files.Values.OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return any == null ? null : new FontResolverInfo(any, bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
