/*
 * Holds shared string constants matched by exact, case-sensitive text.
 */
using System;

namespace knowledgeMANAGER.Services.Core.Utils
{
    public static class CommonConstants
    {
        public const String STATEMENT = "Statement";
        public const String ATTRIBUTEFORTERM = "AttributeForTerm";
    }
}
