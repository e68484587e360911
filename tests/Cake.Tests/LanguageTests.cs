/*
 * Checks the language routes of the Cake service: reading languages and translations, choosing the
 * active languages, renaming and removing. Each test opens its own session and fills its engine
 * directly with languages and terms, then reads them back by the JC of a language or the
 * InternalCode of a term. English is never added by these tests, yet the service reports it as the
 * pivot language.
 */
using System.Linq;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class LanguageTests
    {
        private readonly ServiceFixture service;

        public LanguageTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void ReadEditAndRemoveLanguages()
        {
            var session = service.OpenSession("languages");
            string sid = session.SessionId;
            var engine = session.Engine;
            var spanish = engine.AddLanguage("Spanish", "ES");
            var french = engine.AddLanguage("French", "FR");
            var house = engine.CreateTerm("House", null, null);
            // Casa is Spanish and becomes the translation of the pivot term House.
            engine.SetTranslation(house, engine.CreateTerm("Casa", spanish, null));
            string q = "?sessionId=" + sid;

            // getlanguagebyid answers with the language's name under "wordLanguage".
            Assert.Equal("Spanish", (string)service.GetJson("/language/getlanguagebyid" + q + "&languageId=" + spanish.JC)["wordLanguage"]);
            Assert.Equal(new[] { "Casa" }, service.GetJson("/language/gettermsbylanguageid" + q + "&languageId=" + spanish.JC).Select(t => (string)t["name"]));
            Assert.Equal("English", (string)service.GetJson("/language/languagesInfo" + q)["pivotLanguage"]["wordLanguage"]);
            // getlanguagesTwoLetters maps each language name to its two-letter code.
            Assert.Equal("ES", (string)service.GetJson("/language/getlanguagesTwoLetters" + q)["Spanish"]);
            // termTranslations maps each pivot term's name to its name in the requested language.
            Assert.Equal("Casa", (string)service.GetJson("/language/translation" + q + "&languageJC=" + spanish.JC)["termTranslations"]["House"]);
            Assert.Contains("Casa", service.GetJson("/language/termTranslations" + q + "&id=" + house.InternalCode).Select(t => (string)t["name"]));

            // languagesJC repeats once per language; though the pivot's JC is sent too, only
            // Spanish is listed back as active.
            service.GetJson("/language/setActiveLanguages" + q + "&languagesJC=" + spanish.JC + "&languagesJC=" + engine.PivotLanguage.JC);
            Assert.Equal(new[] { "Spanish" }, service.GetJson("/language/getActiveLanguages" + q).Select(l => (string)l["wordLanguage"]));

            // The language id is sent as a string, and the edit returns the renamed language.
            var edited = service.PostJson("/language/editLanguageById", new { sessionId = sid, language = new { id = spanish.JC.ToString(), name = "Castellano" } });
            Assert.Equal("Castellano", (string)edited["wordLanguage"]);

            // Spanish, which has a term and is active, is refused with 500; French, which has
            // neither, is removed and the call answers true.
            Assert.Equal(500, (int)service.Post("/language/removeLanguageById" + q + "&languageId=" + spanish.JC, new { }).status);
            Assert.True((bool)service.PostJson("/language/removeLanguageById" + q + "&languageId=" + french.JC, new { }));
            // After removal the engine no longer finds French by its JC.
            Assert.Null(engine.LanguageFromJC(french.JC));
        }

        [Fact]
        public void TranslationRowsOfADescendantPointToIt()
        {
            var session = service.OpenSession("languages-rows");
            var engine = session.Engine;
            var spanish = engine.AddLanguage("Spanish", "ES");
            var house = engine.CreateTerm("House", null, null);
            // Building is placed over House, so House is the descendant whose translation row is
            // checked.
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, engine.CreateTerm("Building", null, null), house, null);
            engine.SetTranslation(house, engine.CreateTerm("Casa", spanish, null));

            var casa = service.GetJson("/language/getAllTermTranslationsByRSHP?sessionId=" + session.SessionId + "&rshpTypeId=0").Single(r => (string)r["name"] == "Casa");
            // The Casa row carries House's code, the term it translates, and not Building's.
            Assert.Equal(house.InternalCode, (int)casa["termId"]);
        }

        [Fact]
        public void TermTranslationsOfAnUnknownTermAreEmpty()
        {
            var session = service.OpenSession("languages-unknown");
            var house = session.Engine.CreateTerm("House", null, null);

            // A code past the created term matches nothing, and the route answers with an empty
            // list rather than an error.
            Assert.Empty(service.GetJson("/language/termTranslations?sessionId=" + session.SessionId + "&id=" + (house.InternalCode + 1000)));
        }
    }
}
