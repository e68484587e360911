/*
 * Sets quality-check status on a term, on one of its questions and on one of its attributes
 * through POST routes, and reads each back through a GET route. Statuses are sent as numeric
 * strings and come back as integers cast to TermStatus. In this test 2 reads back as Verified, 3
 * as Rejected and 1 as InReview.
 */
using Cake.Engine;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class QualitycheckTests
    {
        private readonly ServiceFixture service;

        public QualitycheckTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void SetAndGetQualityChecksOfTermsQuestionsAndAttributes()
        {
            var session = service.OpenSession("quality");
            string sid = session.SessionId;
            Term car = session.Engine.CreateTerm("Car", null, null);
            string q = "?sessionId=" + sid + "&termId=" + car.InternalCode;
            service.PostJson("/term/setStatement" + q, new { id = "q1", question = "Is it fast?" });
            service.PostJson("/term/setAttributeForTerm" + q, new { id = "a1", name = "colour" });

            // The status is checked both through the route and on the engine's Term object, so the
            // route must write to the in-memory term.
            service.PostJson("/setQualityCheck", new { body = new { sessionId = sid, termId = car.InternalCode.ToString(), status = "2" } });
            Assert.Equal(TermStatus.Verified, (TermStatus)(int)service.GetJson("/getQualityCheck" + q));
            Assert.Equal(TermStatus.Verified, car.Status);

            service.PostJson("/setQuestionsQualityCheck", new { body = new { sessionId = sid, termId = car.InternalCode.ToString(), questionId = "q1", status = "3" } });
            // The question is set by its id "q1" but read back with questionId=0, the index of the
            // term's only question.
            Assert.Equal(TermStatus.Rejected, (TermStatus)(int)service.GetJson("/getQuestionsQualityCheck" + q + "&questionId=0"));

            service.PostJson("/setAttributesQualityCheck", new { body = new { sessionId = sid, termId = car.InternalCode.ToString(), attributeId = "a1", status = "1" } });
            // As with questions, attribute "a1" is set by id and read back by index 0.
            Assert.Equal(TermStatus.InReview, (TermStatus)(int)service.GetJson("/getAttributesQualitycheck" + q + "&attributeId=0"));
        }
    }
}
