/*
 * Models one question as stored in a term's JSON metadata: its text, a numeric response, four
 * yes/no answers each with a rationale, and optional national and specific answers. Equality and
 * hashing cover only the identity and wording fields, not the answers.
 */
using Cake.Engine;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class MetaAsQuestion
    {
        public string id { get; set; }
        public string question { get; set; }
        public string information { get; set; }
        /// <summary>
        /// 0 means unanswered. The report builders count 1 as yes and 2 as no.
        /// </summary>
        public int response { get; set; }
        public string meaningYes { get; set; }
        public string meaningNo { get; set; }
        public string meaningNa { get; set; }

        /// <summary>
        /// These four flags decide whether each matching rationale goes to the Yes list or the No
        /// list in MetaAsReport.
        /// </summary>
        public bool legislativeResponse { get; set; }

        public bool caseLawResponse { get; set; }

        public bool doctrinalResponse { get; set; }

        public bool lrRangeResponse { get; set; }

        public string legislativeRationale { get; set; }
        public string caseLawRationale { get; set; }
        public string doctrinalRationale { get; set; }
        public string lrRangeRationale { get; set; }

        public TermStatus Status { get; set; }

        /// <summary>
        /// Any nonzero response counts as answered, including values other than 1 and 2.
        /// </summary>
        public bool isAnswered
        {
            get { return response != 0; }
        }

        public bool isVisible { get; set; }


        // Those fields are used for optional questions!

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string legislativeNational { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string caseLawNational { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string doctrinalNational { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string lrRangeNational { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string specificQuestion { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string specificAnswerNational { get; set; }

        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string specificAnswer { get; set; }

        /// <summary>
        /// With Required.Default these members may be absent from the JSON. Ignore leaves null
        /// values out when writing. type starts as Formants, and that value stands whenever the
        /// JSON lacks the member.
        /// </summary>
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public QuestionType? type { get; set; } = QuestionType.Formants;


        /// <summary>
        /// Two questions with different responses, rationales or Status still compare equal, since
        /// only id, wording, meanings and isVisible are checked. Strings compare by value, and a
        /// null matches a null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var metaAsQuestion = obj as MetaAsQuestion;

            return metaAsQuestion != null && id == metaAsQuestion.id &&
                                            question == metaAsQuestion.question &&
                                            information == metaAsQuestion.information &&
                                            meaningYes == metaAsQuestion.meaningYes &&
                                            meaningNo == metaAsQuestion.meaningNo &&
                                            meaningNa == metaAsQuestion.meaningNa &&
                                            isVisible == metaAsQuestion.isVisible;
        }

        /// <summary>
        /// This hash mixes in only the fields Equals compares, so two equal objects hash alike in
        /// a set or dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // With every string null, the first step yields 17 * 23 = 391. Each later member
                // multiplies the running value by 23 before adding its own hash, and a null member
                // adds 0.
                return ((((((17 * 23 + (id?.GetHashCode() ?? 0)) * 23 + (question?.GetHashCode() ?? 0)) * 23 + (information?.GetHashCode() ?? 0)) * 23 + (meaningYes?.GetHashCode() ?? 0)) * 23 + (meaningNo?.GetHashCode() ?? 0)) * 23 + (meaningNa?.GetHashCode() ?? 0)) * 23 + isVisible.GetHashCode();
            }
        }
    }
}
