/*
 * Checks how /searchAll filters by the option flags in its body. Each search posts text or an id,
 * plus flags naming which kinds to search. The userLanguageIds query names the user's languages.
 * Results come back per kind under listNodes, and a kind that finds nothing answers null instead
 * of an empty list.
 */
using System.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class SearchTests
    {
        private readonly ServiceFixture service;

        public SearchTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void SearchAllFollowsTheOptions()
        {
            var session = service.OpenSession("search");
            var engine = session.Engine;
            var spanish = engine.AddLanguage("Spanish", "ES");
            var car = engine.CreateTerm("Car", null, null);
            engine.CreateTerm("Carpet", null, null);
            engine.SetTranslation(car, engine.CreateTerm("Carro", spanish, null));
            // Passing the Spanish language code in userLanguageIds lets the translation search
            // below reach Spanish terms.
            string path = "/searchAll?sessionId=" + session.SessionId + "&userLanguageIds=" + spanish.JC;

            var found = service.PostJson(path, new { text = "Car", isTermEnabled = true, isRelationshipEnabled = true });
            // A plain search matches by substring, so "Car" finds Car and Carpet. The Spanish
            // Carro is not found because translation search is off.
            Assert.Equal(new[] { "Car", "Carpet" }, found["term"]["listNodes"].Select(n => (string)n["name"]));
            // No relationship type matches "Car", and that kind's listNodes is null rather than an
            // empty array.
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, found["relationship"]["listNodes"].Type);

            var exact = service.PostJson(path, new { text = "car", isTermEnabled = true, exactMatch = true });
            // With exactMatch, lowercase "car" still finds Car but not Carpet, so exact matching
            // here ignores case.
            Assert.Equal("Car", (string)exact["term"]["listNodes"].Single()["name"]);

            var translated = service.PostJson(path, new { text = "Car", isTermEnabled = true, isTranslationEnabled = true, language = new { jc = spanish.JC } });
            // With translations on and Spanish as the target language, the result is the
            // translation Carro instead of the pivot term.
            Assert.Equal("Carro", (string)translated["term"]["listNodes"].Single()["name"]);

            // "organ" matches the built-in Organizational kind by substring, and that kind is
            // reported as Accepted.
            var relationship = service.PostJson(path, new { text = "organ", isRelationshipEnabled = true })["relationship"]["listNodes"].Single();
            Assert.Equal("Organizational", (string)relationship["name"]);
            Assert.Equal(Cake.Engine.TermStatus.Accepted, (Cake.Engine.TermStatus)(int)relationship["status"]);
        }

        [Fact]
        public void SearchByIdWithCodesAndNotesFindsTheTerm()
        {
            var session = service.OpenSession("search-id");
            var car = session.Engine.CreateTerm("Car", null, null);
            car.ClassificationCode = "V-1";
            car.ScopeNote = "Road vehicle";

            // Searches by internal code with no text; with the code and note flags also on, the
            // one term is still returned.
            var found = service.PostJson("/searchAll?sessionId=" + session.SessionId, new { id = car.InternalCode, isTermEnabled = true, isCodeEnabled = true, isNoteEnabled = true });
            Assert.Equal("Car", (string)found["term"]["listNodes"].Single()["name"]);
        }
    }
}
