/*
 * Reads a text file lazily and yields one sentence per line. A line ending with "<?" instead opens
 * a block that is joined with the following lines until one ends with "?>.", and the block is
 * returned as one sentence. The file stays open until enumeration ends or is disposed.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lordario.OntologyUploader
{
    internal class CnlSentencesFile : IOntologyUploaderInputFormat
    {
        private string _filePath;

        internal CnlSentencesFile(string filePath)
        {
            _filePath = filePath;
        }

        public IEnumerator<string> GetInputEnumerator()
        {
            using (TextReader tr = File.OpenText(_filePath))
            {
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    if (!line.EndsWith("<?"))
                    {
                        yield return line;
                    }
                    else
                    {
                        //multiple lines
                        StringBuilder sb = new StringBuilder(line);
                        // Example: the lines "A <?", "x", "?>." join into "A <? x?>.".
                        while (!(line = tr.ReadLine()).EndsWith("?>."))
                        {
                            sb.AppendFormat(" {0}", line);
                        }
                        // The closing line is appended last; a bare "?>." terminator is attached without a space.
                        sb.Append(line.Trim() == "?>." ? "?>." : " " + line);
                        yield return sb.ToString();
                    }
                }
            }
        }
    }
}
