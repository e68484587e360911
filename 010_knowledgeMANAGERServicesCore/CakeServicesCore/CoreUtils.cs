/*
 * Defines the compilation mode enum and reads its values from a text file beside the program;
 * SessionManager builds KM_TYPE from that list. Also holds an exception that wraps a cryptography
 * error and prefixes its message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.CompilationMode.Enums;

namespace Core.CompilationMode.Enums
{
    public enum CompilationModeEnumForKM
    {
        IsZaldatix,
        IsRalsaren
    }
}

namespace Core.CompilationMode
{
    /// <summary>Reads the compilation modes (one name a line) from compilationmode.txt beside the program.</summary>
    public static class CompilationModeReader
    {
        public const string FILE_NAME = "compilationmode.txt";

        public static List<CompilationModeEnumForKM> ReadCompilationModeKMFromFile(ref string errorMessage)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME);
            // A missing file returns null rather than an empty list, and SessionManager turns that
            // null into an empty list.
            if (!File.Exists(path))
            {
                errorMessage = "Compilation mode file not found: " + path;
                return null;
            }
            var modes = new List<CompilationModeEnumForKM>();
            // Lines are trimmed and blank ones skipped; parsing ignores case, so "iszaldatix"
            // gives IsZaldatix, and a name given twice is added twice.
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (Enum.TryParse(line, true, out CompilationModeEnumForKM mode))
                    modes.Add(mode);
                else
                    errorMessage += "Unknown compilation mode: " + line + Environment.NewLine;
            }
            return modes;
        }
    }
}

namespace Core.Security
{
    public class RSACryptographyException : Exception
    {
        /// <summary>
        /// The inner exception's Message is read here, so innerException must not be null.
        /// </summary>
        public RSACryptographyException(Exception innerException)
            : base("RSA cryptography error: " + innerException.Message, innerException)
        {
        }
    }
}
