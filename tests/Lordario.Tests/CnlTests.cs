/*
 * Exercises the English controlled-language tools. CNL text is turned into a DL tree, printed as
 * DL symbols and printed back as the same English. A sentence that is not CNL reports where
 * parsing stopped. Mixed legacy text is sorted into DL and leftovers, instance subsumptions are
 * simplified into assertions, and a sentences file is read with a multi-line block joined into one
 * line. xUnit builds a new class instance for each test, so each test gets its own CNLTools for
 * EN.
 */
using System.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;
using Xunit;

namespace Lordario.Tests
{
    public class CnlTests
    {
        readonly CNLTools tools = new CNLTools("EN");

        [Fact]
        public void CnlTextBecomesDlAndBack()
        {
            var en = "Every cat is an animal.\r\nEvery cat likes a mouse.\r\nNo dog is a cat.\r\nTom is a cat.\r\nTom likes Jerry.\r\nEvery driver must hold a licence.\r\nNo cat should be a dog.";

            var para = tools.GetEN2DLAst(en, true);
            var dl = tools.SerializeDLAst(para, false);

            // Sentences are separated by \r\n. Sentences with "must" and "should" come out
            // prefixed by □ and ◊, and "hold" becomes the role holds.
            Assert.Equal("cat ⊑ animal\r\ncat ⊑ ∃likes.mouse\r\ndog ⊑ ¬cat\r\ncat(Tom)\r\nlikes(Tom, Jerry)\r\n□ driver ⊑ ∃holds.licence\r\n◊ cat ⊑ ¬dog", dl);
            // The DL parsed back prints as exactly the input English, periods and line breaks
            // included.
            Assert.Equal(en, tools.GetENDLFromAst(tools.GetDLAst(dl, true)));
        }

        [Fact]
        public void NonCnlSentenceReportsWhereItFails()
        {
            var ex = Assert.Throws<Maintain.Lordario.CNL.ParseException>(() => tools.GetEN2DLAst("Every cat likes quickly a mouse.", true));

            // Hint marks the word where parsing stopped with a caret, and the trailing period is
            // gone.
            Assert.Equal("Every cat likes ^quickly a mouse", ex.Hint);
            // GetDL returns null for the same sentence instead of throwing.
            Assert.Null(tools.GetDL("Every cat likes quickly a mouse.", false, false));
        }

        [Fact]
        public void MaintainerTurnsLegacyTextIntoDl()
        {
            var result = new Maintain.Maintainer().GetMaintaintedDL("Every cat is an animal.\nTom likes Jerry. Cats are nice animals.").ToList();

            // There is one tuple per sentence, and Item1 tells whether it became DL. The third
            // sentence is not CNL.
            Assert.Equal(new[] { true, true, false }, result.Select(r => r.Item1));
            // For the first sentence, Item2 holds the DL, then an empty string and a newline.
            Assert.Equal(new[] { "cat ⊑ animal", "", "\n" }, result[0].Item2);
            Assert.Equal("likes(Tom, Jerry)", result[1].Item2[0]);
            // A sentence that is not CNL is kept as written, period included.
            Assert.Equal("Cats are nice animals.", result[2].Item2[0]);
        }

        [Fact]
        public void SimplifierTurnsInstanceSubsumptionsIntoAssertions()
        {
            var para = tools.GetDLAst("{Tom} ⊑ cat ⊓ ∃likes⁻.{Jerry}\n{Tom} ⊑ {Thomas}\nlikes⁻(Jerry, Tom)\ncat ⊑ animal", true);

            var simple = (Paragraph)new DLModSimplifier().Visit(para);

            // {Tom} ⊑ cat ⊓ ∃likes⁻.{Jerry} yields cat(Tom) and likes(Jerry, Tom). {Tom} ⊑
            // {Thomas} becomes Tom = Thomas. likes⁻(Jerry, Tom) turns around into likes(Tom,
            // Jerry), and cat ⊑ animal is left as it is.
            Assert.Equal("cat(Tom)\r\nlikes(Jerry, Tom)\r\nTom = Thomas\r\nlikes(Tom, Jerry)\r\ncat ⊑ animal", tools.SerializeDLAst(simple, false));
        }

        [Fact]
        public void CnlFileJoinsABlockWithItsClosingLine()
        {
            var file = System.IO.Path.GetTempFileName();
            // The block opened by <? spans three physical lines and closes with ?>. on the last
            // one.
            System.IO.File.WriteAllText(file, "Tom is a cat.\nComment: <?\nfirst line\nlast line ?>.\n");
            try
            {
                var lines = new System.Collections.Generic.List<string>();
                using (var e = new Lordario.OntologyUploader.CnlSentencesFile(file).GetInputEnumerator())
                    while (e.MoveNext())
                        lines.Add(e.Current);

                // The lines of the block are joined with single spaces into one sentence.
                Assert.Equal(new[] { "Tom is a cat.", "Comment: <? first line last line ?>." }, lines);
            }
            finally
            {
                // The temporary file is deleted even when an assertion fails.
                System.IO.File.Delete(file);
            }
        }
    }
}
