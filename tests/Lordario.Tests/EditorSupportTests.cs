/*
 * Checks that Cnl2Html wraps CNL keywords in spans of class k, escapes & as &amp; and ends each
 * sentence with <br/>.
 */
using Xunit;

namespace Lordario.Tests
{
    public class EditorSupportTests
    {
        [Fact]
        public void Cnl2HtmlMarksTheKeywords()
        {
            Assert.Equal("<span class='k'>Every</span> cat <span class='k'>is</span> <span class='k'>an</span> animal &amp; pet.<br/>Tom <span class='k'>is</span> <span class='k'>a</span> cat.<br/>",
                CNLClientUtils.Instance.Cnl2Html(new[] { "Every cat is an animal & pet.", "Tom is a cat." }));
        }
    }
}
