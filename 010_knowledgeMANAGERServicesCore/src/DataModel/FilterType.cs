/*
 * Enumerates six filter choices; Custom is zero, so default(FilterType) yields Custom.
 */
namespace knowledgeMANAGER.Services.Core.DataModel
{
    public enum FilterType
    {
        Custom,
        LastWeek,
        LastMonth,
        LastYear,
        All,
        Disabled
    }
}
