/*
 * Converts text sentence by sentence into DL strings, creating the English CNLTools on first use
 * and yielding one tuple per sentence only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using Maintain.Lordario.CNL;

namespace Maintain
{
    public class Maintainer : MarshalByRefObject
    {
        CNLTools tools = null;

        public IEnumerable<Tuple<bool, string[]>> GetMaintaintedDL(string text)
        {
            if (tools == null) tools = new CNLTools(typeof(Lordario.CNL.EN.CNLFactory));
            foreach (var line in tools.splitSentences(text))
            {
                // A null result yields false with the original sentence; in both cases slots 1 and
                // 2 keep the whitespace around it.
                var dl = tools.GetDL(line.text, false, false);
                if (dl == null)
                    yield return new Tuple<bool, string[]>(false, new string[] { line.text, line.wsBefore, line.wsAfter });
                else
                    yield return new Tuple<bool, string[]>(true, new string[] { dl, line.wsBefore, line.wsAfter });
            }
        }
    }
}
