/*
 * Yields the strings of a list held by reference, in list order, so changes made to that list
 * before enumeration are seen.
 */
using System.Collections;
using System.Collections.Generic;

namespace Lordario.OntologyUploader
{
    class CnlSentencesList : IOntologyUploaderInputFormat
    {
        private List<string> _cnlSentences;

        internal CnlSentencesList(List<string> cnlSentences)
        {
            _cnlSentences = cnlSentences;
        }

        public IEnumerator<string> GetInputEnumerator()
        {
            foreach(string s in _cnlSentences)
            {
                yield return s;
            }
        }
    }
}
