/*
 * Flattens Language objects into simple records that hold a code, a name, a term count and
 * two-letter region text.
 */
using Cake.Engine;
using System;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class LanguageInfo
    {
        public LanguageInfo(int internalCode, string name, int terms, string countryTwoLetterInfo)
        {
            InternalCode = internalCode;
            Name = name;
            this.Terms = terms;
            CountyTwoLetterInfo = countryTwoLetterInfo;
        }

        public int InternalCode
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int Terms
        {
            get;
            set;
        }

        public string CountyTwoLetterInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Builds one record per input language, in input order. InternalCode comes from JC, Name
        /// from WordLanguage, Terms from the count of Terms(), and CountyTwoLetterInfo from
        /// TwoLetterISORegionName(). An empty list yields an empty result.
        /// </summary>
        public static List<LanguageInfo> GetLanguageInfoFromLanguageList(List<Language> languages)
        {
            List<LanguageInfo> result = new List<LanguageInfo>();

            foreach (var language in languages)
            {
                result.Add(new LanguageInfo(language.JC, language.WordLanguage, language.Terms().Count, language.TwoLetterISORegionName()));
            }

            return result;
        }
    }
}
